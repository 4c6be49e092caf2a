/*
 * Tests the Republic's trading shuttles from several entry points: each shuttle incident, the
 * trade request quest, a colonist's float-menu trade job, and where a shuttle lands. Each test
 * starts a fresh game and player map through TestGame, fires an incident or generates a quest,
 * runs ticks so the skyfaller comes down, then inspects the landed shuttle's
 * CompKurinTradingRequests and its kurinTradeShuttle trader. Link reads the quest-part field for a
 * kind by reflection, so one check covers all five kinds. All tests join the xUnit "Game"
 * collection, so they never run in parallel with each other.
 */
using System.Linq;
using KurinDeluxeEdition.KurinQuests.KurinTradingRequests;
using RimWorld;
using RimWorld.QuestGen;
using Verse;
using Verse.AI;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>The Republic's trading shuttles, the trading request quest, trading with a shuttle, the landing zone.</summary>
    [Collection("Game")]
    public class TradingShuttleTests
    {
        /// <summary>
        /// The kind suffixes are used in four ways: to build the incident name "Kurin_" + kind +
        /// "TradingShuttle", to build the trader kind "Kurin_TradingShuttle_" + kind, to build the
        /// comp field "tradingRequest" + kind, and as the ending of the quest part's class name.
        /// </summary>
        private static readonly string[] Kinds = { "Standard", "Exotic", "Food", "Medical", "Reseller" };
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");
        private static QuestScriptDef TradeRequest => DefDatabase<QuestScriptDef>.GetNamed("KurinQuest_TradeRequest");
        private static Thing[] Shuttles(Map map) => map.listerThings.ThingsOfDef(ThingDef.Named("Kurin_TradingShuttle")).ToArray();
        /// <summary>
        /// GetField returns null when the comp has no public field with that name, so GetValue then
        /// throws. An unknown kind therefore fails the test with an exception rather than a failed
        /// assertion.
        /// </summary>
        private static QuestPart Link(CompKurinTradingRequests comp, string kind) => (QuestPart)comp.GetType().GetField("tradingRequest" + kind).GetValue(comp);

        /// <summary>Fires the kind's incident and lets the skyfaller come down; returns the landed shuttle.</summary>
        private static Thing Fire(Map map, string kind)
        {
            Assert.True(DefDatabase<IncidentDef>.GetNamed("Kurin_" + kind + "TradingShuttle").Worker.TryExecute(new IncidentParms()));
            TestGame.Tick(121);
            // Last assumes the newest shuttle is listed last, which matters when several shuttles
            // land on one map.
            return Shuttles(map).Last();
        }

        private static Pawn Colonist(Map map, int x) => TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(x, 0, 10));

        [Fact]
        public void EachIncidentLandsAShuttleOfItsKindWithThatKindsStockAndTheImpactSound()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            foreach (var kind in Kinds)
            {
                // Recorded sounds are cleared on every pass, so the impact-sound check below only
                // sees sounds from this kind's landing.
                SoundStarter.played.Clear();
                Assert.True(DefDatabase<IncidentDef>.GetNamed("Kurin_" + kind + "TradingShuttle").Worker.TryExecute(new IncidentParms()));
                // Right after the incident, the shuttle is still a single falling Skyfaller and no
                // sound has played yet. This also requires the previous kind's skyfaller to be
                // gone once it has landed.
                Assert.Single(map.listerThings.AllThings.OfType<Skyfaller>());
                Assert.Empty(SoundStarter.played);
                TestGame.Tick(121);
                var shuttle = Shuttles(map).Last();
                var trader = shuttle.TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle;
                Assert.Equal("Kurin_TradingShuttle_" + kind, trader.TraderKind.defName);
                Assert.Same(Republic, trader.faction);
                Assert.NotEmpty(trader.Goods);
                // Every item in stock must pass the trader kind's own WillTrade check, not just be
                // present.
                Assert.All(trader.Goods, t => Assert.True(trader.TraderKind.WillTrade(t.def)));
                Assert.Contains(SoundStarter.played, p => p.def.defName == "Kurin_Sound_ShuttleImpact");
            }
            Assert.Equal(5, Shuttles(map).Length);
            // Index 2 is the Food kind, third in Kinds, assuming the lister keeps landing order;
            // its stock is expected to hold simple meals.
            Assert.Contains(Shuttles(map)[2].TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle.Goods, t => t.def == ThingDef.Named("MealSimple"));
            // The logged errors are joined into the failure message, so any error from the five
            // incidents shows up in the report.
            Assert.True(Log.errors.Count == 0, string.Join("\n", Log.errors));
        }

        [Fact]
        public void TradeRequestQuestLandsTheSlateShuttleOnItsSignalLinksItsPartAndTheShuttleLeavesAfterCleanup()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var slate = new Slate();
            var quest = QuestUtility.GenerateQuestAndMakeAvailable(TradeRequest, slate);

            // The quest writes the shuttle into the slate under "shuttle" and its label under
            // "shuttle_label".
            var shuttle = slate.Get<Thing>("shuttle");
            Assert.NotNull(shuttle);
            Assert.Equal(shuttle.LabelCap, slate.Get<string>("shuttle_label"));
            var part = Assert.Single(quest.PartsListForReading);
            // The kind is whatever follows the prefix in the part's class name; for example,
            // "QuestPart_KurinTradingRequestsFood" gives "Food".
            var kind = part.GetType().Name.Substring("QuestPart_KurinTradingRequests".Length);
            Assert.Contains(kind, Kinds);
            var comp = shuttle.TryGetComp<CompKurinTradingRequests>();
            Assert.Equal("Kurin_TradingShuttle_" + kind, comp.kurinTradeShuttle.TraderKind.defName);
            // Before the quest is accepted, the comp holds no link to the part; accepting it sets
            // the link.
            Assert.Null(Link(comp, kind));

            quest.Accept(null);
            Assert.Same(part, Link(comp, kind));
            TestGame.Tick(121);
            Assert.True(shuttle.Spawned);
            Assert.Same(map, shuttle.Map);
            // Five hundred more ticks show the shuttle stays on the map while the quest is
            // ongoing.
            TestGame.Tick(500);
            Assert.True(shuttle.Spawned);

            quest.End(QuestEndOutcome.Success);
            // Single ticks run until the shuttle despawns, capped at 250. The checks then require
            // that ending the quest unlinks the part, lifts the shuttle off inside a
            // FlyShipLeaving, and stops its trading.
            for (var i = 0; i < 250 && shuttle.Spawned; i++) TestGame.Tick(1);
            Assert.Null(Link(comp, kind));
            Assert.IsType<FlyShipLeaving>(shuttle.ParentHolder);
            Assert.False(comp.kurinTradeShuttle.CanTradeNow);
            TestGame.Tick(121);
            Assert.True(shuttle.Destroyed);
            Assert.Empty(map.listerThings.AllThings.OfType<Skyfaller>());
        }

        [Fact]
        public void ColonistGivenTheShuttlesOptionWalksToItAndOpensTheTradeDialogWithItsTrader()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shuttle = Fire(map, "Food");
            var trader = shuttle.TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle;
            var pawn = Colonist(map, 5);

            // The shuttle offers exactly one option. The checks after Chosen run with no ticks in
            // between, so reaching the shuttle and ending the job must both happen within the
            // call.
            var option = Assert.Single(shuttle.GetFloatMenuOptions(pawn));
            option.Chosen();

            Assert.Equal(shuttle.Position, pawn.Position);
            var dialog = Find.WindowStack.WindowOfType<Dialog_Trade>();
            Assert.NotNull(dialog);
            Assert.Same(trader, dialog.trader);
            Assert.Same(pawn, dialog.negotiator);
            Assert.Equal(JobCondition.Succeeded, pawn.jobs.lastJobCondition);
            Assert.Empty(Messages.received);
        }

        [Fact]
        public void ColonistUnableToTalkOrDoSocialGetsTheMessageAndNoDialog()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shuttle = Fire(map, "Medical");
            var mute = Colonist(map, 5);
            // One pawn has its Talking level set to zero and the other has Social totally
            // disabled, so each refusal reason is tested on its own.
            mute.health.capacities.levels[PawnCapacityDefOf.Talking] = 0f;
            var unsocial = Colonist(map, 6);
            unsocial.skills.GetSkill(SkillDefOf.Social).TotallyDisabled = true;

            foreach (var pawn in new[] { mute, unsocial })
            {
                // Messages are cleared for each pawn so that Single sees only that pawn's refusal.
                // Each pawn still walks to the shuttle before being refused.
                Messages.received.Clear();
                shuttle.GetFloatMenuOptions(pawn).Single().Chosen();
                Assert.Equal(shuttle.Position, pawn.Position);
                Assert.StartsWith("KurinMustBeCapableOfTalkingAndSocial", Assert.Single(Messages.received).text);
                Assert.False(Find.WindowStack.IsOpen<Dialog_Trade>());
            }
        }

        [Fact]
        public void LandingZoneIsMadeOnceAndTheShuttleLandsInsideIt()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var zone = map.areaManager.TradingShuttleLandingZone();
            // A second call returns the same area, and the new map holds only that area, so the
            // zone is created on the first request and never again.
            Assert.Same(zone, map.areaManager.TradingShuttleLandingZone());
            Assert.Single(map.areaManager.AllAreas);
            // Marking a single cell leaves only one place to land, so the shuttle must come down
            // exactly at (4, 0, 7).
            zone[new IntVec3(4, 0, 7)] = true;

            var shuttle = Fire(map, "Reseller");

            Assert.Equal(new IntVec3(4, 0, 7), shuttle.Position);
        }

        [Fact]
        public void WithoutZoneCellsTheShuttleLandsOnAnOpenCellNearTheCentreAndWithoutAHomeMapTheIncidentFails()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // A colonist occupies the map centre, so the shuttle has to pick another open cell,
            // expected within 15 cells of the centre.
            TestGame.SpawnPawn("Kurin_Colonist", map, map.Center);

            var shuttle = Fire(map, "Exotic");

            Assert.NotEqual(map.Center, shuttle.Position);
            Assert.True(shuttle.Position.DistanceTo(map.Center) <= 15f);

            TestGame.NewGame();
            // The fresh game's only map belongs to the Republic, so there is no player home for
            // the standard incident to land on.
            TestGame.NewMap(owner: Republic);
            Assert.False(KurinDefOf.Kurin_StandardTradingShuttle.Worker.TryExecute(new IncidentParms()));
        }

        [Fact]
        public void TheJobFailsBeforeTradingWhenTheShuttleNoLongerTrades()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shuttle = Fire(map, "Standard");
            var pawn = Colonist(map, 5);
            // Departing before the option is chosen makes the job end Incompletable, with no trade
            // dialog opened.
            shuttle.TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle.Depart();

            shuttle.GetFloatMenuOptions(pawn).Single().Chosen();

            Assert.Equal(JobCondition.Incompletable, pawn.jobs.lastJobCondition);
            Assert.False(Find.WindowStack.IsOpen<Dialog_Trade>());
        }

        [Fact]
        public void QuestNeedsAMapAndARepeatedSignalLandsAFreshShuttleOfTheSameKind()
        {
            TestGame.NewGame();
            // With no map in the game, the script cannot run.
            Assert.False(TradeRequest.CanRun(new Slate()));
            var map = TestGame.NewMap();
            var slate = new Slate();
            Assert.True(TradeRequest.CanRun(slate));
            var quest = QuestUtility.GenerateQuestAndMakeAvailable(TradeRequest, slate);
            quest.Accept(null);
            TestGame.Tick(121);

            // Sending the quest's InitiateSignal again lands a second shuttle. Both shuttles carry
            // the same kind and link to the one part.
            Find.SignalManager.SendSignal(new Signal(quest.InitiateSignal));
            TestGame.Tick(121);

            var part = quest.PartsListForReading.Single();
            var kind = part.GetType().Name.Substring("QuestPart_KurinTradingRequests".Length);
            var comps = Shuttles(map).Select(s => s.TryGetComp<CompKurinTradingRequests>()).ToArray();
            Assert.Equal(2, comps.Length);
            Assert.All(comps, c => Assert.Equal("Kurin_TradingShuttle_" + kind, c.kurinTradeShuttle.TraderKind.defName));
            Assert.All(comps, c => Assert.Same(part, Link(c, kind)));
        }
    }
}
