/*
 * Tests for the Republic's comms dialog, plus gendered apparel, settlement map generators and
 * conversion-resistant traits. Most comms tests call Setup for a fresh game and map holding one
 * gold stack, one silver stack and a negotiator, then rebuild the dialog with Menu, run option
 * actions and confirm through Press. Afterwards they check stock, goodwill, quests, messages and
 * the cooldown ticks stored on the shared game component. With and WithFailingRequests change
 * global settings or defs for the length of a body and put them back in a finally block, so a
 * failing assertion does not carry them into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using KurinDeluxeEdition.KurinQuests;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;
using KurinDeluxeEdition.KurinQuests.KurinTradingRequests;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>The Republic's comms menu and its sub-menus, gendered apparel, the settlement map, furious Kurinists.</summary>
    [Collection("Game")]
    public class CommsMenuTests
    {
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");
        private static KurinQuests_GameComponent State => KurinQuests_GameComponent.State;
        /// <summary>
        /// Sums the stack counts of every thing of the def on the map, so the result stays right if
        /// the currency is split over several stacks.
        /// </summary>
        private static int Amount(Map map, string def) => map.listerThings.ThingsOfDef(ThingDef.Named(def)).Sum(t => t.stackCount);
        /// <summary>
        /// Builds a new dialog on each call, so the options reflect goodwill, skill and cooldown
        /// changes made since the last call.
        /// </summary>
        private static List<DiaOption> Menu(Pawn negotiator) => FactionDialogMaker.FactionDialogFor(negotiator, Republic).options;

        /// <summary>A player map with gold and silver, the Republic (with a leader) at the goodwill, and a negotiator.</summary>
        private static (Map map, Pawn negotiator) Setup(int goodwill = 100, int gold = 50000, int silver = 20000)
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            Republic.leader = PawnGenerator.GeneratePawn(KurinDefOf.Kurin_Soldier, Republic);
            Republic.SetGoodwillWith(Faction.OfPlayer, goodwill);
            // A zero amount spawns nothing, so the currency is absent from the map rather than
            // present as an empty stack.
            if (gold > 0) TestGame.Spawn("Gold", map, new IntVec3(1, 0, 1), stackCount: gold);
            if (silver > 0) TestGame.Spawn("Silver", map, new IntVec3(2, 0, 1), stackCount: silver);
            // The negotiator stands at (30, 0, 30), away from the currency cells (1, 0, 1) and (2,
            // 0, 1).
            return (map, TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(30, 0, 30)));
        }

        /// <summary>Runs the body with the calls' currency and multipliers set, then puts the settings back.</summary>
        private static void With(bool gold, float price, float conditions, Action body)
        {
            var s = ModSettings_Kurin.Instance;
            // The three settings are saved together as one tuple and restored in finally, so a
            // failed assertion inside the body cannot leave a currency or multiplier in place for
            // the next test in the collection.
            var old = (s.isOPKurinCallsPriceGold, s.kurinCallsPriceOffsetFloat, s.kurinCallsConditionsOffsetFloat);
            (s.isOPKurinCallsPriceGold, s.kurinCallsPriceOffsetFloat, s.kurinCallsConditionsOffsetFloat) = (gold, price, conditions);
            try { body(); }
            finally { (s.isOPKurinCallsPriceGold, s.kurinCallsPriceOffsetFloat, s.kurinCallsConditionsOffsetFloat) = old; }
        }

        /// <summary>Presses a button of the message box on top.</summary>
        private static void Press(string button)
        {
            // Takes the message box opened most recently. Last throws when none is open, so a test
            // whose option opened no confirm box fails here.
            var box = (Dialog_MessageBox)Find.WindowStack.Windows.Last(w => w is Dialog_MessageBox);
            // The click must be queued before the box draws its contents, because a queued label
            // is consumed only when a widget with that label is drawn. The rect size only gives
            // the layout room.
            Widgets.QueueClick(button);
            box.DoWindowContents(new Rect(0f, 0f, 400f, 300f));
        }

        /// <summary>A shuttle or join incident that fails, for the menu's failure path (the real ones fail only without a player home map, which the menu itself needs).</summary>
        private class FailingWorker : IncidentWorker
        {
            /// <summary>
            /// Returning false makes the incident report failure without any side effect, which
            /// drives the menu's failure message.
            /// </summary>
            protected override bool TryExecuteWorker(IncidentParms parms) => false;
        }

        /// <summary>A quest script step that throws, as a quest whose generation fails.</summary>
        private class FailingNode : RimWorld.QuestGen.QuestNode
        {
            protected override bool TestRunInt(RimWorld.QuestGen.Slate slate) => true;
            /// <summary>
            /// Throwing while the quest runs stands for a generation failure. TestRunInt returning
            /// true lets the quest get that far.
            /// </summary>
            protected override void RunInt() => throw new InvalidOperationException("no site");
        }

        /// <summary>Runs the body with the shuttle and probationer incidents failing and the ship escape quest throwing.</summary>
        private static void WithFailingRequests(Action body)
        {
            // Replaces the private worker field of each def through reflection, so the menu's own
            // code calls FailingWorker in place of the real incident.
            var field = typeof(IncidentDef).GetField("workerInt", BindingFlags.Instance | BindingFlags.NonPublic);
            var defs = new[] { KurinDefOf.Kurin_StandardTradingShuttle, KurinDefOf.Kurin_ExoticTradingShuttle, KurinDefOf.Kurin_FoodTradingShuttle, KurinDefOf.Kurin_MedicalTradingShuttle, KurinDefOf.Kurin_ResellerTradingShuttle, KurinDefOf.Kurin_ProbationerJoin };
            // The old workers and the old quest root are captured before anything is swapped; the
            // finally block restores them by index in the same order.
            var old = defs.Select(d => field.GetValue(d)).ToList();
            var ship = DefDatabase<QuestScriptDef>.GetNamed("KurinQuest_EndGameQuest_ShipEscape");
            var shipRoot = ship.root;
            // Each FailingWorker gets its def assigned, since an incident worker is tied to the
            // def that owns it.
            foreach (var d in defs) field.SetValue(d, new FailingWorker { def = d });
            ship.root = new FailingNode();
            try { body(); }
            finally
            {
                for (var i = 0; i < defs.Length; i++) field.SetValue(defs[i], old[i]);
                ship.root = shipRoot;
            }
        }

        [Fact]
        public void CommsMenuInsertsTheSixRequestsBeforeTheClosingOptionOnlyForTheRepublic()
        {
            // Gold currency with both multipliers at 1 gives the base prices, such as 40590 gold
            // for Icarus.
            With(true, 1f, 1f, () =>
            {
                var (_, negotiator) = Setup();
                var menu = Menu(negotiator);
                Assert.Equal(new[] { "KurinRequestCallTradingShuttle", "KurinRequestBuyIcarus 40590 gold", "KurinRequestCallOrbitalSupport", "KurinRequestCallMisc",
                    "KurinRequestCallProbationer", "KurinRequestCallQuest", "(Disconnect)" }, menu.Select(o => o.text));
                // With 50000 gold, 20000 silver and goodwill 100, no option is disabled. Only the
                // final Disconnect option closes the dialog tree.
                Assert.All(menu, o => Assert.False(o.disabled));
                Assert.True(menu.Last().resolveTree);
                // A faction other than the Republic gets none of the six requests, so only its
                // closing option remains.
                Assert.Single(FactionDialogMaker.FactionDialogFor(negotiator, TestGame.FactionOf("OutlanderCivil")).options);
            });
        }

        [Fact]
        public void PricesFollowTheMultiplierAndCurrencyAndAnOptionShortOfItsCurrencyIsDisabled()
        {
            // Silver currency at a 0.8 price multiplier. The 9000 silver covers the 8680 silver
            // bombardment but not Icarus at 324748, so only Icarus is disabled.
            With(false, 0.8f, 1f, () =>
            {
                var (_, negotiator) = Setup(gold: 0, silver: 9000);
                var menu = Menu(negotiator);
                Assert.Equal("KurinRequestBuyIcarus 324748 silver", menu[1].text);
                Assert.Equal("NeedSilverLaunchable 324748", menu[1].disabledReason);
                var orbital = menu[2].link.options;
                Assert.Equal("KurinRequestCallCost bombardment 8680 silver", orbital[0].text);
                Assert.False(orbital[0].disabled);
            });
            With(true, 1f, 1f, () =>
            {
                // Gold currency with 1000 gold and no silver. Icarus (40590) and the orbital
                // option at index 1 (1085) are out of reach, as are the miscellaneous option at
                // index 0 and the shuttle at index 5, each priced at 350 silver. The miscellaneous
                // option at index 2 and the first shuttle stay enabled.
                var (_, negotiator) = Setup(gold: 1000, silver: 0);
                var menu = Menu(negotiator);
                Assert.Equal("NeedGoldLaunchable 40590", menu[1].disabledReason);
                Assert.Equal("NeedGoldLaunchable 1085", menu[2].link.options[1].disabledReason);
                Assert.Equal("NeedSilverLaunchable 350", menu[3].link.options[0].disabledReason);
                Assert.False(menu[3].link.options[2].disabled);
                Assert.Equal("NeedSilverLaunchable 350", menu[0].link.options[5].disabledReason);
                Assert.False(menu[0].link.options[0].disabled);
            });
        }

        [Fact]
        public void RequestsAreDisabledWhenNotAllyOrWithoutSocialOrWhileTheirCooldownRuns()
        {
            // Goodwill 0 is not ally standing, so all six requests are disabled with MustBeAlly,
            // while the menu still has its seven entries.
            var (_, negotiator) = Setup(goodwill: 0);
            var menu = Menu(negotiator);
            Assert.Equal(7, menu.Count);
            Assert.All(menu.Take(6), o => Assert.Equal("MustBeAlly", o.disabledReason));

            // At hostile goodwill a peace-talks option is inserted first and stays enabled. The
            // six requests shift down by one and stay disabled.
            Republic.SetGoodwillWith(Faction.OfPlayer, -100);
            menu = Menu(negotiator);
            Assert.Equal("KurinRequestCallPeaceTalks", menu[0].text);
            Assert.False(menu[0].disabled);
            Assert.All(menu.Skip(1).Take(6), o => Assert.Equal("MustBeAlly", o.disabledReason));

            Republic.SetGoodwillWith(Faction.OfPlayer, 100);
            // With Social totally disabled, the negotiator's work-type reason replaces the ally
            // reason on every request.
            negotiator.skills.GetSkill(SkillDefOf.Social).TotallyDisabled = true;
            Assert.All(Menu(negotiator).Take(6), o => Assert.StartsWith("WorkTypeDisablesOption", o.disabledReason));

            negotiator.skills.GetSkill(SkillDefOf.Social).TotallyDisabled = false;
            (State.kurinShuttleRequestDisabledUntil, State.kurinSupportRequestDisabledUntil, State.kurinQuestRequestDisabledUntil) = (20000, 180000, 60000);
            menu = Menu(negotiator);
            // The mapping shows which cooldown gates each entry: the shuttle cooldown gates entry
            // 0, the support cooldown entry 2, and the quest cooldown entries 3 to 5. Icarus
            // (entry 1) is gated by none of them and gives null.
            Assert.Equal(new[] { "WaitTime 8 hours", null, "WaitTime 3 days", "WaitTime 1 days", "WaitTime 1 days", "WaitTime 1 days" }, menu.Take(6).Select(o => o.disabledReason));
        }

        [Fact]
        public void TradingShuttlesFireTheirIncidentForGoodwillOrSilverAndStartTheShuttleCooldown()
        {
            With(true, 1f, 1f, () =>
            {
                var (map, negotiator) = Setup(silver: 1000);
                var shuttles = Menu(negotiator)[0].link.options;
                Assert.Equal(11, shuttles.Count);
                // The first two calls are paid in goodwill: option 4 costs 1 (100 to 99) and
                // option 1 costs 5 (99 to 94). Option 5 costs 350 silver (1000 to 650) and leaves
                // goodwill unchanged.
                shuttles[4].action();
                Assert.Equal(99, Republic.PlayerGoodwill);
                TestGame.Tick(121);
                shuttles[1].action();
                Assert.Equal(94, Republic.PlayerGoodwill);
                TestGame.Tick(121);
                shuttles[5].action();
                Assert.Equal(94, Republic.PlayerGoodwill);
                Assert.Equal(650, Amount(map, "Silver"));
                TestGame.Tick(121);
                // Each action led to one Kurin trading shuttle on the map, identified here by the
                // suffix of its trader kind.
                Assert.Equal(new[] { "Reseller", "Exotic", "Standard" }, map.listerThings.ThingsOfDef(ThingDef.Named("Kurin_TradingShuttle"))
                    .Select(t => t.TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle.TraderKind.defName.Replace("Kurin_TradingShuttle_", "")));
                Assert.Equal(3, Find.HistoryEventsManager.events.Count(e => e.def == KurinDefOf.Kurin_RequestedTrading));
                // The last request ran at tick 242 (two waits of 121), so the shuttle cooldown
                // ends at 242 + 20000 = 20242.
                Assert.Equal(20242, State.kurinShuttleRequestDisabledUntil);
                // At tick 363, 19879 ticks remain, about 7.95 hours, shown as 8 hours.
                Assert.Equal("WaitTime 8 hours", Menu(negotiator)[0].disabledReason);
            });
        }

        [Fact]
        public void IcarusMakesTheShipEscapeQuestForItsGold()
        {
            With(true, 1f, 1f, () =>
            {
                var (map, negotiator) = Setup();
                // Icarus takes its 40590 gold right away. It leaves silver and goodwill untouched
                // and starts a 60000-tick quest cooldown.
                Menu(negotiator)[1].action();
                var quest = Assert.Single(Find.QuestManager.QuestsListForReading);
                Assert.Equal("KurinQuest_EndGameQuest_ShipEscape", quest.root.defName);
                Assert.Contains(Find.LetterStack.LettersListForReading, l => ((ChoiceLetter)l).quest == quest);
                Assert.Equal(50000 - 40590, Amount(map, "Gold"));
                Assert.Equal(20000, Amount(map, "Silver"));
                Assert.Equal(100, Republic.PlayerGoodwill);
                Assert.Equal(60000, State.kurinQuestRequestDisabledUntil);
            });
        }

        [Fact]
        public void OrbitalStrikeLandsABeamOrABombardmentOnTheChosenCellAfterTheConfirmBox()
        {
            With(true, 1f, 1f, () =>
            {
                var (map, negotiator) = Setup();
                var orbital = Menu(negotiator)[2].link.options;
                // The beam option closes the dialog tree, because the target is picked on the map
                // after confirming.
                Assert.True(orbital[1].resolveTree);
                orbital[1].action();
                Press("Yes");
                // Confirming only starts targeting: the gold is still all there until a cell is
                // chosen.
                Assert.Equal(50000, Amount(map, "Gold"));
                Find.Targeter.Choose(new IntVec3(20, 0, 20));
                var beam = new IntVec3(20, 0, 20).GetThingList(map).OfType<PowerBeam>().Single();
                Assert.Same(negotiator, beam.instigator);
                // The beam keeps the negotiator as instigator and lasts 600 ticks, which the final
                // Tick(600) uses to check that it despawns.
                Assert.Equal(600, beam.duration);
                orbital[0].action();
                Press("Yes");
                Find.Targeter.Choose(new IntVec3(40, 0, 40));
                Assert.Single(new IntVec3(40, 0, 40).GetThingList(map).OfType<Bombardment>());
                Assert.Equal(new[] { "KurinRequestStarCruiserFiringBeam", "KurinRequestStarCruiserFiringBombardment" }, Messages.received.Select(m => m.text));
                // Each strike is charged 1085 gold, only when its cell is chosen: 50000 - 2170.
                Assert.Equal(50000 - 2 * 1085, Amount(map, "Gold"));
                Assert.Equal(180000, State.kurinSupportRequestDisabledUntil);
                TestGame.Tick(600);
                Assert.False(beam.Spawned);
            });
        }

        [Fact]
        public void WeatherAndConditionsChangeTheMapForTheirPrice()
        {
            // The conditions multiplier of 0.5 halves the condition length: 15 days of 60000 ticks
            // become 450000 ticks.
            With(true, 1f, 0.5f, () =>
            {
                var (map, negotiator) = Setup();
                var misc = Menu(negotiator)[3].link.options;
                misc[0].action();
                Press("Yes");
                Assert.Same(WeatherDef.Named("SnowHard"), map.weatherManager.curWeather);
                misc[1].action();
                Press("Yes");
                Assert.Same(WeatherDef.Named("Rain"), map.weatherManager.curWeather);
                // Each weather change costs 350 silver and leaves the quest cooldown at 0.
                Assert.Equal(20000 - 2 * 350, Amount(map, "Silver"));
                Assert.Equal(0, State.kurinQuestRequestDisabledUntil);

                // Options 2 to 4 start toxic fallout, heat wave and volcanic winter at 85 gold
                // each, and they do start the quest cooldown.
                foreach (var i in new[] { 2, 3, 4 }) { misc[i].action(); Press("Yes"); }
                var conditions = map.GameConditionManager.ActiveConditions;
                Assert.Equal(new[] { GameConditionDefOf.ToxicFallout, GameConditionDefOf.HeatWave, GameConditionDefOf.VolcanicWinter }, conditions.Select(c => c.def));
                Assert.All(conditions, c => Assert.Equal(15 * 60000 / 2, c.duration));
                Assert.Equal(50000 - 3 * 85, Amount(map, "Gold"));
                Assert.Equal(60000, State.kurinQuestRequestDisabledUntil);

                // Calling toxic fallout again while it is active fails: nothing is charged, no
                // condition is added and the last message reports the failure.
                misc[2].action();
                Press("Yes");
                Assert.Equal(3, conditions.Count);
                Assert.Equal(50000 - 3 * 85, Amount(map, "Gold"));
                Assert.StartsWith("KurinRequestCallFailed", Messages.received.Last().text);
            });
        }

        [Fact]
        public void RecruitsJoinThePlayerForGoodwillOrGold()
        {
            With(true, 1f, 1f, () =>
            {
                var (map, negotiator) = Setup();
                var recruits = Menu(negotiator)[4].link.options;
                // Eight recruit options; the first seven are each confirmed. Together they cost
                // 320 + 1530 + 800 + 320 = 2970 gold and 55 goodwill (100 to 45).
                Assert.Equal(8, recruits.Count);
                foreach (var o in recruits.Take(7)) { o.action(); Press("Yes"); }
                Assert.Equal(new[] { "Kurin_Colonist", "Kurin_Colonist", "Kurin_Worker", "Kurin_Miner", "Kurin_Farmer", "Kurin_Soldier", "Kimiri_Colonist" },
                    map.mapPawns.FreeColonistsSpawned.Where(p => p != negotiator).Select(p => p.kindDef.defName));
                Assert.Equal(50000 - (320 + 3 * 510 + 800 + 320), Amount(map, "Gold"));
                Assert.Equal(45, Republic.PlayerGoodwill);
                Assert.Equal(7, Find.HistoryEventsManager.events.Count(e => e.def == KurinDefOf.Kurin_RequestedProbationer));
                Assert.Equal(60000, State.kurinQuestRequestDisabledUntil);
            });
        }

        [Fact]
        public void QuestAndCampRequestsMakeTheirQuestsAndSitesForFree()
        {
            // No With here, so the defaults in ModSettings_Kurin apply.
            var (map, negotiator) = Setup();
            // The first four options together give two quests and three sites, each site with one
            // part. They take neither gold nor goodwill but do start the quest cooldown.
            foreach (var o in Menu(negotiator)[5].link.options.Take(4)) o.action();
            Assert.Equal(new[] { "KurinQuest_ReceptionCamp", "KurinQuest_TradeRequest" }, Find.QuestManager.QuestsListForReading.Select(q => q.root.defName));
            Assert.Equal(new[] { KurinDefOf.KurinReceptionCamp_SitePart, KurinDefOf.KurinEnemyCamp_SitePart, KurinDefOf.KurinLargeEnemyCamp_SitePart },
                Find.WorldObjects.Sites.Select(s => s.parts.Single().def));
            Assert.Equal(100, Republic.PlayerGoodwill);
            Assert.Equal(50000, Amount(map, "Gold"));
            Assert.Equal(60000, State.kurinQuestRequestDisabledUntil);
        }

        [Fact]
        public void PeaceTalksMakeTheirQuestAndStartTheSupportCooldown()
        {
            var (_, negotiator) = Setup(goodwill: -100);
            // The peace-talks option shares the support cooldown, so its own entry then reads 3
            // days (180000 ticks from tick 0).
            Menu(negotiator)[0].action();
            Assert.Equal("KurinQuest_PeaceTalks", Assert.Single(Find.QuestManager.QuestsListForReading).root.defName);
            Assert.Equal(180000, State.kurinSupportRequestDisabledUntil);
            Assert.Equal("WaitTime 3 days", Menu(negotiator)[0].disabledReason);
        }

        [Fact]
        public void RequestsThatFailOrLoseTheirMoneyBeforeConfirmingChargeNothingMoreAndSayWhy()
        {
            With(true, 1f, 1f, () => WithFailingRequests(() =>
            {
                var (map, negotiator) = Setup(silver: 1000);
                // The menu is built once and its options are reused after each failure, so a
                // failed request must not leave the earlier options in a broken state.
                var menu = Menu(negotiator);
                menu[0].link.options[0].action();
                menu[0].link.options[5].action();
                menu[1].action();
                menu[4].link.options[1].action();
                Press("Yes");
                // The two shuttles, Icarus and the confirmed recruit each fail. Four failure
                // messages appear and nothing is charged: goodwill, silver and gold stay as set
                // up, no quest exists and the shuttle cooldown stays 0.
                Assert.Equal(4, Messages.received.Count(m => m.text.StartsWith("KurinRequestCallFailed")));
                Assert.Equal(100, Republic.PlayerGoodwill);
                Assert.Equal(1000, Amount(map, "Silver"));
                Assert.Equal(50000, Amount(map, "Gold"));
                Assert.Empty(Find.QuestManager.QuestsListForReading);
                Assert.Equal(0, State.kurinShuttleRequestDisabledUntil);

                menu[3].link.options[0].action();
                // Declining the confirm box changes nothing, so the map keeps no weather at all.
                Press("No");
                Assert.Null(map.weatherManager.curWeather);
                menu[2].link.options[1].action();
                Press("Yes");
                // The only gold stack is destroyed between confirming and choosing the cell. The
                // strike is then refused with the gold message, no OrbitalStrike appears and the
                // support cooldown does not start.
                map.listerThings.ThingsOfDef(ThingDefOf.Gold).Single().Destroy();
                Find.Targeter.Choose(new IntVec3(20, 0, 20));
                Assert.Empty(map.listerThings.AllThings.OfType<OrbitalStrike>());
                Assert.Equal("NeedGoldLaunchable 1085", Messages.received.Last().text);
                Assert.Equal(0, State.kurinSupportRequestDisabledUntil);
            }));
        }

        [Fact]
        public void RequestCooldownsAreSavedWithTheGame()
        {
            TestGame.NewGame();
            var state = State;
            (state.kurinQuestRequestDisabledUntil, state.kurinSupportRequestDisabledUntil, state.kurinShuttleRequestDisabledUntil) = (1, 2, 3);
            var path = Path.Combine(Path.GetTempPath(), "kurin-calls-" + Guid.NewGuid().ToString("N") + ".xml");
            Scribe.saver.InitSaving(path, "savegame");
            Scribe_Deep.Look(ref state, "component");
            Scribe.saver.FinalizeSaving();
            // A new game resets the cooldown to 0. This shows the values checked below come from
            // the file, not from leftover state.
            var game = TestGame.NewGame();
            Assert.Equal(0, State.kurinShuttleRequestDisabledUntil);
            KurinQuests_GameComponent loaded = null;
            Scribe.loader.InitLoading(path);
            // Loading into a null reference makes Scribe_Deep build a new component, with the game
            // passed as its constructor argument.
            Scribe_Deep.Look(ref loaded, "component", game);
            Scribe.loader.FinalizeLoading();
            File.Delete(path);
            Assert.Equal((1, 2, 3), (loaded.kurinQuestRequestDisabledUntil, loaded.kurinSupportRequestDisabledUntil, loaded.kurinShuttleRequestDisabledUntil));
        }

        [Fact]
        public void GenderedApparelCannotBeForceWornByTheGenderItIsNotMadeFor()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var dress = TestGame.Spawn("Kurin_Apparel_Dress", map, new IntVec3(10, 0, 10));
            TestGame.Spawn("Kurin_Apparel_Shirt", map, new IntVec3(12, 0, 10));
            var male = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(20, 0, 20));
            var female = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(21, 0, 20));
            (male.gender, female.gender) = (Gender.Male, Gender.Female);
            List<FloatMenuOption> Orders(Pawn p, int x)
            {
                var opts = new List<FloatMenuOption>();
                // Cell centres at z = 10 hold the dress (x = 10) and the shirt (x = 12), so each
                // call lists the orders for one garment.
                FloatMenuMakerMap.AddHumanlikeOrders(new Vector3(x + 0.5f, 0f, 10.5f), p, opts);
                return opts;
            }

            // A male pawn gets a single disabled CannotWear entry for the dress, while the shirt
            // still offers force wear.
            var refused = Assert.Single(Orders(male, 10));
            Assert.StartsWith("CannotWear", refused.Label);
            Assert.True(refused.Disabled);
            Assert.StartsWith("ForceWear", Assert.Single(Orders(male, 12)).Label);
            var wear = Assert.Single(Orders(female, 10));
            Assert.StartsWith("ForceWear", wear.Label);
            // Choosing the female's order puts the dress straight on her; the test does not tick.
            wear.Chosen();
            Assert.Contains(dress, female.apparel.WornApparel);
        }

        [Fact]
        public void RepublicSettlementsGetTheKurinMapGeneratorAndOthersKeepTheirs()
        {
            TestGame.NewGame();
            MapGeneratorDef GeneratorOf(Faction f)
            {
                // The settlement is never spawned: its generator depends only on the faction set
                // here. The Republic gets the Kurin generator, and pirates and the player get
                // Base_Faction.
                var s = (Settlement)WorldObjectMaker.MakeWorldObject(WorldObjectDefOf.Settlement);
                s.SetFaction(f);
                return s.MapGeneratorDef;
            }
            Assert.Equal("KurinSettlement_MapGenerator", GeneratorOf(Republic).defName);
            Assert.Equal("Base_Faction", GeneratorOf(TestGame.FactionOf("Pirate")).defName);
            Assert.Equal("Base_Faction", GeneratorOf(Faction.OfPlayer).defName);
        }

        [Fact]
        public void FuriousKurinistsResistConversionAndOthersDoNot()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // Both pawns share one ideo with the Kurinism meme, so the trait is the only
            // difference between them.
            var kurinism = new Ideo { memes = { KurinDefOf.Kurin_Kurinism } };
            var furious = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(5, 0, 5));
            furious.story.traits.GainTrait(new Trait(KurinDefOf.Kurin_Trait_FuriousKurin));
            var calm = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(6, 0, 5));
            (furious.ideo.Ideo, calm.ideo.Ideo) = (kurinism, kurinism);
            var conversion = new Precept_Ritual { def = DefDatabase<PreceptDef>.GetNamed("Conversion") };
            var otherRitual = new Precept_Ritual { def = DefDatabase<PreceptDef>.GetNamed("Lovin_Free") };

            var convert = new CompAbilityEffect_Convert();
            // The convert ability rejects only the furious pawn.
            Assert.False(convert.Valid(furious));
            Assert.True(convert.Valid(calm));
            // Only the conversion ritual gives the Kurin refusal reason; another ritual, or a calm
            // pawn, gets null.
            Assert.Equal("KurinFuriousKurinRejectsConversion", RitualRoleAssignments.PawnNotAssignableReason(furious, null, conversion, null, TargetInfo.Invalid, out _));
            Assert.Null(RitualRoleAssignments.PawnNotAssignableReason(furious, null, otherRitual, null, TargetInfo.Invalid, out _));
            Assert.Null(RitualRoleAssignments.PawnNotAssignableReason(calm, null, conversion, null, TargetInfo.Invalid, out _));
            // Only the conversion interaction is blocked: the furious pawn still receives
            // interactions in general.
            Assert.False(InteractionUtility.CanReceiveInteraction(furious, KurinDefOf.ConvertIdeoAttempt));
            Assert.True(InteractionUtility.CanReceiveInteraction(furious));
            Assert.True(InteractionUtility.CanReceiveInteraction(calm, KurinDefOf.ConvertIdeoAttempt));
        }
    }
}
