// Stand-in of RimWorld (the game that hosts the mods): cells, rotations, things, their comps, and how they are made, spawned and destroyed.
// Only what the mods call; the real game is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public enum DestroyMode { Vanish }

    public struct IntVec3
    {
        public int x;
        public int y;
        public int z;

        public IntVec3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public bool WithinHorizontalDistanceOf(IntVec3 other, float maxDistance)
        {
            float dx = x - other.x;
            float dz = z - other.z;
            return dx * dx + dz * dz <= maxDistance * maxDistance;
        }

        public static IntVec3 operator +(IntVec3 a, IntVec3 b)
        {
            return new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static bool operator ==(IntVec3 a, IntVec3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(IntVec3 a, IntVec3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is IntVec3 && this == (IntVec3)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct IntRot
    {
        public int asInt;

        public static IntRot north { get { return new IntRot { asInt = 0 }; } }
        public static IntRot east { get { return new IntRot { asInt = 1 }; } }
        public static IntRot south { get { return new IntRot { asInt = 2 }; } }
        public static IntRot west { get { return new IntRot { asInt = 3 }; } }

        public static bool operator ==(IntRot a, IntRot b)
        {
            return a.asInt == b.asInt;
        }

        public static bool operator !=(IntRot a, IntRot b)
        {
            return a.asInt != b.asInt;
        }

        public override bool Equals(object obj)
        {
            return obj is IntRot && this == (IntRot)obj;
        }

        public override int GetHashCode()
        {
            return asInt;
        }
    }

    public class Thing
    {
        public ThingDef def;
        public IntVec3 Position;
        public IntRot Rotation;
        public int stackCount = 1;
        public bool Spawned;
        Faction factionInt;

        public Faction Faction { get { return factionInt; } }

        public void SetFactionDirect(Faction newFaction)
        {
            factionInt = newFaction;
        }

        public virtual void SpawnSetup()
        {
        }

        public virtual void Tick()
        {
        }

        public virtual void ExposeData()
        {
            Scribe_Values.LookValue(ref Position.x, "positionX", 0);
            Scribe_Values.LookValue(ref Position.z, "positionZ", 0);
            Scribe_Values.LookValue(ref Rotation.asInt, "rotation", 0);
            Scribe_Values.LookValue(ref stackCount, "stackCount", 1);
        }

        public virtual string GetInspectString()
        {
            return "";
        }

        // A plain thing offers no commands.
        public virtual IEnumerable<Command> GetCommands()
        {
            return null;
        }

        /// <summary>
        /// Only clears Spawned and drops the thing from the list, so designations that target it
        /// stay, unlike RimWorld, where destroying a thing also removes the designations on it.
        /// </summary>
        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            Spawned = false;
            Find.ListerThings.AllThings.Remove(this);
        }
    }

    public class ThingComp
    {
        public ThingWithComponents parent;
    }

    public class CompGlower : ThingComp
    {
        public bool Lit;
    }

    public class ThingWithComponents : Thing
    {
        public List<ThingComp> comps = new List<ThingComp>();

        public T GetComp<T>() where T : ThingComp
        {
            return comps.OfType<T>().FirstOrDefault();
        }
    }

    public class Building : ThingWithComponents
    {
    }

    // A planned building, that colonists turn into its frame.
    public class Blueprint : Thing
    {
    }

    // A building under construction, that colonists finish.
    public class Frame : Thing
    {
    }

    public static class ThingMaker
    {
        public static Thing MakeThing(ThingDef def)
        {
            Thing thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            ThingWithComponents withComps = thing as ThingWithComponents;
            if (withComps != null)
            {
                foreach (CompProperties properties in def.comps)
                {
                    ThingComp comp = (ThingComp)Activator.CreateInstance(properties.compClass);
                    comp.parent = withComps;
                    withComps.comps.Add(comp);
                }
            }
            return thing;
        }
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing thing, IntVec3 loc)
        {
            return Spawn(thing, loc, IntRot.north);
        }

        public static Thing Spawn(Thing thing, IntVec3 loc, IntRot rot)
        {
            // A thing replaces the one of the same def that already stands on the cell.
            Thing replaced = Find.ThingGrid.ThingAt(loc, thing.def);
            if (replaced != null)
            {
                replaced.Destroy();
            }
            thing.Position = loc;
            thing.Rotation = rot;
            thing.Spawned = true;
            Find.ListerThings.AllThings.Add(thing);
            thing.SpawnSetup();
            return thing;
        }
    }
}
