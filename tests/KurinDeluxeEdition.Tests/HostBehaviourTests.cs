/*
 * Runs the mod's code inside a live game and checks the results. The facts cover Kurin gender at
 * pawn generation, animated render nodes, the ghoul cure, the CE flare's raised draw position,
 * exosuit upgrades across a save, and a settlement garrison turning on the player. Each fact
 * starts with TestGame.NewGame. Each then asserts on static game state such as DefDatabase,
 * Log.errors and the lord managers, so the xUnit Game collection keeps these facts from running in
 * parallel with others in it.
 */
using System.Collections.Generic;
using System.Linq;
using KurinDeluxeEdition.KurinRender;
using KurinDeluxeEditionCE.KurinArmory.Glower;
using KurinDeluxeEditionSettlement;
using KurinDeluxeEditionVehicles.Exosuit;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>What the host does for the parts that the stand-in lacked.</summary>
    [Collection("Game")]
    public class HostBehaviourTests
    {
        [Fact]
        public void WithNoMaleKurinsEveryNewKurinIsFemale()
        {
            TestGame.NewGame();
            // Twenty generated colonists make an all-female result very unlikely by chance if
            // males could still be generated.
            AppearanceTests.WithStartUpEdits(true, null, () =>
            {
                var kind = DefDatabase<PawnKindDef>.GetNamed("Kurin_Colonist");
                Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal(Gender.Female, PawnGenerator.GeneratePawn(kind, Faction.OfPlayer).gender));
            });
        }

        [Fact]
        public void NewKurinIsDrawnWithItsAnimatedParts()
        {
            TestGame.NewGame();
            var kurin = TestGame.SpawnPawn("Kurin_Colonist", TestGame.NewMap(), new IntVec3(10, 0, 10));
            // Rendering once facing east fills renderTree.drawn. The assertion searches it for an
            // animated node that received a graphic. The empty Log.errors check also fails the
            // test when a render problem is only logged.
            kurin.Drawer.renderer.RenderPawnAt(kurin.DrawPos, Rot4.East);
            Assert.Contains(kurin.Drawer.renderer.renderTree.drawn, d => d.node is PawnRenderNode_Animated && d.graphic != null);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void HumanGhoulIsCuredBaldWithTheColoursOfItsGenes()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var doctor = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(10, 0, 10));
            var ghoul = TestGame.SpawnPawn("Colonist", map, new IntVec3(11, 0, 10));
            var ghoulDef = DefDatabase<MutantDef>.GetNamed("Ghoul");
            ghoul.mutant = new Pawn_MutantTracker(ghoul, ghoulDef);
            ghoul.health.AddHediff(ghoulDef.givesHediff);
            // The gene colours are captured before the cure because the cure empties the gene
            // list, as the last assertion shows. The story must still carry these colours
            // afterwards.
            var (skin, hair) = (ghoul.genes.GetMelaninGene().skinColorBase, ghoul.genes.GetHairColorGene().hairColorOverride);

            // The recipe worker runs directly with no bill and an empty ingredient list, so only
            // the patient and the doctor feed into the result.
            DefDatabase<RecipeDef>.GetNamed("Kurin_CureGhoulism").Worker.ApplyOnPawn(ghoul, null, doctor, new List<Thing>(), null);
            Assert.False(ghoul.IsMutant);
            Assert.Same(HairDefOf.Bald, ghoul.story.hairDef);
            Assert.Equal(skin, ghoul.story.skinColorOverride);
            Assert.Equal(hair, ghoul.story.HairColor);
            // The head type is chosen from the pawn's gender: the female or male AverageNormal
            // head.
            Assert.Same(ghoul.gender == Gender.Female ? KurinDefOf.Female_AverageNormal : KurinDefOf.Male_AverageNormal, ghoul.story.headType);
            Assert.Empty(ghoul.genes.genes);
        }

        [Fact]
        public void CeFlareIsDrawnRaisedOnItsArc()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shooter = TestGame.SpawnPawn("Colonist", map, new IntVec3(30, 0, 5));
            var flare = ArmoryTests.LaunchCE("Kurin_Projectile_Flare_CE", map, shooter.Position, new IntVec3(30, 0, 15), shooter);
            // The flare ticks twice before drawing so that it has moved along its arc.
            TestGame.Tick(2);
            flare.Draw();
            // The last recorded draw call is taken as the flare's own.
            var drawn = Graphics.drawn.Last();
            Assert.Equal("Things/Projectile/Kurin_Flare", drawn.material.name);
            Assert.Equal(flare.DrawPos.x, drawn.position.x, 4);
            // The flare is drawn at the same x as DrawPos to four decimals but more than one cell
            // higher in z, which is how the arc's height shows on the flat map.
            Assert.True(drawn.position.z > flare.DrawPos.z + 1f);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void UnlockedExosuitUpgradesSurviveASave()
        {
            TestGame.NewGame();
            var suit = (VehiclePawn_KurinExosuit)GenSpawn.Spawn(ThingDef.Named("Kurin_Vehicle_Power_Armor"), new IntVec3(30, 0, 30), TestGame.NewMap());
            // FinishUnlock is called on two named nodes of the suit's upgrade tree.
            foreach (var node in new[] { "Energy_Shield", "Secondary_Weapon" }) suit.CompUpgradeTree.FinishUnlock(suit.CompUpgradeTree.Props.def.GetNode(node));
            // After the save and load round trip, both unlocked upgrades must still report as
            // active on the loaded copy.
            var loaded = (VehiclePawn_KurinExosuit)TestGame.SaveAndLoad<Thing>(suit);
            Assert.True(loaded.HasShield);
            Assert.True(loaded.HasSecondaryWeaponUnlocked);
        }

        [Fact]
        public void SettlementGarrisonTurnsOnThePlayerWhenTheRepublicTurnsHostileRightAfterItsMapIsMade()
        {
            TestGame.NewGame();
            var republic = TestGame.FactionOf("Kurin_Faction_Republic");
            var map = TestGame.NewMap(130, republic);
            // Generates the peaceful settlement with default GenStepParams and only then drops
            // goodwill to -100. The hostility change therefore arrives right after the map is
            // built, and one tick lets the lords react.
            DefDatabase<GenStepDef>.GetNamed("KurinSettlement_Peaceful").genStep.Generate(map, default);
            republic.SetGoodwillWith(Faction.OfPlayer, -100);
            TestGame.Tick(1);
            // An exact type match leaves out lords whose job derives from the peaceful one. Every
            // pawn of the matched lords must now carry the AssaultColony duty.
            var garrison = map.lordManager.lords.Where(l => l.LordJob.GetType() == typeof(LordJob_DefendKurinSettlement_Peaceful)).SelectMany(l => l.ownedPawns).ToList();
            Assert.NotEmpty(garrison);
            Assert.All(garrison, p => Assert.Same(DutyDefOf.AssaultColony, p.mindState.duty.def));
        }
    }
}
