/*
 * Tests the Republic's world component (tick runners, relations with other factions, expansion and
 * endgame subquests), the enemy camp incidents, the reception camp site and the endgame ship quest
 * chain. JumpTo moves the clock straight to a chosen tick, so periodic world work is checked at
 * that tick. DefeatCamp and PlayOut generate an encounter map for a site and kill its pawns, so
 * payouts and quest progress can be observed. Republic goodwill is set directly to choose between
 * the hostile, neutral and allied branches.
 */
using System;
using System.IO;
using System.Linq;
using KurinDeluxeEdition.KurinQuests.KurinEndGameShip;
using KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;
using KurinDeluxeEdition.KurinQuests.KurinReceptionCamp;
using RimWorld;
using RimWorld.Planet;
using RimWorld.QuestGen;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>The Republic's world component, enemy camps, reception camp and endgame ship quest.</summary>
    [Collection("Game")]
    public class WorldAndQuestTests
    {
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");
        private static QuestScriptDef Script(string defName) => DefDatabase<QuestScriptDef>.GetNamed(defName);

        /// <summary>Runs the game up to the tick: the ticks before it pass with nothing due.</summary>
        private static void JumpTo(int tick)
        {
            Find.TickManager.DebugSetTicksGame(tick - 1);
            // The single tick after setting the clock is what actually processes the target tick.
            TestGame.Tick(1);
        }

        private static Settlement NewSettlement(Faction faction, int tile)
        {
            var s = (Settlement)WorldObjectMaker.MakeWorldObject(WorldObjectDefOf.Settlement);
            s.SetFaction(faction);
            s.Tile = tile;
            Find.WorldObjects.Add(s);
            return s;
        }

        private static Site FireCamp(string incident)
        {
            var worker = DefDatabase<IncidentDef>.GetNamed(incident).Worker;
            // The incident must both report that it can fire and then succeed. The newest site is
            // assumed to be the camp it created.
            Assert.True(worker.CanFireNow(new IncidentParms()));
            Assert.True(worker.TryExecute(new IncidentParms()));
            return Find.WorldObjects.Sites.Last();
        }

        /// <summary>Opens the site's map (generated with its camp) with a colonist; kills the camp's defenders; returns the silver dropped.</summary>
        private static int DefeatCamp(Site site)
        {
            var map = MapGenerator.GenerateMap(new IntVec3(100, 1, 100), site, DefDatabase<MapGeneratorDef>.GetNamed("Encounter"));
            var enemies = map.mapPawns.SpawnedPawnsInFaction(site.Faction);
            Assert.NotEmpty(enemies);
            TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(10, 0, 10));
            // Every defender but the first is killed. Three ticks later there is still no silver
            // and goodwill is unchanged, so payment waits for the last pawn.
            foreach (var enemy in enemies.Skip(1)) enemy.Kill(null);
            TestGame.Tick(3);
            Assert.Empty(map.listerThings.ThingsOfDef(ThingDefOf.Silver));
            Assert.Equal(0, Republic.PlayerGoodwill);
            enemies[0].Kill(null);
            TestGame.Tick(3);
            // Killing the last defender drops the silver; the sum over all stacks is returned.
            return map.listerThings.ThingsOfDef(ThingDefOf.Silver).Sum(t => t.stackCount);
        }

        /// <summary>The player accepts the subquest, visits its site, kills the hostile pawns there and leaves.</summary>
        private static void PlayOut(Quest sub)
        {
            sub.Accept(null);
            // The newest site is taken to be the one the subquest just added.
            var map = MapGenerator.GenerateMap(new IntVec3(60, 1, 60), Find.WorldObjects.Sites.Last(), DefDatabase<MapGeneratorDef>.GetNamed("Encounter"));
            // ToList snapshots the hostile pawns before any are killed, since killing changes the
            // spawned list.
            foreach (var enemy in map.mapPawns.AllPawnsSpawned.Where(p => p.HostileTo(Faction.OfPlayer)).ToList()) enemy.Kill(null);
            TestGame.Tick(1);
            // The encounter map is removed, so repeated playthroughs don't pile maps into the
            // game.
            Current.Game.DeinitAndRemoveMap(map, false);
        }

        [Fact]
        public void WorldComponentDropsATickRunnerNearEachDownedRepublicPawnAndCorpse()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var downed = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(10, 0, 10), Republic);
            // There are three Republic pawns: one downed at (10,10), one killed at (48,48), and
            // one standing at (30,30). Two runners are expected, so the standing pawn draws none.
            downed.health.Downed = true;
            var dead = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(48, 0, 48), Republic);
            dead.Kill(null);
            TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(30, 0, 30), Republic);

            JumpTo(10000);

            var runners = map.mapPawns.AllPawnsSpawned.Where(p => p.kindDef == KurinDefOf.KurinMechanoid_Tick_Runner).ToList();
            Assert.Equal(2, runners.Count);
            Assert.Contains(runners, r => r.Position.DistanceTo(downed.Position) <= 25f);
            Assert.Contains(runners, r => r.Position.DistanceTo(dead.Corpse.Position) <= 25f);
            Assert.True(Log.errors.Count == 0, string.Join("\n", Log.errors));

            // Once the Republic is defeated, the next check at tick 20000 adds no runners.
            Republic.defeated = true;
            JumpTo(20000);
            Assert.Equal(2, map.mapPawns.AllPawnsSpawned.Count(p => p.kindDef == KurinDefOf.KurinMechanoid_Tick_Runner));
        }

        [Fact]
        public void WorldComponentMakesAnEnemyOfTheRepublicNeutralAndReassuresFuriousKurinists()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var outlanders = TestGame.FactionOf("OutlanderCivil");
            var pirates = TestGame.FactionOf("Pirate");
            // Both factions are given a leader before the world component runs.
            foreach (var f in new[] { outlanders, pirates }) f.leader = PawnGenerator.GeneratePawn(KurinDefOf.Kurin_Colonist, f);
            // Only the outlanders are set hostile to the Republic here. The pirates are later
            // expected to stay hostile, so not every enemy of the Republic is made neutral.
            outlanders.SetRelationDirect(Republic, FactionRelationKind.Hostile);
            var kurinist = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(5, 0, 5));
            kurinist.story.traits.GainTrait(new Trait(KurinDefOf.Kurin_Trait_FuriousKurin));
            kurinist.ideo.Ideo = new Ideo { memes = { KurinDefOf.Kurin_Kurinism } };
            kurinist.ideo.certainty = 0.5f;
            var calm = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(6, 0, 5));
            calm.ideo.Ideo = kurinist.ideo.Ideo;
            calm.ideo.certainty = 0.5f;
            var unbeliever = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(7, 0, 5));
            unbeliever.story.traits.GainTrait(new Trait(KurinDefOf.Kurin_Trait_FuriousKurin));

            JumpTo(60000);

            Assert.Equal(FactionRelationKind.Neutral, outlanders.RelationKindWith(Republic));
            Assert.Equal(FactionRelationKind.Neutral, Republic.RelationKindWith(outlanders));
            Assert.True(pirates.HostileTo(Republic));
            Assert.Equal("KurinNegotiationNote kurins Kurin Republic outlanders", Assert.Single(Messages.received).text);
            // Certainty rises by 0.1 only for the pawn with both the furious trait and the
            // Kurinism ideo. The pawn with the same ideo but no trait stays at 0.5.
            Assert.Equal(0.6f, kurinist.ideo.certainty, 4);
            Assert.Equal(0.5f, calm.ideo.certainty, 4);
        }

        [Fact]
        public void HostileRepublicFoundsASettlementNearOneOfItsOwnWithALetter()
        {
            TestGame.NewGame();
            Republic.SetGoodwillWith(Faction.OfPlayer, -100);
            var home = NewSettlement(Republic, 50 * 100 + 50);

            // Time advances a day at a time, for up to 400 days, and stops as soon as a second
            // settlement exists.
            for (var day = 1; day <= 400 && Find.WorldObjects.Settlements.Count == 1; day++) JumpTo(day * 60000);

            var founded = Assert.Single(Find.WorldObjects.Settlements, s => s != home);
            Assert.Same(Republic, founded.Faction);
            // The new settlement lies 1 to 12 tiles from the home settlement. The single letter
            // points at it.
            Assert.InRange(Find.WorldGrid.TraversalDistanceBetween(home.Tile, founded.Tile), 1, 12);
            var letter = (ChoiceLetter)Assert.Single(Find.LetterStack.LettersListForReading);
            Assert.Equal("LetterLabelKurinExpansion", letter.label.RawText);
            Assert.Same(founded, letter.lookTargets.targets[0].WorldObject);
        }

        [Fact]
        public void RepublicFoundsNothingAtPeaceOrWithTwelveSettlements()
        {
            TestGame.NewGame();
            var home = NewSettlement(Republic, 50 * 100 + 50);
            // At default goodwill the Republic is not hostile, so 60 days pass with no new
            // settlement.
            for (var day = 1; day <= 60; day++) JumpTo(day * 60000);
            Assert.Single(Find.WorldObjects.Settlements);

            Republic.SetGoodwillWith(Faction.OfPlayer, -100);
            // Eleven more settlements make twelve. Even while hostile, none is added over the next
            // 60 days and no letter is sent.
            for (var i = 1; i < 12; i++) NewSettlement(Republic, home.Tile + i * 700);
            for (var day = 61; day <= 120; day++) JumpTo(day * 60000);
            Assert.Equal(12, Find.WorldObjects.Settlements.Count);
            Assert.Empty(Find.LetterStack.LettersListForReading);
        }

        [Fact]
        public void WorldComponentMakesAnEndgameSubquestForTheOngoingCoreQuest()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            Republic.SetGoodwillWith(Faction.OfPlayer, 100);
            var core = QuestUtility.GenerateQuestAndMakeAvailable(Script("KurinQuest_EndGameQuest_Core"), new Slate());
            JumpTo(150000);
            // A core quest that has not been accepted gets no subquest, even after 150000 ticks.
            Assert.Empty(core.GetSubquests());

            core.Accept(null);
            JumpTo(300000);

            var sub = Assert.Single(core.GetSubquests());
            // The subquest's root is tied to the core quest's root as its epic parent. It appears
            // at the jump tick, and a letter announces it.
            Assert.Same(core.root, sub.root.epicParent);
            Assert.Equal(300000, sub.appearanceTick);
            Assert.Contains(Find.LetterStack.LettersListForReading, l => (l as ChoiceLetter)?.quest == sub);
        }

        [Fact]
        public void EnemyCampsAddARewardedTimedSiteAndPayOnceTheirPawnsAreDefeated()
        {
            // Each tuple holds an incident, the site part it should add and the silver range its
            // defeat should pay: 6000–6500 for the small camp and 14000–15000 for the large one.
            foreach (var (incident, part, min, max) in new[] { ("Kurin_EnemyCamp", KurinDefOf.KurinEnemyCamp_SitePart, 6000, 6500), ("Kurin_LargeEnemyCamp", KurinDefOf.KurinLargeEnemyCamp_SitePart, 14000, 15000) })
            {
                TestGame.NewGame();
                var home = TestGame.NewMap();
                var site = FireCamp(incident);

                // The site is placed 8 to 16 tiles from home, owned by the pirates, and times out
                // within 8 to 12 days.
                Assert.InRange(Find.WorldGrid.TraversalDistanceBetween(home.Tile, site.Tile), 8, 16);
                Assert.Same(TestGame.FactionOf("Pirate"), site.Faction);
                Assert.Same(part, Assert.Single(site.parts).def);
                Assert.InRange(site.GetComponent<TimeoutComp>().TicksLeft, 8 * 60000, 12 * 60000);
                var letter = (ChoiceLetter)Assert.Single(Find.LetterStack.LettersListForReading);
                Assert.StartsWith(incident == "Kurin_EnemyCamp" ? "LetterLabelKurinEnemyCamp" : "LetterLabelKurinLargeEnemyCamp", letter.label.RawText);
                // The letter text starts with the label key with "Label" replaced by "Desc",
                // followed by the Republic's name.
                Assert.StartsWith(letter.label.RawText.Replace("Label", "Desc") + " Kurin Republic $", letter.text.RawText);
                Assert.Same(site, letter.lookTargets.targets[0].WorldObject);

                Assert.InRange(DefeatCamp(site), min, max);
                // Defeat raises Republic goodwill from 0 to 15. Three more ticks leave it at 15,
                // so the reward is paid only once.
                Assert.Equal(15, Republic.PlayerGoodwill);
                TestGame.Tick(3);
                Assert.Equal(15, Republic.PlayerGoodwill);
            }
        }

        [Fact]
        public void EnemyCampsAreRefusedWhenTheRepublicIsHostileOrDefeatedOrNoTileIsFree()
        {
            foreach (var incident in new[] { "Kurin_EnemyCamp", "Kurin_LargeEnemyCamp" })
            {
                var worker = DefDatabase<IncidentDef>.GetNamed(incident).Worker;
                TestGame.NewGame();
                // With no map yet, the incident can neither fire nor execute.
                Assert.False(worker.CanFireNow(new IncidentParms()));
                Assert.False(worker.TryExecute(new IncidentParms()));
                TestGame.NewMap();
                Republic.SetGoodwillWith(Faction.OfPlayer, -100);
                Assert.False(worker.CanFireNow(new IncidentParms()));
                Republic.SetGoodwillWith(Faction.OfPlayer, 0);
                // Goodwill goes back to 0 before the Republic is set defeated, so this check fails
                // on the defeated state alone.
                Republic.defeated = true;
                Assert.False(worker.CanFireNow(new IncidentParms()));
                Assert.Empty(Find.WorldObjects.Sites);
            }
        }

        [Fact]
        public void EnemyCampQuestIsSavedWithTheSite()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            var site = FireCamp("Kurin_EnemyCamp");
            var ticksLeft = site.GetComponent<TimeoutComp>().TicksLeft;
            // The site is taken out of the world before saving, and the loaded copy is added in
            // its place. The Republic and pirate factions are registered so the site's faction
            // references resolve on load.
            Find.WorldObjects.Remove(site);
            var loaded = TestGame.SaveAndLoad(site, Republic, TestGame.FactionOf("Pirate"));
            Find.WorldObjects.Add(loaded);

            Assert.Equal(ticksLeft, loaded.GetComponent<TimeoutComp>().TicksLeft);
            Assert.Same(KurinDefOf.KurinEnemyCamp_SitePart, Assert.Single(loaded.parts).def);
            // The loaded site keeps its timeout and site part, and defeating it still pays the
            // small-camp range and the goodwill reward.
            Assert.InRange(DefeatCamp(loaded), 6000, 6500);
            Assert.Equal(15, Republic.PlayerGoodwill);
        }

        [Fact]
        public void ReceptionCampSitePartGeneratedThroughAQuestGetsTheBaseDescription()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            var quest = QuestUtility.GenerateQuestAndMakeAvailable(Script("KurinQuest_EndGameQuest_ReceptionCamp"), new Slate());

            var site = Assert.Single(Find.WorldObjects.Sites);
            var part = Assert.Single(site.parts);
            Assert.Same(KurinDefOf.KurinReceptionCamp_SitePart, part.def);
            Assert.IsType<SitePartWorker_KurinReceptionCamp>(part.def.Worker);
            Assert.Same(Republic, site.Faction);
            // The quest's description is exactly the reception camp site part's description.
            Assert.Equal(KurinDefOf.KurinReceptionCamp_SitePart.description, quest.description);
        }

        [Fact]
        public void EndgameQuestRunsItsSubquestsThenTheLetterOffersTheShipEscape()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            var core = QuestUtility.GenerateQuestAndMakeAvailable(Script("KurinQuest_EndGameQuest_Core"), new Slate());
            var parts = core.PartsListForReading;
            var requirement = Assert.Single(parts.OfType<QuestPart_RequirementsToAcceptFactionRelation>());
            Assert.Same(Republic, requirement.otherFaction);
            Assert.Equal(FactionRelationKind.Ally, requirement.relationKind);
            // The core quest can only be accepted while allied with the Republic. At default
            // goodwill that check fails.
            Assert.False(requirement.CanAccept().Accepted);
            var generator = Assert.Single(parts.OfType<QuestPart_SubquestGenerator_KurinEndGameShip>());
            // The names are sorted before comparing, so the order in which the generator lists its
            // subquest defs does not matter. It stops after 24 successful subquests.
            Assert.Equal(new[] { "KurinQuest_EndGameQuest_EnemyCamp", "KurinQuest_EndGameQuest_ReceptionCamp" }, generator.subquestDefs.Select(d => d.defName).OrderBy(n => n));
            Assert.Equal(24, generator.maxSuccessfulSubquests);
            var choices = parts.OfType<QuestPart_Choice>().ToList();
            Assert.Single(choices);
            var reward = Assert.IsType<Reward_KurinEndGameShip>(Assert.Single(Assert.Single(choices[0].choices).rewards));
            Assert.Equal("KurinEndGameShipRewardDesc", reward.GetDescription(default));
            Assert.Single(reward.StackElements);

            Republic.SetGoodwillWith(Faction.OfPlayer, 100);
            Assert.True(requirement.CanAccept().Accepted);
            core.Accept(null);
            // This runs up to 40 rounds of 150000 ticks each. Every subquest still waiting to be
            // accepted is played out, until the core quest leaves Ongoing.
            for (var i = 0; i < 40 && core.State == QuestState.Ongoing; i++)
            {
                JumpTo((i + 1) * 150000);
                foreach (var sub in core.GetSubquests().Where(q => q.State == QuestState.NotYetAccepted).ToList()) PlayOut(sub);
            }

            Assert.Equal(QuestState.EndedSuccess, core.State);
            Assert.InRange(core.GetSubquests(QuestState.EndedSuccess).Count(), 24, 25);
            var letter = Assert.Single(Find.LetterStack.LettersListForReading.OfType<ChoiceLetter_GiveEndGameShip>());
            Assert.Same(core, letter.quest);
            Assert.Equal("LetterLabelKurinEndGameShip", letter.label.RawText);
            // The letter cannot be dismissed with a right click; its two choices are accepting the
            // ship and viewing the quest.
            Assert.False(letter.CanDismissWithRightClick);
            Assert.Equal(new[] { "KurinEndGameShipAcceptButton", "ViewRelatedQuest" }, letter.Choices.Select(c => c.text));

            // Accepting removes the letter and starts the ShipEscape quest, which sends its own
            // letter.
            letter.Choices.First().action();
            Assert.DoesNotContain(letter, Find.LetterStack.LettersListForReading);
            var escape = Assert.Single(Find.QuestManager.QuestsListForReading, q => q.root.defName == "KurinQuest_EndGameQuest_ShipEscape");
            Assert.Contains(Find.LetterStack.LettersListForReading, l => (l as ChoiceLetter)?.quest == escape);
        }

        [Fact]
        public void EndgameQuestFailsWhenTheRepublicTurnsHostileOrIsDefeatedAndIsNotOfferedWhileHostile()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            Republic.SetGoodwillWith(Faction.OfPlayer, 100);
            var settlement = NewSettlement(Republic, 5050);
            var first = QuestUtility.GenerateQuestAndMakeAvailable(Script("KurinQuest_EndGameQuest_Core"), new Slate());
            first.Accept(null);
            // Dropping goodwill by 200 from 100 makes the Republic hostile, which fails the
            // accepted core quest.
            Republic.TryAffectGoodwillWith(Faction.OfPlayer, -200);
            Assert.Equal(QuestState.EndedFailed, first.State);

            Assert.False(Script("KurinQuest_EndGameQuest_Core").CanRun(new Slate()));
            // While the Republic is hostile, the script reports it cannot run. A quest generated
            // anyway carries neither the acceptance requirement nor the subquest generator.
            var refused = QuestUtility.GenerateQuestAndMakeAvailable(Script("KurinQuest_EndGameQuest_Core"), new Slate());
            Assert.Empty(refused.PartsListForReading.OfType<QuestPart_RequirementsToAccept>());
            Assert.Empty(refused.PartsListForReading.OfType<QuestPart_SubquestGenerator>());

            Republic.SetGoodwillWith(Faction.OfPlayer, 100);
            Assert.True(Script("KurinQuest_EndGameQuest_Core").CanRun(new Slate()));
            var second = QuestUtility.GenerateQuestAndMakeAvailable(Script("KurinQuest_EndGameQuest_Core"), new Slate());
            second.Accept(null);
            // Destroying the Republic's settlement leaves the Republic defeated, which fails the
            // second accepted core quest.
            settlement.Destroy();
            Assert.True(Republic.defeated);
            Assert.Equal(QuestState.EndedFailed, second.State);
        }
    }
}
