/*
 * Runs the Kurin comps, workers, hediff givers, thought workers and trade record against a live
 * game. Every test calls TestGame.NewGame, most build a fresh map, and Kurin pawns spawn along row
 * z = 10 at distinct x so they never share a cell. Results are read from game state and from the
 * Messages.received, SoundStarter.played, Log.errors and battle-log lists, so checks such as
 * Single(Messages.received) only hold if NewGame leaves those lists empty. Helpers make a Comfort
 * caster and a pawn in a sad-wander break, and read hediffs by part label; the trade-record tests
 * reach a static field by reflection and round-trip it through Scribe and a temp file. The "Game"
 * collection makes xUnit run these tests one at a time, since they share global game state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using HarmonyLib;
using RimWorld;
using Verse;
using Verse.AI;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Part 002's comps, workers, hediff givers, thought workers and trading record.</summary>
    [Collection("Game")]
    public class CompAndWorkerTests
    {
        /// <summary>
        /// Spawns a Kurin_Colonist at (x, 0, 10). A null faction is passed on unchanged, so callers
        /// that need the Republic or pirates pass it and the rest get whatever TestGame.SpawnPawn
        /// does by default.
        /// </summary>
        private static Pawn Kurin(Map map, int x, Faction faction = null) => TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(x, 0, 10), faction);
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");
        private static Faction Pirates => TestGame.FactionOf("Pirate");

        /// <summary>
        /// Gives the pawn a new ability tracker before granting Kurin_ComfortSomeone, so Single()
        /// finds exactly that ability and returns the instance the tests activate.
        /// </summary>
        private static Ability Comforter(Pawn caster)
        {
            caster.abilities = new Pawn_AbilityTracker(caster);
            caster.abilities.GainAbility(DefDatabase<AbilityDef>.GetNamed("Kurin_ComfortSomeone"));
            return caster.abilities.abilities.Single();
        }

        /// <summary>
        /// The target belongs to the Republic and is forced into Wander_Sad, which makes it a valid
        /// comfort target; the second test shows that a calm Republic pawn is rejected.
        /// </summary>
        private static Pawn Breaking(Map map, int x)
        {
            var pawn = Kurin(map, x, Republic);
            pawn.mindState.mentalStateHandler.TryStartMentalState(DefDatabase<MentalStateDef>.GetNamed("Wander_Sad"));
            return pawn;
        }

        /// <summary>
        /// Returns the part customLabel of each hediff with that defName, in hediff-list order,
        /// which is why tests compare exact ordered arrays. It reads h.Part with no null check, so
        /// it is used only for hediffs placed on a part.
        /// </summary>
        internal static string[] PartsWith(Pawn pawn, string hediff) =>
            pawn.health.hediffSet.hediffs.Where(h => h.def.defName == hediff).Select(h => h.Part.customLabel).ToArray();

        /// <summary>
        /// The null-conditional returns null when no memory of the def exists, so Assert.Same can
        /// check presence and Assert.Null can check absence with the same helper.
        /// </summary>
        private static ThoughtDef Memory(Pawn pawn, ThoughtDef def) => pawn.needs.mood.thoughts.memories.GetFirstMemoryOfDef(def)?.def;

        [Fact]
        public void ComfortingEndsTheBreakOnAHighScoreAndShowsAMessageOnALowOne()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var caster = Kurin(map, 10);
            var ability = Comforter(caster);
            var target = Breaking(map, 11);
            // With default capacities and an enabled Social skill the ability starts usable; the
            // next test shows what disables it.
            Assert.False(ability.GizmoDisabled(out _));

            // Social 0, no opinion, mood 0.5: (0 + 0 + 0.5) * (1 + 1) * 1 = 1, below 41.
            ability.Activate(target, target);
            // A low score leaves the break running and adds exactly one message whose text begins
            // with the failure key.
            Assert.True(target.InMentalState);
            Assert.StartsWith("KurinComfortingFailed", Messages.received.Single().text);

            // Social 10, opinion 50: (10 + 10 + 0.5) * 2 = 41.
            caster.skills.GetSkill(SkillDefOf.Social).Level = 10;
            // The opinion is written straight into the opinion table so the score rises without
            // simulating social interactions.
            target.relations.opinions[caster] = 50;
            ability.Activate(target, target);
            Assert.False(target.InMentalState);
            // A success awards Social experience, and the test expects xpSinceLastLevel to be
            // exactly 1000.
            Assert.Equal(1000f, caster.skills.GetSkill(SkillDefOf.Social).xpSinceLastLevel);
            Assert.Same(KurinDefOf.Kurin_ComfortedSomeone, Memory(caster, KurinDefOf.Kurin_ComfortedSomeone));
            // The task-completion sound is attached to the target, not to the caster.
            Assert.Contains(SoundStarter.played, s => s.def.defName == "Message_TaskCompletion" && s.info.Maker.Thing == target);
            Assert.Single(map.listerThings.ThingsOfDef(ThingDefOf.Mote_ResurrectFlash));
            // Messages.received still holds only the failure message from the first attempt, so a
            // successful comfort shows no message.
            Assert.Single(Messages.received);
        }

        [Fact]
        public void ComfortingNeedsTalkingSocialAPlayerCasterAndABreakingHumanlike()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var caster = Kurin(map, 10);
            var ability = Comforter(caster);
            // The single effect comp is queried directly so that target validity can be checked
            // apart from the gizmo.
            var comp = ability.EffectComps.Single();
            var target = Breaking(map, 11);
            Assert.True(comp.Valid(target));
            // Neither a calm Republic pawn nor a pirate mechanoid is a valid target.
            Assert.False(comp.Valid(Kurin(map, 12, Republic)));
            Assert.False(comp.Valid(TestGame.SpawnPawn("KurinMechanoid_Tick_Crawler", map, new IntVec3(13, 0, 10), Pirates)));

            // Forcing the cached Talking level to 0 disables the gizmo with the talking-and-social
            // reason and also makes the breaking target invalid.
            caster.health.capacities.levels[PawnCapacityDefOf.Talking] = 0f;
            Assert.True(ability.GizmoDisabled(out var reason));
            Assert.StartsWith("KurinMustBeCapableOfTalkingAndSocial", reason);
            Assert.False(comp.Valid(target));
            // Clearing the cached capacity levels lifts the talking block, so the next disabled
            // state comes from the Social skill alone.
            caster.health.capacities.levels.Clear();
            caster.skills.GetSkill(SkillDefOf.Social).TotallyDisabled = true;
            Assert.True(ability.GizmoDisabled(out reason));
            Assert.StartsWith("KurinMustBeCapableOfTalkingAndSocial", reason);

            // Outside the player's faction the ability is taken away.
            caster.SetFaction(Republic);
            Assert.True(ability.GizmoDisabled(out _));
            // After the faction change and the disabled check, the tracker's ability list is
            // empty.
            Assert.Empty(caster.abilities.abilities);
        }

        [Fact]
        public void ShuttlePlaysItsImpactSoundWhenSpawnedButNotOnLoad()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // Spawning a shuttle plays one sound, the impact sound, attached to the shuttle
            // itself.
            var shuttle = TestGame.Spawn("Kurin_Shuttle", map, new IntVec3(20, 0, 20));
            var played = SoundStarter.played.Single();
            Assert.Equal("Kurin_Sound_ShuttleImpact", played.def.defName);
            Assert.Same(shuttle, played.info.Maker.Thing);

            SoundStarter.played.Clear();
            // The same def respawned with respawningAfterLoad true, as when a save loads, plays
            // nothing; the list was cleared first so that any sound would show.
            GenSpawn.Spawn(ThingMaker.MakeThing(shuttle.def), new IntVec3(30, 0, 20), map, Rot4.North, respawningAfterLoad: true);
            Assert.Empty(SoundStarter.played);
        }

        [Fact]
        public void UsingTheToolPlaysItsSoundAtTheItemsCell()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var user = Kurin(map, 10);
            var tool = (ThingWithComps)TestGame.Spawn("Kurin_Tool", map, new IntVec3(12, 0, 14));
            // UsedBy triggers the tool's sound. The maker is checked as a cell and a map, so the
            // sound plays at the tool's position and not on the user.
            tool.GetComp<CompUsable>().UsedBy(user);
            var played = SoundStarter.played.Single();
            Assert.Equal("Kurin_Sound_Tool", played.def.defName);
            Assert.Equal(tool.Position, played.info.Maker.Cell);
            Assert.Same(map, played.info.Maker.Map);
        }

        [Fact]
        public void ThingSpawnedWithAnotherFactionBecomesThePlayers()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            // Although it spawns with the pirate faction, the shuttle ends up owned by the player.
            var shuttle = TestGame.Spawn("Kurin_Shuttle", map, new IntVec3(20, 0, 20), Pirates);
            Assert.Same(Faction.OfPlayer, shuttle.Faction);
        }

        [Fact]
        public void GhoulCureRevertsTheMutationAndLeavesOthersAlone()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var doctor = Kurin(map, 10);
            var recipe = DefDatabase<RecipeDef>.GetNamed("Kurin_CureGhoulism");
            var ghoulDef = DefDatabase<MutantDef>.GetNamed("Ghoul");
            var ghoul = Kurin(map, 11, Republic);
            // The ghoul is built by hand from a mutant tracker for the Ghoul def plus the hediff
            // that def grants.
            ghoul.mutant = new Pawn_MutantTracker(ghoul, ghoulDef);
            ghoul.health.AddHediff(ghoulDef.givesHediff);
            Assert.True(recipe.Worker.AvailableOnNow(ghoul));

            // Applied with no body part, no bill and an empty ingredient list. The asserts that
            // follow show the cure undoes the mutation, resets the head to the gendered Kurin
            // head, clears genes, adds resurrection sickness, leaves Republic goodwill at 35, and
            // shows the resurrection message and flash.
            recipe.Worker.ApplyOnPawn(ghoul, null, doctor, new List<Thing>(), null);
            Assert.False(ghoul.IsMutant);
            Assert.False(ghoul.health.hediffSet.HasHediff(ghoulDef.givesHediff));
            Assert.Same(ghoul.gender == Gender.Female ? KurinDefOf.Kurin_Head_Female : KurinDefOf.Kurin_Head_Male, ghoul.story.headType);
            Assert.Empty(ghoul.genes.genes);
            Assert.True(ghoul.health.hediffSet.HasHediff(HediffDefOf.ResurrectionSickness));
            Assert.Equal(35, Republic.PlayerGoodwill);
            Assert.StartsWith("MessagePawnResurrected", Messages.received.Single().text);
            Assert.Single(map.listerThings.ThingsOfDef(ThingDefOf.Mote_ResurrectFlash));

            var plain = Kurin(map, 12, Republic);
            // The recipe is unavailable on a Kurin who is not a ghoul, and on a non-pawn item.
            Assert.False(recipe.Worker.AvailableOnNow(plain));
            Assert.False(recipe.Worker.AvailableOnNow(ThingMaker.MakeThing(ThingDef.Named("Kurin_Tool"))));
            // Applying it to a non-ghoul anyway adds no hediff and leaves goodwill at the 35
            // reached above.
            recipe.Worker.ApplyOnPawn(plain, null, doctor, new List<Thing>(), null);
            Assert.Empty(plain.health.hediffSet.hediffs);
            Assert.Equal(35, Republic.PlayerGoodwill);
        }

        [Fact]
        public void TraderBuysItemsWorthEnoughPerVolumeAndStocksNothing()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var trader = DefDatabase<TraderKindDef>.GetNamed("Kurin_Trader_BuysEverything");
            // The trader accepts the tool, refuses silver and the shuttle, and its stock
            // generators yield no items.
            Assert.True(trader.WillTrade(ThingDef.Named("Kurin_Tool")));
            Assert.False(trader.WillTrade(ThingDefOf.Silver));
            Assert.False(trader.WillTrade(ThingDef.Named("Kurin_Shuttle")));
            Assert.Empty(trader.stockGenerators.SelectMany(g => g.GenerateThings(map.Tile, Republic)));
        }

        [Fact]
        public void KurinBlastDamagesThingsInItsCellsAndStaggersWoundedPawns()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var blast = DefDatabase<DamageDef>.GetNamed("Kurin_Blast");
            var pawn = Kurin(map, 10);
            var near = TestGame.Spawn("Silver", map, new IntVec3(11, 0, 10));
            var spared = TestGame.Spawn("Silver", map, new IntVec3(10, 0, 11));
            var far = TestGame.Spawn("Silver", map, new IntVec3(20, 0, 10));
            // Radius 2.9 around (10, 10) with 10 damage. The pawn at the centre and the silver one
            // cell away at (11, 0, 10) each end at 90. The silver at (10, 0, 11) is in range but
            // listed in ignoredThings, so it stays at 100. The silver at (20, 0, 10) is ten cells
            // away and is untouched.
            GenExplosion.DoExplosion(new IntVec3(10, 0, 10), map, 2.9f, blast, null, damAmount: 10, ignoredThings: new List<Thing> { spared });
            Assert.Equal(90, pawn.HitPoints);
            // The damaged pawn is staggered, and it is the only recipient of an explosion-impact
            // battle-log entry.
            Assert.True(pawn.stances.stagger.Staggered);
            Assert.Equal(90, near.HitPoints);
            Assert.Equal(100, spared.HitPoints);
            Assert.Equal(100, far.HitPoints);
            Assert.Same(pawn, Find.BattleLog.Entries.OfType<BattleLogEntry_ExplosionImpact>().Single().recipient);

            // A bomb blast puts out the fire it reaches instead of damaging it.
            var fire = TestGame.Spawn("Fire", map, new IntVec3(30, 0, 30));
            // The def's worker class is created directly and given the Bomb def, so
            // ExplosionAffectCell runs as it would for a bomb. An Explosion thing is spawned on
            // the fire's cell to pass as the explosion argument.
            var bombWorker = (DamageWorker)Activator.CreateInstance(blast.workerClass);
            bombWorker.def = DamageDefOf.Bomb;
            var explosion = (Explosion)GenSpawn.Spawn(ThingMaker.MakeThing(ThingDefOf.Explosion), fire.Position, map);
            explosion.damType = DamageDefOf.Bomb;
            bombWorker.ExplosionAffectCell(explosion, fire.Position, explosion.damagedThings, null, true);
            Assert.True(fire.Destroyed);
        }

        [Fact]
        public void LowMoodDroopsEarsAndTailsUnlessBodyPartsAreAnimated()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var settings = ModSettings_Kurin.Instance;
            // The setting is saved here and written back in the finally block, so later tests in
            // the shared game see the original value even if an assertion fails.
            var animated = settings.animatedKurinBodyParts;
            try
            {
                settings.animatedKurinBodyParts = false;
                var sad = Kurin(map, 10);
                // Moods of 0.35 and 0.36 sit on either side of the droop threshold: the first pawn
                // droops and the third does not.
                sad.needs.mood.CurLevel = 0.35f;
                var oneTailed = Kurin(map, 12);
                oneTailed.needs.mood.CurLevel = 0.1f;
                // The one-tailed childhood backstory limits the droop to the two ears.
                oneTailed.story.Childhood = KurinDefOf.Kurin_BackstoryChild_OneTailed;
                var content = Kurin(map, 14);
                content.needs.mood.CurLevel = 0.36f;
                // 1200 ticks give the hediff givers time to run before the parts are read.
                TestGame.Tick(1200);
                Assert.Equal(new[] { "kurin left ear", "kurin right ear", "kurin left tail", "kurin middle tail", "kurin right tail" }, PartsWith(sad, "Kurin_LowMoodDroop"));
                Assert.Equal(new[] { "kurin left ear", "kurin right ear" }, PartsWith(oneTailed, "Kurin_LowMoodDroop"));
                Assert.Empty(PartsWith(content, "Kurin_LowMoodDroop"));

                // With the animated setting on, another 1200 ticks still leave five droop hediffs
                // on the sad pawn.
                settings.animatedKurinBodyParts = true;
                TestGame.Tick(1200);
                Assert.Equal(5, PartsWith(sad, "Kurin_LowMoodDroop").Length);
            }
            finally
            {
                settings.animatedKurinBodyParts = animated;
            }
        }

        /// <summary>The host's sleeping: the pawn is asleep from the job's start.</summary>
        internal class SleepDriver : JobDriver
        {
            /// <summary>
            /// No reservations are needed, so StartJob goes straight to the toil.
            /// </summary>
            public override bool TryMakePreToilReservations(bool errorOnFailed) => true;
            protected override IEnumerable<Toil> MakeNewToils()
            {
                var toil = ToilMaker.MakeToil("Sleep");
                // Setting the driver's asleep flag in the init action puts the pawn to sleep as
                // soon as the toil begins.
                toil.initAction = () => asleep = true;
                // The Never complete mode keeps the pawn asleep for as long as the test ticks.
                toil.defaultCompleteMode = ToilCompleteMode.Never;
                yield return toil;
            }
        }

        [Fact]
        public void AwakeEyesBlinkEvery600TicksAndSleepingEyesCloseEvery1200()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var pawn = Kurin(map, 10);
            // After 600 awake ticks both eyes carry the blink hediff, and no eye carries the
            // sleeping-eyes hediff.
            TestGame.Tick(600);
            Assert.Equal(new[] { "left eye", "right eye" }, PartsWith(pawn, "Kurin_Blink"));
            Assert.Empty(PartsWith(pawn, "Kurin_SleepingEyes"));

            // An ad-hoc JobDef pointing at SleepDriver puts the pawn to sleep without a bed.
            pawn.jobs.StartJob(new Job(new JobDef { defName = "Sleep", driverClass = typeof(SleepDriver) }));
            TestGame.Tick(1200);
            // The two blink hediffs remain after 1200 ticks of sleep, and both eyes also gain the
            // sleeping-eyes hediff.
            Assert.Equal(2, PartsWith(pawn, "Kurin_Blink").Length);
            Assert.Equal(new[] { "left eye", "right eye" }, PartsWith(pawn, "Kurin_SleepingEyes"));
        }

        [Fact]
        public void ListedDiseasesAreRemovedAsSoonAsTheyAreAdded()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var pawn = Kurin(map, 10);
            // For a Kurin only GutWorms is removed as it is added; food poisoning and scaria stay,
            // unlike the Kimiri case in DefBehaviourTests.
            foreach (var disease in new[] { "GutWorms", "FoodPoisoning", "Scaria" }) pawn.health.AddHediff(HediffDef.Named(disease));
            Assert.Equal(new[] { "FoodPoisoning", "Scaria" }, pawn.health.hediffSet.hediffs.Select(h => h.def.defName));
        }

        /// <summary>
        /// Reads the static field named history from the type found by name in the assembly that
        /// defines History. The lookup runs on every access, so tests see whatever object NewGame
        /// or loading has put there.
        /// </summary>
        private static KurinTradingPrinciple.History TradeRecord =>
            (KurinTradingPrinciple.History)typeof(KurinTradingPrinciple.History).Assembly
                .GetType("KurinDeluxeEdition.KurinTradingPrinciple.HarmonyPatches_KurinTradingPrinciple").GetField("history").GetValue(null);

        private static void SaveGame(string file)
        {
            // Enter and exit must pair around Game.ExposeData so its data lands under
            // savegame/game, the path the test later reads with XPath.
            Scribe.saver.InitSaving(file, "savegame");
            Scribe.saver.EnterNode("game");
            Current.Game.ExposeData();
            Scribe.saver.ExitNode();
            Scribe.saver.FinalizeSaving();
        }

        private static void LoadGame(string file)
        {
            // Mirrors SaveGame: the loader enters the same game node before Game.ExposeData reads
            // it, and FinalizeLoading closes the load.
            Scribe.loader.InitLoading(file);
            Scribe.EnterNode("game");
            Current.Game.ExposeData();
            Scribe.ExitNode();
            Scribe.loader.FinalizeLoading();
        }

        [Fact]
        public void ExecutedTradeRecordsItsTickWhichIsSavedAndLoadedWithTheHistory()
        {
            TestGame.NewGame();
            // A GUID in the file name keeps the temp file unique for each run.
            var file = Path.Combine(Path.GetTempPath(), "kurin-trade-" + Guid.NewGuid().ToString("N") + ".xml");
            TestGame.Tick(100);
            var deal = new TradeDeal();
            // One tradeable with a transfer count of 3 makes the deal count as traded, so the tick
            // of execution, 100, is recorded.
            deal.tradeables.Add(new Tradeable { countToTransfer = 3 });
            Assert.True(deal.TryExecute(out var traded));
            Assert.True(traded);
            Assert.Equal(100, TradeRecord.tickSinceLastTrading);

            TestGame.Tick(50);
            // Fifty ticks later an empty deal reports nothing traded and leaves the recorded tick
            // at 100.
            new TradeDeal().TryExecute(out traded);
            Assert.False(traded);
            Assert.Equal(100, TradeRecord.tickSinceLastTrading);

            SaveGame(file);
            var doc = new XmlDocument();
            doc.Load(file);
            // The saved XML holds the value under savegame/game/history/tickSinceLastTrading.
            Assert.Equal("100", doc.SelectSingleNode("/savegame/game/history/tickSinceLastTrading").InnerText);
            // The field is set to 7 before loading, so reading 100 back proves the value came from
            // the file.
            TradeRecord.tickSinceLastTrading = 7;
            LoadGame(file);
            Assert.Equal(100, TradeRecord.tickSinceLastTrading);

            // A save without the record loads the far-past default.
            TradeRecord.tickSinceLastTrading = -9999999;
            SaveGame(file);
            TradeRecord.tickSinceLastTrading = 7;
            LoadGame(file);
            Assert.Equal(-9999999, TradeRecord.tickSinceLastTrading);
            // The file is deleted only after both save-and-load rounds, because the second round
            // reuses the same path.
            File.Delete(file);

            // A new game starts without the last game's trade.
            Assert.True(deal.TryExecute(out traded) && traded);
            TestGame.NewGame();
            // NewGame resets the record to the far-past value even though a trade was just
            // executed.
            Assert.Equal(-9999999, TradeRecord.tickSinceLastTrading);
        }

        [Fact]
        public void StrangeKurinAndKimiriGetTheirThoughtForSowing()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var strange = Kurin(map, 10);
            strange.story.traits.GainTrait(new Trait(KurinDefOf.Kurin_Trait_StrangeKurin));
            var kimiri = Kurin(map, 12);
            kimiri.story.traits.GainTrait(new Trait(KurinDefOf.Kimiri_Trait));
            var plain = Kurin(map, 14);
            foreach (var pawn in new[] { strange, kimiri, plain })
            {
                // Each pawn sows in its own column at z = 20, so the three jobs never target the
                // same cell.
                var job = JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("Sow"), new IntVec3(pawn.Position.x, 0, 20));
                job.plantDefToSow = ThingDef.Named("Plant_Potato");
                pawn.jobs.StartJob(job);
            }
            // The assertions follow StartJob with no ticking in between, and three potato plants
            // exist afterwards.
            Assert.Equal(3, map.listerThings.ThingsOfDef(ThingDef.Named("Plant_Potato")).Count);
            // One sow gives exactly one strange-Kurin memory. The Kimiri gets its own thought
            // instead of that one, and the untraited pawn gets no memories at all.
            Assert.Equal(1, strange.needs.mood.thoughts.memories.NumMemoriesOfDef(KurinDefOf.Kurin_StrangeKurinSowedPlant));
            Assert.Same(KurinDefOf.Kimiri_SowedPlant, Memory(kimiri, KurinDefOf.Kimiri_SowedPlant));
            Assert.Null(Memory(kimiri, KurinDefOf.Kurin_StrangeKurinSowedPlant));
            Assert.Empty(plain.needs.mood.thoughts.memories.Memories);

            // Sowing again after others have sowed gives one more thought, not one per toil.
            var again = JobMaker.MakeJob(DefDatabase<JobDef>.GetNamed("Sow"), new IntVec3(strange.Position.x, 0, 30));
            again.plantDefToSow = ThingDef.Named("Plant_Potato");
            strange.jobs.StartJob(again);
            // A second sow by the same pawn adds one more memory, for a total of two.
            Assert.Equal(2, strange.needs.mood.thoughts.memories.NumMemoriesOfDef(KurinDefOf.Kurin_StrangeKurinSowedPlant));
        }

        [Fact]
        public void FuriousKurinKillingAHostileMechanoidGainsTheMemory()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var furious = Kurin(map, 10);
            furious.story.traits.GainTrait(new Trait(KurinDefOf.Kurin_Trait_FuriousKurin));
            var mech = TestGame.SpawnPawn("KurinMechanoid_Tick_Crawler", map, new IntVec3(12, 0, 10), Pirates);
            // 500 bomb damage with the furious pawn as instigator kills the mechanoid, and the
            // resulting memory names that mechanoid as its other pawn.
            mech.TakeDamage(new DamageInfo(DamageDefOf.Bomb, 500f, instigator: furious));
            Assert.True(mech.Dead);
            Assert.Same(mech, furious.needs.mood.thoughts.memories.GetFirstMemoryOfDef(KurinDefOf.Kurin_FuriousKurinKilledMachine).otherPawn);
        }

        [Fact]
        public void NoFuriousMemoryWithoutTheTraitAHostileMechOrAPawnKiller()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var plain = Kurin(map, 10);
            var furious = Kurin(map, 11);
            furious.story.traits.GainTrait(new Trait(KurinDefOf.Kurin_Trait_FuriousKurin));
            // Mechanoids spawn on row z = 20, away from the pawns on row 10.
            Pawn Mech(int x, Faction f) => TestGame.SpawnPawn("KurinMechanoid_Tick_Crawler", map, new IntVec3(x, 0, 20), f);
            // Four kills that must not count: one by an untraited killer, a player-faction
            // mechanoid, a kill with no instigator, and a Kurin pirate killed by the furious pawn.
            // None of them may log an error.
            Mech(10, Pirates).TakeDamage(new DamageInfo(DamageDefOf.Bomb, 500f, instigator: plain));
            Mech(11, Faction.OfPlayer).TakeDamage(new DamageInfo(DamageDefOf.Bomb, 500f, instigator: furious));
            Mech(12, Pirates).TakeDamage(new DamageInfo(DamageDefOf.Bomb, 500f));
            Kurin(map, 13, Pirates).TakeDamage(new DamageInfo(DamageDefOf.Bomb, 500f, instigator: furious));
            Assert.Empty(plain.needs.mood.thoughts.memories.Memories);
            Assert.Empty(furious.needs.mood.thoughts.memories.Memories);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void CriminalScumOpinionIsActiveOnlyTowardLivingHumanlikePermanentEnemies()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var worker = DefDatabase<ThoughtDef>.GetNamed("Kurin_CriminalScumOpinion").Worker;
            var colonist = Kurin(map, 10);
            var pirate = Kurin(map, 12, Pirates);
            var loner = Kurin(map, 16);
            loner.SetFaction(null);
            // Toward a living pirate the opinion is active at stage 0.
            Assert.True(worker.CurrentSocialState(colonist, pirate).Active);
            Assert.Equal(0, worker.CurrentSocialState(colonist, pirate).StageIndex);
            // It is inactive toward a Republic pawn, a factionless pawn, a pirate mechanoid, and
            // the same pirate once dead.
            Assert.False(worker.CurrentSocialState(colonist, Kurin(map, 14, Republic)).Active);
            Assert.False(worker.CurrentSocialState(colonist, loner).Active);
            Assert.False(worker.CurrentSocialState(colonist, TestGame.SpawnPawn("KurinMechanoid_Tick_Crawler", map, new IntVec3(18, 0, 10), Pirates)).Active);
            pirate.Kill(null);
            Assert.False(worker.CurrentSocialState(colonist, pirate).Active);
        }
    }
}
