using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;
using RimWorld;

namespace Deepdriller
{
    /// <summary>
    /// Deep drilling workbench that runs four extraction lines: rock, metal, silver and uranium.
    /// Each line has its own phase machine, progress counter and pause counter, and its supplies
    /// are refilled through four production bills on this building. The stock area, compressor and
    /// sonar are found by their cells relative to this building, not by reference.
    /// </summary>
    class Building_DeepdrillerMachine : Building_WorkTable
    {
        // Extraction control.
        double extractedQuantityFactor = 1;
        /// <summary>
        /// The order of these values matters. CheckIfExtensionsAreAlive, GetCommands and
        /// PerformUraniumExtractionAction compare phases with "&gt;= stopped" and "&lt; stopped" to
        /// mean "the attached building is finished". So stopped and every later value must stay
        /// after buildingNotConstructed, startingConstruction and constructingBuilding. The rock
        /// and metal lines never use those first three values.
        /// </summary>
        enum ExtractionPhase { buildingNotConstructed, startingConstruction, constructingBuilding, stopped, startingExtraction, waitingForASupply, extracting, deliverPaused }
        ExtractionPhase rockExtractionPhase = ExtractionPhase.stopped;
        /// <summary>
        /// Counted in ticks, because each pause counter grows by one per tick. The line returns to
        /// extracting when the counter equals this value exactly.
        /// </summary>
        const int maxExtractionPauseTime = 60;
        ExtractionPhase metalExtractionPhase = ExtractionPhase.stopped;

        // Thresholds, supplies durability, extracted quantities, stock limits and power needs.
        const int rockExtractionThreshold = 1000;
        /// <summary>
        /// One unit is used per powered extracting tick. A basic head therefore lasts 20000 ticks,
        /// which is 20 rock chunks at one chunk per 1000 ticks.
        /// </summary>
        const int maxBasicDrillHeadDurability = 20000;
        /// <summary>
        /// Power values are negative because a negative powerOutput draws power. PerformStateUpdate
        /// adds the four lines, so with all of them extracting the building asks for -300 - 600 -
        /// 1100 - 1300 = -3300, which the inspect string shows as 3300.
        /// </summary>
        const int maxRockExtractionPowerComsuption = -300;
        const int metalExtractionThreshold = 1500;
        /// <summary>
        /// Shared by metal, silver and uranium, and each running line takes one unit per tick.
        /// Metal running alone gets 45000 / 1500 = 30 deliveries from one head; with all three
        /// running, the head wears by three units per tick.
        /// </summary>
        const int maxAdvancedDrillHeadDurability = 45000;
        /// <summary>
        /// Base amount before extractedQuantityFactor and the random draw in TryToSpawnOre. At a
        /// factor of 1.5 this becomes (int)22.5 = 22.
        /// </summary>
        const int extractedMetalQuantity = 15;
        /// <summary>
        /// Stock limits are checked before the new amount is added, so a pile can pass them by one
        /// delivery: 149 metal plus 21 gives 170.
        /// </summary>
        const int maxMetalInStock = 150;
        const int maxMetalExtractionPowerComsuption = -600;
        const int silverExtractionThreshold = 3000;
        /// <summary>
        /// One pipe unit is used per silver tick, so one pipe gives 60000 / 3000 = 20 silver
        /// deliveries. If silver runs alone, the advanced head runs out after 45000 / 3000 = 15 of
        /// them.
        /// </summary>
        const int maxDrillPipeDurability = 60000;
        const int extractedSilverQuantity = 20;
        const int maxSilverInStock = 500;
        const int maxSilverExtractionPowerComsuption = -1100;
        const int uraniumExtractionThreshold = 5000;
        /// <summary>
        /// One board gives 50000 / 5000 = 10 uranium deliveries.
        /// </summary>
        const int maxIntegratedCircuitsDurability = 50000;
        /// <summary>
        /// With the factor at 1.5, (int)(5 * 1.5) truncates 7.5 to 7.
        /// </summary>
        const int extractedUraniumQuantity = 5;
        const int maxUraniumInStock = 50;
        const int maxUraniumExtractionPowerComsuption = -1300;

        // Extraction state of each resource.
        int rockExtractionProgress;
        int basicDrillHeadDurability;
        int rockExtractionPauseTime;
        int rockExtractionPowerConsumption;
        int metalExtractionProgress;
        int advancedDrillHeadDurability;
        int metalExtractionPauseTime;
        int metalExtractionPowerConsumption;
        ExtractionPhase silverExtractionPhase;
        int silverExtractionProgress;
        int drillPipeRemainingLength;
        int silverExtractionPauseTime;
        int silverExtractionPowerConsumption;
        ExtractionPhase uraniumExtractionPhase;
        int uraniumExtractionProgress;
        int integratedCircuitsDurability;
        int uraniumExtractionPauseTime;
        int uraniumExtractionPowerConsumption;

        // Research state.
        bool mediumStrataExtractionResearchIsComplete;
        bool deepStrataExtractionResearchIsComplete;
        bool deepMineralSonarResearchIsComplete;

        // Components.
        CompGlower glowerComp;
        CompPowerTrader powerComp;

        // Supply bills.
        Bill_Production supplyBasicDrillHeadBill;
        bool supplyBasicDrillHeadIsRequested;
        Bill_Production supplyAdvancedDrillHeadBill;
        bool supplyAdvancedDrillHeadIsRequested;
        Bill_Production supplyDrillPipeBill;
        bool supplyDrillPipeIsRequested;
        Bill_Production supplyIntegratedCircuitsBoardBill;
        bool supplyIntegratedCircuitsBoardIsRequested;

        // Command icons.
        Texture2D rockExtractionEnabledIcon;
        Texture2D rockExtractionDisabledIcon;
        Texture2D metalExtractionEnabledIcon;
        Texture2D metalExtractionDisabledIcon;
        Texture2D compressorStartConstructionIcon;
        Texture2D compressorUnderConstructionIcon;
        Texture2D silverExtractionEnabledIcon;
        Texture2D silverExtractionDisabledIcon;
        Texture2D deepMineralSonarStartConstructionIcon;
        Texture2D deepMineralSonarUnderConstructionIcon;
        Texture2D uraniumExtractionEnabledIcon;
        Texture2D uraniumExtractionDisabledIcon;
        Texture2D deliverOnConveyorBeltEnabledIcon;
        Texture2D deliverOnConveyorBeltDisabledIcon;

        bool buildingIsDestroyed;
        bool gameIsLoadingSavegame;

        // Player position for the attached buildings (for when they are spawn).  I do it like that for one because of some weird bug which causes the position to reset to 0,0,0 after a while, and also to be able to destroy the building properly later on.
        IntVec3 stockAreaPosition = new IntVec3();
        IntVec3 compressorPosition = new IntVec3();
        IntVec3 deepMineralSonarPosition = new IntVec3();

        // OVERRIDE METHODS.
        // These methods override base methods and can be called by external mods.

        // Called at the same time as most of the initialization, so few objects are available at that time.  Initialization must be completed after spawing so that saves can be loaded correctly, hence the awkward doubling up.
        public override void SpawnSetup()
        {
            base.SpawnSetup();

            // Determine the position of the attached buildings based on the mining equipment rotation.
            GetAttachedBuildingsPosition();

            // The stock area won't appear if the mining equipment is destroyed and spawned again (like when the player changes the building rotation).
            SpawnStockArea();

            glowerComp = GetComp<CompGlower>();
            // Lit as soon as the building spawns; nothing here turns it off.
            glowerComp.Lit = true;

            // The power need is 0 when there is no extraction.
            powerComp = GetComp<CompPowerTrader>();
            // PerformStateUpdate overwrites this on every tick with the sum of the four lines.
            powerComp.powerOutput = 0;

            // Make sure all the needed bills are there (this will appear immediately when the building spawn).
            if (!gameIsLoadingSavegame)
            {
                // I just had to use this non-LINQ syntax because r => r.defName == "SupplyBasicDrillHead" didn't work.
                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyBasicDrillHead"; })));
                supplyBasicDrillHeadBill = (Bill_Production) billStack[billStack.Count - 1];

                // Repeating forever with a count of 0 and not suspended is the idle state. A count
                // of 1 is the request signal, and its return to 0 is read by
                // CheckIfBillIsCompleted as the delivery.
                supplyBasicDrillHeadBill.repeatMode = BillRepeatMode.Forever;
                supplyBasicDrillHeadBill.repeatCount = 0;
                supplyBasicDrillHeadBill.suspended = false;

                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyAdvancedDrillHead"; })));
                supplyAdvancedDrillHeadBill = (Bill_Production)billStack[billStack.Count - 1];

                supplyAdvancedDrillHeadBill.repeatMode = BillRepeatMode.Forever;
                supplyAdvancedDrillHeadBill.repeatCount = 0;
                supplyAdvancedDrillHeadBill.suspended = false;

                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyDrillPipe"; })));
                supplyDrillPipeBill = (Bill_Production) billStack[billStack.Count - 1];

                supplyDrillPipeBill.repeatMode = BillRepeatMode.Forever;
                supplyDrillPipeBill.repeatCount = 0;
                supplyDrillPipeBill.suspended = false;

                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyIntegratedCircuitsBoard"; })));
                supplyIntegratedCircuitsBoardBill = (Bill_Production)billStack[billStack.Count - 1];

                supplyIntegratedCircuitsBoardBill.repeatMode = BillRepeatMode.Forever;
                supplyIntegratedCircuitsBoardBill.repeatCount = 0;
                supplyIntegratedCircuitsBoardBill.suspended = false;
            }
            // Get the previous bills if the game is loading a savegame.
            else
            {
                // Bills are matched by recipe defName, so these four names must match the ones
                // used when the bills are created.
                foreach (Bill_Production bill in billStack)
                {
                    if (bill.recipe.defName == "SupplyBasicDrillHead")
                    {
                        supplyBasicDrillHeadBill = bill;
                    }
                    else if (bill.recipe.defName == "SupplyAdvancedDrillHead")
                    {
                        supplyAdvancedDrillHeadBill = bill;
                    }
                    else if (bill.recipe.defName == "SupplyDrillPipe")
                    {
                        supplyDrillPipeBill = bill;
                    }
                    else if (bill.recipe.defName == "SupplyIntegratedCircuitsBoard")
                    {
                        supplyIntegratedCircuitsBoardBill = bill;
                    }
                }
            }

            // Retrieving the icons from memory.
            rockExtractionEnabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_RockExtractionEnabled");
            rockExtractionDisabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_RockExtractionDisabled");
            metalExtractionEnabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_MetalExtractionEnabled");
            metalExtractionDisabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_MetalExtractionDisabled");
            compressorStartConstructionIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_CompressorStartConstruction");
            compressorUnderConstructionIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_CompressorUnderConstruction");
            silverExtractionEnabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_SilverExtractionEnabled");
            silverExtractionDisabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_SilverExtractionDisabled");
            deepMineralSonarStartConstructionIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_DeepMineralSonarStartConstruction");
            deepMineralSonarUnderConstructionIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_DeepMineralSonarUnderConstruction");
            uraniumExtractionEnabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_UraniumExtractionEnabled");
            uraniumExtractionDisabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_UraniumExtractionDisabled");
            deliverOnConveyorBeltEnabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_DeliverOnConveyorBeltEnabled");
            deliverOnConveyorBeltDisabledIcon = ContentFinder<Texture2D>.Get("Ui/Commands/CommandButton_DeliverOnConveyorBeltDisabled");
        }

        // Called after the game is loaded to initialize the position of the attached buildings.
        public void GetAttachedBuildingsPosition()
        {
            stockAreaPosition = new IntVec3(Position.x, 0, Position.z);
            compressorPosition = new IntVec3(Position.x, 0, Position.z);
            deepMineralSonarPosition = new IntVec3(Position.x, 0, Position.z);

            // The other rotations use the north offsets turned: east takes (z, -x), south (-x, -z)
            // and west (-z, x) of each north offset. Take a machine at (10, 0, 10) facing north:
            // its stock area is at (7, 0, 10), its compressor at (9, 0, 12) and its sonar at (11,
            // 0, 9). The stock cell offsets in TryToSpawnOre follow the same rule, so change both
            // together.
            if (Rotation == IntRot.north)
            {
                stockAreaPosition += new IntVec3(-3, 0, 0);
                compressorPosition += new IntVec3(-1, 0, 2);
                deepMineralSonarPosition += new IntVec3(1, 0, -1);
            }
            else if (Rotation == IntRot.east)
            {
                stockAreaPosition += new IntVec3(0, 0, 3);
                compressorPosition += new IntVec3(2, 0, 1);
                deepMineralSonarPosition += new IntVec3(-1, 0, -1);
            }
            else if (Rotation == IntRot.south)
            {
                stockAreaPosition += new IntVec3(3, 0, 0);
                compressorPosition += new IntVec3(1, 0, -2);
                deepMineralSonarPosition += new IntVec3(-1, 0, 1);
            }
            else
            {
                stockAreaPosition += new IntVec3(0, 0, -3);
                compressorPosition += new IntVec3(-2, 0, -1);
                deepMineralSonarPosition += new IntVec3(1, 0, 1);
            }
        }
        
        // Called after all the buildings are spawned to add the stock area and the integrated loaders.
        public void SpawnStockArea()
        {
            Thing StockArea = ThingMaker.MakeThing(ThingDef.Named("DeepdrillerStockArea"));
            GenSpawn.Spawn(StockArea, stockAreaPosition, Rotation);
        }

        public override void ExposeData()
        {
            base.ExposeData();

            // Tells SpawnSetup to pick up the existing bills from billStack instead of adding a
            // second set of four. When a save is loaded, ExposeData runs before SpawnSetup.
            // Nothing here sets the flag back to false.
            gameIsLoadingSavegame = true;

            // Save keys must stay as written. If one changes, older saves load the default given
            // here for that value.
            Scribe_Values.LookValue(ref extractedQuantityFactor, "extractedQuantityFactor", 1);

            // The ore extraction data are saved on the drilling machine because internally, buildings are managed progressively (the saving doesn't occur while the Tick method is executed).  Thus it would leed to flaws in progress while saving the game, such as describing the building as extracting or deliver paused while the extraction was not properly registered in the save data.
            Scribe_Values.LookValue(ref rockExtractionPhase, "rockExtractionPhase", ExtractionPhase.stopped);
            Scribe_Values.LookValue(ref rockExtractionProgress, "rockExtractionProgress", 0);
            Scribe_Values.LookValue(ref basicDrillHeadDurability, "basicDrillHeadDurability", 0);
            // Pause counters are saved, so a save loaded mid-pause resumes the count where it was.
            Scribe_Values.LookValue(ref rockExtractionPauseTime, "rockExtractionPauseTime", 0);
            Scribe_Values.LookValue(ref rockExtractionPowerConsumption, "rockExtractionPowerConsumption", 0);

            Scribe_Values.LookValue(ref metalExtractionPhase, "metalExtractionPhase", ExtractionPhase.stopped);
            Scribe_Values.LookValue(ref metalExtractionProgress, "metalExtractionProgress", 0);
            Scribe_Values.LookValue(ref advancedDrillHeadDurability, "advancedDrillHeadDurability", 0);
            Scribe_Values.LookValue(ref metalExtractionPauseTime, "metalExtractionPauseTime", 0);
            Scribe_Values.LookValue(ref metalExtractionPowerConsumption, "metalExtractionPowerConsumption", 0);

            // Silver and uranium default to buildingNotConstructed because each needs its attached
            // building first. Rock and metal default to stopped.
            Scribe_Values.LookValue(ref silverExtractionPhase, "silverExtractionPhase", ExtractionPhase.buildingNotConstructed);
            Scribe_Values.LookValue(ref silverExtractionProgress, "silverExtractionProgress", 0);
            Scribe_Values.LookValue(ref drillPipeRemainingLength, "drillPipeRemainingLength", 0);
            Scribe_Values.LookValue(ref silverExtractionPauseTime, "silverExtractionPauseTime", 0);
            Scribe_Values.LookValue(ref silverExtractionPowerConsumption, "silverExtractionPowerConsumption", 0);

            Scribe_Values.LookValue(ref uraniumExtractionPhase, "uraniumExtractionPhase", ExtractionPhase.buildingNotConstructed);
            Scribe_Values.LookValue(ref uraniumExtractionProgress, "uraniumExtractionProgress", 0);
            Scribe_Values.LookValue(ref integratedCircuitsDurability, "integratedCircuitsDurability", 0);
            Scribe_Values.LookValue(ref uraniumExtractionPauseTime, "uraniumExtractionPauseTime", 0);
            Scribe_Values.LookValue(ref uraniumExtractionPowerConsumption, "uraniumExtractionPowerConsumption", 0);

            Scribe_Values.LookValue(ref supplyBasicDrillHeadIsRequested, "supplyBasicDrillHeadIsRequested", false);
            Scribe_Values.LookValue(ref supplyAdvancedDrillHeadIsRequested, "supplyAdvancedDrillHeadIsRequested", false);
            Scribe_Values.LookValue(ref supplyDrillPipeIsRequested, "supplyDrillPipeIsRequested", false);
            Scribe_Values.LookValue(ref supplyIntegratedCircuitsBoardIsRequested, "supplyIntegratedCircuitsBoardIsRequested", false);

            // This key differs from the field name. Keep it as it is so saves that already hold it
            // still restore the setting.
            Scribe_Values.LookValue(ref deliverOnConveyorBeltIsEnabled, "connectionToConveyorBeltIsEnabled", false);

            // Note: there is no need to save the position of the attached buildings, as thanks to their relative positions, they can always be retrieved from that of the main drilling machine.
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // Set first, so that Tick, which can still be called after Destroy, returns before
            // touching the attached buildings or the bills.
            buildingIsDestroyed = true;

            // Searches the current attached stock area and destroys it.
            Thing StockArea = Find.ThingGrid.ThingAt(stockAreaPosition, ThingDef.Named("DeepdrillerStockArea"));
            if (StockArea != null)
            {
                StockArea.Destroy(mode);
            }

            // Searches the attached compressor and destroys it (including potential blueprint and frame).
            Thing Compressor = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor").blueprintDef);
            // Looks for the blueprint, then the frame, then the finished compressor, and destroys
            // the first one found. The construction phases use the same three-step lookup to tell
            // whether construction was abandoned.
            if (Compressor == null)
            {
                Compressor = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor").frameDef);
            }
            if (Compressor == null)
            {
                Compressor = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor"));
            }
            if (Compressor != null)
            {
                Compressor.Destroy(mode);
            }

            // Searches the attached deep mineral sonar and destroys it (including potential blueprint and frame).
            Thing DeepMineralSonar = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar").blueprintDef);
            if (DeepMineralSonar == null)
            {
                DeepMineralSonar = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar").frameDef);
            }
            if (DeepMineralSonar == null)
            {
                DeepMineralSonar = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar"));
            }
            if (DeepMineralSonar != null)
            {
                DeepMineralSonar.Destroy(mode);
            }

            // Destroys the mining equipment.
            base.Destroy(mode);
        }

        // The building's state is updated each method call.  I would have preferred to increment the progress smoothly, but because the user can edit the game speed, it would face the issue that a 0.5 progress step would have used a lot of power and not gave anything, while a 10 progress step for a faster game speed would have given a lot of ore because using a power that was too small.
        public override void Tick()
        {
            // Since Tick() is inherited from a base class, it will be called while the building is destroyed.  I suspect there might be other cases of that, which is why I didn't do this in Destroy().
            if (buildingIsDestroyed)
            {
                return;
            }

            // The destroyed check comes before base.Tick, so nothing else runs once Destroy has
            // started.
            base.Tick();

            // Once the sonar is researched, there's no need to check for the researches anymore, as they can't be undone.
            if (!deepMineralSonarResearchIsComplete)
            {
                // Each flag only goes from false to true. Finishing the sonar research also raises
                // extractedQuantityFactor to 1.5. The factor is saved; the three flags are not,
                // and they are read again from the research manager on the first tick after
                // loading.
                PerformResearchCompletedCheck();
            }

            // The next bill is added after completing one, as this is the only way to prevent the player from deleting bills that he should not delete.
            CheckIfBillIsCompleted();

            // If an attached building has been destroyed (will be processed once by removing all extraction capability that needed it), mark the expected extraction phase (if the previous conditions were met) to stopped (and prevent new changes in properties such as the power need if the building is destroyed).
            CheckIfExtensionsAreAlive();

            // For each resource extraction task, performs state changes if there are any.
            PerformStateUpdate();
        }

        private void PerformResearchCompletedCheck()
        {
            if (!mediumStrataExtractionResearchIsComplete)
            {
                if (Find.ResearchManager.IsFinished(ResearchProjectDef.Named("DeepdrillerMediumStrataExtraction")))
                {
                    mediumStrataExtractionResearchIsComplete = true;
                }
            }
            if (!deepStrataExtractionResearchIsComplete)
            {
                if (Find.ResearchManager.IsFinished(ResearchProjectDef.Named("DeepdrillerDeepStrataExtraction")))
                {
                    deepStrataExtractionResearchIsComplete = true;
                }
            }
            if (!deepMineralSonarResearchIsComplete)
            {
                if (Find.ResearchManager.IsFinished(ResearchProjectDef.Named("DeepdrillerDeepMineralSonar")))
                {
                    deepMineralSonarResearchIsComplete = true;
                    extractedQuantityFactor = 1.5;
                }
            }
        }

        /// <summary>
        /// Must run before PerformStateUpdate in the same tick. A request counts as fulfilled when
        /// the bill's repeatCount is back to 0 while the request flag is still set. Each
        /// waitingForASupply phase writes repeatCount = 1 on every tick its supply is still empty.
        /// If the state update ran first, it would overwrite the 0 and the refill would never be
        /// seen. Running first also lets the waiting phase see the new durability and switch to
        /// extracting within the same tick.
        /// </summary>
        private void CheckIfBillIsCompleted()
        {
            // If we requested a supply and the bill hasn't been auto-suspended, we know it's because the supply is complete.
            if (supplyBasicDrillHeadIsRequested && supplyBasicDrillHeadBill.repeatCount == 0)
            {
                basicDrillHeadDurability = maxBasicDrillHeadDurability;
                supplyBasicDrillHeadIsRequested = false;
            }
            // Prevents the bill from being suspended without request from the building.
            else if (!supplyBasicDrillHeadIsRequested)
            {
                // While nothing is requested, the count is forced back to 0 on every tick, so any
                // count set on this bill by the player is undone right away.
                supplyBasicDrillHeadBill.repeatCount = 0;
            }

            // Proceed to the next step only if the needed previous one is complete.
            if (mediumStrataExtractionResearchIsComplete)
            {
                if (supplyAdvancedDrillHeadIsRequested && supplyAdvancedDrillHeadBill.repeatCount == 0)
                {
                    advancedDrillHeadDurability = maxAdvancedDrillHeadDurability;
                    supplyAdvancedDrillHeadIsRequested = false;
                }
                else if (!supplyAdvancedDrillHeadIsRequested)
                {
                    supplyAdvancedDrillHeadBill.repeatCount = 0;
                }
            }

            // Proceed to the next step only if the needed building is still here (otherwise this causes a bug by adding the bill back on the drilling machine).
            Thing Compressor = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor"));
            if (Compressor != null)
            {
                if (supplyDrillPipeIsRequested && supplyDrillPipeBill.repeatCount == 0)
                {
                    drillPipeRemainingLength = maxDrillPipeDurability;
                    supplyDrillPipeIsRequested = false;
                }
                else if (!supplyDrillPipeIsRequested)
                {
                    supplyDrillPipeBill.repeatCount = 0;
                }
            }

            // Proceed to the next step only if the needed building is still here (otherwise this causes a bug by adding the bill back on the drilling machine).
            Thing DeepMineralSonar = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar"));
            // Beyond needing the sonar, the board bill is left alone while its field is null.
            if (DeepMineralSonar != null && supplyIntegratedCircuitsBoardBill != null)
            {
                if (supplyIntegratedCircuitsBoardIsRequested && supplyIntegratedCircuitsBoardBill.repeatCount == 0)
                {
                    integratedCircuitsDurability = maxIntegratedCircuitsDurability;
                    supplyIntegratedCircuitsBoardIsRequested = false;
                }
                else if (!supplyIntegratedCircuitsBoardIsRequested)
                {
                    supplyIntegratedCircuitsBoardBill.repeatCount = 0;
                }
            }
        }
        
        private void CheckIfExtensionsAreAlive()
        {
            Thing Compressor = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor"));
            // A phase of stopped or later means the compressor was finished. If it is now missing,
            // silver goes back to needing one. Uranium also needs the compressor, so it is
            // stopped, but it is not reset to buildingNotConstructed because its sonar may still
            // stand.
            if (silverExtractionPhase >= ExtractionPhase.stopped && Compressor == null)
            {
                RequestStopSupplyingAdvancedDrillHead("SilverExtraction");
                RequestStopSupplyingDrillPipe("SilverExtraction");
                silverExtractionPhase = ExtractionPhase.buildingNotConstructed;

                // Uranium extraction needs the compressor, so it is stopped.
                if (uraniumExtractionPhase >= ExtractionPhase.stopped)
                {
                    uraniumExtractionPhase = ExtractionPhase.stopped;
                }
            }

            Thing DeepMineralSonar = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar"));
            // Checked after the compressor block, so a uranium line stopped there is still reset
            // to buildingNotConstructed when the sonar is gone as well.
            if (uraniumExtractionPhase >= ExtractionPhase.stopped && DeepMineralSonar == null)
            {
                RequestStopSupplyingAdvancedDrillHead("UraniumExtraction");
                RequestStopSupplyingDrillPipe("UraniumExtraction");
                RequestStopSupplyingIntegratedCircuitsBoard("UraniumExtraction");
                uraniumExtractionPhase = ExtractionPhase.buildingNotConstructed;
            }
        }
        
        /// <summary>
        /// The four lines are updated in a fixed order: rock, metal, silver, uranium. Metal, silver
        /// and uranium draw on the same advanced head. When it has one unit left, the earlier line
        /// takes it and the later ones see 0 and move to waitingForASupply.
        /// </summary>
        private void PerformStateUpdate()
        {
            UpdateRockExtractionState();
            UpdateMetalExtractionState();
            UpdateSilverExtractionState();
            UpdateUraniumExtractionState();

            // Computing the total power suppplied.
            powerComp.powerOutput = (rockExtractionPowerConsumption + metalExtractionPowerConsumption + silverExtractionPowerConsumption + uraniumExtractionPowerConsumption);
        }

        private void UpdateRockExtractionState()
        {
            // Possible phases: stopped -> startingExtraction -> extracting -> waitingForASupply <-
            //                                        \ª /
            //                                      pausingExtraction
            switch (rockExtractionPhase)
            {
                // Phase 1: the extraction is stopped.  Note that this case is only targeted when the extraction isn't buggy, when it is buggy (because of some unprocessed exception due to unhandled power failure), then the extraction can never stop (except when the bills for the drill head are processd), hence the generic behavior each other time this method is called.
                case ExtractionPhase.stopped:
                    rockExtractionPowerConsumption = 0;
                    RequestStopSupplyingBasicDrillHead("RockExtraction");
                    break;

                // Phase 2: reached only once after.
                case ExtractionPhase.startingExtraction:
                    rockExtractionPowerConsumption = 0;
                    if (basicDrillHeadDurability > 0)
                    {
                        rockExtractionPhase = ExtractionPhase.extracting;
                    }
                    else
                    {
                        rockExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 3.1: reached each time after the extraction is stopped because of an empty drill head.
                case ExtractionPhase.waitingForASupply:
                    rockExtractionPowerConsumption = 0;
                    // This condition looks for a resupply since Phase 3.1.1.
                    if (basicDrillHeadDurability > 0)
                    {
                        rockExtractionPhase = ExtractionPhase.extracting;
                    }
                    // Phase 3.1.1: the extraction need to be resupplied by a new drill head.
                    else
                    {
                        // Rewritten on every tick while the head is empty. CheckIfBillIsCompleted
                        // reads the count falling back to 0 as the delivery of a new head.
                        supplyBasicDrillHeadBill.repeatCount = 1;
                        supplyBasicDrillHeadIsRequested = true;
                    }
                    break;

                // Phase 3.2: extraction is performed.
                case ExtractionPhase.extracting:
                    rockExtractionPowerConsumption = maxRockExtractionPowerComsuption;
                    // With the power off, the line still reports its full draw but neither wears
                    // its supplies nor advances its progress.
                    if (basicDrillHeadDurability > 0 && powerComp.PowerOn == true)
                    {
                        // Phase 3.2.1: decrease the durability of the drill head each time the extraction is performed.
                        basicDrillHeadDurability -= 1;

                        rockExtractionProgress += 1;
                        if (rockExtractionProgress >= rockExtractionThreshold)
                        {
                            rockExtractionProgress = 0;
                            TryToSpawnOre("ChunkRock", 1, 1);
                        }
                    }
                    // If all drill heads are consumed, restart wait for a resupply.
                    if (basicDrillHeadDurability == 0)
                    {
                        rockExtractionPowerConsumption = 0;
                        rockExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 3.3: extraction is stopped because of a full storage.  When storage isn't full, this phase occurs repeteadly until the stop time reaches the maximum, to give the player time to change the storage setting if he wishes to, otherwise it just resumes as if it was never stopped (this will result in an error message for the remaining time when the extraction was most recently paused).
                case ExtractionPhase.deliverPaused:
                    rockExtractionPowerConsumption = 0;
                    rockExtractionPauseTime += 1;
                    // The counter is reset to 0 before leaving the pause, so each pause counts
                    // again from 0 up to 60.
                    if (rockExtractionPauseTime == maxExtractionPauseTime)
                    {
                        rockExtractionPauseTime = 0;
                        rockExtractionPhase = ExtractionPhase.extracting;
                    }
                    break;
            }
        }

        private void UpdateMetalExtractionState()
        {
            // Possible phases: stopped -> startingExtraction -> extracting -> waitingForASupply <-
            //                                        \ª /
            //                                      pausingExtraction
            switch (metalExtractionPhase)
            {
                // Phase 1: the extraction is stopped.  Note that this case is only targeted when the extraction isn't buggy, when it is buggy (because of some unprocessed exception due to unhandled power failure), then the extraction can never stop (except when the bills for the drill head are processd), hence the generic behavior each other time this method is called.
                case ExtractionPhase.stopped:
                    metalExtractionPowerConsumption = 0;
                    RequestStopSupplyingAdvancedDrillHead("MetalExtraction");
                    break;

                // Phase 2: reached only once after.
                case ExtractionPhase.startingExtraction:
                    metalExtractionPowerConsumption = 0;
                    if (advancedDrillHeadDurability > 0)
                    {
                        metalExtractionPhase = ExtractionPhase.extracting;
                    }
                    else
                    {
                        metalExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 3.1: reached each time after the extraction is stopped because of an empty drill head.
                case ExtractionPhase.waitingForASupply:
                    metalExtractionPowerConsumption = 0;
                    // This condition looks for a resupply since Phase 3.1.1.
                    if (advancedDrillHeadDurability > 0)
                    {
                        metalExtractionPhase = ExtractionPhase.extracting;
                    }
                    // Phase 3.1.1: the extraction need to be resupplied by a new drill head.
                    else
                    {
                        supplyAdvancedDrillHeadBill.repeatCount = 1;
                        supplyAdvancedDrillHeadIsRequested = true;
                    }
                    break;

                // Phase 3.2: extraction is performed.
                case ExtractionPhase.extracting:
                    metalExtractionPowerConsumption = maxMetalExtractionPowerComsuption;
                    if (advancedDrillHeadDurability > 0 && powerComp.PowerOn == true)
                    {
                        // Phase 3.2.1: decrease the durability of the drill head each time the extraction is performed.
                        advancedDrillHeadDurability -= 1;

                        metalExtractionProgress += 1;
                        if (metalExtractionProgress >= metalExtractionThreshold)
                        {
                            metalExtractionProgress = 0;
                            TryToSpawnOre("Metal", (int)(extractedMetalQuantity * extractedQuantityFactor), maxMetalInStock);
                        }
                    }
                    // If all drill heads are consumed, restart wait for a resupply.
                    if (advancedDrillHeadDurability == 0)
                    {
                        metalExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 3.3: extraction is stopped because of a full storage.  When storage isn't full, this phase occurs repeteadly until the stop time reaches the maximum, to give the player time to change the storage setting if he wishes to, otherwise it just resumes as if it was never stopped (this will result in an error message for the remaining time when the extraction was most recently paused).
                case ExtractionPhase.deliverPaused:
                    metalExtractionPowerConsumption = 0;
                    metalExtractionPauseTime += 1;
                    if (metalExtractionPauseTime == maxExtractionPauseTime)
                    {
                        metalExtractionPauseTime = 0;
                        metalExtractionPhase = ExtractionPhase.extracting;
                    }
                    break;
            }
        }

        private void UpdateSilverExtractionState()
        {
            // Possible phases: buildingNotConstructed -> startingConstruction -> constructingBuilding -> stopped -> startingExtraction -> extracting -> waitingForASupply <-
            //                            \ª /                                                          \ª /                                                   \ª /
            //                          dismantleBuilding                                               pausingExtraction                                        0 restock
            switch (silverExtractionPhase)
            {
                // Phase 1: the building isn't constructed.
                case ExtractionPhase.buildingNotConstructed:
                    silverExtractionPowerConsumption = 0;
                    break;

                // Phase 2: reached only once after.
                case ExtractionPhase.startingConstruction:
                    silverExtractionPowerConsumption = 0;

                    // Spawning the compressor ghost on the minable.
                    Thing NewCompressor = ThingMaker.MakeThing(ThingDef.Named("DeepdrillerCompressor").blueprintDef);
                    GenSpawn.Spawn(NewCompressor, compressorPosition, Rotation);

                    // Set ownership to the player.
                    NewCompressor.SetFactionDirect(Faction.OfColony);
                    // Leaves startingConstruction within the same call, so each click places one
                    // blueprint.
                    silverExtractionPhase = ExtractionPhase.constructingBuilding;
                    break;

                // Phase 3: waiting for the building to be finished.
                case ExtractionPhase.constructingBuilding:
                    silverExtractionPowerConsumption = 0;

                    // If the building is finished, change the extraction state.
                    Thing CompressorAfterCompletion = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor"));
                    if (CompressorAfterCompletion != null)
                    {
                        // Set ownership to the player.
                        CompressorAfterCompletion.SetFactionDirect(Faction.OfColony);
                        silverExtractionPhase = ExtractionPhase.stopped;
                    }
                    else
                    {
                        // If the building ghost is destroyed, restart the whole cycle.
                        Thing Blueprint = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor").blueprintDef);
                        // Construction only counts as abandoned when no blueprint, frame or
                        // finished compressor is at the cell. While a frame stands, the phase
                        // stays in constructingBuilding.
                        if (Blueprint == null)
                        {
                            Thing Frame = Find.ThingGrid.ThingAt(compressorPosition, ThingDef.Named("DeepdrillerCompressor").frameDef);
                            if (Frame == null)
                            {
                                silverExtractionPhase = ExtractionPhase.buildingNotConstructed;
                            }
                        }
                    }
                    break;

                // Phase 4: the extraction is stopped.
                case ExtractionPhase.stopped:
                    silverExtractionPowerConsumption = 0;
                    RequestStopSupplyingAdvancedDrillHead("SilverExtraction");
                    RequestStopSupplyingDrillPipe("SilverExtraction");
                    break;

                // Phase 5: reached only once after.
                case ExtractionPhase.startingExtraction:
                    silverExtractionPowerConsumption = 0;
                    if (advancedDrillHeadDurability > 0 && drillPipeRemainingLength > 0)
                    {
                        silverExtractionPhase = ExtractionPhase.extracting;
                    }
                    else
                    {
                        silverExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 6.1: reached each time after the extraction is stopped because of an empty drill head.
                case ExtractionPhase.waitingForASupply:
                    silverExtractionPowerConsumption = 0;
                    // This condition looks for a resupply since Phase 6.1.1.
                    if (advancedDrillHeadDurability > 0 && drillPipeRemainingLength > 0)
                    {
                        silverExtractionPhase = ExtractionPhase.extracting;
                    }
                    // Phase 6.1.1.*1: the extraction need to be resupplied by a new drill head ...
                    else
                    {
                        // Only the supplies that are actually empty are requested, so a pipe with
                        // length left is not replaced just because the head ran out.
                        if (advancedDrillHeadDurability == 0)
                        {
                            supplyAdvancedDrillHeadBill.repeatCount = 1;
                            supplyAdvancedDrillHeadIsRequested = true;
                        }
                        // ... *2: ... and / or by a new drill pipe section.
                        if (drillPipeRemainingLength == 0)
                        {
                            supplyDrillPipeBill.repeatCount = 1;
                            supplyDrillPipeIsRequested = true;
                        }
                    }
                    break;

                // Phase 6.2: extraction is performed.
                case ExtractionPhase.extracting:
                    silverExtractionPowerConsumption = maxSilverExtractionPowerComsuption;
                    if (advancedDrillHeadDurability > 0 && drillPipeRemainingLength > 0 && powerComp.PowerOn == true)
                    {
                        // Phase 6.2.1.1: decrease the durability of the drill head and drill pipe each time the extraction is performed.
                        advancedDrillHeadDurability -= 1;
                        drillPipeRemainingLength -= 1;

                        silverExtractionProgress += 1;
                        if (silverExtractionProgress >= silverExtractionThreshold)
                        {
                            silverExtractionProgress = 0;
                            TryToSpawnOre("Silver", (int)(extractedSilverQuantity * extractedQuantityFactor), maxSilverInStock);
                        }
                    }
                    // If alll the resources are consumed, restart wait for a resupply.
                    if (advancedDrillHeadDurability == 0 || drillPipeRemainingLength == 0)
                    {
                        silverExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 6.3: extraction is stopped because of a full storage.  When storage isn't full, this phase occurs repeteadly until the stop time reaches the maximum, to give the player time to change the storage setting if he wishes to, otherwise it just resumes as if it was never stopped (this will result in an error message for the remaining time when the extraction was most recently paused).
                case ExtractionPhase.deliverPaused:
                    silverExtractionPowerConsumption = 0;
                    silverExtractionPauseTime += 1;
                    if (silverExtractionPauseTime == maxExtractionPauseTime)
                    {
                        silverExtractionPauseTime = 0;
                        silverExtractionPhase = ExtractionPhase.extracting;
                    }
                    break;
            }
        }

        private void UpdateUraniumExtractionState()
        {
            // Possible phases: buildingNotConstructed -> startingConstruction -> constructingBuilding -> stopped -> startingExtraction -> extracting -> waitingForASupply <-
            //                            \ª /                                                          \ª /                                                   \ª /
            //                          dismantleBuilding                                               pausingExtraction                                        0 restock
            switch (uraniumExtractionPhase)
            {
                // Phase 1: the building isn't constructed.
                case ExtractionPhase.buildingNotConstructed:
                    uraniumExtractionPowerConsumption = 0;
                    break;
                
                // Phase 2: reached only once after.
                case ExtractionPhase.startingConstruction:
                    uraniumExtractionPowerConsumption = 0;

                    // Spawning the deep mineral sonar ghost on the minable.
                    Thing NewDeepMineralSonar = ThingMaker.MakeThing(ThingDef.Named("DeepdrillerDeepMineralSonar").blueprintDef);
                    GenSpawn.Spawn(NewDeepMineralSonar, deepMineralSonarPosition, Rotation);

                    // Set ownership to the player.
                    NewDeepMineralSonar.SetFactionDirect(Faction.OfColony);
                    // Leaves startingConstruction within the same call, so each click places one
                    // blueprint.
                    uraniumExtractionPhase = ExtractionPhase.constructingBuilding;
                    break;

                // Phase 3: waiting for the building to be finished.
                case ExtractionPhase.constructingBuilding:
                    uraniumExtractionPowerConsumption = 0;

                    // If the building is finished, change the extraction state.
                    Thing DeepMineralSonarAfterCompletion = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar"));
                    if (DeepMineralSonarAfterCompletion != null)
                    {
                        // Set ownership to the player.
                        DeepMineralSonarAfterCompletion.SetFactionDirect(Faction.OfColony);
                        uraniumExtractionPhase = ExtractionPhase.stopped;
                    }
                    else
                    {
                        // If the building ghost is destroyed, restart the whole cycle.
                        Thing Blueprint = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar").blueprintDef);
                        // Same rule as for the compressor: the phase only returns to
                        // buildingNotConstructed when no blueprint, frame or finished sonar
                        // remains.
                        if (Blueprint == null)
                        {
                            Thing Frame = Find.ThingGrid.ThingAt(deepMineralSonarPosition, ThingDef.Named("DeepdrillerDeepMineralSonar").frameDef);
                            if (Frame == null)
                            {
                                uraniumExtractionPhase = ExtractionPhase.buildingNotConstructed;
                            }
                        }
                    }
                    break;

                // Phase 4: the extraction is stopped.
                case ExtractionPhase.stopped:
                    uraniumExtractionPowerConsumption = 0;
                    RequestStopSupplyingAdvancedDrillHead("UraniumExtraction");
                    RequestStopSupplyingDrillPipe("UraniumExtraction");
                    RequestStopSupplyingIntegratedCircuitsBoard("UraniumExtraction");
                    break;

                // Phase 5: reached only once after.
                case ExtractionPhase.startingExtraction:
                    uraniumExtractionPowerConsumption = 0;
                    if (advancedDrillHeadDurability > 0 && drillPipeRemainingLength > 0 && integratedCircuitsDurability > 0)
                    {
                        uraniumExtractionPhase = ExtractionPhase.extracting;
                    }
                    else
                    {
                        uraniumExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 6.1: reached each time after the extraction is stopped because of an empty drill head.
                case ExtractionPhase.waitingForASupply:
                    uraniumExtractionPowerConsumption = 0;
                    // This condition looks for a resupply since Phase 6.1.1.*3.
                    if (advancedDrillHeadDurability > 0 && drillPipeRemainingLength > 0 && integratedCircuitsDurability > 0)
                    {
                        uraniumExtractionPhase = ExtractionPhase.extracting;
                    }
                    // Phase 6.1.1.*1: the extraction need to be resupplied by a new drill head ...
                    else
                    {
                        // Only the empty supplies among the three are requested.
                        if (advancedDrillHeadDurability == 0)
                        {
                            supplyAdvancedDrillHeadBill.repeatCount = 1;
                            supplyAdvancedDrillHeadIsRequested = true;
                        }
                        // ... *2: ... and / or by a new drill pipe section ...
                        if (drillPipeRemainingLength == 0)
                        {
                            supplyDrillPipeBill.repeatCount = 1;
                            supplyDrillPipeIsRequested = true;
                        }
                        // ... *3: ... and / or by an integrated circuits board.
                        if (integratedCircuitsDurability == 0)
                        {
                            supplyIntegratedCircuitsBoardBill.repeatCount = 1;
                            supplyIntegratedCircuitsBoardIsRequested = true;
                        }
                    }
                    break;

                // Phase 6.2: extraction is performed.
                case ExtractionPhase.extracting:
                    uraniumExtractionPowerConsumption = maxUraniumExtractionPowerComsuption;
                    if (advancedDrillHeadDurability > 0 && drillPipeRemainingLength > 0 && integratedCircuitsDurability > 0 && powerComp.PowerOn == true)
                    {
                        // Phase 6.2.1.1: decrease the durability of the drill head, drill pipe and integrated circuits board each time the extraction is performed.
                        advancedDrillHeadDurability -= 1;
                        drillPipeRemainingLength -= 1;
                        integratedCircuitsDurability -= 1;

                        uraniumExtractionProgress += 1;
                        if (uraniumExtractionProgress >= uraniumExtractionThreshold)
                        {
                            uraniumExtractionProgress = 0;
                            TryToSpawnOre("Uranium", (int)(extractedUraniumQuantity * extractedQuantityFactor), maxUraniumInStock);
                        }
                    }
                    // If alll the resources are consumed, restart wait for a resupply.
                    if (advancedDrillHeadDurability == 0 || drillPipeRemainingLength == 0 || integratedCircuitsDurability == 0)
                    {
                        uraniumExtractionPhase = ExtractionPhase.waitingForASupply;
                    }
                    break;

                // Phase 6.3: extraction is stopped because of a full storage.  When storage isn't full, this phase occurs repeteadly until the stop time reaches the maximum, to give the player time to change the storage setting if he wishes to, otherwise it just resumes as if it was never stopped (this will result in an error message for the remaining time when the extraction was most recently paused).
                case ExtractionPhase.deliverPaused:
                    uraniumExtractionPowerConsumption = 0;
                    uraniumExtractionPauseTime += 1;
                    if (uraniumExtractionPauseTime == maxExtractionPauseTime)
                    {
                        uraniumExtractionPauseTime = 0;
                        uraniumExtractionPhase = ExtractionPhase.extracting;
                    }
                    break;
            }
        }

        private bool deliverOnConveyorBeltIsEnabled = false;

        private void TryToSpawnOre(string oreName, int quantityToSpawn, int maxQuantityInStockArea)
        {
            // Positioning the ore pile at a specific stock area cell, depending on the rotation of the building.
            IntVec3 spawnPosition1stStockArea = stockAreaPosition;
            IntVec3 spawnPosition2ndStockArea = stockAreaPosition;
            IntVec3 spawnPosition3rdStockArea = stockAreaPosition;
            IntVec3 spawnPosition4thStockArea = stockAreaPosition;
            IntVec3 spawnPosition5thStockArea = stockAreaPosition;
            IntVec3 spawnPositionRockLoader = stockAreaPosition;
            IntVec3 spawnPositionOreLoader = stockAreaPosition;
            IntVec3 spawnPosition6thStockArea = stockAreaPosition;
            // Same turning rule as GetAttachedBuildingsPosition: east is (z, -x), south (-x, -z)
            // and west (-z, x) of the north offset. The sixth cell gets no offset, so uranium
            // lands on the stock area's own cell.
            if (Rotation == IntRot.north)
            {
                spawnPosition1stStockArea += new IntVec3(0, 0, 1);
                spawnPosition2ndStockArea += new IntVec3(0, 0, 2);
                spawnPosition3rdStockArea += new IntVec3(1, 0, 2);
                spawnPosition4thStockArea += new IntVec3(0, 0, -1);
                spawnPosition5thStockArea += new IntVec3(1, 0, -1);
                spawnPositionRockLoader += new IntVec3(-1, 0, 0);
                spawnPositionOreLoader += new IntVec3(-1, 0, 1);
            }
            else if (Rotation == IntRot.east)
            {
                spawnPosition1stStockArea += new IntVec3(1, 0, 0);
                spawnPosition2ndStockArea += new IntVec3(2, 0, 0);
                spawnPosition3rdStockArea += new IntVec3(2, 0, -1);
                spawnPosition4thStockArea += new IntVec3(-1, 0, 0);
                spawnPosition5thStockArea += new IntVec3(-1, 0, -1);
                spawnPositionRockLoader += new IntVec3(0, 0, 1);
                spawnPositionOreLoader += new IntVec3(1, 0, 1);
            }
            else if (Rotation == IntRot.south)
            {
                spawnPosition1stStockArea += new IntVec3(0, 0, -1);
                spawnPosition2ndStockArea += new IntVec3(0, 0, -2);
                spawnPosition3rdStockArea += new IntVec3(-1, 0, -2);
                spawnPosition4thStockArea += new IntVec3(0, 0, 1);
                spawnPosition5thStockArea += new IntVec3(-1, 0, 1);
                spawnPositionRockLoader += new IntVec3(1, 0, 0);
                spawnPositionOreLoader += new IntVec3(1, 0, -1);
            }
            else
            {
                spawnPosition1stStockArea += new IntVec3(-1, 0, 0);
                spawnPosition2ndStockArea += new IntVec3(-2, 0, 0);
                spawnPosition3rdStockArea += new IntVec3(-2, 0, 1);
                spawnPosition4thStockArea += new IntVec3(1, 0, 0);
                spawnPosition5thStockArea += new IntVec3(1, 0, 1);
                spawnPositionRockLoader += new IntVec3(0, 0, -1);
                spawnPositionOreLoader += new IntVec3(-1, 0, -1);
            }

            // The player can choose to place conveyor belts or to use the integrated ones (off by default).
            int randomQuantityToSpawn = (new System.Random()).Next(quantityToSpawn / 2, quantityToSpawn);
            if (deliverOnConveyorBeltIsEnabled)
            {
                // For every ore, rock included, the rock loader cell is tried first and the ore
                // loader cell second. The extraction pauses only when both refuse.
                bool spawnIsPossibleOnConveyorLoader = TryToSpawnOreOnConveyorBelt(spawnPositionRockLoader, oreName, randomQuantityToSpawn);
                if (!spawnIsPossibleOnConveyorLoader)
                {
                    spawnIsPossibleOnConveyorLoader = TryToSpawnOreOnConveyorBelt(spawnPositionOreLoader, oreName, randomQuantityToSpawn);
                }
                if (!spawnIsPossibleOnConveyorLoader)
                {
                    // If no loader can take the ore, the extraction is paused.
                    PauseOreExtraction(oreName);
                }
            }
            else
            {
                // If the ore is minable rock, process that case right now because the position parameter is different and so is the spawn process.
                if (oreName == "ChunkRock")
                {
                    TryToSpawnRockInStockArea(spawnPosition1stStockArea, spawnPosition2ndStockArea, spawnPosition3rdStockArea);
                }
                else
                {
                    // Each ore has its own stock area cell.
                    IntVec3 spawnPositionOre = new IntVec3();
                    // Only the three ore names below have cells. TryToSpawnOre is only called with
                    // these names or with ChunkRock, which is handled above.
                    switch (oreName)
                    {
                        case "Metal":
                            spawnPositionOre = spawnPosition4thStockArea;
                            break;
                        case "Silver":
                            spawnPositionOre = spawnPosition5thStockArea;
                            break;
                        case "Uranium":
                            spawnPositionOre = spawnPosition6thStockArea;
                            break;
                    }
                    TryToSpawnOreInStockArea(spawnPositionOre, oreName, randomQuantityToSpawn, maxQuantityInStockArea);
                }
            }
        }

        // Return true if the spawn is done, false otherwise.
        private bool TryToSpawnOreOnConveyorBelt(IntVec3 loaderPosition, string oreName, int quantityToSpawn)
        {
            // The ore is only added if there is a loader at the position and no ore of the same kind already on it.
            Thing LoaderAtPosition = Find.ThingGrid.ThingAt(loaderPosition, ThingDef.Named("A2BLoader"));
            Thing ExistingResource = Find.ThingGrid.ThingAt(loaderPosition, ThingDef.Named(oreName));
            // A loader that already holds an item of the same def refuses the delivery. A loader
            // holding a different ore still accepts it.
            if (LoaderAtPosition != null && ExistingResource == null)
            {
                Thing LoadedResource = ThingMaker.MakeThing(ThingDef.Named(oreName));
                // Chunks keep the stack count MakeThing gives them; only ores receive the drawn
                // amount.
                if (oreName != "ChunkRock")
                {
                    LoadedResource.stackCount = quantityToSpawn;
                }
                GenSpawn.Spawn(LoadedResource, loaderPosition);
                return true;
            }
            return false;
        }

        // To keep ores countable while keeping them comprehensible for the player, rock pile is different.
        private void TryToSpawnRockInStockArea(IntVec3 spawnPosition1, IntVec3 spawnPosition2, IntVec3 spawnPosition3)
        {
            bool rockStored = false;

            // The rock chunk is placed on the first of the three cells that has no chunk yet.
            Thing Ore = ThingMaker.MakeThing(ThingDef.Named("ChunkRock"));
            // The three cells are tried in order and each holds at most one chunk. If all three
            // are taken, the chunk made above is never spawned.
            if (Find.ThingGrid.ThingAt(spawnPosition1, ThingDef.Named("ChunkRock")) == null)
            {
                GenSpawn.Spawn(Ore, spawnPosition1);
                rockStored = true;
            }
            else if (Find.ThingGrid.ThingAt(spawnPosition2, ThingDef.Named("ChunkRock")) == null)
            {
                GenSpawn.Spawn(Ore, spawnPosition2);
                rockStored = true;
            }
            else if (Find.ThingGrid.ThingAt(spawnPosition3, ThingDef.Named("ChunkRock")) == null)
            {
                GenSpawn.Spawn(Ore, spawnPosition3);
                rockStored = true;
            }
            if (rockStored)
            {
                // Asks a colonist to haul the rock chunk away, making it a storage area resource with the default behavior in game.
                Designation HaulRock = new Designation(Ore, DesignationDefOf.Haul);
                // Colonists haul the chunk away, which frees its cell for the next one.
                Find.DesignationManager.AddDesignation(HaulRock);
            }
            // If all 3 places are taken already, the extraction needs to be paused.
            else
            {
                PauseOreExtraction("ChunkRock");
            }
        }

        // Minerals being naturally aggregated into a unique pile, the ther is no need to aggregate them into multiple ones (any mix of uranium and silver could lead to an issue trying to distinguish between them).
        private void TryToSpawnOreInStockArea(IntVec3 spawnPosition, string oreName, int quantityToSpawn, int maxQuantityInStockArea)
        {
            // Make sure that ther is no existing object from the pile (to prevent doubling ores as below).
            Thing Ore = Find.ThingGrid.ThingAt(spawnPosition, ThingDef.Named(oreName));
            // An existing pile grows instead of a second one being spawned on the cell.
            if (Ore == null)
            {
                Ore = ThingMaker.MakeThing(ThingDef.Named(oreName));
                Ore.stackCount = quantityToSpawn;
                GenSpawn.Spawn(Ore, spawnPosition);
            }
            else if (Ore.stackCount < maxQuantityInStockArea)
            {
                Ore.stackCount += quantityToSpawn;
            }
            // If this ore is being extracted but the storage of it is full, the extraction is put on hold.
            else
            {
                PauseOreExtraction(oreName);
            }
        }

        /// <summary>
        /// Puts one line into deliverPaused after a failed delivery. Each line gets back exactly
        /// the units its extracting tick consumed: the basic head for rock, the advanced head for
        /// metal, head and pipe for silver, and head, pipe and circuits for uranium. The supplies
        /// are then not worn by deliveries that did not happen. A name other than these four
        /// changes nothing.
        /// </summary>
        private void PauseOreExtraction(string oreName)
        {
            switch (oreName)
            {
                case ("ChunkRock"):
                    // The consumed supply is given back and the progress is set so that the delivery is retried right after the pause.
                    basicDrillHeadDurability += 1;
                    // Progress is set one below each threshold: 999 for 1000, 1499 for 1500, 2999
                    // for 3000 and 4999 for 5000. That way the first extracting tick after the
                    // pause reaches the threshold and retries the delivery at once. Keep these in
                    // step with the threshold constants.
                    rockExtractionProgress = 999;
                    rockExtractionPhase = ExtractionPhase.deliverPaused;
                    break;

                case ("Metal"):
                    advancedDrillHeadDurability += 1;
                    metalExtractionProgress = 1499;
                    metalExtractionPhase = ExtractionPhase.deliverPaused;
                    break;

                case ("Silver"):
                    advancedDrillHeadDurability += 1;
                    drillPipeRemainingLength += 1;
                    silverExtractionProgress = 2999;
                    silverExtractionPhase = ExtractionPhase.deliverPaused;
                    break;

                case ("Uranium"):
                    advancedDrillHeadDurability += 1;
                    drillPipeRemainingLength += 1;
                    integratedCircuitsDurability += 1;
                    uraniumExtractionProgress = 4999;
                    uraniumExtractionPhase = ExtractionPhase.deliverPaused;
                    break;
            }
        }

        // This method stop supplying the drill head when no extraction phases require it (returning it requires to add a new bill because they are universal, and because for now I don't count the number produced).
        private void RequestStopSupplyingBasicDrillHead(string requestOrigin)
        {
            // Only rock extraction uses the basic drill head.
            if (requestOrigin == "RockExtraction")
            {
                // Called from the stopped phase on every tick, so while rock extraction is stopped
                // the basic head bill is replaced on each tick.
                supplyBasicDrillHeadIsRequested = false;
                billStack.Delete(supplyBasicDrillHeadBill);
                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyBasicDrillHead"; })));
                supplyBasicDrillHeadBill = (Bill_Production)billStack[billStack.Count - 1];

                supplyBasicDrillHeadBill.repeatMode = BillRepeatMode.Forever;
                supplyBasicDrillHeadBill.repeatCount = 0;
                supplyBasicDrillHeadBill.suspended = false;
            }
        }

        /// <summary>
        /// Metal, silver and uranium all use the advanced head. A stopping line therefore only
        /// cancels the request when neither of the other two is in waitingForASupply; otherwise it
        /// would wipe a request a waiting line still needs. Lines that are extracting are not
        /// checked, because only waiting lines raise a request. The bill is deleted and added again
        /// rather than reset.
        /// </summary>
        private void RequestStopSupplyingAdvancedDrillHead(string requestOrigin)
        {
            // Updates the process only if the other extraction processes aren't currently waiting for a supply.
            if ((requestOrigin == "MetalExtraction" && silverExtractionPhase != ExtractionPhase.waitingForASupply && uraniumExtractionPhase != ExtractionPhase.waitingForASupply) || (requestOrigin == "SilverExtraction" && metalExtractionPhase != ExtractionPhase.waitingForASupply && uraniumExtractionPhase != ExtractionPhase.waitingForASupply) || (requestOrigin == "UraniumExtraction" && metalExtractionPhase != ExtractionPhase.waitingForASupply && silverExtractionPhase != ExtractionPhase.waitingForASupply))
            {
                supplyAdvancedDrillHeadIsRequested = false;
                billStack.Delete(supplyAdvancedDrillHeadBill);
                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyAdvancedDrillHead"; })));
                // The new bill is read back as the last entry of billStack, which relies on
                // AddBill appending it.
                supplyAdvancedDrillHeadBill = (Bill_Production)billStack[billStack.Count - 1];

                supplyAdvancedDrillHeadBill.repeatMode = BillRepeatMode.Forever;
                supplyAdvancedDrillHeadBill.repeatCount = 0;
                supplyAdvancedDrillHeadBill.suspended = false;
            }
        }

        /// <summary>
        /// Silver and uranium share the drill pipe, so the pipe request is kept while the other of
        /// the two is waiting for a supply.
        /// </summary>
        private void RequestStopSupplyingDrillPipe(string requestOrigin)
        {
            // Updates the process only if the other extraction process isn't currently waiting for a supply.
            if ((requestOrigin == "SilverExtraction" && uraniumExtractionPhase != ExtractionPhase.waitingForASupply) || (requestOrigin == "UraniumExtraction" && silverExtractionPhase != ExtractionPhase.waitingForASupply))
            {
                supplyDrillPipeIsRequested = false;
                billStack.Delete(supplyDrillPipeBill);
                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyDrillPipe"; })));
                supplyDrillPipeBill = (Bill_Production)billStack[billStack.Count - 1];

                supplyDrillPipeBill.repeatMode = BillRepeatMode.Forever;
                supplyDrillPipeBill.repeatCount = 0;
                supplyDrillPipeBill.suspended = false;
            }
        }

        private void RequestStopSupplyingIntegratedCircuitsBoard(string requestOrigin)
        {
            // Only uranium extraction uses the integrated circuits board.
            if (requestOrigin == "UraniumExtraction")
            {
                supplyIntegratedCircuitsBoardIsRequested = false;
                billStack.Delete(supplyIntegratedCircuitsBoardBill);
                billStack.AddBill(new Bill_Production(def.recipes.Find(delegate(RecipeDef recipe) { return recipe.defName == "SupplyIntegratedCircuitsBoard"; })));
                supplyIntegratedCircuitsBoardBill = (Bill_Production)billStack[billStack.Count - 1];

                supplyIntegratedCircuitsBoardBill.repeatMode = BillRepeatMode.Forever;
                supplyIntegratedCircuitsBoardBill.repeatCount = 0;
                supplyIntegratedCircuitsBoardBill.suspended = false;
            }
        }

        // Called each time the equipment overview is opened or updated to show information such as power need.
        public override string GetInspectString()
        {
            StringBuilder str = new StringBuilder();
            // powerOutput is negative for a draw, so it is negated to show a positive figure.
            float powerUsed = -powerComp.powerOutput;
            float powerGains = 0;
            float powerStored = 0;
            if (powerComp.PowerNet != null)
            {
                // The gain rate is in watt-days per tick; dividing by WattsToWattDaysPerTick turns
                // it back into watts to sit beside the draw.
                powerGains = powerComp.PowerNet.CurrentEnergyGainRate() / CompPower.WattsToWattDaysPerTick;
                powerStored = powerComp.PowerNet.CurrentStoredEnergy();
            }
            str.AppendLine("电力需求/电网输出/电网蓄电:               \n" + powerUsed.ToString() + "/" + powerGains.ToString("F0") + "/" + powerStored.ToString("F0"));

            // The durability of each supply is shown once the matching research is complete.
            if (!mediumStrataExtractionResearchIsComplete)
            {
                str.AppendLine("深井基础钻头耐久度:                   " + basicDrillHeadDurability.ToString());
            }
            else
            {
                str.AppendLine("深井基础/高级钻头耐久度:                           " + basicDrillHeadDurability.ToString() + "/" + advancedDrillHeadDurability.ToString());
            }
            if (deepStrataExtractionResearchIsComplete)
            {
                str.AppendLine("深井钻杆耐久度:                     " + drillPipeRemainingLength.ToString());
            }
            if (deepMineralSonarResearchIsComplete)
            {
                str.AppendLine("集成电路板耐久度:                       " + integratedCircuitsDurability.ToString());
            }

            return str.ToString();
        }

        // Commands are given to the user in the center panel at the bottom of the screen.
        public override IEnumerable<Command> GetCommands()
        {
            IList<Command> commands = new List<Command>();
            // Each command gets its own key from this base (+1 to +5), so commands of different
            // kinds are never grouped together.
            int CommonGroupKey = 700000000;

            // Stops or starts rock extraction.
            Command_Action toggleRockExtraction = new Command_Action();
            if (rockExtractionPhase == ExtractionPhase.stopped)
            {
                toggleRockExtraction.icon = rockExtractionDisabledIcon;
                toggleRockExtraction.defaultDesc = "开始提取岩石块.              ";
            }
            else
            {
                toggleRockExtraction.icon = rockExtractionEnabledIcon;
                toggleRockExtraction.defaultDesc = "停止提取岩石块.             ";
            }
            toggleRockExtraction.defaultLabel = "岩块:   " + GetPhaseAsString(rockExtractionPhase) + ".";
            toggleRockExtraction.activateSound = SoundDef.Named("Click");
            toggleRockExtraction.action = delegate { PerformRockExtractionAction(); };
            toggleRockExtraction.groupKey = CommonGroupKey + 1;               
            commands.Add(toggleRockExtraction);

            // Stops or starts metal extraction.
            Command_Action toggleMetalExtraction;
            if (mediumStrataExtractionResearchIsComplete)
            {
                toggleMetalExtraction = new Command_Action();
                if (metalExtractionPhase == ExtractionPhase.stopped)
                {
                    toggleMetalExtraction.icon = metalExtractionDisabledIcon;
                    toggleMetalExtraction.defaultDesc = "开始提取金属.                ";
                }
                else
                {
                    toggleMetalExtraction.icon = metalExtractionEnabledIcon;
                    toggleMetalExtraction.defaultDesc = "停止提取金属.               ";
                }
                toggleMetalExtraction.defaultLabel = "金属:    " + GetPhaseAsString(metalExtractionPhase) + ".";
                toggleMetalExtraction.activateSound = SoundDef.Named("Click");
                toggleMetalExtraction.action = delegate { PerformMetalExtractionAction(); };
                toggleMetalExtraction.groupKey = CommonGroupKey + 2;
                commands.Add(toggleMetalExtraction);
            }

            // Stops or starts silver extraction (first, constructs the compressor).
            Command_Action toggleSilverExtraction;
            if (deepStrataExtractionResearchIsComplete)
            {
                toggleSilverExtraction = new Command_Action();
                if (silverExtractionPhase == ExtractionPhase.buildingNotConstructed)
                {
                    toggleSilverExtraction.icon = compressorStartConstructionIcon;
                    toggleSilverExtraction.defaultDesc = "开始建造压缩机.                  ";
                }
                else if (silverExtractionPhase == ExtractionPhase.constructingBuilding)
                {
                    toggleSilverExtraction.icon = compressorUnderConstructionIcon;
                    toggleSilverExtraction.defaultDesc = "设施在建中.                   ";
                }
                else if (silverExtractionPhase == ExtractionPhase.stopped)
                {
                    toggleSilverExtraction.icon = silverExtractionDisabledIcon;
                    toggleSilverExtraction.defaultDesc = "开始提取银石.                 ";
                }
                else
                {
                    toggleSilverExtraction.icon = silverExtractionEnabledIcon;
                    toggleSilverExtraction.defaultDesc = "停止提取银石.                ";
                }
                toggleSilverExtraction.defaultLabel = "银:      " + GetPhaseAsString(silverExtractionPhase) + ".";
                toggleSilverExtraction.activateSound = SoundDef.Named("Click");
                toggleSilverExtraction.action = delegate { PerformSilverExtractionAction(); };
                toggleSilverExtraction.groupKey = CommonGroupKey + 3;
                commands.Add(toggleSilverExtraction);
            }

            // Stops or starts uranium extraction (first, constructs the deep mineral sonar).
            Command_Action toggleUraniumExtraction;
            if (deepMineralSonarResearchIsComplete)
            {
                toggleUraniumExtraction = new Command_Action();
                if (uraniumExtractionPhase == ExtractionPhase.buildingNotConstructed)
                {
                    toggleUraniumExtraction.icon = deepMineralSonarStartConstructionIcon;
                    toggleUraniumExtraction.defaultDesc = "开始建造探矿声纳控制台.                         ";
                }
                else if (uraniumExtractionPhase == ExtractionPhase.constructingBuilding)
                {
                    toggleUraniumExtraction.icon = deepMineralSonarUnderConstructionIcon;
                    toggleUraniumExtraction.defaultDesc = "设施在建中.                   ";
                }
                else if (uraniumExtractionPhase == ExtractionPhase.stopped)
                {
                    toggleUraniumExtraction.icon = uraniumExtractionDisabledIcon;
                    // A silver phase before stopped means the compressor is not finished, which
                    // uranium needs.
                    if (silverExtractionPhase < ExtractionPhase.stopped)
                    {
                        toggleUraniumExtraction.defaultDesc = "需要压缩机.            ";
                    }
                    else
                    {
                        toggleUraniumExtraction.defaultDesc = "开始提取铀.                   ";
                    }
                }
                else
                {
                    toggleUraniumExtraction.icon = uraniumExtractionEnabledIcon;
                    toggleUraniumExtraction.defaultDesc = "停止提取铀.                  ";
                }
                toggleUraniumExtraction.defaultLabel = "铀:       " + GetPhaseAsString(uraniumExtractionPhase) + ".";
                toggleUraniumExtraction.activateSound = SoundDef.Named("Click");
                toggleUraniumExtraction.action = delegate { PerformUraniumExtractionAction(); };
                toggleUraniumExtraction.groupKey = CommonGroupKey + 4;
                commands.Add(toggleUraniumExtraction);
            }

            // Choose between the integrated stock area or the conveyor loaders if the A2B conveyor belts mod is active.
            Command_Action toggleConnectionToConveyorBelt;
            if (ModsConfig.IsActive("A2B"))
            {
                toggleConnectionToConveyorBelt = new Command_Action();
                if (deliverOnConveyorBeltIsEnabled)
                {
                    toggleConnectionToConveyorBelt.icon = deliverOnConveyorBeltEnabledIcon;
                    toggleConnectionToConveyorBelt.defaultDesc = "停止使用输送带.                         ";
                    toggleConnectionToConveyorBelt.defaultLabel = "使用输送带.                      ";
                }
                else
                {
                    toggleConnectionToConveyorBelt.icon = deliverOnConveyorBeltDisabledIcon;
                    toggleConnectionToConveyorBelt.defaultDesc = "开始使用输送带.                          ";
                    toggleConnectionToConveyorBelt.defaultLabel = "使用钻机存储区.                 ";
                }
                toggleConnectionToConveyorBelt.activateSound = SoundDef.Named("Click");
                toggleConnectionToConveyorBelt.action = delegate { PerformDeliverOnConveyorBeltAction(); };
                toggleConnectionToConveyorBelt.groupKey = CommonGroupKey + 5;
                commands.Add(toggleConnectionToConveyorBelt);
            }
            else
            {
                // Cleared whenever the commands are built while A2B is not active, so a saved
                // setting does not stay on without the loaders.
                deliverOnConveyorBeltIsEnabled = false;
            }

            // The base commands can be null, in which case only this building's commands are returned.
            IEnumerable<Command> baseCommands = base.GetCommands();
            if (baseCommands != null)
            {
                return commands.AsEnumerable().Concat(baseCommands);
            }
            return commands.AsEnumerable();
        }

        /// <summary>
        /// Returns an empty string for a phase not listed.
        /// </summary>
        private string GetPhaseAsString(ExtractionPhase phase)
        {
            string phaseString = "";
            switch (phase)
            {
                case ExtractionPhase.buildingNotConstructed:
                    phaseString = "需求附属设施           ";
                    break;
                case ExtractionPhase.startingConstruction:
                    phaseString = "开始建造                 ";
                    break;
                case ExtractionPhase.constructingBuilding:
                    phaseString = "设施在建中                   ";
                    break;
                case ExtractionPhase.stopped:
                    phaseString = "停止中    ";
                    break;
                case ExtractionPhase.startingExtraction:
                    phaseString = "开始提取               ";
                    break;
                case ExtractionPhase.waitingForASupply:
                    phaseString = "等待补给          ";
                    break;
                case ExtractionPhase.extracting:
                    phaseString = "提取中       ";
                    break;
                case ExtractionPhase.deliverPaused:
                    phaseString = "传送暂停          ";
                    break;
            }
            return phaseString;
        }

        private void PerformRockExtractionAction()
        {
            if (rockExtractionPhase == ExtractionPhase.stopped)
            {
                rockExtractionPhase = ExtractionPhase.startingExtraction;
            }
            else
            {
                rockExtractionPhase = ExtractionPhase.stopped;
            }
        }

        private void PerformMetalExtractionAction()
        {
            if (metalExtractionPhase == ExtractionPhase.stopped)
            {
                metalExtractionPhase = ExtractionPhase.startingExtraction;
            }
            else
            {
                metalExtractionPhase = ExtractionPhase.stopped;
            }
        }

        private void PerformSilverExtractionAction()
        {
            if (silverExtractionPhase == ExtractionPhase.buildingNotConstructed)
            {
                silverExtractionPhase = ExtractionPhase.startingConstruction;
            }
            else if (silverExtractionPhase == ExtractionPhase.stopped)
            {
                silverExtractionPhase = ExtractionPhase.startingExtraction;
            }
            // Needed to avoid an edge case bug.
            else if (silverExtractionPhase != ExtractionPhase.startingConstruction && silverExtractionPhase != ExtractionPhase.constructingBuilding)
            {
                silverExtractionPhase = ExtractionPhase.stopped;
            }
        }

        private void PerformUraniumExtractionAction()
        {
            if (uraniumExtractionPhase == ExtractionPhase.buildingNotConstructed)
            {
                uraniumExtractionPhase = ExtractionPhase.startingConstruction;
            }
            else if (uraniumExtractionPhase == ExtractionPhase.stopped)
            {
                // The compressor is needed to extract uranium.
                if (silverExtractionPhase >= ExtractionPhase.stopped)
                {
                    uraniumExtractionPhase = ExtractionPhase.startingExtraction;
                }
            }
            // Needed to avoid an edge case bug.
            else if (uraniumExtractionPhase != ExtractionPhase.startingConstruction && uraniumExtractionPhase != ExtractionPhase.constructingBuilding)
            {
                uraniumExtractionPhase = ExtractionPhase.stopped;
            }
        }

        private void PerformDeliverOnConveyorBeltAction()
        {
            deliverOnConveyorBeltIsEnabled = !deliverOnConveyorBeltIsEnabled;
        }
    }
}
