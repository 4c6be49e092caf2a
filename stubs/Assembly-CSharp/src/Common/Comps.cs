// Stand-in for the host game (RimWorld), not the real thing: plain power, flick, refuel, breakdown and temperature comps.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class CompProperties_Power : CompProperties
    {
        public float basePowerConsumption;
        public bool transmitsPower;
    }

    public partial class CompProperties_Battery : CompProperties_Power
    {
        public float storedEnergyMax = 1000f;
        public CompProperties_Battery() { compClass = typeof(CompPowerBattery); }
    }

    public abstract partial class CompPower : ThingComp
    {
        public CompProperties_Power Props => (CompProperties_Power)props;
    }

    /// <summary>Powered while its switch is on and it is not broken down; a test may cut it with powerOutput or PowerOn.</summary>
    public partial class CompPowerTrader : CompPower
    {
        private bool powerOnInt = true;
        public float powerOutputInt;
        public bool PowerOn
        {
            // This stub works out PowerOn from its own flag, the flick switch and breakdown.
            // RimWorld's getter returns only the flag that its power net sets.
            get => powerOnInt && (parent.GetComp<CompFlickable>()?.SwitchIsOn ?? true) && !(parent.GetComp<CompBreakdownable>()?.BrokenDown ?? false);
            set => powerOnInt = value;
        }
        public float PowerOutput { get => powerOutputInt; set => powerOutputInt = value; }
        public override void PostSpawnSetup(bool respawningAfterLoad) { powerOutputInt = -Props.basePowerConsumption; }
    }

    public partial class CompPowerBattery : CompPower
    {
        private float storedEnergy;
        public new CompProperties_Battery Props => (CompProperties_Battery)props;
        public float StoredEnergy => storedEnergy;
        public float StoredEnergyPct => storedEnergy / Props.storedEnergyMax;
        public float AmountCanAccept => Props.storedEnergyMax - storedEnergy;
        /// <summary>
        /// Stored energy rises by the whole amount here. RimWorld scales the amount by the
        /// battery's efficiency first.
        /// </summary>
        public void AddEnergy(float amount) => storedEnergy = System.Math.Min(Props.storedEnergyMax, storedEnergy + amount);
        public void DrawPower(float amount) => storedEnergy = System.Math.Max(0f, storedEnergy - amount);
        public void SetStoredEnergyPct(float pct) => storedEnergy = Props.storedEnergyMax * pct;
        public override void PostExposeData() { Scribe_Values.Look(ref storedEnergy, "storedPower"); }
    }

    public partial class CompProperties_Flickable : CompProperties
    {
        public CompProperties_Flickable() { compClass = typeof(CompFlickable); }
    }

    public partial class CompFlickable : ThingComp
    {
        private bool switchOnInt = true;
        private bool wantSwitchOn = true;
        public bool SwitchIsOn { get => switchOnInt; set => switchOnInt = wantSwitchOn = value; }
        public bool WantsFlick() => wantSwitchOn != switchOnInt;
        /// <summary>A pawn's flick: the switch takes the wanted state.</summary>
        public void DoFlick() { switchOnInt = !switchOnInt; wantSwitchOn = switchOnInt; }
        public override void PostExposeData() { Scribe_Values.Look(ref switchOnInt, "switchOn", true); wantSwitchOn = switchOnInt; }
    }

    public partial class CompProperties_Refuelable : CompProperties
    {
        public float fuelCapacity = 2f;
        public float initialFuelPercent;
        public float fuelConsumptionRate = 1f;
        public ThingFilter fuelFilter;
        public CompProperties_Refuelable() { compClass = typeof(CompRefuelable); }
    }

    public partial class CompRefuelable : ThingComp
    {
        private float fuel;
        public CompProperties_Refuelable Props => (CompProperties_Refuelable)props;
        public float Fuel => fuel;
        public bool HasFuel => fuel > 0f;
        public bool IsFull => fuel >= Props.fuelCapacity;
        public float FuelPercentOfMax => fuel / Props.fuelCapacity;
        public override void Initialize(CompProperties props) { base.Initialize(props); fuel = Props.fuelCapacity * Props.initialFuelPercent; }
        /// <summary>
        /// Fuel rises by the plain amount here, capped at capacity. RimWorld scales the amount by a
        /// difficulty multiplier and broadcasts a Refueled signal.
        /// </summary>
        public void Refuel(float amount) => fuel = System.Math.Min(Props.fuelCapacity, fuel + amount);
        public void ConsumeFuel(float amount) => fuel = System.Math.Max(0f, fuel - amount);
        public override void PostExposeData() { Scribe_Values.Look(ref fuel, "fuel"); }
    }

    public partial class CompProperties_Breakdownable : CompProperties
    {
        public CompProperties_Breakdownable() { compClass = typeof(CompBreakdownable); }
    }

    public partial class CompBreakdownable : ThingComp
    {
        private bool brokenDownInt;
        public bool BrokenDown => brokenDownInt;
        public void DoBreakdown() => brokenDownInt = true;
        public void Notify_Repaired() => brokenDownInt = false;
        public override void PostExposeData() { Scribe_Values.Look(ref brokenDownInt, "brokenDown"); }
    }

    public partial class CompProperties_TempControl : CompProperties
    {
        public float defaultTargetTemperature = 21f;
        public CompProperties_TempControl() { compClass = typeof(CompTempControl); }
    }

    public partial class CompTempControl : ThingComp
    {
        public float targetTemperature = -99999f;
        public CompProperties_TempControl Props => (CompProperties_TempControl)props;
        public override void PostSpawnSetup(bool respawningAfterLoad) { if (targetTemperature < -2000f) targetTemperature = Props.defaultTargetTemperature; }
        public override void PostExposeData() { Scribe_Values.Look(ref targetTemperature, "targetTemperature"); }
    }

    /// <summary>Which things a filter lets through: by def, and by category.</summary>
    public partial class ThingFilter
    {
        public List<ThingDef> thingDefs = new List<ThingDef>();
        public List<string> categories = new List<string>();
        private readonly HashSet<ThingDef> allowed = new HashSet<ThingDef>();
        public IEnumerable<ThingDef> AllowedThingDefs => allowed.Concat(thingDefs).Distinct();
        public bool Allows(ThingDef def) => allowed.Contains(def) || thingDefs.Contains(def);
        public bool Allows(Thing t) => Allows(t.def);
        public void SetAllow(ThingDef def, bool allow) { if (allow) allowed.Add(def); else { allowed.Remove(def); thingDefs.Remove(def); } }
        public void SetAllowAll(ThingFilter parentFilter, bool includeNonStorable = false) { foreach (var d in parentFilter?.AllowedThingDefs ?? DefDatabase<ThingDef>.AllDefs) allowed.Add(d); }
        /// <summary>
        /// Both exception lists are ignored in this stub, so every def is disallowed. RimWorld
        /// keeps the excepted defs and filters allowed.
        /// </summary>
        public void SetDisallowAll(IEnumerable<ThingDef> exceptedDefs = null, IEnumerable<SpecialThingFilterDef> exceptedFilters = null) { allowed.Clear(); thingDefs.Clear(); }
        public void CopyAllowancesFrom(ThingFilter other) { allowed.Clear(); foreach (var d in other.AllowedThingDefs) allowed.Add(d); }
    }

    public partial class SpecialThingFilterDef : Def { }
}
