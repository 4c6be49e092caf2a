/*
 * Tests for the start-up patches: Harmony patch ownership, carrying capacity from worn backpacks,
 * how Kimiri eat, the Kurinism precepts added at launch, and psylink levels by pawn kind. The
 * eating tests share `EatMeal`, which makes a pawn hungry, starts an ingest job and ticks until
 * the job ends. The precept test replays the Ideology handler's static constructor through a
 * reverse patch that is installed once. It changes global settings, the Ideology active flag and
 * the meme's precept lists, and restores all of them in `finally` so that later tests in the
 * "Game" collection see the start-up state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using HarmonyLib;
using KurinDeluxeEdition.Handlers;
using KurinDeluxeEdition.Kimiri;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>The start-up patches — Harmony bootstrap, mass capacity, Kimiri eating, Kurinism precepts, psylink levels.</summary>
    [Collection("Game")]
    public class StartUpPatchTests
    {
        /// <summary>
        /// This cell is next to the meal's cell at (12, 0, 10), where `EatMeal` places the food.
        /// </summary>
        private static readonly IntVec3 Table = new IntVec3(12, 0, 11);

        /// <summary>Runs the body of KurinHandler_Ideology's static constructor again, as a new launch would (a Harmony reverse patch).</summary>
        private static void LaunchIdeologyHandler() => throw new InvalidOperationException("not reverse-patched");
        /// <summary>
        /// Guards `Harmony.ReversePatch` so it runs only the first time the precept test executes.
        /// </summary>
        private static bool launcherReady;

        /// <summary>
        /// A method with no patches returns no patch info, and that counts as not patched.
        /// </summary>
        private static bool PatchedBy(MethodBase method, string owner) => Harmony.GetPatchInfo(method)?.Owners.Contains(owner) ?? false;

        /// <summary>A hungry pawn of the kind walks to a meal, chews it and eats it; returns the meal.</summary>
        private static Thing EatMeal(Pawn pawn, Map map, int stackCount = 1, bool ingestTotalCount = false)
        {
            // Food is set to 0.1, so a full 0.9-nutrition meal fills the need to exactly 1.0.
            pawn.needs.food.CurLevel = 0.1f;
            var meal = TestGame.Spawn("MealSimple", map, new IntVec3(12, 0, 10), stackCount: stackCount);
            var job = JobMaker.MakeJob(JobDefOf.Ingest, meal);
            job.ingestTotalCount = ingestTotalCount;
            pawn.jobs.StartJob(job);
            // After 100 ticks the meal must still exist, so eating takes time. After another 500
            // the job is over.
            TestGame.Tick(100);
            Assert.False(meal.Destroyed);
            TestGame.Tick(500);
            Assert.Null(pawn.CurJob);
            return meal;
        }

        [Fact]
        public void StartAppliesEveryHarmonyPatchOfThePartAndTheTwoManualPatches()
        {
            TestGame.NewGame();
            const string owner = "Elvomex.KTTFDE";
            Assert.True(PatchedBy(AccessTools.Method(typeof(MassUtility), nameof(MassUtility.Capacity)), owner));
            Assert.True(PatchedBy(AccessTools.Method(typeof(Toils_Ingest), nameof(Toils_Ingest.FinalizeIngest)), owner));
            // Each type's Harmony attributes are merged into one target. Types without a target
            // method, or aimed at something other than a normal method, are skipped. Each
            // remaining target must carry a patch from this owner, and the type name is shown if
            // it does not.
            foreach (var type in AccessTools.GetTypesFromAssembly(typeof(HarmonyPatches_KurinBulkPatches).Assembly))
            {
                var patch = HarmonyMethod.Merge(HarmonyMethodExtensions.GetFromType(type));
                if (patch.declaringType == null || patch.methodName == null || (patch.methodType ?? MethodType.Normal) != MethodType.Normal) continue;
                Assert.True(PatchedBy(AccessTools.Method(patch.declaringType, patch.methodName, patch.argumentTypes), owner), type.FullName);
            }
        }

        [Fact]
        public void MassCapacityRisesByEachBoosterWornWithALinePerItem()
        {
            TestGame.NewGame();
            var pawn = TestGame.SpawnPawn("Kurin_Colonist", TestGame.NewMap(), new IntVec3(5, 0, 5));
            // This is the capacity before any backpack is worn.
            var bare = MassUtility.Capacity(pawn);

            var withQuality = (Apparel)ThingMaker.MakeThing(ThingDef.Named("Kurin_Apparel_Backpack"));
            withQuality.TryGetComp<CompQuality>().Quality = QualityCategory.Excellent;
            var withoutQuality = (Apparel)ThingMaker.MakeThing(ThingDef.Named("Kurin_Apparel_Backpack"));
            // The second backpack has no quality comp, so its explanation line carries no quality
            // suffix.
            withoutQuality.AllComps.RemoveAll(c => c is CompQuality);
            pawn.apparel.Wear(withQuality);
            pawn.apparel.Wear(withoutQuality);

            var explanation = new StringBuilder();
            // Each backpack adds 20, so two add 40. The first explanation line is skipped and the
            // rest give one line per backpack, in the order worn.
            Assert.Equal(bare + 40f, MassUtility.Capacity(pawn, explanation));
            var lines = explanation.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "Kurin backpack: +20 (excellent)", "Kurin backpack: +20" }, lines.Skip(1));
            // Passing no explanation builder must still give the same capacity.
            Assert.Equal(bare + 40f, MassUtility.Capacity(pawn, null));
        }

        [Fact]
        public void KimiriEatingAMealGainsEnergyFoodAndTheEatenRecord()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kimiri = TestGame.SpawnPawn("Kimiri_Colonist", map, new IntVec3(5, 0, 5));
            var energy = kimiri.needs.TryGetNeed<Need_KimiriEnergy>();
            var before = energy.CurLevel;

            var meal = EatMeal(kimiri, map);

            Assert.True(meal.Destroyed);
            // A Kimiri gains a third of the meal's nutrition as energy, 0.9 / 3 = 0.3. Food still
            // rises from 0.1 to 1.0, and 0.9 nutrition is recorded.
            Assert.Equal(before + 0.9f / 3f, energy.CurLevel, 4);
            Assert.Equal(1.0f, kimiri.needs.food.CurLevel, 4);
            Assert.Equal(0.9f, kimiri.records.GetValue(RecordDefOf.NutritionEaten), 4);
            // No table was spawned, so the pawn gets the eating-without-table memory.
            Assert.NotNull(kimiri.needs.mood.thoughts.memories.GetFirstMemoryOfDef(ThoughtDefOf.AteWithoutTable));
        }

        [Fact]
        public void OtherPawnsGetTheOriginalIngestToilAndKimiriEatTheWholeStackWhenAsked()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kurin = TestGame.SpawnPawn("Kurin_Colonist", map, new IntVec3(5, 0, 5));
            // A Kurin has no Kimiri energy need, so the original ingest behaviour applies: full
            // food and a 0.9 record.
            Assert.Null(kurin.needs.TryGetNeed<Need_KimiriEnergy>());
            EatMeal(kurin, map);
            Assert.Equal(1.0f, kurin.needs.food.CurLevel, 4);
            Assert.Equal(0.9f, kurin.records.GetValue(RecordDefOf.NutritionEaten), 4);

            var kimiri = TestGame.SpawnPawn("Kimiri_Colonist", map, new IntVec3(5, 0, 5));
            var energy = kimiri.needs.TryGetNeed<Need_KimiriEnergy>();
            energy.CurLevel = 0f;
            // With `ingestTotalCount` the whole stack of three meals is eaten: 3 × 0.9 = 2.7
            // nutrition, and energy rises from 0 to 2.7 / 3 = 0.9.
            Assert.True(EatMeal(kimiri, map, stackCount: 3, ingestTotalCount: true).Destroyed);
            Assert.Equal(0.9f, energy.CurLevel, 4);
            Assert.Equal(2.7f, kimiri.records.GetValue(RecordDefOf.NutritionEaten), 4);
        }

        [Fact]
        public void KimiriMealThoughtsFollowTheTableAndTheRoomsImpressiveness()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var memories = new List<MemoryThoughtHandler>();
            void Eat(float? impressiveness, bool table)
            {
                // Rooms are reset on each call. When an impressiveness is given, one room covering
                // the meal's cell is added with that stat.
                map.rooms.Clear();
                if (impressiveness.HasValue)
                    map.rooms.Add(new Room { cells = { new IntVec3(12, 0, 10) }, stats = { [RoomStatDefOf.Impressiveness] = impressiveness.Value } });
                var kimiri = TestGame.SpawnPawn("Kimiri_Colonist", map, new IntVec3(5, 0, 5));
                var tableThing = table ? TestGame.Spawn("Table1x2c", map, Table) : null;
                EatMeal(kimiri, map);
                // The table is removed so the next call eats without one.
                tableThing?.Destroy();
                memories.Add(kimiri.needs.mood.thoughts.memories);
            }
            Eat(60f, table: true);
            Eat(10f, table: false);

            Assert.Null(memories[0].GetFirstMemoryOfDef(ThoughtDefOf.AteWithoutTable));
            // Eating at a table in a room of impressiveness 60 gives the dining-room memory at
            // forced stage 1.
            Assert.Equal(1, memories[0].GetFirstMemoryOfDef(ThoughtDefOf.AteInImpressiveDiningRoom).forcedStage);
            Assert.NotNull(memories[1].GetFirstMemoryOfDef(ThoughtDefOf.AteWithoutTable));
            // Without a table, a room of impressiveness 10 gives no dining-room memory.
            Assert.Null(memories[1].GetFirstMemoryOfDef(ThoughtDefOf.AteInImpressiveDiningRoom));
        }

        [Fact]
        public void StartAppendsTheKurinismPreceptsAsTheSettingsSay()
        {
            TestGame.NewGame();
            var meme = KurinDefOf.Kurin_Kurinism;
            Assert.Equal("KurinDeluxeEdition", meme.modContentPack.Name);
            // Each of the twelve precepts sits in its own one-item list, in the order shown. The
            // first is the same instance held in the def database.
            Assert.All(meme.requireOne, list => Assert.Single(list));
            Assert.Equal(new[] { "SpouseCount_Male_MaxTwo", "BodyMod_Approved", "SpouseCount_Female_MaxOne", "Blinding_Horrible", "IdeoDiversity_Standard",
                "Lovin_Free", "Nudity_Male_UncoveredGroinDisapproved", "Nudity_Female_UncoveredGroinOrChestDisapproved", "OrganUse_HorribleSellOK",
                "Scarification_Horrible", "HAR_AlienRaces_Standard", "HAR_AlienDating_Acceptable" }, meme.requireOne.Select(l => l[0].defName));
            Assert.Same(DefDatabase<PreceptDef>.GetNamed("SpouseCount_Male_MaxTwo"), meme.requireOne[0][0]);
        }

        [Fact]
        public void KurinismPreceptsFollowPolygamyMinimalismIdeologyAndLogFailures()
        {
            TestGame.NewGame();
            var settings = ModSettings_Kurin.Instance;
            var meme = KurinDefOf.Kurin_Kurinism;
            // The precept lists and the two settings are saved here so `finally` can restore them.
            var atStart = meme.requireOne.ToList();
            var (polygamy, minimal) = (settings.isKurinPolygamyActive, settings.minimalisticKurinism);
            if (!launcherReady)
                Harmony.ReversePatch(typeof(KurinHandler_Ideology).TypeInitializer, new HarmonyMethod(typeof(StartUpPatchTests).GetMethod(nameof(LaunchIdeologyHandler), AccessTools.all)));
            launcherReady = true;
            List<string> Launch(bool poly, bool min, bool ideology = true)
            {
                // The lists are cleared before each launch, so the result shows only what that
                // launch added.
                meme.requireOne.Clear();
                settings.isKurinPolygamyActive = poly;
                settings.minimalisticKurinism = min;
                ModsConfig.SetActive(ModContentPack.IdeologyModPackageId, "Ideology", ideology);
                LaunchIdeologyHandler();
                return meme.requireOne.Select(l => l.Single().defName).ToList();
            }
            try
            {
                // Without polygamy there are still twelve precepts, but the male spouse limit
                // becomes MaxOne.
                var monogamous = Launch(false, false);
                Assert.Equal(12, monogamous.Count);
                Assert.Equal("SpouseCount_Male_MaxOne", monogamous[0]);
                Assert.DoesNotContain("SpouseCount_Male_MaxTwo", monogamous);
                // Minimal Kurinism adds nothing whatever the polygamy setting is, and with
                // Ideology inactive nothing is added either.
                Assert.Empty(Launch(true, true));
                Assert.Empty(Launch(false, true));
                Assert.Empty(Launch(true, false, ideology: false));

                // With the settings instance gone the launch adds nothing and logs an error that
                // starts with this message.
                ModSettings_Kurin.Instance = null;
                Assert.Empty(Launch(true, false));
                Assert.Contains(Log.errors, e => e.StartsWith("Something went wrong during adding precepts to kurin ideo."));
            }
            finally
            {
                // Restores the settings instance, both flags, Ideology's active state and the
                // meme's original lists.
                ModSettings_Kurin.Instance = settings;
                (settings.isKurinPolygamyActive, settings.minimalisticKurinism) = (polygamy, minimal);
                ModsConfig.SetActive(ModContentPack.IdeologyModPackageId, "Ideology", true);
                meme.requireOne.Clear();
                meme.requireOne.AddRange(atStart);
            }
        }

        [Fact]
        public void PsylinkEndsAtLevelFiveForCommissarsAndTenForPsymasters()
        {
            TestGame.NewGame();
            // The psylink patches have a different Harmony owner from the main start-up patches.
            const string owner = "ExampleAuthor.KTTFDERoyaltyPatch";
            Assert.True(PatchedBy(AccessTools.Method(typeof(Hediff_Psylink), nameof(Hediff_Psylink.PostAdd)), owner));
            Assert.True(PatchedBy(AccessTools.Method(typeof(Hediff_Psylink), nameof(Hediff_Psylink.ChangeLevel)), owner));
            var map = TestGame.NewMap();
            int Level(string kind) =>
                ((Hediff_Psylink)TestGame.SpawnPawn(kind, map, map.Center).health.AddHediff(DefDatabase<HediffDef>.GetNamed("PsychicAmplifier"))).level;
            // The first psylink starts at level 5 for commissars and 10 for psymasters. Other
            // kinds, Kimiri included, start at 1.
            Assert.Equal(5, Level("Kurin_Commissar"));
            Assert.Equal(10, Level("Kurin_Psymaster"));
            Assert.Equal(1, Level("Kurin_Colonist"));
            Assert.Equal(1, Level("Kimiri_Colonist"));
        }

        [Fact]
        public void PsylinkChangeLevelStillRunsForKurinKinds()
        {
            TestGame.NewGame();
            var commissar = TestGame.SpawnPawn("Kurin_Commissar", TestGame.NewMap(), new IntVec3(5, 0, 5));
            var psylink = (Hediff_Psylink)commissar.health.AddHediff(DefDatabase<HediffDef>.GetNamed("PsychicAmplifier"));
            // Raising a commissar's level by 1 from 5 gives 6, and severity follows the level.
            psylink.ChangeLevel(1);
            Assert.Equal(6, psylink.level);
            Assert.Equal(6f, psylink.Severity);
        }
    }
}
