/*
 * Runs the deep drill mod end to end through the Host helpers, one scenario per test. Each test
 * first calls a Host start helper, finishes research and clicks commands picked by their label
 * text. It then advances the game by a counted number of Run steps and checks the cells where
 * things should lie, along with the drill's command labels, inspect text, bills and the power its
 * comp draws. The cells checked are the stock area at (7, 10) and the delivery cells (7, 11) and
 * (7, 12) for chunks, (7, 9) for metal and (8, 9) for silver. Uranium is checked back on (7, 10).
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;

namespace Tests
{
    public class DeepdrillerTests
    {
        /// <summary>
        /// Passed to Host.Command, Host.Click and Host.Label to pick a command by its label text,
        /// so they must follow the labels the mod produces.
        /// </summary>
        const string Rock = "岩块";
        const string Metal = "金属";
        const string Silver = "银";
        const string Uranium = "铀";
        /// <summary>
        /// The first array is enough for the metal and silver tests, and the second adds
        /// DeepdrillerDeepMineralSonar for the uranium tests.
        /// </summary>
        static readonly string[] DeepStrataResearch = { "DeepdrillerMediumStrataExtraction", "DeepdrillerDeepStrataExtraction" };
        static readonly string[] AllResearch = { "DeepdrillerMediumStrataExtraction", "DeepdrillerDeepStrataExtraction", "DeepdrillerDeepMineralSonar" };

        [Fact]
        public void SpawnedDrillSetsUpItsStockAreaLightBillsAndCommands()
        {
            Thing drill = Host.StartGameWithDrill();
            // One Run after spawning is enough for the stock area, the lit glower, the four supply
            // bills and the commands to exist, while power output stays 0 because nothing is being
            // extracted.
            Host.Run(1);

            Assert.NotNull(Host.At(7, 10, "DeepdrillerStockArea"));
            Assert.True(((ThingWithComponents)drill).GetComp<CompGlower>().Lit);
            Assert.Equal(0, Host.PowerComp(drill).powerOutput);
            // Bill names are sorted before comparing, so the order of the bill stack does not
            // matter.
            Assert.Equal(new[] { "SupplyAdvancedDrillHead", "SupplyBasicDrillHead", "SupplyDrillPipe", "SupplyIntegratedCircuitsBoard" }, ((Building_WorkTable)drill).billStack.Select(bill => bill.recipe.defName).OrderBy(name => name));
            Assert.Equal("Ui/Commands/CommandButton_RockExtractionDisabled", Host.Command(drill, Rock).icon.name);
            Assert.All(drill.GetCommands(), command => Assert.NotNull(command.icon));
        }

        [Fact]
        public void RockExtractionAsksForADrillHeadThenDeliversAChunkEveryThousandTicks()
        {
            Thing drill = Host.StartGameWithDrill();
            // Two runs after the click leave the basic drill head bill at repeatCount 1 and the
            // rock label in its waiting text.
            Host.Click(drill, Rock);
            Host.Run(2, false);
            Assert.Equal(1, Host.Bill(drill, "SupplyBasicDrillHead").repeatCount);
            Assert.Contains("等待补给", Host.Label(drill, Rock));

            // Two more runs and the inspect text shows a durability of 20000, and one run after
            // that the drill draws 300 W, shown as -300 because consumed power is negative.
            Host.Run(2);
            Assert.Contains("20000", drill.GetInspectString());
            Host.Run(1);
            Assert.Equal(-300, Host.PowerComp(drill).powerOutput);
            // Counting the Run calls since the click, 1003 leave (7, 11) empty and 1004 put the
            // first chunk there, and 1000 more put the next chunk on (7, 12).
            Host.Run(998);
            Assert.Null(Host.At(7, 11, "ChunkRock"));
            Host.Run(1);
            Thing chunk = Host.At(7, 11, "ChunkRock");
            Assert.NotNull(chunk);
            // Each delivered chunk is given a Haul designation.
            Assert.Contains(Find.DesignationManager.allDesignations, designation => designation.target == chunk && designation.def.defName == "Haul");
            Host.Run(1000);
            Assert.NotNull(Host.At(7, 12, "ChunkRock"));

            // A second click on the rock command stops extraction, so after one run the label
            // changes and the drill draws 0 again.
            Host.Click(drill, Rock);
            Host.Run(1);
            Assert.Contains("停止中", Host.Label(drill, Rock));
            Assert.Equal(0, Host.PowerComp(drill).powerOutput);
        }

        [Fact]
        public void FullStockAreaPausesRockExtractionSixtyTicksThenRetries()
        {
            Thing drill = Host.StartGameWithDrill();
            Host.StartExtraction(drill, Rock);
            // After 4001 runs the delivery is paused and draws no power, and once (7, 11) is freed
            // a chunk comes back only after 60 more runs, since 59 are too few.
            Host.Run(4001);
            Assert.Contains("传送暂停", Host.Label(drill, Rock));
            Assert.Equal(0, Host.PowerComp(drill).powerOutput);

            Host.At(7, 11, "ChunkRock").Destroy();
            Host.Run(59);
            Assert.Null(Host.At(7, 11, "ChunkRock"));
            Host.Run(1);
            Assert.NotNull(Host.At(7, 11, "ChunkRock"));
        }

        [Fact]
        public void ExtractionMakesNoProgressWithoutPower()
        {
            Host.StartGame();
            // With SpawnDrill(100) the drill gets no usable power, so 2000 runs bring no chunk to
            // (7, 11).
            Thing drill = Host.SpawnDrill(100);
            Host.StartExtraction(drill, Rock);
            Host.Run(2000);
            Assert.Null(Host.At(7, 11, "ChunkRock"));
        }

        [Fact]
        public void MetalExtractionDeliversOntoOneStockCellUpToItsLimit()
        {
            Thing drill = Host.StartGameWithDrill();
            // The metal command does not exist until medium strata research is finished.
            Assert.Null(Host.Command(drill, Metal));
            Host.Research("DeepdrillerMediumStrataExtraction");
            Host.StartExtraction(drill, Metal);
            // Progress starts at 0 of 45000, and after 1 + 1499 runs the first delivery of 7 to 14
            // lands on (7, 9).
            Assert.Contains("0/45000", drill.GetInspectString());
            Host.Run(1);
            Assert.Equal(-600, Host.PowerComp(drill).powerOutput);

            Host.Run(1499);
            Thing metal = Host.At(7, 9, "Metal");
            Assert.InRange(metal.stackCount, 7, 14);
            // With that stack forced to 150, another 1500 runs add nothing and the delivery
            // pauses, so 150 is at or past what one cell may hold.
            metal.stackCount = 150;
            Host.Run(1500);
            Assert.Equal(150, metal.stackCount);
            Assert.Contains("传送暂停", Host.Label(drill, Metal));
        }

        [Fact]
        public void SilverExtractionBuildsTheCompressorThenNeedsADrillHeadAndAPipe()
        {
            Thing drill = Host.StartGameWithDrill(DeepStrataResearch);
            Host.Click(drill, Silver);
            // The first silver click places a compressor blueprint at (9, 12), and three more runs
            // see it built while extraction is still stopped, so StartExtraction is needed
            // afterwards.
            Host.Run(1, false);
            Assert.NotNull(Host.At(9, 12, "DeepdrillerCompressor_Blueprint"));
            Host.Run(3);
            Assert.NotNull(Host.At(9, 12, "DeepdrillerCompressor"));
            Assert.Contains("停止中", Host.Label(drill, Silver));

            Host.StartExtraction(drill, Silver);
            // Silver shows both 45000 and 60000 in the inspect text, draws 1100 W and after 3000
            // runs drops 10 to 19 on (8, 9).
            Assert.Contains("45000", drill.GetInspectString());
            Assert.Contains("60000", drill.GetInspectString());
            Host.Run(1);
            Assert.Equal(-1100, Host.PowerComp(drill).powerOutput);
            Host.Run(2999);
            Assert.InRange(Host.At(8, 9, "Silver").stackCount, 10, 19);
        }

        [Fact]
        public void UraniumExtractionBuildsTheSonarThenNeedsThreeSuppliesAndRaisesQuantities()
        {
            Thing drill = Host.StartGameWithDrill(AllResearch);
            // The compressor is built before the sonar, since uranium does not start without it,
            // as UraniumExtractionDoesNotStartWithoutTheCompressor checks.
            Host.Construct(drill, Silver);
            Host.Click(drill, Uranium);
            Host.Run(1, false);
            Assert.NotNull(Host.At(11, 9, "DeepdrillerDeepMineralSonar_Blueprint"));
            Host.Run(3);

            Host.StartExtraction(drill, Uranium);
            Assert.Contains("50000", drill.GetInspectString());
            Host.Run(1);
            // Uranium draws 1300 W and after 1 + 4999 runs puts 3 to 6 on (7, 10).
            Assert.Equal(-1300, Host.PowerComp(drill).powerOutput);
            Host.Run(4999);
            Assert.InRange(Host.At(7, 10, "Uranium").stackCount, 3, 6);

            // Without the research, no metal delivery is above 14.
            Host.Click(drill, Uranium);
            Host.StartExtraction(drill, Metal);
            // Twenty deliveries of 1500 runs each, and destroying each stack frees (7, 9) so the
            // next At reads only the new delivery; the largest must land in 15 to 21.
            int largestDelivery = 0;
            for (int delivery = 0; delivery < 20; delivery++)
            {
                Host.Run(1500);
                Thing metal = Host.At(7, 9, "Metal");
                largestDelivery = System.Math.Max(largestDelivery, metal.stackCount);
                metal.Destroy();
            }
            Assert.InRange(largestDelivery, 15, 21);
        }

        [Fact]
        public void DestroyedCompressorMakesSilverNeedItAgainAndStopsUranium()
        {
            Thing drill = Host.StartGameWithDrill(AllResearch);
            Host.Construct(drill, Silver);
            Host.Construct(drill, Uranium);
            Host.StartExtraction(drill, Uranium);
            Host.Run(10);
            Assert.Contains("提取中", Host.Label(drill, Uranium));

            // Once the built compressor is destroyed, one run is enough to change both the silver
            // and the uranium labels and to bring the drill's power back to 0.
            Host.At(9, 12, "DeepdrillerCompressor").Destroy();
            Host.Run(1);
            Assert.Contains("需求附属设施", Host.Label(drill, Silver));
            Assert.Contains("停止中", Host.Label(drill, Uranium));
            Assert.Equal(0, Host.PowerComp(drill).powerOutput);
        }

        [Fact]
        public void UraniumExtractionDoesNotStartWithoutTheCompressor()
        {
            Thing drill = Host.StartGameWithDrill(AllResearch);
            Host.Construct(drill, Uranium);
            // The description is compared whole, trailing spaces included, so any change to the
            // mod's padding fails this test.
            Assert.Equal("需要压缩机.            ", Host.Command(drill, Uranium).defaultDesc);

            Host.Click(drill, Uranium);
            Host.Run(3);
            Assert.Contains("停止中", Host.Label(drill, Uranium));
        }

        [Fact]
        public void ClickWhileAnAttachedBuildingIsUnderConstructionChangesNothing()
        {
            Thing drill = Host.StartGameWithDrill(DeepStrataResearch);
            Host.Click(drill, Silver);
            Host.Run(2, false);
            // A second click while the blueprint waits adds nothing: exactly one thing of the
            // compressor's blueprint def is left.
            Host.Click(drill, Silver);
            Host.Run(2, false);
            Assert.Contains("设施在建中", Host.Label(drill, Silver));
            Assert.Single(Find.ListerThings.ThingsOfDef(ThingDef.Named("DeepdrillerCompressor").blueprintDef));
        }

        [Fact]
        public void WithA2BTheDrillDeliversOntoALoaderAndPausesWhenNoneIsFree()
        {
            Thing drill = Host.StartGameWithDrill();
            // The loader at (6, 0, 10) stands beside the stock cell (7, 10); clicking the command
            // passed below makes a second command appear.
            Host.Spawn("A2BLoader", new IntVec3(6, 0, 10));
            Host.Click(drill, "使用钻机存储区");
            Assert.NotNull(Host.Command(drill, "使用输送带"));

            Host.StartExtraction(drill, Rock);
            // The first chunk lands on the loader cell instead of (7, 11), and with that cell
            // still taken the second delivery pauses.
            Host.Run(1000);
            Assert.NotNull(Host.At(6, 10, "ChunkRock"));
            Assert.Null(Host.At(7, 11, "ChunkRock"));
            Host.Run(1000);
            Assert.Contains("传送暂停", Host.Label(drill, Rock));
        }

        [Fact]
        public void WithoutA2BThereIsNoConveyorCommandAndDeliveryStaysInTheStockArea()
        {
            // This start passes false, and the drill then offers no command matched by the text
            // below, while chunks still reach (7, 11).
            Host.StartGame(false);
            Thing drill = Host.SpawnDrill();
            Assert.Null(Host.Command(drill, "使用"));
            Host.StartExtraction(drill, Rock);
            Host.Run(1000);
            Assert.NotNull(Host.At(7, 11, "ChunkRock"));
        }

        [Fact]
        public void InspectTextShowsPowerAndTheDurabilityOfEachResearchedSupply()
        {
            Host.StartGame();
            // After one run of rock extraction with SpawnDrill(1000, 500), the inspect text holds
            // 300/700/500, and the basic drill head has gone from 20000 to 19999.
            Thing drill = Host.SpawnDrill(1000, 500);
            Host.StartExtraction(drill, Rock);
            Host.Run(1);
            string inspect = drill.GetInspectString();
            Assert.Contains("\n300/700/500", inspect);
            Assert.Contains("深井基础钻头耐久度:                   19999", inspect);
            Assert.DoesNotContain("钻杆", inspect);

            // Finishing all research raises the supply lines in the inspect text to 19998/0 and
            // adds supply lines that were absent before.
            Host.Research(AllResearch);
            inspect = drill.GetInspectString();
            Assert.Contains("19998/0", inspect);
            Assert.Contains("深井钻杆耐久度:", inspect);
            Assert.Contains("集成电路板耐久度:", inspect);
        }

        [Fact]
        public void SavedAndLoadedDrillKeepsItsStateAndBills()
        {
            Thing drill = Host.StartGameWithDrill();
            Host.StartExtraction(drill, Rock);
            // After 500 runs the loaded drill is a new object with one stock area, four bills,
            // extraction still on and durability 19500, that is 20000 - 500.
            Host.Run(500);
            Host.SaveAndLoad();

            Thing loaded = Assert.Single(Find.ListerThings.ThingsOfDef(ThingDef.Named("DeepdrillerMachine")));
            Assert.NotSame(drill, loaded);
            Assert.Single(Find.ListerThings.ThingsOfDef(ThingDef.Named("DeepdrillerStockArea")));
            Assert.Equal(4, ((Building_WorkTable)loaded).billStack.Count);
            Assert.Contains("提取中", Host.Label(loaded, Rock));
            Assert.Contains("19500", loaded.GetInspectString());

            // The loaded power comp has no net, so one is connected; the first chunk then comes
            // after exactly 500 more runs, finishing the 1000 begun before saving.
            new PowerNet(1000).Connect(Host.PowerComp(loaded));
            Host.Run(499);
            Assert.Null(Host.At(7, 11, "ChunkRock"));
            Host.Run(1);
            Assert.NotNull(Host.At(7, 11, "ChunkRock"));
        }

        [Fact]
        public void DestroyedDrillTakesItsStockAreaCompressorAndSonarWithIt()
        {
            Thing drill = Host.StartGameWithDrill(AllResearch);
            Host.Construct(drill, Silver);
            Host.Click(drill, Uranium);
            Host.Run(1, false);

            // Destroying the drill while the sonar blueprint stands leaves no thing at all, so the
            // stock area, the built compressor and the blueprint go with it.
            drill.Destroy();
            Assert.Empty(Find.ListerThings.AllThings);
        }
    }
}
