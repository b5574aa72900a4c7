// The start: does the game's part (the host) with the stand-in of RimWorld in stubs/, and no more.
// It loads the game's data, the A2B mod and both parts as the game loads mods, then plays a short session on a stone map.
using System;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace Example
{
    class Program
    {
        static void Main()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..");
            ModLoader.LoadMods(Path.Combine(root, "stubs", "Core"), Path.Combine(root, "stubs", "A2B"), Path.Combine(root, "001_Common"), Path.Combine(root, "002_Place"));
            Game.StartMap(DefDatabase.GetNamed<TerrainDef>("SmoothableStone"));
            Find.TerrainGrid.SetTerrain(new IntVec3(31, 0, 10), DefDatabase.GetNamed<TerrainDef>("Soil"));

            // The player places the drill: the drill def's restricter decides where it may stand.
            ThingDef drillDef = ThingDef.Named("DeepdrillerMachine");
            foreach (IntVec3 cell in new[] { new IntVec3(30, 0, 10), new IntVec3(10, 0, 10) })
            {
                AcceptanceReport report = drillDef.placementRestricters[0].CanPlaceWithRestriction(drillDef, cell, IntRot.north);
                Console.WriteLine("Placing a drill at " + cell + ": " + (report.Accepted ? "accepted." : "refused, " + report.Reason.Trim()));
            }

            // The drill and an electronic workbench, the drill on a net with a 1000 W generator.
            Thing drill = GenSpawn.Spawn(ThingMaker.MakeThing(drillDef), new IntVec3(10, 0, 10), IntRot.north);
            Thing workbench = GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("ElectronicWorkbench")), new IntVec3(20, 0, 20));
            PowerNet powerNet = new PowerNet(0);
            powerNet.Connect(new CompPowerTrader { powerOutput = 1000 });
            powerNet.Connect(((ThingWithComponents)drill).GetComp<CompPowerTrader>());

            Find.ResearchManager.FinishProject(ResearchProjectDef.Named("CommonEnergyPack"));
            Find.ResearchManager.FinishProject(ResearchProjectDef.Named("DeepdrillerMediumStrataExtraction"));
            Game.Tick();

            // The player clicks the rock and metal commands, then the colonists work while the game runs.
            foreach (Command_Action command in drill.GetCommands().OfType<Command_Action>().Take(2))
            {
                Console.WriteLine("Click: " + command.defaultLabel.Trim());
                command.action();
            }
            for (int tick = 0; tick < 3100; tick++)
            {
                Game.Tick();
                Colonists.Work();
            }

            Console.WriteLine("Drill inspect text:");
            Console.Write(drill.GetInspectString());
            Console.WriteLine("Drill commands:");
            foreach (Command command in drill.GetCommands())
            {
                Console.WriteLine("  " + command.defaultLabel.Trim() + " (" + command.icon.name + ")");
            }
            Console.WriteLine("Electronic workbench recipes: " + string.Join(", ", workbench.def.recipes.Select(recipe => recipe.defName)));
            Console.WriteLine("In the stock area:");
            foreach (Thing thing in Find.ListerThings.AllThings.Where(thing => thing.def.entityType == EntityType.Item))
            {
                Console.WriteLine("  " + thing.def.defName + " x" + thing.stackCount + " at " + thing.Position);
            }
        }
    }
}
