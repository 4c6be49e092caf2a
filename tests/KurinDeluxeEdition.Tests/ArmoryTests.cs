/*
 * Exercises the armory's projectiles, gases, glowers and exploding creature by starting a fresh
 * game and map per test, spawning things, advancing ticks and then asserting on hit points,
 * hediffs, spawned things, played sounds and created flecks. Helpers build throwaway defs at run
 * time, such as a race with a chosen flesh type, mechanoid flag, death worker and comps, or an
 * item or building carrying given comps, so cases can be set up without content defs. Vanilla
 * projectiles are spawned and then launched. Combat Extended ones have their origin, destination
 * and tick count set before they are spawned. Most tests finish by requiring the error log to be
 * empty.
 */
using System;
using System.Linq;
using CombatExtended;
using KurinDeluxeEdition.KurinArmory.Ekusupurojon;
using KurinDeluxeEdition.KurinArmory.Glower;
using KurinDeluxeEdition.KurinArmory.TeslaRifle;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>The armory (part 002) and its Combat Extended variants (part 003).</summary>
    [Collection("Game")]
    public class ArmoryTests
    {
        /// <summary>
        /// Bare Need subclass that adds no behaviour, so the shield test can attach needs under any
        /// def name and read their levels back.
        /// </summary>
        private class TestEnergyNeed : Need { public TestEnergyNeed(Pawn pawn) : base(pawn) { } }

        /// <summary>
        /// Builds a new race def and pawn kind on every call. The flesh type is looked up by name,
        /// and passing "Mechanoid" with the mechanoid flag is how the gas and tesla tests make a
        /// mech. deathWorker lets a test give the creature's death action to a race with no mod
        /// extensions. comps go onto the race, so every pawn generated from the kind gets them.
        /// </summary>
        private static PawnKindDef Kind(string flesh = "Normal", bool mechanoid = false, Type deathWorker = null, params CompProperties[] comps)
        {
            var race = new ThingDef
            {
                defName = "TestRace", thingClass = typeof(Pawn), category = ThingCategory.Pawn, tickerType = TickerType.Normal,
                race = new RaceProperties { IsMechanoid = mechanoid, fleshType = DefDatabase<FleshTypeDef>.GetNamed(flesh), corpseDef = ThingDefOf.Corpse, deathActionWorkerClass = deathWorker },
            };
            race.comps.AddRange(comps);
            return new PawnKindDef { defName = "TestKind", race = race };
        }

        /// <summary>
        /// Generates the pawn for the player faction and spawns it. The cast is needed because
        /// GenSpawn returns a Thing.
        /// </summary>
        private static Pawn Spawn(PawnKindDef kind, Map map, IntVec3 cell) => (Pawn)GenSpawn.Spawn(PawnGenerator.GeneratePawn(kind, Faction.OfPlayer), cell, map);
        /// <summary>
        /// Spawns the mod's exploding creature through the shared test helper. The tests also use
        /// it as a plain shooter or bystander.
        /// </summary>
        private static Pawn Creature(Map map, IntVec3 cell) => TestGame.SpawnPawn("Kurin_Ekusupurojon", map, cell);

        private static Thing Make(string defName, ThingCategory category, Type thingClass, params CompProperties[] comps)
        {
            // Every def gets empty apparel properties, so the same helper can make Apparel (gas
            // mask, shield belt) as well as items and buildings. thingClass decides what
            // ThingMaker instantiates.
            var def = new ThingDef { defName = defName, category = category, thingClass = thingClass, apparel = new ApparelProperties() };
            def.comps.AddRange(comps);
            return ThingMaker.MakeThing(def);
        }

        private static Projectile Launch(string defName, Map map, IntVec3 from, LocalTargetInfo target, Thing launcher, Thing equipment = null)
        {
            // Spawns at the firing cell, then launches with the same target as used and intended
            // target and with all hit flags. Only the fragment shell tests pass equipment.
            var projectile = (Projectile)GenSpawn.Spawn(ThingDef.Named(defName), from, map);
            projectile.Launch(launcher, target, target, ProjectileHitFlags.All, false, equipment);
            return projectile;
        }

        /// <summary>
        /// Combat Extended projectiles are configured before spawning instead of being launched.
        /// Origin and destination are cell centres, so a shot from (20,0,5) gets origin (20.5,
        /// 5.5). Both tick counters get the same value, and with the default of 4 the tests tick 4
        /// times to reach impact.
        /// </summary>
        internal static ProjectileCE LaunchCE(string defName, Map map, IntVec3 from, IntVec3 to, Thing launcher, int ticks = 4)
        {
            var projectile = (ProjectileCE)ThingMaker.MakeThing(ThingDef.Named(defName));
            projectile.launcher = launcher;
            projectile.origin = new Vector2(from.x + 0.5f, from.z + 0.5f);
            projectile.Destination = new Vector2(to.x + 0.5f, to.z + 0.5f);
            projectile.ticksToImpact = projectile.startingTicksToImpact = ticks;
            return (ProjectileCE)GenSpawn.Spawn(projectile, from, map);
        }

        private static Building PoweredBuildingWithFullBattery(Map map, IntVec3 cell)
        {
            // Power plant comp plus battery comp, with the battery filled to 100% so the tesla
            // tests can check that a hit drains it to 0.
            var building = (Building)GenSpawn.Spawn(Make("TestPlant", ThingCategory.Building, typeof(Building), new CompProperties_Power { compClass = typeof(CompPowerPlant) }, new CompProperties_Battery()), cell, map);
            building.GetComp<CompPowerBattery>().SetStoredEnergyPct(1f);
            return building;
        }

        /// <summary>
        /// ToArray snapshots the matches, so references held across later ticks can still be asked
        /// whether they were Destroyed. A null defName matches every thing of type T.
        /// </summary>
        private static T[] All<T>(Map map, string defName = null) where T : Thing => map.listerThings.AllThings.OfType<T>().Where(t => defName == null || t.def.defName == defName).ToArray();

        [Fact]
        public void ExplodingCreatureBlowsUpAtItsCorpseAndLeavesNoBody()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var creature = Creature(map, new IntVec3(10, 0, 10));
            var bystander = Creature(map, new IntVec3(12, 0, 10));
            var faraway = Creature(map, new IntVec3(20, 0, 10));

            // 500 flame damage kills the creature at once. The corpse must then be destroyed and
            // gone from the map. The bystander two cells away must drop to 50, the one ten cells
            // away must stay at 100, and a bomb explosion sound must play.
            creature.TakeDamage(new DamageInfo(DamageDefOf.Flame, 500f));

            Assert.True(creature.Dead);
            Assert.Empty(All<Corpse>(map));
            Assert.True(creature.Corpse.Destroyed);
            Assert.Equal(50, bystander.HitPoints);
            Assert.Equal(100, faraway.HitPoints);
            Assert.Contains(SoundStarter.played, s => s.def.defName == "Explosion_Bomb");
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void SpawnerBulletsPlaceAPawnOfTheMakerAtTheImpactCell()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shooter = Creature(map, new IntVec3(5, 0, 5));
            // The vanilla bullet gets five ticks and the CE bullet four. Each must leave a
            // player-faction creature on its target cell with the hediff at severity 1.
            var bullet = Launch("Kurin_Bullet_SpawnerProjectile", map, shooter.Position, new IntVec3(5, 0, 15), shooter);
            TestGame.Tick(5);
            var ce = LaunchCE("Kurin_Bullet_SpawnerProjectile_CE", map, new IntVec3(20, 0, 5), new IntVec3(20, 0, 15), shooter);
            TestGame.Tick(4);

            Assert.True(bullet.Destroyed && ce.Destroyed);
            foreach (var cell in new[] { new IntVec3(5, 0, 15), new IntVec3(20, 0, 15) })
            {
                var pawn = cell.GetFirstPawn(map);
                Assert.Equal("Kurin_Ekusupurojon", pawn.kindDef.defName);
                Assert.Same(Faction.OfPlayer, pawn.Faction);
                Assert.Equal(1f, pawn.health.hediffSet.GetFirstHediffOfDef(DefDatabase<HediffDef>.GetNamed("Kurin_SpawnerProjectile_Hediff")).Severity);
            }
            // Three pawns in all: the shooter plus exactly one per bullet.
            Assert.Equal(3, All<Pawn>(map).Length);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void FragmentShellBurstsAtItsDistanceAndLaunchesFragmentsAroundTheTarget()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shooter = Creature(map, new IntVec3(10, 0, 5));
            var bystander = Creature(map, new IntVec3(11, 0, 20));
            var target = new IntVec3(10, 0, 25);
            var shell = Launch("Kurin_Bullet_FragmentShell", map, shooter.Position, target, shooter, Make("TestLauncher", ThingCategory.Item, typeof(ThingWithComps)));

            // The target is 20 cells from the shooter. After 14 ticks the shell is still flying
            // with no fragments. On the 15th tick it bursts at (10,0,20), five cells short of the
            // target.
            TestGame.Tick(14);
            Assert.False(shell.Destroyed);
            Assert.Empty(All<Projectile>(map, "Kurin_Bullet_Fragment"));
            TestGame.Tick(1);

            Assert.True(shell.Destroyed);
            // The bystander next to the burst cell must have lost 20 hit points by the burst tick.
            Assert.Equal(80, bystander.HitPoints);
            var fragments = All<Projectile>(map, "Kurin_Bullet_Fragment");
            Assert.Equal(6, fragments.Length);
            // All six fragments start on the burst cell, each aimed within 2 cells of the original
            // target, and all are gone ten ticks later.
            Assert.All(fragments, f => Assert.Equal(new IntVec3(10, 0, 20), f.Position));
            Assert.All(fragments, f => Assert.True(f.usedTarget.Cell.DistanceTo(target) <= 2f));
            Assert.Contains(map.flecks.created, f => f.def == FleckDefOf.Smoke);
            TestGame.Tick(10);
            Assert.All(fragments, f => Assert.True(f.Destroyed));
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void FragmentShellShortOfItsBurstDistanceExplodesOnImpact()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shooter = Creature(map, new IntVec3(30, 0, 5));
            var bystander = Creature(map, new IntVec3(31, 0, 8));
            Launch("Kurin_Bullet_FragmentShell", map, shooter.Position, new IntVec3(30, 0, 8), shooter, Make("TestLauncher", ThingCategory.Item, typeof(ThingWithComps)));

            // The target is only three cells away, so the shell arrives before its burst point.
            // The fragments then start on the target cell itself, and the bystander takes the same
            // 20 damage.
            TestGame.Tick(3);

            Assert.Equal(80, bystander.HitPoints);
            var fragments = All<Projectile>(map, "Kurin_Bullet_Fragment");
            Assert.Equal(6, fragments.Length);
            Assert.All(fragments, f => Assert.Equal(new IntVec3(30, 0, 8), f.Position));
        }

        [Fact]
        public void KurinGasesGiveTheirHediffByResistanceAndBurnFreezeOrDissolve()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var gassed = Creature(map, new IntVec3(10, 0, 10));
            var burning = Creature(map, new IntVec3(20, 0, 10));
            // Burnable test terrain under a second incendiary cloud must catch fire on its own
            // cell.
            map.terrainGrid.SetTerrain(new IntVec3(22, 0, 10), new TerrainDef { defName = "TestCarpet", burnable = true });
            // An existing fire of size 0.5 sits under the cryo cloud. It must shrink to 0.3 by 250
            // ticks and be out by 750.
            FireUtility.TryStartFireIn(new IntVec3(30, 0, 10), map, 0.5f, null);
            var fire = new IntVec3(30, 0, 10).GetFirstThing<Fire>(map);
            var silver = TestGame.Spawn("Silver", map, new IntVec3(40, 0, 10));
            foreach (var (gas, x) in new[] { ("Kurin_Gas_Toxic", 10), ("Kurin_Gas_Incendiary", 20), ("Kurin_Gas_Incendiary", 22), ("Kurin_Gas_Cryo", 30), ("Kurin_Gas_Dissolving", 40) })
                GenSpawn.Spawn(ThingDef.Named(gas), new IntVec3(x, 0, 10), map);
            // The potato is set to 10 hit points in the dissolving cloud and must be gone within
            // 250 ticks. The silver beside it drops by 10 by then and by 30 by 750.
            var potato = TestGame.Spawn("Plant_Potato", map, new IntVec3(40, 0, 10));
            potato.HitPoints = 10;
            var hediff = DefDatabase<HediffDef>.GetNamed("Kurin_Gas_Hediff");

            TestGame.Tick(250);

            Assert.True(potato.Destroyed);

            // This creature's severity is 0.2 at 250 ticks and 0.6 at 750. The plain test pawn in
            // the next test reaches 0.4 in the same 250 ticks, so the rate differs between pawns.
            Assert.Equal(0.2f, gassed.health.hediffSet.GetFirstHediffOfDef(hediff).Severity, 4);
            Assert.NotNull(burning.GetAttachment(ThingDefOf.Fire));
            // The creature in the incendiary cloud must be burning at 97 hit points, with a battle
            // log damage entry that has a result.
            Assert.Equal(97, burning.HitPoints);
            Assert.Contains(Find.BattleLog.Entries, e => e is BattleLogEntry_DamageTaken d && d.recipientPawn == burning && d.result != null);
            Assert.NotNull(new IntVec3(22, 0, 10).GetFirstThing<Fire>(map));
            Assert.Contains(map.flecks.created, f => f.def?.defName == "Kurin_Fleck_Glow_Fire");
            Assert.Equal(0.3f, fire.fireSize, 4);
            Assert.Equal(90, silver.HitPoints);

            TestGame.Tick(500);

            Assert.Equal(0.6f, gassed.health.hediffSet.GetFirstHediffOfDef(hediff).Severity, 4);
            Assert.True(fire.Destroyed);
            Assert.Equal(70, silver.HitPoints);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void GasSparesPawnsItsFiltersAndImmuneApparelExclude()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var plain = Spawn(Kind(), map, new IntVec3(10, 0, 10));
            // One mechanoid race and one pawn wearing apparel whose def is immune to toxic gas
            // exposure. Neither may get the hediff, while the plain pawn reaches 0.4.
            var mech = Spawn(Kind("Mechanoid", true), map, new IntVec3(12, 0, 10));
            var masked = Spawn(Kind(), map, new IntVec3(14, 0, 10));
            var mask = (Apparel)Make("TestGasMask", ThingCategory.Item, typeof(Apparel));
            mask.def.apparel.immuneToToxGasExposure = true;
            masked.apparel.Wear(mask);
            foreach (var pawn in new[] { plain, mech, masked }) GenSpawn.Spawn(ThingDef.Named("Kurin_Gas_Toxic"), pawn.Position, map);

            TestGame.Tick(250);

            var hediff = DefDatabase<HediffDef>.GetNamed("Kurin_Gas_Hediff");
            Assert.Equal(0.4f, plain.health.hediffSet.GetFirstHediffOfDef(hediff).Severity, 4);
            Assert.False(mech.health.hediffSet.HasHediff(hediff));
            Assert.False(masked.health.hediffSet.HasHediff(hediff));
        }

        [Fact]
        public void FlaresLeaveAGlowerAtTheImpactThatFadesAndGoes()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shooter = Creature(map, new IntVec3(20, 0, 5));
            Launch("Kurin_Projectile_Flare", map, shooter.Position, new IntVec3(20, 0, 15), shooter);
            // After 10 ticks the flare has landed. There must be exactly one glower on the impact
            // cell, centred on the cell centre and offset half a cell along z.
            TestGame.Tick(10);

            var glower = All<KurinGlower>(map).Single();
            Assert.Equal(new IntVec3(20, 0, 15), glower.Position);
            Assert.Equal(new Vector3(20.5f, 0f, 15.5f), glower.glowerPosition);
            Assert.Equal(new Vector3(0f, 0f, 0.5f), glower.glowerOffset);
            Assert.Contains(map.flecks.created, f => f.def == FleckDefOf.Smoke);
            TestGame.Tick(30);
            // Draw builds the mesh. The matrix scale times the x-span between vertices 0 and 2
            // gives the drawn width, which must be 3. Opacity must still be full 40 ticks after
            // launch.
            glower.Draw();
            Assert.NotNull(glower.glowerMesh);
            Assert.Equal(3f, glower.drawingMatrix.scale.x * (glower.glowerMesh.vertices[2].x - glower.glowerMesh.vertices[0].x), 3);
            Assert.True(glower.Opacity > 0.99f);
            TestGame.Tick(20);
            // At 60 ticks opacity is about one half, and by 72 ticks the glower is destroyed.
            Assert.InRange(glower.Opacity, 0.45f, 0.55f);
            TestGame.Tick(12);
            Assert.True(glower.Destroyed);

            // The CE flare must place its glower on its destination cell in the same way.
            LaunchCE("Kurin_Projectile_Flare_CE", map, new IntVec3(30, 0, 5), new IntVec3(30, 0, 15), shooter);
            TestGame.Tick(4);
            var ceGlower = All<KurinGlower>(map).Single();
            Assert.Equal(new IntVec3(30, 0, 15), ceGlower.Position);
            Assert.Equal(new Vector3(30.5f, 0f, 15.5f), ceGlower.glowerPosition);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void TeslaRifleArcsToAPoweredBuildingBurnsItAndDrainsItsBattery()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shooter = Creature(map, new IntVec3(30, 0, 5));
            var building = PoweredBuildingWithFullBattery(map, new IntVec3(30, 0, 15));
            Launch("Kurin_Bullet_TeslaArc", map, shooter.Position, building, shooter);
            // After 5 ticks one arc exists. It starts at the centre of cell (30,6), one step ahead
            // of the shooter, and ends 0.8 from the building's centre. Yto0 drops height on both
            // sides, so only x and z count toward that distance.
            TestGame.Tick(5);

            var arc = All<KurinTeslaArc>(map).Single();
            Assert.Equal(new Vector3(30.5f, arc.arcOrigin.y, 6.5f), arc.arcOrigin);
            Assert.Equal(0.8f, (arc.arcDestination.Yto0() - building.TrueCenter().Yto0()).magnitude, 3);
            arc.Draw();
            // Draw puts the matrix midway between the two ends. The vertex count must be a
            // multiple of four and greater than four.
            Assert.Equal((arc.arcOrigin + arc.arcDestination) / 2f, arc.drawingMatrix.position);
            Assert.True(arc.arcMesh.vertices.Length > 4 && arc.arcMesh.vertices.Length % 4 == 0);
            // The building loses 8 of its 80 hit points, its full battery is emptied, and exactly
            // two EMP explosion sounds play. 22 more ticks remove the arc.
            Assert.Equal(80 - 8, building.HitPoints);
            Assert.Equal(0f, building.GetComp<CompPowerBattery>().StoredEnergy);
            Assert.Equal(2, SoundStarter.played.Count(s => s.def.defName == "Explosion_EMP"));
            TestGame.Tick(22);
            Assert.True(arc.Destroyed);

            var ceBuilding = PoweredBuildingWithFullBattery(map, new IntVec3(45, 0, 15));
            LaunchCE("Kurin_Bullet_TeslaArc_CE", map, new IntVec3(45, 0, 5), ceBuilding.Position, shooter);
            TestGame.Tick(4);
            // The CE arc instead starts at the building's cell centre, which is the CE
            // projectile's destination.
            Assert.Equal(new Vector3(45.5f, 0f, 15.5f), All<KurinTeslaArc>(map).Single().arcOrigin);
            Assert.Equal(80 - 8, ceBuilding.HitPoints);
            Assert.Equal(0f, ceBuilding.GetComp<CompPowerBattery>().StoredEnergy);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void TeslaArcBreaksShieldsAndDrainsEnergyNeeds()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shielded = Spawn(Kind(), map, new IntVec3(10, 0, 20));
            var shield = (Apparel)Make("TestShieldBelt", ThingCategory.Item, typeof(Apparel), new CompProperties(typeof(CompShield)));
            shielded.apparel.Wear(shield);
            var charged = Spawn(Kind(), map, new IntVec3(20, 0, 20));
            charged.needs.AddNeed(new NeedDef { defName = "ChJEnergy", needClass = typeof(TestEnergyNeed) });
            charged.needs.AddNeed(new NeedDef { defName = "VREA_ReactorPower", needClass = typeof(TestEnergyNeed) });
            var mech = Spawn(Kind("Mechanoid", true), map, new IntVec3(30, 0, 20));
            mech.needs.AddNeed(new NeedDef { defName = "MechEnergy", needClass = typeof(Need_MechEnergy) });
            foreach (var target in new[] { shielded, charged, mech })
                Launch("Kurin_Bullet_TeslaArc", map, target.Position - new IntVec3(0, 0, 10), target, target);
            var ceShielded = Spawn(Kind(), map, new IntVec3(40, 0, 20));
            var ceShield = (Apparel)Make("TestShieldBelt", ThingCategory.Item, typeof(Apparel), new CompProperties(typeof(CompShield)));
            ceShielded.apparel.Wear(ceShield);
            var ceBullet = LaunchCE("Kurin_Bullet_TeslaArc_CE", map, new IntVec3(40, 0, 10), ceShielded.Position, ceShielded);

            TestGame.Tick(5);

            // The shield belt must be destroyed and removed from its wearer, who keeps all 100 hit
            // points.
            Assert.True(shield.Destroyed);
            Assert.Empty(shielded.apparel.WornApparel);
            Assert.Equal(100, shielded.HitPoints);
            // The two test needs end at 0.3 and 0.48, rounded to four places and in AllNeeds
            // order, and the pawn takes 8 damage. The mech's energy ends at 0.3.
            Assert.Equal(new[] { 0.3f, 0.48f }, charged.needs.AllNeeds.OfType<TestEnergyNeed>().Select(n => (float)Math.Round(n.CurLevelPercentage, 4)));
            Assert.Equal(92, charged.HitPoints);
            Assert.Equal(0.3f, mech.needs.TryGetNeed<Need_MechEnergy>().CurLevelPercentage, 4);
            Assert.True(ceShield.Destroyed && ceBullet.Destroyed);
            // Four arcs: one per vanilla shot plus one for the CE shot.
            Assert.Equal(4, All<KurinTeslaArc>(map).Length);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void CEExosuitMeleeLeavesAGlowerMidwayWithExplosionAndSuppression()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // The race gets CE's suppressable comp, so every pawn in this test can report
            // suppression.
            var kind = Kind("Normal", false, null, new CompProperties_Suppressable());
            var wearer = Spawn(kind, map, new IntVec3(40, 0, 10));
            var target = Spawn(kind, map, new IntVec3(40, 0, 14));
            var bystander = Spawn(kind, map, new IntVec3(41, 0, 12));
            var far = Spawn(kind, map, new IntVec3(40, 0, 30));
            LaunchCE("Kurin_Bullet_ExosuitMelee_CE", map, wearer.Position, target.Position, wearer);

            TestGame.Tick(4);

            var glower = All<KurinGlower>(map).Single();
            // The target is four cells from the wearer. The glower sits on the target's cell but
            // is drawn at (40.5, 12.5), halfway between the two.
            Assert.Equal(target.Position, glower.Position);
            Assert.Equal(new Vector3(40.5f, 0f, 12.5f), glower.glowerPosition);
            // The target and the bystander beside the midpoint each lose 15 hit points and gain
            // suppression 2. The pawn at z=30 is untouched, and the danger tracker records 15 at
            // the target's cell.
            Assert.Equal(85, bystander.HitPoints);
            Assert.Equal(85, target.HitPoints);
            Assert.Equal(2f, target.GetComp<CompSuppressable>().CurrentSuppression);
            Assert.Equal(2f, bystander.GetComp<CompSuppressable>().CurrentSuppression);
            Assert.Equal(0f, far.GetComp<CompSuppressable>().CurrentSuppression);
            Assert.Equal(15f, map.GetComponent<DangerTracker>().dangerAt[target.Position]);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void CreatureWithoutTheExtensionLeavesNoCorpseAndNoBlast()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // The race has the creature's death worker but no mod extensions. Death must leave no
            // corpse, the adjacent bystander stays at 100, and no sound plays.
            var creature = Spawn(Kind(deathWorker: typeof(DeathActionWorker_KurinEkusupurojon)), map, new IntVec3(10, 0, 10));
            var bystander = Creature(map, new IntVec3(11, 0, 10));

            creature.TakeDamage(new DamageInfo(DamageDefOf.Flame, 500f));

            Assert.True(creature.Dead);
            Assert.Empty(All<Corpse>(map));
            Assert.Equal(100, bystander.HitPoints);
            Assert.Empty(SoundStarter.played);
        }
    }
}
