/*
 * Ticks a game and inspects the map to check the Republic settlement's defences. These are the
 * defence game condition, beam strikes on hostile pawns, evacuation shuttles and reinforcement
 * drops. TickTo jumps the clock to one tick before a target and runs a single tick, so work due on
 * that exact tick fires without simulating everything before it. MarkedAt looks for the beam's
 * target mote on a cell, and PawnsOf lists spawned pawns of one race. Defence looks the condition
 * def up by name on each use.
 */
using System.IO;
using System.Linq;
using KurinDeluxeEditionSettlement;
using RimWorld;
using Verse;
using Verse.AI.Group;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Part 005: the settlement's defence upkeep, the beam strike, evacuation shuttles and reinforcement drops.</summary>
    [Collection("Game")]
    public class SettlementDefenceTests
    {
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");

        private static GameConditionDef Defence => GameConditionDef.Named("Kurin_Settlement_Defence");

        private static void TickTo(int tick)
        {
            // Setting the clock to tick - 1 and ticking once lands exactly on the target. For
            // example, TickTo(1500) runs only tick 1500, so checks due on that tick run once.
            Find.TickManager.DebugSetTicksGame(tick - 1);
            TestGame.Tick(1);
        }

        private static bool MarkedAt(Map map, IntVec3 cell) => cell.GetThingList(map).Any(t => t.def.defName == "Kurin_Mote_Target_Beam");

        private static Pawn[] PawnsOf(Map map, string race) => map.mapPawns.AllPawnsSpawned.Where(p => p.def.defName == race).ToArray();

        [Fact]
        public void CornerKeepsTheDefenceRunningWhichStrikesCoolsSuppliesReinforcesAndRepairs()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(60, republic);
            // The Republic-owned corner is what keeps the defence condition going on this map.
            TestGame.Spawn("Kurin_Settlement_Corner", map, new IntVec3(2, 0, 2), republic);
            foreach (var x in new[] { 5, 7 }) TestGame.SpawnPawn("Kurin_Soldier", map, new IntVec3(x, 0, 55), republic);
            // A pirate far from the Republic soldiers is the target the beam must pick.
            var raider = TestGame.SpawnPawn("Kurin_Soldier", map, new IntVec3(50, 0, 10), TestGame.FactionOf("Pirate"));
            var cooler = TestGame.Spawn("Cooler", map, new IntVec3(10, 0, 50), republic).TryGetComp<CompTempControl>();
            var converter = TestGame.Spawn("Kurin_Fabricator_MeatConverter", map, new IntVec3(15, 0, 50), republic);
            // The converter is broken down up front so the day's upkeep can be seen repairing it.
            converter.TryGetComp<CompBreakdownable>().DoBreakdown();

            // Within 600 ticks the corner has started the defence condition.
            TestGame.Tick(600);
            Assert.True(map.GameConditionManager.ConditionIsActive(Defence));

            // At tick 1500 the raider's cell is marked. 240 ticks later the raider is dead and no
            // PowerBeam is left on the map.
            TickTo(1500);
            Assert.True(MarkedAt(map, raider.Position));
            TestGame.Tick(240);
            Assert.True(raider.Dead);
            Assert.Empty(map.listerThings.AllThings.OfType<PowerBeam>());

            TickTo(2000);
            // By tick 2000 the Republic cooler is set to -12.
            Assert.Equal(-12f, cooler.targetTemperature);

            // At tick 60000 the day's upkeep has left two fine meals, both forbidden, and the
            // faction has four spawned pawns. Their lords number two, all of the peaceful defence
            // type.
            TickTo(60000);
            var meals = map.listerThings.ThingsOfDef(ThingDefOf.MealFine);
            Assert.Equal(2, meals.Sum(m => m.stackCount));
            Assert.All(meals, m => Assert.True(m.TryGetComp<CompForbiddable>().Forbidden));
            var soldiers = map.mapPawns.SpawnedPawnsInFaction(republic);
            Assert.Equal(4, soldiers.Count);
            var lords = soldiers.Select(p => p.GetLord()).Where(l => l != null).ToList();
            Assert.Equal(2, lords.Distinct().Count());
            Assert.All(lords, l => Assert.IsType<LordJob_DefendKurinSettlement_Peaceful>(l.LordJob));
            // The broken converter has been repaired and refuelled to full.
            Assert.False(converter.TryGetComp<CompBreakdownable>().BrokenDown);
            Assert.True(converter.TryGetComp<CompRefuelable>().IsFull);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void NoDefenceOffTheRepublicsMapsOrOnceItIsDefeatedAndTheConditionLapsesAfterADay()
        {
            TestGame.NewGame();
            var republic = Republic;
            // A corner on the player's own map must not start the condition; only the one on the
            // Republic map does.
            var playerMap = TestGame.NewMap(30);
            TestGame.Spawn("Kurin_Settlement_Corner", playerMap, new IntVec3(2, 0, 2), republic);
            var map = TestGame.NewMap(30, republic);
            TestGame.Spawn("Kurin_Settlement_Corner", map, new IntVec3(2, 0, 2), republic);

            TestGame.Tick(600);
            Assert.False(playerMap.GameConditionManager.ConditionIsActive(Defence));
            Assert.True(map.GameConditionManager.ConditionIsActive(Defence));

            // The first run lapses by tick 60600, a day after it was already active at 600. The
            // check at 61200 starts it again.
            TickTo(60600);
            Assert.False(map.GameConditionManager.ConditionIsActive(Defence));
            TickTo(61200);
            Assert.True(map.GameConditionManager.ConditionIsActive(Defence));

            // With the Republic defeated, neither check at 121800 nor at 122400 may restart the
            // condition once the second run has lapsed.
            republic.defeated = true;
            TickTo(121800);
            TickTo(122400);
            Assert.False(map.GameConditionManager.ConditionIsActive(Defence));
        }

        [Fact]
        public void BeamSparesTheHomeAreaAndJailedPrisonersAndTurnsOnColonistsOnceThePlayerIsHostile()
        {
            TestGame.NewGame();
            var republic = Republic;
            var pirates = TestGame.FactionOf("Pirate");
            var map = TestGame.NewMap(60, republic);
            // The condition is registered by hand for 60000 ticks, so no corner is needed on this
            // map.
            var condition = GameConditionMaker.MakeCondition(Defence, 60000);
            map.GameConditionManager.RegisterCondition(condition);
            var inHome = TestGame.SpawnPawn("Kurin_Soldier", map, new IntVec3(10, 0, 10), pirates);
            // The pirate inside the home area must be spared, as must the pirate held as the
            // player's prisoner near a prisoner bed.
            map.areaManager.Home[inHome.Position] = true;
            var prisoner = TestGame.SpawnPawn("Kurin_Soldier", map, new IntVec3(40, 0, 40), pirates);
            prisoner.guest.SetGuestStatus(Faction.OfPlayer, GuestStatus.Prisoner);
            ((Building_Bed)TestGame.Spawn("Bed", map, new IntVec3(42, 0, 40))).ForPrisoners = true;
            // The beam must pick this pawn once the Republic turns hostile to the player.
            var colonist = TestGame.SpawnPawn("Kurin_Soldier", map, new IntVec3(20, 0, 40));

            // While goodwill is unchanged, tick 1500 creates no beam mote at all.
            TickTo(1500);
            Assert.Empty(map.listerThings.AllThings.OfType<Mote_KurinSettlementBeam>());

            republic.SetGoodwillWith(Faction.OfPlayer, -100);
            // After goodwill falls to -100, tick 3000 marks this pawn, and exactly one beam mote
            // exists, so the spared pawns get none.
            TickTo(3000);
            Assert.True(MarkedAt(map, colonist.Position));
            Assert.Single(map.listerThings.AllThings.OfType<Mote_KurinSettlementBeam>());
        }

        [Fact]
        public void EvacuationShuttleLeavesInItsSkyfallerAndSendsCrawlersToThePlayersHome()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(60, republic);
            var home = TestGame.NewMap(60);
            // The player's home map holds 30000 silver here, while the next test uses 7000.
            TestGame.Spawn("Silver", home, new IntVec3(5, 0, 5), stackCount: 30000);
            var shuttle = TestGame.Spawn("Kurin_Shuttle_HarbingerEvac", map, new IntVec3(30, 0, 30), republic);

            var ticks = 0;
            // Ticks one at a time, capped at 1300, until the shuttle despawns. The assertion then
            // puts its departure between ticks 600 and 1200.
            while (shuttle.Spawned && ticks < 1300) { TestGame.Tick(1); ticks++; }

            Assert.InRange(ticks, 600, 1200);
            // Messages are compared by their first word only: the evacuation message must come
            // first, then the note.
            Assert.Equal(new[] { "KurinShuttlesEvac", "KurinKillersNote" }, Messages.received.Select(m => m.text.Split(' ')[0]));
            var leaving = map.listerThings.AllThings.OfType<FlyShipLeaving>().Single();
            // The shuttle leaves inside a FlyShipLeaving whose container holds the shuttle itself.
            Assert.Same(shuttle, leaving.innerContainer.Single());
            // 120 ticks later both are destroyed. Four Republic crawlers are on the home map that
            // holds 30000 silver, each under its own assault lord.
            TestGame.Tick(120);
            Assert.True(leaving.Destroyed && shuttle.Destroyed);
            var crawlers = PawnsOf(home, "KurinMechanoid_Tick_Crawler");
            Assert.Equal(4, crawlers.Length);
            Assert.All(crawlers, c => Assert.Same(republic, c.Faction));
            Assert.Equal(4, crawlers.Select(c => c.GetLord()).Distinct().Count());
            Assert.All(crawlers, c => Assert.IsType<LordJob_AssaultColony>(c.GetLord().LordJob));
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void SavedShuttleResumesItsCountdownAndAPoorColonyGetsNoCrawlers()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(60, republic);
            var other = TestGame.NewMap(60, republic);
            var home = TestGame.NewMap(30);
            // With only 7000 silver at home, the shuttles send no crawlers.
            TestGame.Spawn("Silver", home, new IntVec3(5, 0, 5), stackCount: 7000);
            var shuttle = TestGame.Spawn("Kurin_Shuttle_MotherlandEvac", map, new IntVec3(30, 0, 30), republic);
            TestGame.Tick(100);

            // After 100 ticks the shuttle is saved, and the copy is spawned on a second Republic
            // map with respawningAfterLoad.
            var loaded = TestGame.SaveAndLoad(shuttle);
            GenSpawn.Spawn(loaded, new IntVec3(30, 0, 30), other, Rot4.North, respawningAfterLoad: true);

            while (shuttle.Spawned) TestGame.Tick(1);
            // When the original leaves, the copy is already gone too, so the copy resumed its
            // saved countdown. The two FlyShipLeaving found are one per shuttle.
            Assert.False(loaded.Spawned);
            Assert.Equal(2, other.listerThings.AllThings.OfType<FlyShipLeaving>().Count() + map.listerThings.AllThings.OfType<FlyShipLeaving>().Count());
            Assert.Empty(PawnsOf(home, "KurinMechanoid_Tick_Crawler"));
        }

        [Fact]
        public void ReinforcementsLandInOnePodEachUnderItsOwnPeacefulDefendLordWhenAsked()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(40, republic);
            var cell = new IntVec3(20, 0, 20);

            // With customLord true and the Republic passed, all three pawns land within three
            // cells of the target, each under its own peaceful defence lord.
            KurinSettlement_Utility.DropReinfonce(cell, map, 3, KurinDefOf.Kurin_KurinSoldierMaker, customLord: true, republic);

            var pawns = map.mapPawns.SpawnedPawnsInFaction(republic);
            Assert.Equal(3, pawns.Count);
            Assert.All(pawns, p => Assert.True(p.Position.DistanceTo(cell) < 3f));
            Assert.Equal(3, pawns.Select(p => p.GetLord()).Distinct().Count());
            Assert.All(pawns, p => Assert.IsType<LordJob_DefendKurinSettlement_Peaceful>(p.GetLord().LordJob));
        }

        [Fact]
        public void ReinforcementsWithoutLordsOrWithoutADropSpot()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(40, republic);
            // Without a custom lord and without a faction argument, the two pawns still belong to
            // the Republic and no lord is made.
            KurinSettlement_Utility.DropReinfonce(new IntVec3(20, 0, 20), map, 2, KurinDefOf.Kurin_KurinSoldierMaker, customLord: false);
            Assert.Equal(2, map.mapPawns.SpawnedPawnsInFaction(republic).Count);
            Assert.Empty(map.lordManager.lords);

            var full = TestGame.NewMap(3, republic);
            // A 3 by 3 map filled with walls leaves nowhere to drop, so no pawn and no lord
            // appear.
            foreach (var c in full.AllCells) TestGame.Spawn("Wall", full, c);
            KurinSettlement_Utility.DropReinfonce(new IntVec3(1, 0, 1), full, 2, KurinDefOf.Kurin_KurinSoldierMaker, customLord: true, republic);
            Assert.Empty(full.mapPawns.AllPawnsSpawned);
            Assert.Empty(full.lordManager.lords);
            // MakeNewLord with a null map and null pawns returns null.
            Assert.Null(KurinSettlement_Utility.MakeNewLord(republic, new LordJob_AssaultColony(republic), null, null));
        }
    }
}
