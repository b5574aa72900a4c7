// Stand-in of RimWorld (the game that hosts the mods): work tables and their bills, research, power, factions, sounds and the colonists' work.
// Only what the mods call, plus the host entries that finish research, connect power and let the colonists work; the real game is not rebuilt.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public enum BillRepeatMode { RepeatCount, Forever }

    public class Bill_Production
    {
        public RecipeDef recipe;
        public BillRepeatMode repeatMode = BillRepeatMode.RepeatCount;
        public int repeatCount = 1;
        public bool suspended;

        public Bill_Production(RecipeDef recipe)
        {
            this.recipe = recipe;
        }
    }

    public class BillStack : IEnumerable<Bill_Production>
    {
        List<Bill_Production> bills = new List<Bill_Production>();

        public Bill_Production this[int index] { get { return bills[index]; } }

        public int Count { get { return bills.Count; } }

        public void AddBill(Bill_Production bill)
        {
            bills.Add(bill);
        }

        public void Delete(Bill_Production bill)
        {
            bills.Remove(bill);
        }

        public IEnumerator<Bill_Production> GetEnumerator()
        {
            return bills.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Building_WorkTable : Building
    {
        public BillStack billStack = new BillStack();

        public override void ExposeData()
        {
            base.ExposeData();
            int billCount = billStack.Count;
            Scribe_Values.LookValue(ref billCount, "billCount", 0);
            for (int i = 0; i < billCount; i++)
            {
                string recipeName = Scribe.mode == LoadSaveMode.Saving ? billStack[i].recipe.defName : null;
                Scribe_Values.LookValue(ref recipeName, "bill" + i + "Recipe", null);
                if (Scribe.mode == LoadSaveMode.LoadingVars)
                {
                    billStack.AddBill(new Bill_Production(DefDatabase.GetNamed<RecipeDef>(recipeName)));
                }
                Scribe_Values.LookValue(ref billStack[i].repeatMode, "bill" + i + "RepeatMode", BillRepeatMode.RepeatCount);
                Scribe_Values.LookValue(ref billStack[i].repeatCount, "bill" + i + "RepeatCount", 1);
                Scribe_Values.LookValue(ref billStack[i].suspended, "bill" + i + "Suspended", false);
            }
        }
    }

    public class ResearchProjectDef : Def
    {
        public List<ResearchProjectDef> prerequisites = new List<ResearchProjectDef>();

        public static ResearchProjectDef Named(string defName)
        {
            return DefDatabase.GetNamed<ResearchProjectDef>(defName);
        }
    }

    public class ResearchManager
    {
        HashSet<ResearchProjectDef> finishedProjects = new HashSet<ResearchProjectDef>();

        public bool IsFinished(ResearchProjectDef project)
        {
            return finishedProjects.Contains(project);
        }

        // Host entry: a project is researched once its prerequisites are.
        public void FinishProject(ResearchProjectDef project)
        {
            if (!project.prerequisites.All(IsFinished))
            {
                Log.Error("The prerequisites of " + project.defName + " are not researched.");
                return;
            }
            finishedProjects.Add(project);
        }
    }

    public class CompPower : ThingComp
    {
        // One watt for one tick, in watt-days (a day is 60000 ticks).
        public const float WattsToWattDaysPerTick = 1f / 60000f;

        public PowerNet PowerNet;
    }

    public class CompPowerTrader : CompPower
    {
        // Produced power is positive, consumed power negative.
        public float powerOutput;

        public bool PowerOn
        {
            get { return PowerNet != null && (PowerNet.CurrentEnergyGainRate() >= 0 || PowerNet.CurrentStoredEnergy() > 0); }
        }
    }

    public class PowerNet
    {
        List<CompPowerTrader> connectedComps = new List<CompPowerTrader>();
        float storedEnergy;

        // Host entry: a net whose batteries hold the given energy.
        public PowerNet(float storedEnergy)
        {
            this.storedEnergy = storedEnergy;
        }

        // Host entry.
        public void Connect(CompPowerTrader comp)
        {
            connectedComps.Add(comp);
            comp.PowerNet = this;
        }

        public float CurrentEnergyGainRate()
        {
            return connectedComps.Sum(comp => comp.powerOutput) * CompPower.WattsToWattDaysPerTick;
        }

        public float CurrentStoredEnergy()
        {
            return storedEnergy;
        }
    }

    public class Faction
    {
        public static readonly Faction OfColony = new Faction();
    }

    public static class DesignationDefOf
    {
        public static DesignationDef Haul { get { return DefDatabase.GetNamed<DesignationDef>("Haul"); } }
    }
}

namespace Verse.Sound
{
    public class SoundDef : Def
    {
        public static SoundDef Named(string defName)
        {
            return DefDatabase.GetNamed<SoundDef>(defName);
        }
    }
}

namespace Verse.AI
{
    // Host entry: the colonists' work, one step of each task at a time.
    public static class Colonists
    {
        public static void Work()
        {
            foreach (Thing thing in Find.ListerThings.AllThings.ToList())
            {
                // Each bill waiting on a work table gets one iteration done.
                RimWorld.Building_WorkTable workTable = thing as RimWorld.Building_WorkTable;
                if (workTable != null)
                {
                    foreach (RimWorld.Bill_Production bill in workTable.billStack.Where(bill => !bill.suspended && bill.repeatCount > 0))
                    {
                        bill.repeatCount -= 1;
                    }
                }

                // A blueprint is built into its frame, a frame into the finished thing.
                if (thing.Spawned && thing.def.entityDefToBuild != null)
                {
                    ThingDef builtDef = thing.def.entityType == EntityType.Blueprint ? thing.def.entityDefToBuild.frameDef : thing.def.entityDefToBuild;
                    thing.Destroy();
                    Thing built = ThingMaker.MakeThing(builtDef);
                    built.SetFactionDirect(thing.Faction);
                    GenSpawn.Spawn(built, thing.Position, thing.Rotation);
                }
            }
        }
    }
}
