/*
 * Drives the Dominant missile launcher end to end: hauling missiles in, deploying, counting down
 * and launching on the map or at the world, the launched missile leaving the map as a world
 * object, world strikes on settlements and empty tiles, the incoming warhead, deconstruction, and
 * the missile item's own wick and death. Helpers spawn the vehicle at a fixed cell, man it, press
 * gizmos by label, and tick a world missile until it arrives. ReadyDominant performs the order
 * launches depend on: man, deploy through the gizmo, wait out DeployTicks, then take in a missile
 * and run a rare tick. Messages are matched by key prefix.
 */
using System.Collections.Generic;
using System.Linq;
using KurinDeluxeEditionVehicles;
using KurinDeluxeEditionVehicles.Dominant;
using RimWorld;
using RimWorld.Planet;
using Verse;
using Verse.AI;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Part 006: the Dominant missile launcher, its missile, the world strike and the warhead.</summary>
    [Collection("Game")]
    public class DominantMissileTests
    {
        /// <summary>
        /// The fixed spawn cell, also used to check where the hauler ends up and where
        /// deconstruction drops the missiles.
        /// </summary>
        private static readonly IntVec3 DominantCell = new IntVec3(30, 0, 30);

        private static VehiclePawn_KurinDominant SpawnDominant(Map map, Faction faction = null)
        {
            // The faction is set before spawning, and defaults to the player.
            var dominant = (VehiclePawn_KurinDominant)ThingMaker.MakeThing(KurinVehicleDefOf.Kurin_Vehicle_Dominant);
            dominant.SetFaction(faction ?? Faction.OfPlayer);
            return (VehiclePawn_KurinDominant)GenSpawn.Spawn(dominant, DominantCell, map);
        }

        /// <summary>
        /// Seats a generated colonist in the first handler group, because the launch gizmos are
        /// hidden on an unmanned vehicle.
        /// </summary>
        private static void Man(VehiclePawn_KurinDominant dominant) =>
            dominant.handlers[0].handlers.TryAdd(PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed("Colonist"), Faction.OfPlayer));

        /// <summary>A manned Dominant, deployed through its comp's gizmo and job, with one missile ready.</summary>
        internal static VehiclePawn_KurinDominant ReadyDominant(Map map)
        {
            var dominant = SpawnDominant(map);
            Man(dominant);
            // Deploying goes through the comp's gizmo followed by DeployTicks of ticking; launch
            // gizmos only appear once the vehicle is deployed.
            Click(dominant, "KurinVehicleDeploy");
            TestGame.Tick(JobDriver_KurinVehicleDeployment.DeployTicks);
            dominant.TakeMissile(ThingMaker.MakeThing(ThingDef.Named("Kurin_Dictator_Missile")), 1);
            // The rare tick moves the carried missile into the ready count, as the loading test
            // shows after 250 ticks.
            dominant.TickRare();
            return dominant;
        }

        internal static List<string> Labels(Thing thing) => thing.GetGizmos().OfType<Command>().Select(c => c.defaultLabel).ToList();

        /// <summary>
        /// Single throws unless exactly one command carries the label, so every click also asserts
        /// that the gizmo is visible.
        /// </summary>
        internal static void Click(Thing thing, string label) =>
            thing.GetGizmos().OfType<Command>().Single(c => c.defaultLabel == label).ProcessInput(Event.current);

        /// <summary>
        /// Matched by prefix because message texts carry arguments after the key.
        /// </summary>
        private static bool Said(string key) => Messages.received.Any(m => m.text.StartsWith(key));

        private static Settlement AddSettlement(int tile, Faction faction)
        {
            var settlement = (Settlement)WorldObjectMaker.MakeWorldObject(DefDatabase<WorldObjectDef>.GetNamed("Settlement"));
            settlement.Tile = tile;
            settlement.SetFaction(faction);
            Find.WorldObjects.Add(settlement);
            return settlement;
        }

        /// <summary>A missile over the world from the home map's tile, ticked until it has arrived.</summary>
        private static void StrikeTile(Map home, int tile, IntVec3? cell = null)
        {
            var missile = (WorldObject_KurinMissileBase)WorldObjectMaker.MakeWorldObject(KurinVehicleDefOf.DictatorMissile_WorldObject);
            missile.Tile = home.Tile;
            missile.destinationTile = tile;
            missile.destinationCell = cell ?? IntVec3.Invalid;
            Find.WorldObjects.Add(missile);
            // Ticks one at a time, up to 10000 times, until the missile removes itself; the assert
            // confirms it arrived within that bound.
            for (var i = 0; i < 10000 && Find.WorldObjects.Contains(missile); i++) TestGame.Tick(1);
            Assert.False(Find.WorldObjects.Contains(missile));
        }

        [Fact]
        public void ColonistCarriesAMissileIntoTheDominantUntilItIsFull()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dominant = SpawnDominant(map);
            var colonist = TestGame.SpawnPawn("Colonist", map, new IntVec3(10, 0, 10));
            var item = TestGame.Spawn("Kurin_Dictator_Missile", map, new IntVec3(12, 0, 12));
            var giver = TestGame.WorkGiver("Hauling", "Kurin_LoadKurinDominant");

            var job = giver.TryGiveJob(colonist);
            // The job targets the Dominant as A and the missile as B, with a count of one.
            Assert.Equal(KurinVehicleDefOf.LoadKurinDominant, job.def);
            Assert.Same(dominant, job.targetA.Thing);
            Assert.Same(item, job.targetB.Thing);
            Assert.Equal(1, job.count);

            colonist.jobs.StartJob(job);
            // Right after StartJob, with no ticking, the colonist already carries the missile and
            // stands on the Dominant's cell.
            Assert.Same(item, colonist.carryTracker.CarriedThing);
            Assert.Equal(DominantCell, colonist.Position);
            // After 500 ticks the job has ended, the colonist's hands are empty and the missile
            // sits in missile.
            TestGame.Tick(500);
            Assert.Null(colonist.CurJob);
            Assert.Null(colonist.carryTracker.CarriedThing);
            Assert.Equal(1, dominant.missile);

            // The next 250 ticks move it to missilesAmount, clear missile and announce readiness.
            TestGame.Tick(250);
            Assert.Equal(1, dominant.missilesAmount);
            Assert.Equal(0, dominant.missile);
            Assert.True(Said("KurinDominantReady"));

            TestGame.Spawn("Kurin_Dictator_Missile", map, new IntVec3(14, 0, 14));
            // With one missile stored, the giver offers no job and sets the full reason.
            Assert.Null(giver.TryGiveJob(colonist));
            Assert.Equal("KurinDominantFull", JobFailReason.Reason);
        }

        [Fact]
        public void LoadingIsRefusedWithoutAMissileOrOnADominantMarkedForDeconstruction()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dominant = SpawnDominant(map);
            var colonist = TestGame.SpawnPawn("Colonist", map, new IntVec3(10, 0, 10));
            var giver = TestGame.WorkGiver("Hauling", "Kurin_LoadKurinDominant");

            Assert.Null(giver.TryGiveJob(colonist));
            // The reason carries the missing item's label after the key.
            Assert.Equal("kurindominantmissingmissile dictator missile", JobFailReason.Reason);

            TestGame.Spawn("Kurin_Dictator_Missile", map, new IntVec3(12, 0, 12));
            // A deconstruct designation blocks loading even when a missile is on the map.
            map.designationManager.AddDesignation(new Designation(dominant, DesignationDefOf.Deconstruct));
            Assert.Null(giver.TryGiveJob(colonist));
        }

        [Fact]
        public void DeployedLoadedDominantCountsDownAndLaunchesAtTheChosenCell()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dominant = SpawnDominant(map);
            Man(dominant);
            // The local launch gizmo stays hidden until the vehicle is deployed.
            Assert.DoesNotContain("KurinDominantLocalLaunch", Labels(dominant));

            Click(dominant, "KurinVehicleDeploy");
            Assert.True(dominant.DeployingNow);
            // While deploying, the undeploy gizmo stays hidden.
            Assert.DoesNotContain("KurinVehicleUndeploy", Labels(dominant));
            TestGame.Tick(JobDriver_KurinVehicleDeployment.DeployTicks);
            Assert.True(dominant.Deployed);
            Assert.False(dominant.DeployingNow);
            Assert.Contains("KurinVehicleUndeploy", Labels(dominant));

            Click(dominant, "KurinDominantLocalLaunch");
            // Launching with no missile only shows a message and never starts targeting.
            Assert.True(Said("KurinDominantNoMissile"));
            Assert.False(Find.Targeter.IsTargeting);
            dominant.TakeMissile(ThingMaker.MakeThing(ThingDef.Named("Kurin_Dictator_Missile")), 1);
            // Ticks up to the next multiple of 250, where the rare tick loads the missile; for
            // example, at tick 130 it ticks 120 to reach 250.
            TestGame.Tick(250 - Find.TickManager.TicksGame % 250);
            Assert.True(dominant.IsLoaded);

            Click(dominant, "KurinDominantLocalLaunch");
            var target = new IntVec3(20, 0, 40);
            // Choosing a cell starts the deploying stage with the target on this map, and the stop
            // gizmo replaces the launch gizmo.
            Find.Targeter.Choose(target);
            Assert.Equal(LaunchStage.Deploying, dominant.launchStage);
            Assert.Equal(target, dominant.Target.Cell);
            Assert.Same(map, dominant.Target.Map);
            Assert.Contains("KurinDominantStop", Labels(dominant));
            Assert.DoesNotContain("KurinDominantLocalLaunch", Labels(dominant));

            // Cleared so that only sounds from the launch sequence are counted.
            SoundStarter.played.Clear();
            // 120 ticks reach the countdown, which puts smoke on the map.
            TestGame.Tick(120);
            Assert.Equal(LaunchStage.Countdown, dominant.launchStage);
            Assert.Contains(map.listerThings.AllThings, t => t.def.defName == "Kurin_Mote_Dictator_Smoke");
            // 239 more ticks finish the launch: four alarm sounds, the launch sound and flash, the
            // stored missile spent, and one launch missile aimed at the chosen cell on this map's
            // tile with yield 100.
            TestGame.Tick(239);
            Assert.Equal(LaunchStage.Finished, dominant.launchStage);
            Assert.Equal(4, SoundStarter.played.Count(p => p.def.defName == "Kurin_Sound_Dominant_Alarm"));
            Assert.Contains(SoundStarter.played, p => p.def.defName == "Kurin_Sound_Dictator_Launch");
            Assert.Contains(map.listerThings.AllThings, t => t.def.defName == "Kurin_Mote_Dictator_Flash");
            Assert.Equal(0, dominant.missilesAmount);
            var missile = map.listerThings.AllThings.OfType<KurinDictator_Missile>().Single();
            Assert.Equal(target, missile.target.Cell);
            Assert.Equal(map.Tile, missile.destinationTile);
            Assert.Equal(100f, missile.missileYield);

            // 59 further ticks return the launcher to idle.
            TestGame.Tick(59);
            Assert.Equal(LaunchStage.Idle, dominant.launchStage);
        }

        [Fact]
        public void LaunchIsRefusedOrHiddenWhenItsConditionsFailAndStopAbortsIt()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dominant = ReadyDominant(map);

            // A roof over the Dominant blocks the world launch with a message, and no targeting
            // starts.
            map.roofGrid.SetRoof(dominant.Position, DefDatabase<RoofDef>.GetNamed("RoofConstructed"));
            Click(dominant, "KurinDominantWorldLaunch");
            Assert.True(Said("KurinDominantNotUnderRoof"));
            Assert.False(Find.WorldTargeter.IsTargeting);
            map.roofGrid.SetRoof(dominant.Position, null);

            Click(dominant, "KurinDominantWorldLaunch");
            Assert.True(Find.WorldTargeter.IsTargeting);
            // An invalid target and tile 9999 are each refused with a message, and the stage stays
            // idle; tile map.Tile + 20 is accepted, which closes the targeter and starts
            // deploying.
            Find.WorldTargeter.Choose(GlobalTargetInfo.Invalid);
            Assert.True(Said("KurinDominantTargetInvalid"));
            Find.WorldTargeter.Choose(new GlobalTargetInfo(99 * 100 + 99));
            Assert.True(Said("KurinDominantTargetTooFar"));
            Assert.Equal(LaunchStage.Idle, dominant.launchStage);
            Find.WorldTargeter.Choose(new GlobalTargetInfo(map.Tile + 20));
            Assert.False(Find.WorldTargeter.IsTargeting);
            Assert.Equal(LaunchStage.Deploying, dominant.launchStage);
            Assert.Equal(map.Tile + 20, dominant.Target.Tile);

            // Stopping after 130 ticks returns the launcher to idle with a cancel message, and 300
            // more ticks show the missile was kept.
            TestGame.Tick(130);
            Click(dominant, "KurinDominantStop");
            Assert.Equal(LaunchStage.Idle, dominant.launchStage);
            Assert.True(Said("KurinDominantСanceled"));
            TestGame.Tick(300);
            Assert.Equal(1, dominant.missilesAmount);

            // With no crew the launch gizmo disappears; once manned again but owned by another
            // faction, no KurinDominant gizmo appears.
            dominant.handlers[0].handlers.Clear();
            Assert.DoesNotContain("KurinDominantLocalLaunch", Labels(dominant));
            Man(dominant);
            dominant.SetFaction(TestGame.FactionOf("OutlanderCivil"));
            Assert.DoesNotContain(Labels(dominant), l => l.StartsWith("KurinDominant"));
        }

        [Fact]
        public void LaunchedMissileFliesOffTheMapAndBecomesTheWorldMissile()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var missile = (KurinDictator_Missile)GenSpawn.Spawn(ThingDef.Named("Kurin_Dictator_Missile_Launch"), new IntVec3(30, 0, 26), map);
            // Launched toward tile 50 from the centre of its cell with yield 100, facing east.
            missile.LaunchDICKtator(new GlobalTargetInfo(50), new IntVec3(30, 0, 26).ToVector3Shifted(), 100f, 50, Rot4.East);

            TestGame.Tick(10);
            Assert.True(missile.Spawned);
            // After 10 ticks it has moved up and to the right of the cell centre (30.5, 26.5).
            Assert.True(missile.DrawPos.x > 30.5f && missile.DrawPos.z > 26.5f);
            // Up to 500 single ticks, stopping once it despawns.
            for (var i = 0; i < 500 && missile.Spawned; i++) TestGame.Tick(1);
            Assert.True(missile.Destroyed);
            Assert.Equal(KurinDictator_Missile.LaunchStage.Finished, missile.launchStage);

            // Exactly one world missile exists; it starts at this map's tile, heads for tile 50
            // with no cell, and carries the item def Kurin_Dictator_Missile.
            var world = Find.WorldObjects.AllWorldObjects.OfType<WorldObject_KurinDictator>().Single();
            Assert.Equal(map.Tile, world.Tile);
            Assert.Equal(50, world.destinationTile);
            Assert.False(world.destinationCell.IsValid);
            Assert.Equal(ThingDef.Named("Kurin_Dictator_Missile"), world.missileDef);
        }

        [Fact]
        public void WorldStrikeSparesTheRepublicAndBlastsAnEmptyTile()
        {
            TestGame.NewGame();
            var home = TestGame.NewMap();
            var republic = TestGame.FactionOf("Kurin_Faction_Republic");
            // Goodwill starts at 100 so that the drop to -100 is visible.
            republic.SetGoodwillWith(Faction.OfPlayer, 100);
            var settlement = AddSettlement(8, republic);

            // Striking a Republic settlement leaves it standing, sets goodwill to -100, and sends
            // a message but no letter.
            StrikeTile(home, 8);
            Assert.True(Find.WorldObjects.Contains(settlement));
            Assert.Equal(-100, republic.PlayerGoodwill);
            Assert.True(Said("KurinDominantKurinSettlement"));
            Assert.Empty(Find.LetterStack.LettersListForReading);

            // Striking an empty tile gives the strike message and the distant blast sound.
            StrikeTile(home, 40);
            Assert.True(Said("KurinDominantKabumHappened"));
            Assert.Contains(SoundStarter.played, p => p.def.defName == "Kurin_Sound_Dictator_Kabum_Distant");
        }

        [Fact]
        public void WorldStrikeDestroysAnotherFactionsSettlementAndDefeatsItWithTheLast()
        {
            TestGame.NewGame();
            var home = TestGame.NewMap();
            var outlanders = TestGame.FactionOf("OutlanderCivil");
            var first = AddSettlement(12, outlanders);
            var last = AddSettlement(20, outlanders);

            // The first strike destroys one settlement and turns the faction hostile at -100
            // without defeating it, leaving a destroyed-settlement marker and one letter.
            StrikeTile(home, 12);
            Assert.False(Find.WorldObjects.Contains(first));
            Assert.False(outlanders.defeated);
            Assert.Equal(-100, outlanders.PlayerGoodwill);
            Assert.True(outlanders.HostileTo(Faction.OfPlayer));
            Assert.NotNull(Find.WorldObjects.WorldObjectAt<DestroyedSettlement>(12));
            Assert.Equal("LetterLabelFactionBaseDefeated", Find.LetterStack.LettersListForReading.Single().label);

            // Destroying the last settlement defeats the faction, and the newest letter reports
            // the faction destroyed.
            StrikeTile(home, 20);
            Assert.False(Find.WorldObjects.Contains(last));
            Assert.True(outlanders.defeated);
            var letter = (ChoiceLetter)Find.LetterStack.LettersListForReading.Last();
            Assert.Contains("LetterFactionBaseDefeated_FactionDestroyed", letter.text.RawText);
            Assert.True(Said("KurinDominantKabumHappenedSubject"));
        }

        [Fact]
        public void WorldStrikeOnALoadedMapDropsTheWarheadThatBlastsTheCell()
        {
            TestGame.NewGame();
            var home = TestGame.NewMap();
            var cell = new IntVec3(20, 0, 20);
            var colonist = TestGame.SpawnPawn("Colonist", home, new IntVec3(22, 0, 20));

            // Targeting the home tile with a cell drops an incoming skyfaller on that cell.
            StrikeTile(home, home.Tile, cell);
            var skyfaller = home.listerThings.AllThings.OfType<Skyfaller>().Single();
            Assert.Equal(cell, skyfaller.Position);
            Assert.Equal("Kurin_Dictator_Missile_Incoming", skyfaller.def.defName);
            // Ticking until impact leaves one strike thing on the cell; one more tick detonates
            // it, killing the colonist two cells away and removing the strike.
            TestGame.Tick(skyfaller.ticksToImpact);
            var strike = home.listerThings.AllThings.OfType<KurinDictator_Strike>().Single();
            Assert.Equal(cell, strike.Position);

            TestGame.Tick(1);
            Assert.True(strike.Destroyed);
            Assert.True(colonist.Dead);
            Assert.Empty(home.listerThings.AllThings.OfType<KurinDictator_Strike>());
        }

        [Fact]
        public void InspectStringShowsTheLoadAndDeconstructingDropsTheMissiles()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dominant = SpawnDominant(map);
            // Unloaded, the inspect string lacks the ready text; with one missile stored and one
            // carried in, it is only that text.
            Assert.DoesNotContain("KurinDominantReady", dominant.GetInspectString());
            dominant.missilesAmount = 1;
            dominant.missile = 1;
            Assert.Equal("KurinDominantReady", dominant.GetInspectString().Trim());

            // Deconstructing drops both missiles, the stored one and the loaded one, within 2
            // cells of DominantCell.
            dominant.Destroy(DestroyMode.Deconstruct);
            var dropped = map.listerThings.ThingsOfDef(ThingDef.Named("Kurin_Dictator_Missile"));
            Assert.Equal(2, dropped.Sum(t => t.stackCount));
            Assert.All(dropped, t => Assert.True(t.Position.DistanceTo(DominantCell) < 2f));
        }

        [Fact]
        public void StartedWickWarnsAndEndsInAStrikeOfYieldHundred()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var cell = new IntVec3(15, 0, 15);
            var item = TestGame.Spawn("Kurin_Dictator_Missile", map, cell);
            var comp = item.TryGetComp<CompExplosive_KurinDictator>();

            // At 61 ticks a big-threat message reads 4.0s, a metal hit sound plays and a hiss
            // sustainer is running.
            comp.StartWick();
            TestGame.Tick(61);
            Assert.Contains(Messages.received, m => m.text == "KurinDictatorWickMessage dictator missile 4.0s" && m.def == MessageTypeDefOf.ThreatBig);
            Assert.Contains(SoundStarter.played, p => p.def == SoundDefOf.MetalHitImportant);
            Assert.Contains(SoundStarter.sustainers, s => s.def == SoundDefOf.HissSmall);

            // After 300 ticks in total the last message reads 1.0s, the item is gone, the hiss has
            // stopped, and a yield-100 strike stands on its cell, with no error logged.
            TestGame.Tick(239);
            Assert.Contains(Messages.received, m => m.text == "KurinDictatorWickMessageLast dictator missile 1.0s" && m.def == MessageTypeDefOf.NeutralEvent);
            Assert.True(item.Destroyed);
            Assert.Empty(SoundStarter.sustainers);
            var strike = map.listerThings.AllThings.OfType<KurinDictator_Strike>().Single();
            Assert.Equal(cell, strike.Position);
            Assert.Equal(100f, strike.yield);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void KillingTheMissileSetsOffOneStrikeAndOtherDestructionNone()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var killed = TestGame.Spawn("Kurin_Dictator_Missile", map, new IntVec3(15, 0, 15));
            var vanished = TestGame.Spawn("Kurin_Dictator_Missile", map, new IntVec3(40, 0, 40));

            // Killing spawns one strike on the killed item's cell, while a plain Destroy spawns
            // none, so exactly one strike exists.
            killed.Kill();
            vanished.Destroy();
            var strike = map.listerThings.AllThings.OfType<KurinDictator_Strike>().Single();
            Assert.Equal(new IntVec3(15, 0, 15), strike.Position);
            Assert.Equal(100f, strike.yield);
        }
    }
}
