// Stand-in for the host game (RimWorld/Verse), not the real thing: animals' gatherable body resources, the work giver and
// job that gather them, forced waiting, roping and butchering.
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace RimWorld
{
    using Verse;

    /// <summary>A resource that grows on its animal while it is Active and is gathered when full.</summary>
    public abstract partial class CompHasGatherableBodyResource : ThingComp
    {
        public float fullness;
        protected abstract int GatherResourcesIntervalDays { get; }
        protected abstract int ResourceAmount { get; }
        protected abstract ThingDef ResourceDef { get; }
        protected abstract string SaveKey { get; }
        protected virtual bool Active => parent.Faction != null;
        public bool ActiveAndFull => Active && fullness >= 1f;

        /// <summary>Grows by one interval's share a tick, up to full.</summary>
        public override void CompTick()
        {
            if (Active) fullness = Mathf.Min(1f, fullness + 1f / (GatherResourcesIntervalDays * (float)GenDate.TicksPerDay));
        }

        public override void PostExposeData() { Scribe_Values.Look(ref fullness, SaveKey); }
    }

    /// <summary>Looks over the worker's faction's pawns for an animal whose resource can be gathered.</summary>
    public abstract partial class WorkGiver_GatherAnimalBodyResources : WorkGiver_Scanner
    {
        protected abstract JobDef JobDef { get; }
        protected abstract CompHasGatherableBodyResource GetComp(Pawn animal);
        public override IEnumerable<Thing> PotentialWorkThingsGlobal(Pawn pawn) => pawn.Map.mapPawns.SpawnedPawnsInFaction(pawn.Faction);
        public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false) => JobMaker.MakeJob(JobDef, t);
    }

    public abstract partial class JobDriver_GatherAnimalBodyResources : JobDriver
    {
        protected abstract float WorkTotal { get; }
        protected abstract CompHasGatherableBodyResource GetComp(Pawn animal);
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.GetTarget(TargetIndex.A), job, 1, -1, null, errorOnFailed);
    }

    public static partial class PawnUtility
    {
        public static PawnPosture GetPosture(this Pawn p) => p.Dead || p.Downed ? PawnPosture.LayingOnGroundNormal : PawnPosture.Standing;

        /// <summary>The pawn stops and waits for the given ticks.</summary>
        public static void ForceWait(Pawn pawn, int ticks, Thing faceTarget = null, bool maintainPosture = false, bool maintainSleep = false)
        {
            var job = JobMaker.MakeJob(maintainPosture ? JobDefOf.Wait_MaintainPosture : JobDefOf.Wait, faceTarget);
            job.expiryInterval = ticks;
            pawn.jobs.StartJob(job, JobCondition.InterruptForced);
        }
    }

    [DefOf]
    public static partial class JobDefOf
    {
        public static JobDef Wait, Wait_MaintainPosture;
    }

    [DefOf]
    public static partial class SkillDefOf
    {
        public static SkillDef Animals;
    }

    public static partial class StatDefOf
    {
        public static StatDef AnimalGatherYield, AnimalGatherSpeed, MeatAmount, LeatherAmount;
    }

}

namespace Verse
{
    using RimWorld;

    public partial class Pawn
    {
        public Pawn_RopeTracker roping;

        /// <summary>Whether another pawn may interact with it now: awake, not downed and not raging.</summary>
        public bool CanCasuallyInteractNow(bool twoWayInteraction = false, bool canInteractWhileSleeping = false, bool canInteractWhileRoaming = false, bool canInteractWhileDrafted = false) =>
            Spawned && !Downed && !InAggroMentalState && (canInteractWhileSleeping || Awake()) && (canInteractWhileDrafted || !Drafted);

        /// <summary>The race's meat and leather, as many as the pawn's MeatAmount and LeatherAmount times the efficiency.</summary>
        public virtual IEnumerable<Thing> ButcherProducts(Pawn butcher, float efficiency)
        {
            foreach (var (def, stat) in new[] { (RaceProps.meatDef, StatDefOf.MeatAmount), (RaceProps.leatherDef, StatDefOf.LeatherAmount) })
            {
                var count = GenMath.RoundRandom(this.GetStatValue(stat) * efficiency);
                if (def == null || count <= 0) continue;
                var product = ThingMaker.MakeThing(def);
                product.stackCount = count;
                yield return product;
            }
        }
    }

    public partial class Pawn_RopeTracker
    {
        public Pawn pawn;
        public Pawn RopedByPawn;
        public Pawn_RopeTracker(Pawn pawn) { this.pawn = pawn; }
        public bool IsRopedByPawn => RopedByPawn != null;
    }

    public static partial class GenMath
    {
        /// <summary>The whole part, plus one with the chance of the fraction.</summary>
        public static int RoundRandom(float f) => (int)f + (Rand.Value < f - (int)f ? 1 : 0);
    }
}

namespace Verse.AI
{
    using RimWorld;

    public partial class Toil
    {
        public System.Func<SkillDef> activeSkill;
    }

    public static partial class ToilEffects
    {
        /// <summary>Shows a progress bar: draws nothing.</summary>
        public static Toil WithProgressBar(this Toil toil, TargetIndex ind, System.Func<float> progressGetter, bool interpolateBetweenActorAndTarget = false, float offsetZ = -0.5f, bool alwaysShow = false) => toil;
    }

    /// <summary>Waits in place for the job's expiry interval.</summary>
    public partial class JobDriver_Wait : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => true;
        protected override IEnumerable<Toil> MakeNewToils() { yield return Toils_General.Wait(job.expiryInterval); }
    }
}
