// Plays the game's part for the tests, as the example does: loads the mods, starts a stone map, clicks commands and lets time pass.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

// The stand-in of the game keeps its state in static members, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Host
    {
        /// <summary>
        /// Four levels up from the build output folder is the folder that holds stubs, 001_Common
        /// and 002_Place.
        /// </summary>
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..");

        public static void StartGame(bool withA2B = true)
        {
            // The core stubs come first, ahead of the mods that use their defs; A2B is added only
            // when asked for.
            List<string> folders = new List<string> { Path.Combine(root, "stubs", "Core"), Path.Combine(root, "001_Common"), Path.Combine(root, "002_Place") };
            if (withA2B)
            {
                folders.Add(Path.Combine(root, "stubs", "A2B"));
            }
            ModLoader.LoadMods(folders.ToArray());
            Game.StartMap(DefDatabase.GetNamed<TerrainDef>("SmoothableStone"));
        }

        public static Thing Spawn(string defName, IntVec3 cell)
        {
            return GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named(defName)), cell, IntRot.north);
        }

        // A drill facing north at (10, 0, 10): its stock area is at (7, 0, 10), its compressor at (9, 0, 12), its sonar at (11, 0, 9).
        public static Thing SpawnDrill(float generatorWatts = 5000, float storedEnergy = 0)
        {
            Thing drill = Spawn("DeepdrillerMachine", new IntVec3(10, 0, 10));
            PowerNet powerNet = new PowerNet(storedEnergy);
            // The generator is a comp that is not spawned as a thing; it only feeds the net.
            powerNet.Connect(new CompPowerTrader { powerOutput = generatorWatts });
            powerNet.Connect(PowerComp(drill));
            return drill;
        }

        public static Thing StartGameWithDrill(params string[] research)
        {
            StartGame();
            Thing drill = SpawnDrill();
            Research(research);
            return drill;
        }

        public static CompPowerTrader PowerComp(Thing drill)
        {
            return ((ThingWithComponents)drill).GetComp<CompPowerTrader>();
        }

        public static void Research(params string[] projects)
        {
            foreach (string project in projects)
            {
                Find.ResearchManager.FinishProject(ResearchProjectDef.Named(project));
            }
            // One tick lets the drill and the workbenches see the finished research.
            Game.Tick();
        }

        public static Command_Action Command(Thing drill, string labelStart)
        {
            // Matched by prefix, since labels end with the current state; gives null when no label
            // matches.
            return drill.GetCommands().OfType<Command_Action>().FirstOrDefault(command => command.defaultLabel.StartsWith(labelStart));
        }

        public static string Label(Thing drill, string labelStart)
        {
            return Command(drill, labelStart).defaultLabel;
        }

        public static void Click(Thing drill, string labelStart)
        {
            // Throws when no command label starts with labelStart.
            Command(drill, labelStart).action();
        }

        /// <summary>
        /// Pass colonistsWork false to see the state before supplies are brought or blueprints
        /// built.
        /// </summary>
        public static void Run(int ticks, bool colonistsWork = true)
        {
            for (int tick = 0; tick < ticks; tick++)
            {
                Game.Tick();
                if (colonistsWork)
                {
                    Colonists.Work();
                }
            }
        }

        // Clicks an extraction command; the colonists bring the supplies it asks for, and it extracts from the next tick on.
        public static void StartExtraction(Thing drill, string labelStart)
        {
            Click(drill, labelStart);
            Run(3);
        }

        // Clicks a command that plans an attached building, which the colonists then build.
        public static void Construct(Thing drill, string labelStart)
        {
            Click(drill, labelStart);
            Run(4);
        }

        // Saves the game to a file and loads it back, as the player does.
        public static void SaveAndLoad()
        {
            // A new temp file for each call, deleted after loading.
            string file = Path.GetTempFileName();
            Game.Save(file);
            Game.Load(file);
            File.Delete(file);
        }

        public static Bill_Production Bill(Thing drill, string recipe)
        {
            return ((Building_WorkTable)drill).billStack.Single(bill => bill.recipe.defName == recipe);
        }

        public static Thing At(int x, int z, string defName)
        {
            // Looks only at y = 0, where every test places its things.
            return Find.ThingGrid.ThingAt(new IntVec3(x, 0, z), ThingDef.Named(defName));
        }
    }
}
