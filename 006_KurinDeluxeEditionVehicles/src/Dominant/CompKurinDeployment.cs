using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Vehicles;
using Verse;
using Verse.AI;

namespace KurinDeluxeEditionVehicles.Dominant
{
    /// <summary>
    /// Whether the vehicle stands deployed. Its gizmo gives the vehicle the KurinVehicleDeployment job,
    /// whose end flips the state; it is hidden while deploying and while a launch is under way.
    /// </summary>
    public class CompKurinDeployment : VehicleComp
    {
        public bool Deployed;

        public override IEnumerable<Gizmo> CompGetGizmosExtra()
        {
            if (parent.Faction != Faction.OfPlayer || Vehicle.CurJobDef == KurinVehicleDefOf.KurinVehicleDeployment
                || (parent is VehiclePawn_KurinDominant dominant && dominant.launchStage != LaunchStage.Idle))
            {
                yield break;
            }
            yield return new Command_Action
            {
                defaultLabel = (Deployed ? "KurinVehicleUndeploy" : "KurinVehicleDeploy").Translate(),
                icon = ContentFinder<Texture2D>.Get("Kurin/UI/Deploy/Texture"),
                action = delegate
                {
                    Vehicle.vehiclePather.StopDead();
                    Vehicle.jobs.StartJob(JobMaker.MakeJob(KurinVehicleDefOf.KurinVehicleDeployment, parent));
                }
            };
        }

        public override void PostExposeData()
        {
            Scribe_Values.Look(ref Deployed, "Deployed");
        }
    }

    /// <summary>The vehicle deploys or packs up for a while; at the end its deployment comp flips.</summary>
    public class JobDriver_KurinVehicleDeployment : JobDriver
    {
        public const int DeployTicks = 180;

        public override bool TryMakePreToilReservations(bool errorOnFailed) => true;

        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_General.Wait(DeployTicks);
            yield return Toils_General.Do(delegate
            {
                CompKurinDeployment comp = pawn.TryGetComp<CompKurinDeployment>();
                comp.Deployed = !comp.Deployed;
            });
        }
    }
}
