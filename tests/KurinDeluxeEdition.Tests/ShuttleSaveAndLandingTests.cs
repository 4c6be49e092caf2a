/*
 * Tests that trading shuttles survive a save and still trade, that the comms menu's trading
 * request lands a shuttle, and that a second shuttle avoids an occupied landing cell. Each test
 * starts from `TestGame.NewGame` and a new map, then spawns shuttles through a quest or a shuttle
 * incident. It advances ticks until the shuttles are on the ground and checks them through
 * `Shuttles`.
 */
using System.Linq;
using KurinDeluxeEdition.KurinQuests.KurinTradingRequests;
using RimWorld;
using RimWorld.QuestGen;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Trading shuttles through a save, the trading-request quest from the comms menu, landing cells.</summary>
    [Collection("Game")]
    public class ShuttleSaveAndLandingTests
    {
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");
        private static Thing[] Shuttles(Map map) => map.listerThings.ThingsOfDef(ThingDef.Named("Kurin_TradingShuttle")).ToArray();
        /// <summary>
        /// The kind becomes part of the incident def name, so "Food" looks up
        /// "Kurin_FoodTradingShuttle". The incident runs with empty parameters and must report
        /// success.
        /// </summary>
        private static void Fire(string kind) => Assert.True(DefDatabase<IncidentDef>.GetNamed("Kurin_" + kind + "TradingShuttle").Worker.TryExecute(new IncidentParms()));

        [Fact]
        public void ShuttlesOnTheirWayAndLandedSurviveASave()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var quest = QuestUtility.GenerateQuestAndMakeAvailable(DefDatabase<QuestScriptDef>.GetNamed("KurinQuest_TradeRequest"), new Slate());
            quest.Accept(null);
            // These tests expect a shuttle to be on the ground 121 ticks after it was sent.
            TestGame.Tick(121);
            var landed = Shuttles(map).Single();
            Fire("Food");
            // After only 10 ticks the food shuttle is still falling, so it exists as exactly one
            // skyfaller.
            TestGame.Tick(10);
            var falling = map.listerThings.AllThings.OfType<Skyfaller>().Single();

            var loadedFalling = TestGame.SaveAndLoad(falling, Republic);
            // The landed shuttle goes through the save together with the quest's only part and the
            // Republic faction.
            var loadedLanded = TestGame.SaveAndLoad(landed, quest.PartsListForReading.Single(), Republic);
            // The originals are removed before the loaded copies spawn, so each shuttle has only
            // one copy on the map and the `Single` calls below stay valid.
            falling.Destroy();
            landed.Destroy();
            GenSpawn.Spawn(loadedFalling, falling.Position, map, Rot4.North, respawningAfterLoad: true);
            GenSpawn.Spawn(loadedLanded, landed.Position, map, Rot4.North, respawningAfterLoad: true);

            // Ten ticks before the save plus these 111 make 121, so the loaded skyfaller has now
            // landed.
            TestGame.Tick(111);
            var food = Shuttles(map).Single(s => s != loadedLanded);
            var pawn = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(5, 0, 10));
            // The food shuttle offers the colonist a single option, and choosing it opens the
            // trade window.
            food.GetFloatMenuOptions(pawn).Single().Chosen();
            var trader = Find.WindowStack.WindowOfType<Dialog_Trade>().trader;
            Assert.Equal("Kurin_TradingShuttle_Food", trader.TraderKind.defName);
            Assert.Contains(trader.Goods, t => t.def == ThingDef.Named("MealSimple"));

            // The quest's shuttle stays on the map while the quest runs. Once the quest succeeds,
            // 250 ticks are enough for it to be destroyed.
            TestGame.Tick(500);
            Assert.True(loadedLanded.Spawned);
            quest.End(QuestEndOutcome.Success);
            TestGame.Tick(250);
            Assert.True(loadedLanded.Destroyed);
        }

        [Fact]
        public void TradingQuestChosenInTheCommsMenuLandsAShuttleOnceAccepted()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            Republic.SetGoodwillWith(Faction.OfPlayer, 100);
            var negotiator = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(30, 0, 30));

            // The options are found by their untranslated key text: first the quest-request entry,
            // then the trading quest in its submenu.
            var quests = FactionDialogMaker.FactionDialogFor(negotiator, Republic).options.Single(o => o.text == "KurinRequestCallQuest").link.options;
            quests.Single(o => o.text == "KurinRequestCallTradingQuest").action();
            Find.QuestManager.QuestsListForReading.Single().Accept(negotiator);
            TestGame.Tick(121);

            var trader = Shuttles(map).Single().TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle;
            // Any of the five trader kinds passes.
            Assert.Contains(trader.TraderKind.defName, new[] { "Standard", "Exotic", "Food", "Medical", "Reseller" }.Select(k => "Kurin_TradingShuttle_" + k));
        }

        [Fact]
        public void NextShuttleLandsBesideTheOneOnTheOnlyLandingZoneCell()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // Only this one cell is marked as a landing zone.
            map.areaManager.TradingShuttleLandingZone()[new IntVec3(4, 0, 7)] = true;

            Fire("Standard");
            TestGame.Tick(121);
            Fire("Exotic");
            TestGame.Tick(121);

            // The second shuttle has to come down on a cell other than the occupied zone cell.
            Assert.Equal(2, Shuttles(map).Select(s => s.Position).Distinct().Count());
        }
    }
}
