// Stand-in of RimWorld (the game that hosts the mods): its defs, one database per def type, and the loading of mod folders.
// Only what the mods call, plus the host entry that loads the mods; the real game is not rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using RimWorld;

namespace UnityEngine
{
    /// <summary>
    /// Reads mod folders in two passes: first it loads every DLL under Assemblies so that def
    /// classes named in XML can be found, then it turns each child element of each Defs XML file
    /// into a def, fills its fields by reflection and stores it in a dictionary per def type keyed
    /// by defName, where a later def with the same type and name replaces the earlier one. Fields
    /// that name other defs are only recorded as deferred assignments and resolved once every file
    /// is read, so a def may refer to one defined later; a name still unknown then logs an error
    /// and leaves null. Last, each building def gets a generated blueprint def and frame def that
    /// point back to it.
    /// </summary>
    public class Texture2D
    {
        public string name;
    }
}

namespace Verse
{
    public enum EntityType { Item, Building, Blueprint, Frame }
    public enum TerrainAffordance { SmoothableStone }

    public class Def
    {
        public string defName;
        public string label;
    }

    public class EntityDef : Def
    {
    }

    public class ThingDef : EntityDef
    {
        public Type thingClass = typeof(Thing);
        public EntityType entityType = EntityType.Item;
        public List<RecipeDef> recipes = new List<RecipeDef>();
        public List<CompProperties> comps = new List<CompProperties>();
        public List<PlacementRestricter> placementRestricters = new List<PlacementRestricter>();
        public ThingDef blueprintDef;
        public ThingDef frameDef;
        public ThingDef entityDefToBuild;

        public static ThingDef Named(string defName)
        {
            return DefDatabase.GetNamed<ThingDef>(defName);
        }
    }

    public class RecipeDef : Def
    {
    }

    public class TerrainDef : Def
    {
        public List<TerrainAffordance> affordances = new List<TerrainAffordance>();
    }

    public class DesignationDef : Def
    {
    }

    public class CompProperties
    {
        public Type compClass;
    }

    public abstract class PlacementRestricter
    {
        public abstract AcceptanceReport CanPlaceWithRestriction(EntityDef checkingDef, IntVec3 loc, IntRot rot);
    }

    public struct AcceptanceReport
    {
        public bool Accepted;
        public string Reason;

        public AcceptanceReport(string reason)
        {
            Accepted = false;
            Reason = reason;
        }

        public static implicit operator AcceptanceReport(bool accepted)
        {
            return new AcceptanceReport { Accepted = accepted };
        }
    }

    public static class DefDatabase
    {
        static Dictionary<Type, Dictionary<string, Def>> databases = new Dictionary<Type, Dictionary<string, Def>>();

        public static void Add(Def def)
        {
            if (!databases.ContainsKey(def.GetType()))
            {
                databases[def.GetType()] = new Dictionary<string, Def>();
            }
            databases[def.GetType()][def.defName] = def;
        }

        public static T GetNamed<T>(string defName) where T : Def
        {
            return (T)GetNamed(typeof(T), defName);
        }

        public static Def GetNamed(Type defType, string defName)
        {
            Dictionary<string, Def> database;
            Def def;
            if (databases.TryGetValue(defType, out database) && database.TryGetValue(defName, out def))
            {
                return def;
            }
            Log.Error("Could not find a " + defType.Name + " named " + defName + ".");
            return null;
        }

        public static IEnumerable<T> AllDefs<T>() where T : Def
        {
            Dictionary<string, Def> database;
            return databases.TryGetValue(typeof(T), out database) ? database.Values.Cast<T>() : Enumerable.Empty<T>();
        }

        public static void Clear()
        {
            databases.Clear();
        }
    }

    public static class Log
    {
        public static void Error(string text)
        {
            Console.Error.WriteLine("Error: " + text);
        }
    }

    public static class ModsConfig
    {
        internal static List<string> loadedModFolders = new List<string>();

        public static bool IsActive(string name)
        {
            return loadedModFolders.Any(folder => Path.GetFileName(folder) == name);
        }
    }

    public static class ContentFinder<T> where T : class
    {
        public static T Get(string itemPath)
        {
            foreach (string folder in ModsConfig.loadedModFolders)
            {
                if (File.Exists(Path.Combine(folder, "Textures", itemPath + ".png")))
                {
                    // This only checks that a matching PNG exists under a loaded folder's Textures
                    // and returns a texture holding just that path as its name, with no pixels
                    // read, unlike the game, which loads the image itself.
                    return new UnityEngine.Texture2D { name = itemPath } as T;
                }
            }
            Log.Error("Could not load " + typeof(T).Name + " at " + itemPath + ".");
            return null;
        }
    }

    // Host entry: loads mod folders as the game does at start (their assemblies, their defs, their textures).
    public static class ModLoader
    {
        static List<Action> crossReferences = new List<Action>();
        static List<Assembly> loadedAssemblies = new List<Assembly> { typeof(Def).Assembly };

        public static void LoadMods(params string[] folders)
        {
            DefDatabase.Clear();
            ModsConfig.loadedModFolders = folders.Select(Path.GetFullPath).ToList();
            foreach (string folder in ModsConfig.loadedModFolders)
            {
                string assemblies = Path.Combine(folder, "Assemblies");
                if (Directory.Exists(assemblies))
                {
                    foreach (string file in Directory.GetFiles(assemblies, "*.dll"))
                    {
                        Assembly assembly = Assembly.LoadFrom(file);
                        if (!loadedAssemblies.Contains(assembly))
                        {
                            loadedAssemblies.Add(assembly);
                        }
                    }
                }
            }
            foreach (string folder in ModsConfig.loadedModFolders)
            {
                string defs = Path.Combine(folder, "Defs");
                if (Directory.Exists(defs))
                {
                    foreach (string file in Directory.GetFiles(defs, "*.xml", SearchOption.AllDirectories))
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(file);
                        foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
                        {
                            Def def = (Def)Activator.CreateInstance(FindType(element.Name, typeof(Def)));
                            SetFields(def, element);
                            DefDatabase.Add(def);
                        }
                    }
                }
            }
            // Defs name each other by defName, so they are joined once all of them are read.
            crossReferences.ForEach(resolve => resolve());
            crossReferences.Clear();

            // Each building can be planned as a blueprint, then built from a frame.
            foreach (ThingDef building in DefDatabase.AllDefs<ThingDef>().Where(def => def.entityType == EntityType.Building).ToList())
            {
                building.blueprintDef = new ThingDef { defName = building.defName + "_Blueprint", label = building.label, thingClass = typeof(Blueprint), entityType = EntityType.Blueprint, entityDefToBuild = building };
                building.frameDef = new ThingDef { defName = building.defName + "_Frame", label = building.label, thingClass = typeof(Frame), entityType = EntityType.Frame, entityDefToBuild = building };
                DefDatabase.Add(building.blueprintDef);
                DefDatabase.Add(building.frameDef);
            }
        }

        static void SetFields(object target, XmlElement element)
        {
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                FieldInfo field = target.GetType().GetField(child.Name);
                if (field == null)
                {
                    Log.Error(target.GetType().Name + " has no field " + child.Name + ".");
                }
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type itemType = field.FieldType.GetGenericArguments()[0];
                    System.Collections.IList list = (System.Collections.IList)field.GetValue(target);
                    foreach (XmlElement item in child.ChildNodes.OfType<XmlElement>())
                    {
                        if (typeof(Def).IsAssignableFrom(itemType))
                        {
                            int index = list.Add(null);
                            crossReferences.Add(() => list[index] = DefDatabase.GetNamed(itemType, item.InnerText.Trim()));
                        }
                        else
                        {
                            list.Add(ReadValue(item, itemType));
                        }
                    }
                }
                else if (typeof(Def).IsAssignableFrom(field.FieldType))
                {
                    crossReferences.Add(() => field.SetValue(target, DefDatabase.GetNamed(field.FieldType, child.InnerText.Trim())));
                }
                else
                {
                    field.SetValue(target, ReadValue(child, field.FieldType));
                }
            }
        }

        static object ReadValue(XmlElement element, Type type)
        {
            if (type.IsClass && type != typeof(string) && type != typeof(Type))
            {
                // An object is written out field by field, or named by its class.
                object value = element.FirstChild is XmlElement ? Activator.CreateInstance(type) : Activator.CreateInstance(FindType(element.InnerText.Trim(), type));
                SetFields(value, element);
                return value;
            }
            return ParseHelper.FromString(element.InnerText.Trim(), type);
        }

        internal static Type FindType(string name, Type baseType)
        {
            Type type = loadedAssemblies.SelectMany(assembly => assembly.GetTypes())
                .FirstOrDefault(candidate => (candidate.FullName == name || candidate.Name == name) && baseType.IsAssignableFrom(candidate));
            if (type == null)
            {
                throw new InvalidOperationException("Could not find the class " + name + ".");
            }
            return type;
        }
    }

    static class ParseHelper
    {
        public static object FromString(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Type))
            {
                return ModLoader.FindType(text, typeof(object));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
