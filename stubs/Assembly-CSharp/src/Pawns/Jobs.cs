// Stand-in for the host game (Verse.AI), not the real thing: a job's driver runs its toils in order on the pawn's ticks;
// going somewhere arrives at once.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class JobDef
    {
        public Type driverClass;
        public string reportString = "Doing something.";
        public bool casualInterruptible = true;
    }
}

namespace Verse.AI
{
    public enum JobCondition : byte { None = 0, Ongoing = 1, Succeeded = 2, Incompletable = 4, InterruptOptional = 8, InterruptForced = 16, QueuedNoLongerValid = 32, Errored = 64, ErroredPather = 128 }
    public enum TargetIndex : byte { None, A, B, C }
    public enum ToilCompleteMode : byte { Undefined, Instant, PatherArrival, Delay, FinishedBusy, Never }
    public enum Danger : byte { Unspecified, None, Some, Deadly }

    public partial class Job : IExposable, ILoadReferenceable
    {
        private static int nextId;
        public JobDef def;
        /// <summary>
        /// Ids come from a static counter that restarts each run. RimWorld takes them from its
        /// unique-id manager.
        /// </summary>
        public int loadID = nextId++;
        public LocalTargetInfo targetA = LocalTargetInfo.Invalid, targetB = LocalTargetInfo.Invalid, targetC = LocalTargetInfo.Invalid;
        public List<LocalTargetInfo> targetQueueA, targetQueueB;
        public List<int> countQueue;
        public int count = -1;
        public bool haulMode;
        public bool playerForced;
        public int expiryInterval = -1;
        public Job() { }
        public Job(JobDef def) { this.def = def; }
        public Job(JobDef def, LocalTargetInfo targetA) : this(def) { this.targetA = targetA; }
        public Job(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) : this(def, targetA) { this.targetB = targetB; }
        public Job(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB, LocalTargetInfo targetC) : this(def, targetA, targetB) { this.targetC = targetC; }

        public LocalTargetInfo GetTarget(TargetIndex ind) => ind switch { TargetIndex.A => targetA, TargetIndex.B => targetB, TargetIndex.C => targetC, _ => LocalTargetInfo.Invalid };
        public void SetTarget(TargetIndex ind, LocalTargetInfo pack)
        {
            if (ind == TargetIndex.A) targetA = pack; else if (ind == TargetIndex.B) targetB = pack; else if (ind == TargetIndex.C) targetC = pack;
        }
        public List<LocalTargetInfo> GetTargetQueue(TargetIndex ind) => ind == TargetIndex.A ? targetQueueA ??= new List<LocalTargetInfo>() : targetQueueB ??= new List<LocalTargetInfo>();
        public JobDriver MakeDriver(Pawn driverPawn)
        {
            var d = (JobDriver)Activator.CreateInstance(def.driverClass);
            d.pawn = driverPawn; d.job = this;
            return d;
        }
        /// <summary>
        /// Only def is saved, so targets, counts and flags are lost across save and load, unlike
        /// RimWorld.
        /// </summary>
        public void ExposeData() { Scribe_Defs.Look(ref def, "def"); }
        public string GetUniqueLoadID() => "Job_" + loadID;
        public override string ToString() => def?.defName;
    }

    public static class JobMaker
    {
        /// <summary>
        /// Each call makes a new Job, where RimWorld's JobMaker takes jobs from a pool.
        /// </summary>
        public static Job MakeJob(JobDef def) => new Job(def);
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA) => new Job(def, targetA);
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) => new Job(def, targetA, targetB);
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB, LocalTargetInfo targetC) => new Job(def, targetA, targetB, targetC);
        /// <summary>
        /// checkOverrideOnExpiry is ignored here.
        /// </summary>
        public static Job MakeJob(JobDef def, LocalTargetInfo targetA, int expiryInterval, bool checkOverrideOnExpiry = false) => new Job(def, targetA) { expiryInterval = expiryInterval };
    }

    public partial class Toil
    {
        public Pawn actor;
        public Action initAction;
        public List<Action> tickActions;
        public Action tickAction { set => (tickActions ??= new List<Action>()).Add(value); }
        public List<Action> finishActions;
        public List<Func<JobCondition>> endConditions = new List<Func<JobCondition>>();
        public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
        public int defaultDuration;
        public string debugName;
        public bool atomicWithPrevious;
        public void AddFinishAction(Action action) => (finishActions ??= new List<Action>()).Add(action);
        public void AddEndCondition(Func<JobCondition> cond) => endConditions.Add(cond);
        public void AddFailCondition(Func<bool> cond) => endConditions.Add(() => cond() ? JobCondition.Incompletable : JobCondition.Ongoing);
        public void AddPreInitAction(Action action) { var old = initAction; initAction = () => { action(); old?.Invoke(); }; }
        public Toil FailOn(Func<bool> cond) { AddFailCondition(cond); return this; }
    }

    public abstract partial class JobDriver : IExposable
    {
        public Pawn pawn;
        public Job job;
        public bool asleep;
        public bool ended;
        public int ticksLeftThisToil = 99999;
        public int startTick;
        private List<Toil> toils;
        private int curToilIndex = -1;
        private readonly List<Func<JobCondition>> globalFailConditions = new List<Func<JobCondition>>();
        private readonly List<Action> globalFinishActions = new List<Action>();
        public Map Map => pawn.Map;
        public LocalTargetInfo TargetA => job.targetA;
        public LocalTargetInfo TargetB => job.targetB;
        public LocalTargetInfo TargetC => job.targetC;
        public Thing TargetThingA => job.targetA.Thing;
        public Thing TargetThingB => job.targetB.Thing;
        public Thing TargetThingC => job.targetC.Thing;
        public Toil CurToil => toils != null && curToilIndex >= 0 && curToilIndex < toils.Count ? toils[curToilIndex] : null;
        public int CurToilIndex => curToilIndex;
        public bool OnLastToil => toils != null && curToilIndex == toils.Count - 1;
        public virtual string GetReport() => job.def.reportString;

        public abstract bool TryMakePreToilReservations(bool errorOnFailed);
        protected abstract IEnumerable<Toil> MakeNewToils();
        public virtual void Notify_Starting() { startTick = Find.TickManager.TicksGame; }
        public virtual void ExposeData() { }

        public void AddEndCondition(Func<JobCondition> cond) => globalFailConditions.Add(cond);
        public void AddFailCondition(Func<bool> cond) => globalFailConditions.Add(() => cond() ? JobCondition.Incompletable : JobCondition.Ongoing);
        public void AddFinishAction(Action action) => globalFinishActions.Add(action);
        /// <summary>
        /// The action always receives Succeeded, whatever condition the job ended with. RimWorld
        /// passes the real condition.
        /// </summary>
        public void AddFinishAction(Action<JobCondition> action) => globalFinishActions.Add(() => action(JobCondition.Succeeded));

        public void SetupToils()
        {
            toils = MakeNewToils().ToList();
            foreach (var t in toils) t.actor = pawn;
        }

        public void JumpToToil(Toil toil) { curToilIndex = toils.IndexOf(toil) - 1; ReadyForNextToil(); }

        /// <summary>Starts the next toil: its init action runs, and instant toils end at once.</summary>
        public void ReadyForNextToil()
        {
            while (!ended)
            {
                if (CurToil?.finishActions != null) foreach (var a in CurToil.finishActions) a();
                curToilIndex++;
                if (curToilIndex >= toils.Count) { EndJobWith(JobCondition.Succeeded); return; }
                var toil = CurToil;
                ticksLeftThisToil = toil.defaultDuration;
                if (CheckFail()) return;
                toil.initAction?.Invoke();
                if (ended || toil != CurToil) return;
                if (toil.defaultCompleteMode == ToilCompleteMode.Instant || toil.defaultCompleteMode == ToilCompleteMode.PatherArrival) continue;
                return;
            }
        }

        private bool CheckFail()
        {
            foreach (var c in globalFailConditions.Concat(CurToil?.endConditions ?? new List<Func<JobCondition>>()))
            {
                var r = c();
                if (r != JobCondition.Ongoing) { EndJobWith(r); return true; }
            }
            return false;
        }

        public void DriverTick()
        {
            var toil = CurToil;
            if (toil == null || ended) return;
            if (CheckFail()) return;
            if (toil.tickActions != null) foreach (var a in toil.tickActions) { a(); if (ended || toil != CurToil) return; }
            if (toil.defaultCompleteMode == ToilCompleteMode.Delay && --ticksLeftThisToil <= 0) ReadyForNextToil();
        }

        public void EndJobWith(JobCondition condition)
        {
            if (ended) return;
            ended = true;
            if (CurToil?.finishActions != null) foreach (var a in CurToil.finishActions) a();
            foreach (var a in globalFinishActions) a();
            pawn.jobs.Notify_JobEnded(this, condition);
        }

        public void Cleanup(JobCondition condition) => EndJobWith(condition);
    }

    public partial class Pawn_JobTracker
    {
        public Pawn pawn;
        public Job curJob;
        public JobDriver curDriver;
        public JobCondition lastJobCondition;
        public readonly Queue<Job> jobQueue = new Queue<Job>();
        public Pawn_JobTracker(Pawn pawn) { this.pawn = pawn; }

        public void StartJob(Job newJob, JobCondition lastJobEndCondition = JobCondition.None, ThinkNode jobGiver = null, bool resumeCurJobAfterwards = false, bool cancelBusyStances = true, ThinkTreeDef thinkTree = null, JobTag? tag = null, bool fromQueue = false, bool canReturnCurJobToPool = false, bool? keepCarryingThingOverride = null, bool continueSleeping = false, bool addToJobsThisTick = true, bool preToilReservationsCanFail = false)
        {
            if (curDriver != null && !curDriver.ended) curDriver.EndJobWith(JobCondition.InterruptForced);
            curJob = newJob;
            curDriver = newJob.MakeDriver(pawn);
            if (!curDriver.TryMakePreToilReservations(!preToilReservationsCanFail)) { curDriver.EndJobWith(JobCondition.Incompletable); return; }
            curDriver.Notify_Starting();
            curDriver.SetupToils();
            curDriver.ReadyForNextToil();
        }

        /// <summary>
        /// requestQueueing and tag are ignored. The job always starts at once, ending the current
        /// one, and true is returned; RimWorld can queue it instead.
        /// </summary>
        public bool TryTakeOrderedJob(Job job, JobTag? tag = null, bool requestQueueing = false)
        {
            job.playerForced = true;
            StartJob(job);
            return true;
        }

        /// <summary>
        /// startNewJob is ignored. After the job ends, only a queued job (if any) starts, not a new
        /// one chosen by the think tree as in RimWorld.
        /// </summary>
        public void EndCurrentJob(JobCondition condition, bool startNewJob = true, bool canReturnToPool = true) => curDriver?.EndJobWith(condition);

        internal void Notify_JobEnded(JobDriver driver, JobCondition condition)
        {
            if (driver != curDriver) return;
            lastJobCondition = condition;
            curJob = null; curDriver = null;
            pawn.Map?.reservationManager.ReleaseAllClaimedBy(pawn);
            if (jobQueue.Count > 0) StartJob(jobQueue.Dequeue());
        }

        public void ClearQueuedJobs(bool canReturnToPool = true) => jobQueue.Clear();
        public void JobTrackerTick() => curDriver?.DriverTick();
        public void StopAll(bool ifLayingKeepLaying = false, bool canReturnToPool = true) { ClearQueuedJobs(); EndCurrentJob(JobCondition.InterruptForced); }
    }

    public enum JobTag { Misc, MiscWork, Fieldwork, UnspecifiedLordDuty, Idle, SatisfyingNeeds, DraftedOrder, InMentalState }
    public abstract class ThinkNode { }
    public partial class ThinkTreeDef : Def { }

    /// <summary>Who has claimed what: a claim holds until its claimant's job ends.</summary>
    public partial class ReservationManager
    {
        /// <summary>
        /// Only one claimant is allowed per target, and maxPawns, stackCount and layer are ignored.
        /// RimWorld lets several pawns share a target up to maxPawns.
        /// </summary>
        private readonly Dictionary<LocalTargetInfo, Pawn> claims = new Dictionary<LocalTargetInfo, Pawn>();
        public bool CanReserve(Pawn claimant, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool ignoreOtherReservations = false) =>
            ignoreOtherReservations || !claims.TryGetValue(target, out var p) || p == claimant;
        /// <summary>
        /// errorOnFailed is ignored, so a failed claim just returns false without the error
        /// RimWorld logs.
        /// </summary>
        public bool Reserve(Pawn claimant, Job job, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool errorOnFailed = true, bool ignoreOtherReservations = false)
        {
            if (!CanReserve(claimant, target, maxPawns, stackCount, layer, ignoreOtherReservations)) return false;
            claims[target] = claimant;
            return true;
        }
        public bool IsReservedByAnyoneOf(LocalTargetInfo target, Faction faction) => claims.TryGetValue(target, out var p) && p.Faction == faction;
        public Pawn FirstRespectedReserver(LocalTargetInfo target, Pawn claimant) => claims.TryGetValue(target, out var p) && p != claimant ? p : null;
        public void Release(LocalTargetInfo target, Pawn claimant, Job job) { if (claims.TryGetValue(target, out var p) && p == claimant) claims.Remove(target); }
        public void ReleaseAllClaimedBy(Pawn claimant) { foreach (var k in claims.Where(kv => kv.Value == claimant).Select(kv => kv.Key).ToList()) claims.Remove(k); }
    }

    public partial class ReservationLayerDef : Def { }

    public static class ReservationUtility
    {
        public static bool CanReserve(this Pawn p, LocalTargetInfo target, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool ignoreOtherReservations = false) =>
            p.Map != null && p.Map.reservationManager.CanReserve(p, target, maxPawns, stackCount, layer, ignoreOtherReservations);
        public static bool CanReserveAndReach(this Pawn p, LocalTargetInfo target, PathEndMode peMode, Danger maxDanger, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool ignoreOtherReservations = false) =>
            p.CanReserve(target, maxPawns, stackCount, layer, ignoreOtherReservations) && p.CanReach(target, peMode, maxDanger);
        public static bool Reserve(this Pawn p, LocalTargetInfo target, Job job, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool errorOnFailed = true, bool ignoreOtherReservations = false) =>
            p.Map != null && p.Map.reservationManager.Reserve(p, job, target, maxPawns, stackCount, layer, errorOnFailed, ignoreOtherReservations);
    }

    public static class ReachabilityUtility
    {
        /// <summary>There is no path finding: a spawned, able pawn reaches any target on its own map.</summary>
        public static bool CanReach(this Pawn pawn, LocalTargetInfo dest, PathEndMode peMode, Danger maxDanger, bool canBashDoors = false, bool canBashFences = false, TraverseMode mode = TraverseMode.ByPawn) =>
            pawn.Spawned && !pawn.Downed && (!dest.HasThing || dest.Thing.MapHeld == pawn.Map);
        public static Danger NormalMaxDanger(this Pawn p) => Danger.Some;
    }

    public static class ToilFailConditions
    {
        public static T FailOn<T>(this T f, Func<bool> condition) where T : IJobEndable { f.AddEndCondition(() => condition() ? JobCondition.Incompletable : JobCondition.Ongoing); return f; }
        public static T FailOnDespawnedOrNull<T>(this T f, TargetIndex ind) where T : IJobEndable { f.AddEndCondition(() => { var t = f.GetActor().jobs.curJob.GetTarget(ind); return t.HasThing && !t.Thing.Spawned || !t.IsValid ? JobCondition.Incompletable : JobCondition.Ongoing; }); return f; }
        public static T FailOnDestroyedOrNull<T>(this T f, TargetIndex ind) where T : IJobEndable { f.AddEndCondition(() => { var t = f.GetActor().jobs.curJob.GetTarget(ind).Thing; return t == null || t.Destroyed ? JobCondition.Incompletable : JobCondition.Ongoing; }); return f; }
        /// <summary>
        /// This and the next method leave out RimWorld's forbidden check, so only despawned,
        /// destroyed or null targets fail.
        /// </summary>
        public static T FailOnDespawnedNullOrForbidden<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOnDespawnedOrNull(ind);
        public static T FailOnDestroyedNullOrForbidden<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOnDestroyedOrNull(ind);
        public static T FailOnDowned<T>(this T f, TargetIndex ind) where T : IJobEndable { f.AddEndCondition(() => f.GetActor().jobs.curJob.GetTarget(ind).Thing is Pawn p && p.Downed ? JobCondition.Incompletable : JobCondition.Ongoing); return f; }
        /// <summary>
        /// This and the next two add no end condition here, so unlike in RimWorld they never fail
        /// the job.
        /// </summary>
        public static T FailOnNotCasualInterruptible<T>(this T f, TargetIndex ind) where T : IJobEndable => f;
        public static T FailOnBurningImmobile<T>(this T f, TargetIndex ind) where T : IJobEndable => f;
        public static T FailOnSomeonePhysicallyInteracting<T>(this T f, TargetIndex ind) where T : IJobEndable => f;
        public static T FailOnCannotTouch<T>(this T f, TargetIndex ind, PathEndMode peMode) where T : IJobEndable { f.AddEndCondition(() => f.GetActor().CanReach(f.GetActor().jobs.curJob.GetTarget(ind), peMode, Danger.Deadly) ? JobCondition.Ongoing : JobCondition.Incompletable); return f; }
    }

    public interface IJobEndable
    {
        Pawn GetActor();
        void AddEndCondition(Func<JobCondition> newEndCondition);
    }

    public partial class Toil : IJobEndable { public Pawn GetActor() => actor; }
    public abstract partial class JobDriver : IJobEndable { public Pawn GetActor() => pawn; }

    public static class ToilMaker
    {
        public static Toil MakeToil(string debugName = "MakeToil") => new Toil { debugName = debugName };
    }

    public static class Toils_Goto
    {
        public static Toil GotoThing(TargetIndex ind, PathEndMode peMode, bool canGotoSpawnedParent = false)
        {
            var toil = ToilMaker.MakeToil("GotoThing");
            toil.initAction = () => toil.actor.pather.StartPath(toil.actor.jobs.curJob.GetTarget(ind), peMode);
            toil.defaultCompleteMode = ToilCompleteMode.PatherArrival;
            return toil;
        }
        public static Toil GotoCell(TargetIndex ind, PathEndMode peMode) => GotoThing(ind, peMode);
        public static Toil Goto(TargetIndex ind, PathEndMode peMode) => GotoThing(ind, peMode);
    }

    public static class Toils_General
    {
        public static Toil Wait(int ticks, TargetIndex face = TargetIndex.None)
        {
            var toil = ToilMaker.MakeToil("Wait");
            toil.defaultCompleteMode = ToilCompleteMode.Delay;
            toil.defaultDuration = ticks;
            return toil;
        }
        public static Toil Do(Action action) { var t = ToilMaker.MakeToil("Do"); t.initAction = action; return t; }
    }

    public static class Toils_Reserve
    {
        public static Toil Reserve(TargetIndex ind, int maxPawns = 1, int stackCount = -1, ReservationLayerDef layer = null, bool ignoreOtherReservations = false)
        {
            var toil = ToilMaker.MakeToil("Reserve");
            // ignoreOtherReservations is not passed on to Reserve, so it has no effect in this
            // toil.
            toil.initAction = () => { if (!toil.actor.Reserve(toil.actor.jobs.curJob.GetTarget(ind), toil.actor.jobs.curJob, maxPawns, stackCount, layer)) toil.actor.jobs.EndCurrentJob(JobCondition.Incompletable); };
            return toil;
        }
    }

    public static class Toils_Haul
    {
        public static Toil StartCarryThing(TargetIndex haulableInd, bool putRemainderInQueue = false, bool subtractNumTakenFromJobCount = false, bool failIfStackCountLessThanJobCount = false, bool reserve = true, bool canTakeFromInventory = false)
        {
            var toil = ToilMaker.MakeToil("StartCarryThing");
            toil.initAction = () =>
            {
                var actor = toil.actor; var job = actor.jobs.curJob;
                var thing = job.GetTarget(haulableInd).Thing;
                var count = job.count > 0 ? Math.Min(job.count, thing.stackCount) : thing.stackCount;
                actor.carryTracker.TryStartCarry(thing, count);
                job.SetTarget(haulableInd, actor.carryTracker.CarriedThing);
            };
            return toil;
        }
        /// <summary>
        /// This returns a toil that does nothing. RimWorld's version looks for more things of the
        /// same kind to add to the carried stack.
        /// </summary>
        public static Toil CheckForGetOpportunityDuplicate(Toil getHaulTargetToil, TargetIndex haulableInd, TargetIndex storeCellInd, bool takeFromValidStorage = false, Predicate<Thing> extraValidator = null) => ToilMaker.MakeToil("CheckForGetOpportunityDuplicate");
    }
}
