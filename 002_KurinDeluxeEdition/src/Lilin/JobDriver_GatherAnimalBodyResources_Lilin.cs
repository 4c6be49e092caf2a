/*
 * Runs the Lilin shearing job. The handler walks to the animal and pins it in a posture-keeping
 * wait. Each tick it adds its gather-speed stat to progress until the 1700 total is reached. Then
 * it calls LilinGathered on the animal's CompLilinShearable and ends the job as succeeded. The
 * toil fails once the comp is no longer active and full. Its finish action releases the animal
 * from the forced wait.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.Lilin;

public class JobDriver_GatherAnimalBodyResources_Lilin : JobDriver_GatherAnimalBodyResources
{
    /// <summary>
    /// Sum of per-tick gather-speed values; a speed of 1.0 finishes after 1700 ticks, 2.0 after
    /// 850.
    /// </summary>
    private float gatherProgress;
    
    protected override float WorkTotal => 1700f;

    protected override CompHasGatherableBodyResource GetComp(Pawn animal)
    {
        return animal.TryGetComp<CompLilinShearable>();
    }

    public CompLilinShearable GetLilinComp(Pawn animal)
    {
        return animal.TryGetComp<CompLilinShearable>();
    }

    protected override IEnumerable<Toil> MakeNewToils()
    {
        this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
        this.FailOnDowned(TargetIndex.A);
        this.FailOnNotCasualInterruptible(TargetIndex.A);
        yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
        Toil wait = new Toil();
        wait.initAction = delegate
        {
            var actor = wait.actor;
            var pawn = (Pawn)job.GetTarget(TargetIndex.A).Thing;
            actor.pather.StopDead();
            // Holds the animal still for up to 15000 ticks; the finish action ends that wait
            // early.
            PawnUtility.ForceWait(pawn, 15000, null, maintainPosture: true);
        };
        wait.tickAction = delegate
        {
            var actor = wait.actor;
            var pawn = (Pawn)job.GetTarget(TargetIndex.A).Thing;
            actor.skills.Learn(SkillDefOf.Animals, 0.13f);
            gatherProgress += actor.GetStatValue(StatDefOf.AnimalGatherSpeed);
            if (gatherProgress >= WorkTotal)
            {
                // Passes the handler as doer and the target as the animal, which LilinGathered
                // uses for the yield roll and the pawnkind extension.
                GetLilinComp((Pawn)job.GetTarget(TargetIndex.A).Thing).LilinGathered(this.pawn, pawn);
                actor.jobs.EndCurrentJob(JobCondition.Succeeded);
            }
        };
        // Ends the animal's forced wait on any outcome, but only if it is still in the
        // maintain-posture wait job.
        wait.AddFinishAction(delegate
        {
            var pawn = (Pawn)job.GetTarget(TargetIndex.A).Thing;
            if (pawn != null && pawn.CurJobDef == JobDefOf.Wait_MaintainPosture)
            {
                pawn.jobs.EndCurrentJob(JobCondition.InterruptForced);
            }
        });
        wait.FailOnDespawnedOrNull(TargetIndex.A);
        wait.FailOnCannotTouch(TargetIndex.A, PathEndMode.Touch);
        // Once the comp stops being active and full, for example after the animal is sheared
        // elsewhere, the toil ends as incompletable.
        wait.AddEndCondition(() => GetComp((Pawn)job.GetTarget(TargetIndex.A).Thing).ActiveAndFull ? JobCondition.Ongoing : JobCondition.Incompletable);
        // The toil never completes by itself; only the tick action or a fail or end condition
        // stops it.
        wait.defaultCompleteMode = ToilCompleteMode.Never;
        wait.WithProgressBar(TargetIndex.A, () => gatherProgress / (float)WorkTotal);
        wait.activeSkill = () => SkillDefOf.Animals;
        yield return wait;
    }
}
