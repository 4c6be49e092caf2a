// Stand-in for the host game (RimWorld), not the real thing: work givers scan the map's things; the closest reachable thing is found by a plain search.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RimWorld
{
    public partial class WorkGiverDef : Def
    {
        public Type giverClass;
        public WorkTypeDef workType;
        private WorkGiver workerInt;
        public WorkGiver Worker
        {
            get
            {
                if (workerInt == null) { workerInt = (WorkGiver)Activator.CreateInstance(giverClass); workerInt.def = this; }
                return workerInt;
            }
        }
    }

    public abstract partial class WorkGiver
    {
        public WorkGiverDef def;
        public virtual bool ShouldSkip(Pawn pawn, bool forced = false) => false;
        public virtual Job NonScanJob(Pawn pawn) => null;
    }

    public abstract partial class WorkGiver_Scanner : WorkGiver
    {
        public virtual ThingRequest PotentialWorkThingRequest => ThingRequest.ForGroup(ThingRequestGroup.Undefined);
        public virtual IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn) => null;
        public virtual PathEndMode PathEndMode => PathEndMode.Touch;
        public virtual Danger MaxPathDanger(Pawn pawn) => Danger.Deadly;
        public virtual bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false) => JobOnThing(pawn, t, forced) != null;
        public virtual Job JobOnThing(Pawn pawn, Thing t, bool forced = false) => null;

        /// <summary>What the host does when the pawn looks for work: the first thing this giver has a job on.</summary>
        public Job TryGiveJob(Pawn pawn, bool forced = false)
        {
            if (ShouldSkip(pawn, forced)) return null;
            var things = PotentialWorkThingsGlobal(pawn) ?? pawn.Map.listerThings.ThingsMatching(PotentialWorkThingRequest);
            foreach (var t in things.ToList())
                if (HasJobOnThing(pawn, t, forced)) return JobOnThing(pawn, t, forced);
            return null;
        }
    }
}

namespace Verse
{
    using RimWorld;

    /// <summary>The host reaches a work giver only through the work type its def names.</summary>
    public partial class WorkTypeDef
    {
        public List<WorkGiverDef> workGiversByPriority = new List<WorkGiverDef>();
        public override void ResolveReferences() => workGiversByPriority = DefDatabase<WorkGiverDef>.AllDefs.Where(g => g.workType == this).ToList();
    }

    public static class GenClosest
    {
        public static Thing ClosestThingReachable(IntVec3 root, Map map, ThingRequest thingReq, PathEndMode peMode, TraverseParms traverseParams, float maxDistance = 9999f, Predicate<Thing> validator = null, IEnumerable<Thing> customGlobalSearchSet = null, int searchRegionsMin = 0, int searchRegionsMax = -1, bool forceAllowGlobalSearch = false, RegionType traversableRegionTypes = RegionType.Set_Passable, bool ignoreEntirelyForbiddenRegions = false, bool lookInHaulSources = false)
        {
            var candidates = customGlobalSearchSet ?? map.listerThings.ThingsMatching(thingReq);
            return candidates.Where(t => t.Spawned && (t.Position - root).LengthHorizontal <= maxDistance && (validator == null || validator(t)))
                .OrderBy(t => (t.Position - root).LengthHorizontalSquared).FirstOrDefault();
        }

        public static Thing ClosestThing_Global(IntVec3 center, IEnumerable<Thing> searchSet, float maxDistance = 99999f, Predicate<Thing> validator = null, Func<Thing, float> priorityGetter = null, bool lookInHaulSources = false) =>
            searchSet.Where(t => (t.Position - center).LengthHorizontal <= maxDistance && (validator == null || validator(t))).OrderBy(t => (t.Position - center).LengthHorizontalSquared).FirstOrDefault();
    }

    public struct TraverseParms
    {
        public Pawn pawn;
        public Danger maxDanger;
        public TraverseMode mode;
        public static TraverseParms For(Pawn pawn, Danger maxDanger = Danger.Deadly, TraverseMode mode = TraverseMode.ByPawn, bool canBashDoors = false, bool alwaysUseAvoidGrid = false, bool canBashFences = false) => new TraverseParms { pawn = pawn, maxDanger = maxDanger, mode = mode };
        public static TraverseParms For(TraverseMode mode, Danger maxDanger = Danger.Deadly, bool canBashDoors = false, bool alwaysUseAvoidGrid = false, bool canBashFences = false) => new TraverseParms { mode = mode, maxDanger = maxDanger };
        public static implicit operator TraverseParms(Pawn p) => For(p);
    }

    [Flags]
    public enum RegionType { None = 0, ImpassableFreeAirExchange = 1, Normal = 2, Portal = 4, Fence = 8, Set_Passable = 14, Set_Impassable = 1, Set_All = 15 }
}
