/*
 * Tests the advanced fabricator's fill work giver and the Dominant's launch sequence. The
 * fabricator test reaches its work giver through its work type, as the host does, while the
 * Dominant test reuses the ReadyDominant, Labels and Click helpers from DominantMissileTests.
 */
using System.Linq;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using KurinDeluxeEdition.KurinFabrication.FabricatorAdvanced;
using KurinDeluxeEditionVehicles.Dominant;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Work givers, the fabricator's hauls and the Dominant's deployment during a launch.</summary>
    [Collection("Game")]
    public class WorkAndDeploymentTests
    {
        [Fact]
        public void FabricatorHaulsOnlyWhatIsMissingAndUsesExactlyTheRecipe()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var fab = (Building_KurinFabricatorAdvanced)TestGame.Spawn("Kurin_Fabricator_Advanced", map, new IntVec3(10, 0, 10));
            fab.StartProcessing(DefDatabase<KurinFabrication.FabricatorAdvanced.PrintDef>.GetNamed("Kurin_PrintComponentIndustrial"));
            // Thirteen steel is split over two stacks of 6 and 7; the recipe takes 10, leaving 3
            // on the map.
            TestGame.Spawn("Steel", map, new IntVec3(20, 0, 20), stackCount: 6);
            TestGame.Spawn("Steel", map, new IntVec3(30, 0, 30), stackCount: 7);
            var pawn = TestGame.SpawnPawn("Colonist", map, new IntVec3(5, 0, 5));
            var giver = TestGame.WorkGiver("Hauling", "Kurin_FillFabricatorAdvanced");

            // Two hauls cover the recipe. After that, the giver offers no job, so it never hauls
            // more than is still missing.
            for (var i = 0; i < 2; i++) pawn.jobs.StartJob(giver.TryGiveJob(pawn));
            Assert.Null(giver.TryGiveJob(pawn));
            Assert.Equal(10, fab.ingredients.TotalStackCountOfDef(ThingDef.Named("Steel")));
            // Running 2500 ticks must finish the print: the stage returns to Idle, one component
            // exists, and no extra steel was consumed.
            TestGame.Tick(2500);

            Assert.Equal(PrintingStage.Idle, fab.printingStage);
            Assert.Single(map.listerThings.ThingsOfDef(ThingDef.Named("ComponentIndustrial")));
            Assert.Equal(3, map.listerThings.ThingsOfDef(ThingDef.Named("Steel")).Sum(t => t.stackCount));
        }

        [Fact]
        public void DominantCannotBePackedUpWhileItLaunches()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dominant = DominantMissileTests.ReadyDominant(map);
            Assert.Contains("KurinVehicleUndeploy", DominantMissileTests.Labels(dominant));

            DominantMissileTests.Click(dominant, "KurinDominantLocalLaunch");
            Find.Targeter.Choose(new IntVec3(20, 0, 40));
            var stages = new System.Collections.Generic.HashSet<LaunchStage>();
            // The loop is capped at 1000 ticks. On every tick it records the launch stage and
            // checks that the undeploy gizmo stays hidden.
            for (var i = 0; i < 1000 && dominant.launchStage != LaunchStage.Idle; i++)
            {
                stages.Add(dominant.launchStage);
                Assert.DoesNotContain("KurinVehicleUndeploy", DominantMissileTests.Labels(dominant));
                TestGame.Tick(1);
            }

            // Deploying, Countdown and Finished are the stages seen before Idle. Once idle again,
            // undeploy is offered.
            Assert.Equal(new[] { LaunchStage.Deploying, LaunchStage.Countdown, LaunchStage.Finished }, stages);
            Assert.Contains("KurinVehicleUndeploy", DominantMissileTests.Labels(dominant));
        }
    }
}
