// Stand-in for the host game (Verse/RimWorld), not the real thing: hediffs, body parts, needs, apparel and the mind state.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class BodyDef : Def
    {
        public BodyPartRecord corePart;
        public List<BodyPartRecord> AllParts
        {
            get { var list = new List<BodyPartRecord>(); void Walk(BodyPartRecord r) { if (r == null) return; list.Add(r); foreach (var c in r.parts) { c.parent = r; c.body = this; Walk(c); } } Walk(corePart); return list; }
        }
        public IEnumerable<BodyPartRecord> GetPartsWithDef(BodyPartDef def) => AllParts.Where(p => p.def == def);
    }

    public partial class BodyPartRecord
    {
        public BodyDef body;
        public BodyPartDef def;
        public string customLabel;
        public List<BodyPartRecord> parts = new List<BodyPartRecord>();
        public BodyPartRecord parent;
        public List<BodyPartGroupDef> groups = new List<BodyPartGroupDef>();
        public string Label => customLabel ?? def?.label;
        public bool IsInGroup(BodyPartGroupDef group) => groups.Contains(group);
    }

    public partial class BodyPartGroupDef : Def { }

    public partial class HediffDef
    {
        public Type hediffClass = typeof(HediffWithComps);
        public float initialSeverity = 0.5f;
        public float lethalSeverity = -1f;
        public float maxSeverity = float.MaxValue;
        public bool isBad = true;
        public bool tendable;
    }

    public partial class Hediff : IExposable
    {
        public HediffDef def;
        public Pawn pawn;
        public BodyPartRecord Part;
        public int ageTicks;
        protected float severityInt;
        /// <summary>
        /// The setter only caps severity at the def's maximum. RimWorld also clamps it from below
        /// to the def's minimum severity.
        /// </summary>
        public virtual float Severity { get => severityInt; set => severityInt = Mathf.Min(value, def.maxSeverity); }
        public virtual string Label => def.label;
        public string LabelCap => Label.CapitalizeFirst();
        public virtual bool ShouldRemove => Severity <= 0f;
        public virtual float PainOffset => 0f;
        public virtual void PostMake() { Severity = Mathf.Max(Severity, def.initialSeverity); }
        public virtual void PostAdd(DamageInfo? dinfo) { }
        public virtual void PostRemoved() { }
        public virtual void Tick() { ageTicks++; }
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref severityInt, "severity");
        }
        public override string ToString() => def?.defName;
    }

    public partial class HediffWithComps : Hediff { }

    public static class HediffMaker
    {
        public static Hediff MakeHediff(HediffDef def, Pawn pawn, BodyPartRecord partRecord = null)
        {
            var h = (Hediff)Activator.CreateInstance(def.hediffClass);
            h.def = def; h.pawn = pawn; h.Part = partRecord;
            h.PostMake();
            return h;
        }
    }

    public partial class HediffSet
    {
        public Pawn pawn;
        public List<Hediff> hediffs = new List<Hediff>();
        public HediffSet(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// mustBeVisible is ignored here and in the lookups below, so hidden hediffs count too.
        /// RimWorld skips invisible hediffs when it is true.
        /// </summary>
        public bool HasHediff(HediffDef def, bool mustBeVisible = false) => hediffs.Any(h => h.def == def);
        public bool HasHediff(HediffDef def, BodyPartRecord part, bool mustBeVisible = false) => hediffs.Any(h => h.def == def && h.Part == part);
        public bool HasHediff<T>(bool mustBeVisible = false) where T : Hediff => hediffs.OfType<T>().Any();
        public Hediff GetFirstHediffOfDef(HediffDef def, bool mustBeVisible = false) => hediffs.FirstOrDefault(h => h.def == def);
        public T GetFirstHediff<T>() where T : Hediff => hediffs.OfType<T>().FirstOrDefault();
        public void GetHediffs<T>(ref List<T> resultHediffs, Predicate<T> filter = null) where T : Hediff
        {
            resultHediffs.Clear();
            resultHediffs.AddRange(hediffs.OfType<T>().Where(h => filter == null || filter(h)));
        }
        public float PainTotal => Mathf.Clamp01(hediffs.Sum(h => h.PainOffset));
        /// <summary>
        /// This stub returns every part in the body tree, including missing ones. RimWorld leaves
        /// out parts that carry a missing-part hediff.
        /// </summary>
        public IEnumerable<BodyPartRecord> GetNotMissingParts() => pawn.RaceProps.body?.AllParts ?? Enumerable.Empty<BodyPartRecord>();
        public BodyPartRecord GetBrain() => GetNotMissingParts().FirstOrDefault(p => p.def?.defName == "Brain");
    }

    public partial class Pawn_HealthTracker
    {
        public Pawn pawn;
        public HediffSet hediffSet;
        public bool Dead;
        public bool Downed;
        public PawnCapacitiesHandler capacities;
        public Pawn_HealthTracker(Pawn pawn) { this.pawn = pawn; hediffSet = new HediffSet(pawn); capacities = new PawnCapacitiesHandler(pawn); }

        public Hediff AddHediff(HediffDef def, BodyPartRecord part = null, DamageInfo? dinfo = null, DamageWorker.DamageResult result = null)
        {
            var h = HediffMaker.MakeHediff(def, pawn, part);
            AddHediff(h, part, dinfo, result);
            return h;
        }

        /// <summary>
        /// Each call appends a new hediff. RimWorld first tries to merge it into an existing hediff
        /// of the same def.
        /// </summary>
        public void AddHediff(Hediff hediff, BodyPartRecord part = null, DamageInfo? dinfo = null, DamageWorker.DamageResult result = null)
        {
            if (part != null) hediff.Part = part;
            hediff.pawn = pawn;
            hediffSet.hediffs.Add(hediff);
            hediff.PostAdd(dinfo);
            foreach (var giver in HediffGivers) if (!giver.OnHediffAdded(pawn, hediff)) return;
            CheckForStateChange(dinfo, hediff);
        }

        public void RemoveHediff(Hediff hediff)
        {
            if (hediffSet.hediffs.Remove(hediff)) hediff.PostRemoved();
        }

        /// <summary>
        /// Only the def's lethal severity is compared here. RimWorld tests the pawn's whole health
        /// state with the hediff added.
        /// </summary>
        public bool WouldDieAfterAddingHediff(HediffDef def, BodyPartRecord part, float severity) => def.lethalSeverity > 0f && severity >= def.lethalSeverity;

        /// <summary>
        /// Only lethal severity is checked, and this method never changes Downed. RimWorld also
        /// handles downing here.
        /// </summary>
        public void CheckForStateChange(DamageInfo? dinfo, Hediff hediff)
        {
            if (!Dead && hediff != null && hediff.def.lethalSeverity > 0f && hediff.Severity >= hediff.def.lethalSeverity) pawn.Kill(dinfo, hediff);
        }

        public void HealthTick()
        {
            if (pawn.IsHashIntervalTick(60)) foreach (var giver in HediffGivers) giver.OnIntervalPassed(pawn, null);
            foreach (var h in hediffSet.hediffs.ToList())
            {
                h.Tick();
                if (h.ShouldRemove) RemoveHediff(h);
            }
        }
    }

    public partial class PawnCapacityDef : Def { }

    public partial class PawnCapacitiesHandler
    {
        public Pawn pawn;
        public readonly Dictionary<PawnCapacityDef, float> levels = new Dictionary<PawnCapacityDef, float>();
        public PawnCapacitiesHandler(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Levels are not computed from hediffs as in RimWorld. A capacity with no entry in levels
        /// reads as 1.
        /// </summary>
        public float GetLevel(PawnCapacityDef capacity) => levels.TryGetValue(capacity, out var l) ? l : 1f;
        public bool CapableOf(PawnCapacityDef capacity) => GetLevel(capacity) > 0f;
    }

    public partial class ApparelLayerDef : Def { }

    public partial class ApparelProperties
    {
        public List<ApparelLayerDef> layers = new List<ApparelLayerDef>();
        public List<BodyPartGroupDef> bodyPartGroups = new List<BodyPartGroupDef>();
        public List<string> tags = new List<string>();
        public string wornGraphicPath = "";
        public List<string> wornGraphicPaths = new List<string>();
        public bool immuneToToxGasExposure;
        public ApparelLayerDef LastLayer => layers.LastOrDefault();
    }

    public partial class IngestibleProperties
    {
        public FoodTypeFlags foodType;
    }

    [Flags]
    public enum FoodTypeFlags { None = 0, VegetableOrFruit = 1, Meat = 2, Fluid = 4, Corpse = 8, Seed = 16, AnimalProduct = 32, Plant = 64, Tree = 128, Meal = 256, Processed = 512, Liquor = 1024, Kibble = 2048 }
}

namespace RimWorld
{
    using Verse;

    public partial class Apparel : ThingWithComps
    {
        public Pawn Wearer => (holdingOwner?.Owner as Pawn_ApparelTracker)?.pawn;
    }

    public partial class Pawn_ApparelTracker : IThingHolder
    {
        public Pawn pawn;
        private readonly ThingOwner<Apparel> wornApparel;
        public Pawn_ApparelTracker(Pawn pawn) { this.pawn = pawn; wornApparel = new ThingOwner<Apparel>(this); }
        public List<Apparel> WornApparel => wornApparel.InnerListForReading;
        public int WornApparelCount => wornApparel.Count;
        public bool AnyApparel => wornApparel.Count > 0;
        /// <summary>
        /// dropReplacedApparel and locked are ignored, and apparel on the same layers is not taken
        /// off as RimWorld does.
        /// </summary>
        public void Wear(Apparel newApparel, bool dropReplacedApparel = true, bool locked = false) => wornApparel.TryAddOrTransfer(newApparel);
        public void Remove(Apparel ap) => wornApparel.Remove(ap);
        public IThingHolder ParentHolder => pawn;
        public ThingOwner GetDirectlyHeldThings() => wornApparel;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
    }

    public partial class NeedDef
    {
        public Type needClass;
    }

    public abstract partial class Need : IExposable
    {
        public NeedDef def;
        protected Pawn pawn;
        protected float curLevelInt = 0.5f;
        public Need() { }
        public Need(Pawn pawn) { this.pawn = pawn; }
        public virtual float MaxLevel => 1f;
        public virtual float CurLevel { get => curLevelInt; set => curLevelInt = Mathf.Clamp(value, 0f, MaxLevel); }
        public float CurLevelPercentage { get => CurLevel / MaxLevel; set => CurLevel = value * MaxLevel; }
        public string LabelCap => def.LabelCap;
        /// <summary>
        /// No need shown here overrides this, so need levels never fall over time as they do in
        /// RimWorld.
        /// </summary>
        public virtual void NeedInterval() { }
        public virtual void SetInitialLevel() { CurLevelPercentage = 0.5f; }
        public virtual void ExposeData() { Scribe_Defs.Look(ref def, "def"); Scribe_Values.Look(ref curLevelInt, "curLevel"); }
    }

    public partial class Need_Food : Need
    {
        public Need_Food(Pawn pawn) : base(pawn) { }
        public override float MaxLevel => pawn.BodySize;
    }

    public partial class Need_Rest : Need { public Need_Rest(Pawn pawn) : base(pawn) { } }

    public partial class Need_Mood : Need
    {
        public ThoughtHandler thoughts;
        public Need_Mood(Pawn pawn) : base(pawn) { thoughts = new ThoughtHandler(pawn); }
    }

    public partial class Pawn_NeedsTracker
    {
        public Pawn pawn;
        private readonly List<Need> needs = new List<Need>();
        public Need_Mood mood;
        public Need_Food food;
        public Need_Rest rest;
        public Pawn_NeedsTracker(Pawn pawn) { this.pawn = pawn; }
        public List<Need> AllNeeds => needs;
        public T TryGetNeed<T>() where T : Need => needs.OfType<T>().FirstOrDefault();
        public Need TryGetNeed(NeedDef def) => needs.FirstOrDefault(n => n.def == def);
        public void AddNeed(NeedDef def)
        {
            var need = (Need)Activator.CreateInstance(def.needClass, pawn);
            need.def = def;
            need.SetInitialLevel();
            needs.Add(need);
            mood ??= need as Need_Mood; food ??= need as Need_Food; rest ??= need as Need_Rest;
        }
        public void NeedsTrackerTick() { if (pawn.IsHashIntervalTick(150)) foreach (var n in needs.ToList()) n.NeedInterval(); }
    }

    public partial class ThoughtDef
    {
        public Type thoughtClass;
        public Type workerClass;
        public int durationDays;
    }

    public partial class Thought : IExposable
    {
        public ThoughtDef def;
        public Pawn pawn;
        public virtual void ExposeData() { Scribe_Defs.Look(ref def, "def"); }
    }

    public partial class Thought_Memory : Thought
    {
        public Pawn otherPawn;
        public int age;
    }

    public partial class ThoughtHandler
    {
        public Pawn pawn;
        public MemoryThoughtHandler memories;
        public ThoughtHandler(Pawn pawn) { this.pawn = pawn; memories = new MemoryThoughtHandler(pawn); }
    }

    public partial class MemoryThoughtHandler
    {
        public Pawn pawn;
        private readonly List<Thought_Memory> memories = new List<Thought_Memory>();
        public MemoryThoughtHandler(Pawn pawn) { this.pawn = pawn; }
        public List<Thought_Memory> Memories => memories;
        public void TryGainMemory(ThoughtDef def, Pawn otherPawn = null, Precept sourcePrecept = null) => TryGainMemory(ThoughtMaker.MakeThought(def), otherPawn);
        /// <summary>
        /// Every memory is appended. RimWorld first checks whether the pawn can get the thought and
        /// merges or limits stacked memories.
        /// </summary>
        public void TryGainMemory(Thought_Memory newThought, Pawn otherPawn = null)
        {
            newThought.pawn = pawn; newThought.otherPawn = otherPawn;
            memories.Add(newThought);
        }
        public Thought_Memory GetFirstMemoryOfDef(ThoughtDef def) => memories.FirstOrDefault(m => m.def == def);
        public int NumMemoriesOfDef(ThoughtDef def) => memories.Count(m => m.def == def);
    }

    public partial class Precept { }

    public static partial class ThoughtMaker
    {
        public static Thought_Memory MakeThought(ThoughtDef def)
        {
            var t = (Thought_Memory)Activator.CreateInstance(def.thoughtClass ?? typeof(Thought_Memory));
            t.def = def;
            return t;
        }
    }

    public partial class MentalStateDef : Def
    {
        public Type stateClass = typeof(MentalState);
        public bool IsAggro;
    }

    public partial class MentalState : IExposable
    {
        public Pawn pawn;
        public MentalStateDef def;
        public int age;
        public virtual void RecoverFromState() => pawn.mindState.mentalStateHandler.ClearMentalStateDirect();
        public virtual void ExposeData() { Scribe_Defs.Look(ref def, "def"); }
    }

    public partial class MentalStateHandler
    {
        public Pawn pawn;
        private MentalState curStateInt;
        public MentalStateHandler(Pawn pawn) { this.pawn = pawn; }
        public MentalState CurState => curStateInt;
        public bool InMentalState => curStateInt != null;
        /// <summary>
        /// Every argument but stateDef is ignored. It always returns true and replaces any current
        /// state, whereas RimWorld can refuse.
        /// </summary>
        public bool TryStartMentalState(MentalStateDef stateDef, string reason = null, bool forced = false, bool forceWake = false, bool causedByMood = false, Pawn otherPawn = null, bool transitionSilently = false, bool causedByDamage = false, bool causedByPsycast = false)
        {
            curStateInt = (MentalState)Activator.CreateInstance(stateDef.stateClass);
            curStateInt.def = stateDef; curStateInt.pawn = pawn;
            return true;
        }
        public void ClearMentalStateDirect() => curStateInt = null;
    }

    public partial class MentalBreaker
    {
        public Pawn pawn;
        public MentalBreaker(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// The thresholds are fixed here. RimWorld derives them from the pawn's mental break
        /// threshold stat.
        /// </summary>
        public float BreakThresholdExtreme => 0.05f;
        public float BreakThresholdMajor => 0.2f;
        public float BreakThresholdMinor => 0.35f;
    }
}

namespace Verse.AI
{
    using RimWorld;

    public partial class Pawn_MindState
    {
        public Pawn pawn;
        public MentalStateHandler mentalStateHandler;
        public MentalBreaker mentalBreaker;
        public PawnDuty duty;
        public bool Active = true;
        public Pawn_MindState(Pawn pawn) { this.pawn = pawn; mentalStateHandler = new MentalStateHandler(pawn); mentalBreaker = new MentalBreaker(pawn); }
        public void MindStateTick() { }
    }

    public partial class PawnDuty
    {
        public DutyDef def;
        public LocalTargetInfo focus;
        public float radius = -1f;
        public PawnDuty() { }
        public PawnDuty(DutyDef def) { this.def = def; }
        public PawnDuty(DutyDef def, LocalTargetInfo focus, float radius = -1f) { this.def = def; this.focus = focus; this.radius = radius; }
    }
}
