/*
 * A job in which a pawn brings a missile (target B) to a Kurin Dominant vehicle (target A) and
 * loads it. The pawn reserves both targets, walks to the missile and picks it up, then walks to
 * the vehicle. There it pins the vehicle in place and waits 500 ticks with a progress bar. Finally
 * it hands the whole carried stack to the vehicle and removes it from its hands.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;
using Vehicles;

namespace KurinDeluxeEditionVehicles.Dominant
{
    public class JobDriver_LoadKurinDominant : JobDriver
    {
        protected VehiclePawn_KurinDominant Vehicle => (VehiclePawn_KurinDominant)job.GetTarget(TargetIndex.A).Thing;
        protected Thing missile => job.GetTarget(TargetIndex.B).Thing;
        
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            // The job is refused while the vehicle is moving, so loading never starts on a vehicle
            // that is driving away.
            return !Vehicle.vehiclePather.Moving && pawn.Reserve(Vehicle, job);
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            this.FailOnDespawnedNullOrForbidden(TargetIndex.A);
            this.FailOnBurningImmobile(TargetIndex.A);
            this.FailOnDestroyedOrNull(TargetIndex.A);
            this.FailOn(() => !Vehicle.Spawned);

            yield return Toils_Reserve.Reserve(TargetIndex.A, 1, -1, null);

            Toil reserveMissile = Toils_Reserve.Reserve(TargetIndex.B, 1, -1, null);
            yield return reserveMissile;
            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.ClosestTouch).FailOnDespawnedNullOrForbidden(TargetIndex.B).FailOnSomeonePhysicallyInteracting(TargetIndex.B);

            yield return Toils_Haul.StartCarryThing(TargetIndex.B).FailOnDestroyedNullOrForbidden(TargetIndex.B);
            // If a matching missile lies nearby, this jumps back to reserveMissile so the pawn can
            // add it to the carried stack before leaving.
            yield return Toils_Haul.CheckForGetOpportunityDuplicate(reserveMissile, TargetIndex.B, TargetIndex.None, true, null);
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.Touch);
            
            Toil missileInteraction = ToilMaker.MakeToil("MakeNewToils");
            missileInteraction.initAction = delegate
            {
                // The vehicle's current cell is reserved as its destination and the vehicle is
                // stopped dead, so it stays beside the pawn for the whole wait.
                Map.pawnDestinationReservationManager.Reserve(Vehicle, job, Vehicle.Position);
                Vehicle.vehiclePather.StopDead();
                ReadyForNextToil();
            };
            yield return missileInteraction;

            // Hard coded here because that load work is too fast.
            yield return Toils_General.Wait(500).FailOnDestroyedNullOrForbidden(TargetIndex.B).FailOnDestroyedNullOrForbidden(TargetIndex.A).WithProgressBarToilDelay(TargetIndex.A);
            yield return new Toil()
            {
                initAction = delegate
                {
                    // The missile goes to the vehicle with its full stackCount before it is
                    // removed from the carry container.
                    Vehicle.TakeMissile(missile, missile.stackCount);
                    pawn.carryTracker.innerContainer.Remove(missile);
                },
                defaultCompleteMode = ToilCompleteMode.Instant
            };
            
        }
    }
}
