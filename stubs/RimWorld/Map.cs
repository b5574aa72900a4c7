// Stand-in of RimWorld (the game that hosts the mods): the map and its grids, designations, commands, saving and loading.
// Only what the mods call, plus the host entries that start a map, tick it, save it and load it; the real game is not rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using RimWorld;

namespace Verse
{
    public static class Find
    {
        public static ListerThings ListerThings;
        public static ThingGrid ThingGrid;
        public static BuildingGrid BuildingGrid;
        public static TerrainGrid TerrainGrid;
        public static DesignationManager DesignationManager;
        public static ResearchManager ResearchManager;
    }

    public class ListerThings
    {
        public List<Thing> AllThings = new List<Thing>();

        public List<Thing> ThingsOfDef(ThingDef def)
        {
            return AllThings.Where(thing => thing.def == def).ToList();
        }
    }

    /// <summary>
    /// A thing is found only on its Position cell, unlike RimWorld, whose thing grid lists a thing
    /// on every cell it occupies, so a building bigger than one cell is missed here on its other
    /// cells.
    /// </summary>
    public class ThingGrid
    {
        public Thing ThingAt(IntVec3 c, ThingDef def)
        {
            return Find.ListerThings.AllThings.FirstOrDefault(thing => thing.Position == c && thing.def == def);
        }

        public Thing ThingAt(IntVec3 c, EntityType type)
        {
            return Find.ListerThings.AllThings.FirstOrDefault(thing => thing.Position == c && thing.def.entityType == type);
        }
    }

    public class BuildingGrid
    {
        public Building BuildingAt(IntVec3 c)
        {
            return Find.ListerThings.AllThings.OfType<Building>().FirstOrDefault(building => building.Position == c);
        }
    }

    public class TerrainGrid
    {
        TerrainDef defaultTerrain;
        Dictionary<IntVec3, TerrainDef> terrains = new Dictionary<IntVec3, TerrainDef>();

        public TerrainGrid(TerrainDef defaultTerrain)
        {
            this.defaultTerrain = defaultTerrain;
        }

        public TerrainDef TerrainAt(IntVec3 c)
        {
            TerrainDef terrain;
            return terrains.TryGetValue(c, out terrain) ? terrain : defaultTerrain;
        }

        // Host entry.
        public void SetTerrain(IntVec3 c, TerrainDef terrain)
        {
            terrains[c] = terrain;
        }
    }

    public class Designation
    {
        public Thing target;
        public DesignationDef def;

        public Designation(Thing target, DesignationDef def)
        {
            this.target = target;
            this.def = def;
        }
    }

    public class DesignationManager
    {
        public List<Designation> allDesignations = new List<Designation>();

        public void AddDesignation(Designation designation)
        {
            allDesignations.Add(designation);
        }
    }

    public class Command
    {
        public UnityEngine.Texture2D icon;
        public string defaultLabel;
        public string defaultDesc;
        public Verse.Sound.SoundDef activateSound;
        public int groupKey;
    }

    public class Command_Action : Command
    {
        public Action action;
    }

    public enum LoadSaveMode { Inactive, Saving, LoadingVars }

    public static class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        public static XmlElement curParent;
    }

    public static class Scribe_Values
    {
        public static void LookValue<T>(ref T value, string label, T defaultValue)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                XmlElement node = Scribe.curParent.OwnerDocument.CreateElement(label);
                node.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                Scribe.curParent.AppendChild(node);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XmlElement node = Scribe.curParent[label];
                value = node == null ? defaultValue : (T)ParseHelper.FromString(node.InnerText, typeof(T));
            }
        }
    }

    // Host entries: start a map, tick it, save its things and load them back.
    public static class Game
    {
        public static void StartMap(TerrainDef terrain)
        {
            Find.ListerThings = new ListerThings();
            Find.ThingGrid = new ThingGrid();
            Find.BuildingGrid = new BuildingGrid();
            Find.TerrainGrid = new TerrainGrid(terrain);
            Find.DesignationManager = new DesignationManager();
            Find.ResearchManager = new ResearchManager();
        }

        /// <summary>
        /// Every spawned thing is ticked on each call, unlike RimWorld, which ticks only things
        /// whose def asks for ticking.
        /// </summary>
        public static void Tick()
        {
            foreach (Thing thing in Find.ListerThings.AllThings.ToList())
            {
                if (thing.Spawned)
                {
                    thing.Tick();
                }
            }
        }

        public static void Save(string file)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateElement("savegame"));
            Scribe.mode = LoadSaveMode.Saving;
            foreach (Thing thing in Find.ListerThings.AllThings)
            {
                Scribe.curParent = document.CreateElement("thing");
                Scribe.curParent.SetAttribute("def", thing.def.defName);
                document.DocumentElement.AppendChild(Scribe.curParent);
                thing.ExposeData();
            }
            Scribe.mode = LoadSaveMode.Inactive;
            document.Save(file);
        }

        // The things of the map are replaced by the saved ones; terrain and research stay.
        public static void Load(string file)
        {
            Find.ListerThings = new ListerThings();
            Find.DesignationManager = new DesignationManager();
            XmlDocument document = new XmlDocument();
            document.Load(file);
            foreach (XmlElement node in document.DocumentElement.ChildNodes)
            {
                Thing thing = ThingMaker.MakeThing(ThingDef.Named(node.GetAttribute("def")));
                Scribe.mode = LoadSaveMode.LoadingVars;
                Scribe.curParent = node;
                thing.ExposeData();
                Scribe.mode = LoadSaveMode.Inactive;
                GenSpawn.Spawn(thing, thing.Position, thing.Rotation);
            }
        }
    }
}
