/*
 * Checks Kurin and Kimiri behaviour that comes from defs: Kimiri disease removal and eye hediffs,
 * worn apparel texture paths, the "_ON" textures of working buildings, the drawing of the
 * Dominant's loaded missile, and the Titan's death blast sound. It reuses PartsWith and
 * SleepDriver from CompAndWorkerTests and is in the same "Game" collection, so its tests run one
 * at a time alongside those.
 */
using System.Linq;
using KurinDeluxeEditionVehicles;
using KurinDeluxeEditionVehicles.Dominant;
using RimWorld;
using UnityEngine;
using Vehicles;
using Verse;
using Verse.AI;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>The defs that kept jobs from the parts' code — Kimiri hediff givers, apparel layers, graphic data, blast sounds.</summary>
    [Collection("Game")]
    public class DefBehaviourTests
    {
        [Fact]
        public void KimiriShakeOffFoodPoisoningAndGutWorms()
        {
            TestGame.NewGame();
            var kimiri = TestGame.SpawnPawn("Kimiri_Colonist", TestGame.NewMap(), new IntVec3(10, 0, 10));
            foreach (var disease in new[] { "FoodPoisoning", "GutWorms", "Scaria" }) kimiri.health.AddHediff(HediffDef.Named(disease));
            // Kimiri lose food poisoning and gut worms as they are added and keep only scaria.
            Assert.Equal(new[] { "Scaria" }, kimiri.health.hediffSet.hediffs.Select(h => h.def.defName));
        }

        [Fact]
        public void KimiriBlinkAwakeAndCloseTheirEyesAsleep()
        {
            TestGame.NewGame();
            var kimiri = TestGame.SpawnPawn("Kimiri_Colonist", TestGame.NewMap(), new IntVec3(10, 0, 10));
            TestGame.Tick(600);
            Assert.Equal(new[] { "left eye", "right eye" }, CompAndWorkerTests.PartsWith(kimiri, "Kurin_Blink"));

            kimiri.jobs.StartJob(new Job(new JobDef { defName = "Sleep", driverClass = typeof(CompAndWorkerTests.SleepDriver) }));
            TestGame.Tick(1200);
            Assert.Equal(new[] { "left eye", "right eye" }, CompAndWorkerTests.PartsWith(kimiri, "Kurin_SleepingEyes"));
        }

        [Fact]
        public void KurinHelmetsArmourAndBackpackGetTheirWornGraphic()
        {
            TestGame.NewGame();
            var kurin = TestGame.SpawnPawn("Kurin_Colonist", TestGame.NewMap(), new IntVec3(10, 0, 10));
            // Puts the apparel on the spawned Kurin, then asks for its graphic for that pawn's
            // body type; the lookup must succeed before its path is returned.
            string Worn(string defName)
            {
                var apparel = (Apparel)ThingMaker.MakeThing(ThingDef.Named(defName));
                kurin.apparel.Wear(apparel);
                Assert.True(ApparelGraphicRecordGetter.TryGetGraphicApparel(apparel, kurin.story.bodyType, out var rec));
                return rec.graphic.path;
            }
            Assert.Equal("Kurin/Apparel/Helmet/Military", Worn("Kurin_Overhead_Military_Helmet"));
            Assert.Equal("Kurin/Apparel/Helmet/Tactical", Worn("Kurin_Overhead_Tactical_Helmet"));
            // Only the armour path depends on the body type, which is added by appending its
            // defName.
            Assert.Equal("Kurin/Apparel/TacticalArmor/TacticalArmor_" + kurin.story.bodyType.defName, Worn("Kurin_Apparel_TacticalArmor"));
            Assert.Equal("Kurin/Apparel/Backpack/Backpack", Worn("Kurin_Apparel_Backpack"));
        }

        [Fact]
        public void WorkingFabricatorsAndALoadedDominantDraw()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // Cleared first so that the assertions see only draws made by this test.
            Graphics.drawn.Clear();
            var x = 0;
            foreach (var name in new[] { "Kurin_Fabricator_Advanced", "Kurin_Fabricator_Material", "Kurin_Food_Apparatus", "Kurin_Charging_Station", "Kurin_Fabricator_MeatConverter", "Kurin_Fabricator_BodyDevourer" })
            {
                // x += 5 places the buildings at x = 5, 10, and so on up to 30, so none of them
                // overlap.
                var building = TestGame.Spawn(name, map, new IntVec3(x += 5, 0, 10));
                building.Draw();
                // A working building draws a material named after its texPath plus "_ON".
                Assert.Contains(Graphics.drawn, d => d.material.name == building.def.graphicData.texPath + "_ON");
            }

            var dominant = (VehiclePawn_KurinDominant)TestGame.Spawn("Kurin_Vehicle_Dominant", map, new IntVec3(30, 0, 30), Faction.OfPlayer);
            dominant.TakeMissile(ThingMaker.MakeThing(ThingDef.Named("Kurin_Dictator_Missile")), 1);
            // After the missile is taken in, 250 ticks pass before the vehicle is drawn at its own
            // position.
            TestGame.Tick(250);
            dominant.DynamicDrawPhaseAt(DrawPhase.Draw, dominant.DrawPos);
            Assert.Contains(Graphics.drawn, d => d.material.name == "Kurin/Vehicle/Dominant/Missile/Texture");

            Assert.Empty(Log.errors);
        }

        [Fact]
        public void TheTitansDeathBlastAndTheStrikePlayTheBlastSound()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var titan = (VehiclePawn)TestGame.Spawn("Kurin_Vehicle_Titan", map, new IntVec3(30, 0, 30), Faction.OfPlayer);
            // 2000 bullet damage makes the Titan play the Huge Blast def's explosion sound exactly
            // once.
            titan.TakeDamage(new DamageInfo(DefDatabase<DamageDef>.GetNamed("Bullet"), 2000));
            var sound = KurinVehicleDefOf.Kurin_Damage_Huge_Blast.soundExplosion;
            Assert.Single(SoundStarter.played, p => p.def == sound);

            // Killing a spawned missile item and ticking once plays that sound a second time.
            TestGame.Spawn("Kurin_Dictator_Missile", map, new IntVec3(10, 0, 10)).Kill();
            TestGame.Tick(1);
            Assert.Equal(2, SoundStarter.played.Count(p => p.def == sound));
        }
    }
}
