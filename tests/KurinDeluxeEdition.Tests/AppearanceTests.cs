/*
 * Tests for the Kurin mod's appearance: the start-up def edits driven by ModSettings_Kurin, the
 * ear type CompKurin rolls, the animated and static body-part render nodes, and the apparel
 * graphics. Each test starts a fresh game with TestGame.NewGame, and most then spawn pawns on a
 * new map, render them and pick one drawn node out by its texture key. WithStartUpEdits reloads a
 * set of def files, applies settings, runs KurinHandler's static constructor body again, runs the
 * checks, and then restores the settings and defs in a finally block. The class is in the xUnit
 * "Game" collection, so its tests do not run in parallel with other tests in that collection,
 * which share the same game state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using AlienRace;
using HarmonyLib;
using KurinDeluxeEdition.Handlers;
using KurinDeluxeEdition.KurinApparel;
using KurinDeluxeEdition.KurinRender;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Start-up def edits, ear types, animated and static body parts, apparel looks.</summary>
    [Collection("Game")]
    public class AppearanceTests
    {
        /// <summary>
        /// Texture keys that Key and Part use to find nodes; for an animated node the key is the
        /// first texture of its first line, so the middle tail is found by its first wag frame.
        /// </summary>
        private const string TailMiddle = "Kurin/Tail/Middle/Wag_0", TailSide = "Kurin/Tail/Side/Wag", EarA = "Kurin/Ear/A/Twitch",
            EarB = "Kurin/Ear/B/Twitch", KimiriFluff = "Kimiri/Head/Fluff", LilinFluff = "Lilin/Wool/Fluff", LilinStatic = "Lilin/Wool/Static";

        /// <summary>
        /// Set after the first reverse patch so that the body is copied only once; later calls only
        /// run the copy.
        /// </summary>
        private static bool handlerCopied;

        /// <summary>A copy of KurinHandler's static constructor (the runtime runs a type's own one only once).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void KurinHandlerBody() { }

        private static void RunKurinHandler()
        {
            // The reverse patch gives KurinHandlerBody the code of KurinHandler's type
            // initializer, which lets the start-up edits run on demand.
            if (!handlerCopied) Harmony.ReversePatch(typeof(KurinHandler).TypeInitializer, new HarmonyMethod(typeof(AppearanceTests), nameof(KurinHandlerBody)));
            handlerCopied = true;
            // Runs on every call, after the caller has reset the defs and settings, so the edits
            // apply to unedited defs.
            KurinHandlerBody();
        }

        /// <summary>Runs the start-up def edits again with the given settings on freshly loaded races, render trees, apparel and
        /// pawn kinds, then puts the loaded defs and the settings back.</summary>
        internal static void WithStartUpEdits(bool on, Action<ModSettings_Kurin> configure, Action check)
        {
            var s = ModSettings_Kurin.Instance;
            // The five settings the edits read, saved as a tuple so that finally can restore them
            // in one assignment.
            var saved = (s.kurinhelmetHidesEars, s.kurinArmorHidesTails, s.disableMaleKurins, s.vanillaKurinEyes, s.animatedKurinBodyParts);
            var pack = Mod_Kurin.Instance.Content;
            // Parses the four def files again from the mod's Defs folder, so the edits start from
            // the defs as written rather than from ones already edited.
            var fresh = new[] { "Races.xml", "Lilin.xml", "Apparel.xml", "DefOf/PawnKindDefs.xml" }
                .SelectMany(f => DirectXmlLoader.DefsFromFile(Path.Combine(pack.RootDir, "Defs", f), pack)).ToList();
            // The defs registered now under the same type and defName, captured before they are
            // replaced so that finally can register them again.
            var old = fresh.Select(d => GenDefDatabase.GetDef(d.GetType(), d.defName)).ToList();
            try
            {
                // Order matters: register the fresh defs first, then resolve cross-references,
                // then each def's own references, so that the edits see linked defs.
                fresh.ForEach(GenDefDatabase.AddDef);
                DirectXmlLoader.ResolveAllCrossReferences();
                fresh.ForEach(d => d.ResolveReferences());
                (s.kurinhelmetHidesEars, s.kurinArmorHidesTails, s.disableMaleKurins, s.vanillaKurinEyes, s.animatedKurinBodyParts) = (on, on, on, on, on);
                configure?.Invoke(s);
                // Runs after configure so that the edits see the final settings and any defs that
                // configure removed.
                RunKurinHandler();
                check();
            }
            finally
            {
                (s.kurinhelmetHidesEars, s.kurinArmorHidesTails, s.disableMaleKurins, s.vanillaKurinEyes, s.animatedKurinBodyParts) = saved;
                // Puts the previously loaded defs back even if a check failed, so later tests see
                // the normal defs.
                old.ForEach(GenDefDatabase.AddDef);
            }
        }

        private static List<string> Tags(string def) => ThingDef.Named(def).apparel.tags;
        private static ThingDef_AlienRace Race(string def) => (ThingDef_AlienRace)ThingDef.Named(def);
        private static string[] Addons(string race) => Race(race).alienRace.generalSettings.alienPartGenerator.bodyAddons.Select(a => a.path).ToArray();
        /// <summary>
        /// Animated props are keyed by the first texture of their first animation line; all other
        /// props are keyed by texPath.
        /// </summary>
        private static string Key(PawnRenderNodeProperties p) => p is PawnRenderNodeProperties_Animated a ? a.animationData[0].texPaths[0] : p.texPath;
        /// <summary>
        /// Lists the child keys under the root child tagged with tag; it throws if the tree has no
        /// such child.
        /// </summary>
        private static string[] Parts(string tree, PawnRenderNodeTagDef tag) =>
            DefDatabase<PawnRenderTreeDef>.GetNamed(tree).root.children.Find(c => c.tagDef == tag).children.Select(Key).ToArray();

        /// <summary>
        /// Pawns default to female and 25 years; the age is written straight into biological ticks,
        /// so 15f gives 15 × TicksPerYear.
        /// </summary>
        private static Pawn Spawn(string kind, Map map, Gender gender = Gender.Female, float age = 25f, string bodyType = null)
        {
            var pawn = PawnGenerator.GeneratePawn(new PawnGenerationRequest(DefDatabase<PawnKindDef>.GetNamed(kind), Faction.OfPlayer, fixedGender: gender));
            pawn.ageTracker.ageBiologicalTicksInt = (long)(age * GenDate.TicksPerYear);
            if (bodyType != null) pawn.story.bodyType = DefDatabase<BodyTypeDef>.GetNamed(bodyType);
            return (Pawn)GenSpawn.Spawn(pawn, new IntVec3(10, 0, 10), map);
        }

        private static List<PawnRenderNodeDrawn> Draw(Pawn pawn, Rot4 facing)
        {
            // Rendering fills renderTree.drawn with what was drawn for this facing, and the list
            // is returned as is.
            pawn.Drawer.renderer.RenderPawnAt(pawn.DrawPos, facing);
            return pawn.Drawer.renderer.renderTree.drawn;
        }

        /// <summary>
        /// Defaults to facing east; SingleOrDefault gives null when the part is not drawn and
        /// throws if two drawn nodes share the key.
        /// </summary>
        private static PawnRenderNodeDrawn Part(Pawn pawn, string key, Rot4? facing = null) => Draw(pawn, facing ?? Rot4.East).SingleOrDefault(d => Key(d.node.Props) == key);

        /// <summary>
        /// Passes when the Euclidean distance is below 1e-4; the message prints each component.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected.x},{expected.y},{expected.z} got {actual.x},{actual.y},{actual.z}");

        /// <summary>
        /// Compares the summed absolute differences of the four channels against 1e-4.
        /// </summary>
        private static void Near(Color expected, Color actual) =>
            Assert.True(Math.Abs(expected.r - actual.r) + Math.Abs(expected.g - actual.g) + Math.Abs(expected.b - actual.b) + Math.Abs(expected.a - actual.a) < 1e-4f, $"expected {expected} got {actual}");

        /// <summary>
        /// Normalises the yaw to [0, 360): an angle of -10 becomes (-10 + 720) % 360 = 350.
        /// </summary>
        private static float Angle(Quaternion q) => (q.eulerAngles.y + 720f) % 360f;

        /// <summary>
        /// With every setting on, helmets and armor get the tactical tags, males are disabled,
        /// vanilla eyes are used and the animated parts replace the static ones; with every setting
        /// off, the defs keep their file contents.
        /// </summary>
        [Fact]
        public void StartUpDefEditsFollowTheSettings()
        {
            TestGame.NewGame();
            WithStartUpEdits(true, null, () =>
            {
                Assert.Contains("KurinTacticalArmorHelmet", Tags("Kurin_Overhead_Military_Helmet"));
                Assert.Contains("KurinTacticalArmorHelmet", Tags("Kurin_Overhead_Tactical_Helmet"));
                Assert.DoesNotContain("KurinTacticalArmorHelmet", Tags("Kurin_Apparel_Shirt"));
                Assert.Equal(new[] { "KurinArmorSuit", "KurinTacticalArmor" }, Tags("Kurin_Apparel_TacticalArmor"));
                Assert.Equal(0f, Race("Kurin").alienRace.generalSettings.maleGenderProbability);
                Assert.Equal(new[] { "Kurin/Eye/Vanilla/LA", "Kurin/Eye/Vanilla/RA" }, Addons("Kurin"));
                Assert.Equal(new[] { "Kurin/Eye/Vanilla/LA", "Kurin/Eye/Vanilla/RA" }, Addons("Kimiri"));
                Assert.Equal(new[] { TailMiddle, TailSide }, Parts("Kurin_RenderTree", PawnRenderNodeTagDefOf.Body));
                Assert.Equal(new[] { EarA, EarB, KimiriFluff }, Parts("Kurin_RenderTree", PawnRenderNodeTagDefOf.Head));
                Assert.Equal(new[] { LilinFluff }, Parts("Lilin_RenderTree", PawnRenderNodeTagDefOf.Body));
            });
            WithStartUpEdits(false, null, () =>
            {
                Assert.Empty(Tags("Kurin_Overhead_Military_Helmet"));
                Assert.Equal(new[] { "KurinArmorSuit" }, Tags("Kurin_Apparel_TacticalArmor"));
                Assert.Equal(0.5f, Race("Kurin").alienRace.generalSettings.maleGenderProbability);
                Assert.Equal(new[] { "Kurin/Eye/LA", "Kurin/Eye/RA", "Kurin/Tail/A/Texture", "Kurin/Ear/LA", "Kurin/Ear/RA" }, Addons("Kurin"));
                Assert.Equal(new[] { "Kurin/Eye/LA", "Kurin/Eye/RA" }, Addons("Kimiri"));
                Assert.Empty(Parts("Kurin_RenderTree", PawnRenderNodeTagDefOf.Body));
                Assert.Equal(new[] { KimiriFluff }, Parts("Kurin_RenderTree", PawnRenderNodeTagDefOf.Head));
                Assert.Equal(new[] { LilinStatic }, Parts("Lilin_RenderTree", PawnRenderNodeTagDefOf.Body));
            });
            // Neither run may log an error.
            Assert.Empty(Log.errors);
        }

        /// <summary>
        /// Covers two cases: with Facial Animation active, Kimiri loses its eye addons and a
        /// message is logged; and when one step fails, its error is logged while the later steps
        /// still run.
        /// </summary>
        [Fact]
        public void StartUpEditsLeaveEyesToFacialAnimationAndLogAFailedStepWithoutStoppingTheOthers()
        {
            TestGame.NewGame();
            try
            {
                // Activating the mod inside configure makes the edits take the Facial Animation
                // branch; the outer finally deactivates it again even if a check fails.
                WithStartUpEdits(true, s => ModsConfig.SetActive("Nals.FacialAnimation", "[NL] Facial Animation - WIP", true), () =>
                {
                    Assert.Empty(Addons("Kimiri"));
                    Assert.Contains("[KurinDeluxeEdition] giving Facial Animation mod's eyes to kurins", Log.messages);
                });
            }
            finally { ModsConfig.SetActive("Nals.FacialAnimation", "[NL] Facial Animation - WIP", false); }

            WithStartUpEdits(true, s =>
            {
                s.animatedKurinBodyParts = false;
                // Removing the Kurin render tree makes the animated-parts step fail, because it
                // needs that tree.
                DefDatabase<PawnRenderTreeDef>.AllDefsListForReading.RemoveAll(d => d.defName == "Kurin_RenderTree");
            }, () =>
            {
                Assert.Contains(Log.errors, e => e.StartsWith("Something went wrong during giving animated body parts to kurins"));
                // The Lilin tree and the Kimiri vanilla eyes show that the steps after the failed
                // one were still applied.
                Assert.Equal(new[] { LilinFluff, LilinStatic }, Parts("Lilin_RenderTree", PawnRenderNodeTagDefOf.Body));
                Assert.Equal(new[] { "Kurin/Eye/Vanilla/LA", "Kurin/Eye/Vanilla/RA" }, Addons("Kimiri"));
            });
        }

        /// <summary>
        /// The roll happens once at spawn, survives a save and load, and the dev gizmo flips it,
        /// which changes which ear node is drawn.
        /// </summary>
        [Fact]
        public void KurinRollsAnEarTypeOnceKeepsItThroughSaveAndTheDevGizmoFlipsIt()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kurin = Spawn("Kurin_Colonist", map);
            var comp = kurin.GetComp<CompKurin>();
            Assert.True(comp.earInitialized);
            var rolled = comp.earTypeA;
            // Exactly one of the two ear parts is drawn, the one that matches earTypeA.
            Assert.Equal(rolled, Part(kurin, EarA) != null);
            Assert.Equal(!rolled, Part(kurin, EarB) != null);

            var loaded = TestGame.SaveAndLoad(kurin);
            // Spawning with respawningAfterLoad must not roll a new ear type over the loaded one.
            GenSpawn.Spawn(loaded, new IntVec3(12, 0, 12), map, Rot4.South, respawningAfterLoad: true);
            Assert.True(loaded.GetComp<CompKurin>().earInitialized);
            Assert.Equal(rolled, loaded.GetComp<CompKurin>().earTypeA);

            // The gizmo appears only while dev gizmos are shown; finally turns them off again so
            // other tests do not see it.
            Assert.DoesNotContain(kurin.GetGizmos().OfType<Command_Action>(), g => g.defaultLabel == "DEBUG: Change ear type");
            DebugSettings.ShowDevGizmos = true;
            try { kurin.GetGizmos().OfType<Command_Action>().Single(g => g.defaultLabel == "DEBUG: Change ear type").ProcessInput(Event.current); }
            finally { DebugSettings.ShowDevGizmos = false; }
            Assert.Equal(!rolled, comp.earTypeA);
            Assert.Equal(!rolled, Part(kurin, EarA) != null);
            Assert.Equal(rolled, Part(kurin, EarB) != null);

            // Twenty new pawns should give both values; this relies on the roll being random, so
            // it could fail by chance.
            var rolls = Enumerable.Range(0, 20).Select(_ => Spawn("Kurin_Colonist", map).GetComp<CompKurin>().earTypeA).ToList();
            Assert.Contains(true, rolls);
            Assert.Contains(false, rolls);
        }

        /// <summary>
        /// A job driver whose single toil marks the pawn asleep and never ends, so the pawn stays
        /// asleep until the job is ended.
        /// </summary>
        private class JobDriver_TestSleep : JobDriver
        {
            public override bool TryMakePreToilReservations(bool errorOnFailed) => true;
            protected override IEnumerable<Toil> MakeNewToils()
            {
                yield return new Toil { initAction = () => asleep = true, defaultCompleteMode = ToilCompleteMode.Never };
            }
        }

        /// <summary>
        /// A fixed pain offset of 0.6, used to put a pawn in pain.
        /// </summary>
        private class Hediff_TestPain : HediffWithComps
        {
            public override float PainOffset => 0.6f;
        }

        /// <summary>
        /// The job, mental state and hediff defs are built inline with only a defName and a class,
        /// so no def files are needed.
        /// </summary>
        private static void Sleep(Pawn pawn) => pawn.jobs.StartJob(JobMaker.MakeJob(new JobDef { defName = "Test_Sleep", driverClass = typeof(JobDriver_TestSleep) }));
        private static void Rage(Pawn pawn) => pawn.mindState.mentalStateHandler.TryStartMentalState(new MentalStateDef { defName = "Test_Berserk" });
        private static void Hurt(Pawn pawn) => pawn.health.AddHediff(new HediffDef { defName = "Test_Pain", hediffClass = typeof(Hediff_TestPain) });

        /// <summary>Lets the playing line end, then draws: the node picks its next line.</summary>
        private static PawnRenderNodeDrawn NextLine(Pawn pawn, string key)
        {
            // Ticks the current line's full length so that it finishes, then draws again, which
            // lets the node pick a line for the pawn's current state.
            TestGame.Tick(((PawnRenderNode_Animated)Part(pawn, key).node).animationLength);
            return Part(pawn, key);
        }

        private static int LineOf(PawnRenderNodeDrawn drawn) => ((PawnRenderNode_Animated)drawn.node).CurrentLine.animationLineIndex;

        [Fact]
        public void AnimatedTailPlaysTheLineForThePawnsStateAndTakesItsFramesDrawData()
        {
            TestGame.NewGame();
            var kurin = Spawn("Kurin_Colonist", TestGame.NewMap(), bodyType: "Thin");
            kurin.needs.mood.CurLevel = 0.6f;

            var tail = Part(kurin, TailMiddle);
            Assert.Equal(0, LineOf(tail));
            Assert.Equal("Kurin/Tail/Middle/Wag_0", tail.graphic.path);
            Near(new Vector3(0.18f, 0f, 0.09f), tail.offset);
            Near(new Vector3(0f, 0f, 0.3f), tail.pivot);
            Assert.Equal(80f, Angle(tail.rotation), 3);
            Near(Vector3.one * 0.99f, tail.scale);
            TestGame.Tick(30);
            Assert.Equal("Kurin/Tail/Middle/Wag_1", Part(kurin, TailMiddle).graphic.path);

            Sleep(kurin);
            tail = NextLine(kurin, TailMiddle);
            Assert.Equal(1, LineOf(tail));
            Assert.Equal("Kurin/Tail/Middle/Sleep", tail.graphic.path);
            Near(new Vector3(0f, 0f, -0.09f), tail.offset);

            kurin.jobs.EndCurrentJob(JobCondition.InterruptForced);
            kurin.needs.mood.CurLevel = 0.2f;
            tail = NextLine(kurin, TailMiddle);
            Assert.Equal(2, LineOf(tail));
            Near(Vector3.one * 0.81f, tail.scale);

            Rage(kurin);
            tail = NextLine(kurin, TailMiddle);
            Assert.Equal(3, LineOf(tail));
            Assert.Equal(90f + 25f, Angle(tail.rotation), 3);

            kurin.mindState.mentalStateHandler.ClearMentalStateDirect();
            Hurt(kurin);
            Assert.Equal(3, LineOf(NextLine(kurin, TailMiddle)));
        }

        [Fact]
        public void SleepWinsOverRageAndPainAndLinesThePropsDoNotAllowAreNotPicked()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kurin = Spawn("Kurin_Colonist", map);
            kurin.needs.mood.CurLevel = 0.1f;
            Rage(kurin);
            Hurt(kurin);
            Sleep(kurin);
            // Sleep starts before the first draw, so the first line picked is already the sleep
            // line and NextLine is not needed.
            Assert.Equal(1, LineOf(Part(kurin, TailMiddle)));

            var lilin = Spawn("Lilin", map);
            Rage(lilin);
            Assert.Equal(0, LineOf(Part(lilin, LilinFluff)));
            Sleep(lilin);
            Assert.Equal(1, LineOf(NextLine(lilin, LilinFluff)));
        }

        /// <summary>
        /// Parts are hidden by race (the Kimiri fluff), by a one-tailed childhood backstory (the
        /// side tail), by tactical armor (the middle tail) and by a military helmet (the ear).
        /// </summary>
        [Fact]
        public void SubworkersHidePartsByRaceBackstoryAndTacticalGear()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kurin = Spawn("Kurin_Colonist", map);
            var kimiri = Spawn("Kimiri_Colonist", map);
            Assert.Null(Part(kurin, KimiriFluff));
            Assert.NotNull(Part(kimiri, KimiriFluff));

            Assert.NotNull(Part(kurin, TailSide));
            kurin.story.Childhood = KurinDefOf.Kurin_BackstoryChild_OneTailed;
            Assert.Null(Part(kurin, TailSide));
            Assert.NotNull(Part(kurin, TailMiddle));

            kurin.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDef.Named("Kurin_Apparel_TacticalArmor")));
            Assert.Null(Part(kurin, TailMiddle));
            // The ear to check depends on the random roll, so it is read from the comp.
            var ear = kurin.GetComp<CompKurin>().earTypeA ? EarA : EarB;
            Assert.NotNull(Part(kurin, ear));
            kurin.apparel.Wear((Apparel)ThingMaker.MakeThing(ThingDef.Named("Kurin_Overhead_Military_Helmet")));
            Assert.Null(Part(kurin, ear));
        }

        /// <summary>
        /// The Kimiri fluff moves only for a teenage male and mirrors between east and west; the
        /// hulk tail turns with facing and is scaled by 1.32; a half-year-old Lilin has its fluff
        /// halved and raised.
        /// </summary>
        [Fact]
        public void SubworkersMoveTurnAndScalePartsByAgeFacingAndBody()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var teenBoy = Spawn("Kimiri_Colonist", map, Gender.Male, 15f);
            Near(new Vector3(-0.09f, 0f, -0.149f), Part(teenBoy, KimiriFluff, Rot4.East).offset);
            Near(new Vector3(0.09f, 0f, -0.149f), Part(teenBoy, KimiriFluff, Rot4.West).offset);
            Near(new Vector3(0f, 0f, -0.149f), Part(teenBoy, KimiriFluff, Rot4.South).offset);
            Near(Vector3.zero, Part(Spawn("Kimiri_Colonist", map, Gender.Female, 15f), KimiriFluff).offset);
            Near(Vector3.zero, Part(Spawn("Kimiri_Colonist", map, Gender.Male, 25f), KimiriFluff).offset);

            var hulk = Spawn("Kurin_Colonist", map, bodyType: "Hulk");
            Assert.Equal(10f, Angle(Part(hulk, TailMiddle, Rot4.North).rotation), 3);
            Assert.Equal(190f, Angle(Part(hulk, TailMiddle, Rot4.South).rotation), 3);
            Assert.Equal(280f, Angle(Part(hulk, TailMiddle, Rot4.West).rotation), 3);
            Near(Vector3.one * 1.32f, Part(hulk, TailMiddle).scale);

            var lamb = Spawn("Lilin", map, age: 0.5f);
            Near(Vector3.one * 0.5f, Part(lamb, LilinFluff).scale);
            Near(new Vector3(0f, 0f, 0.1f), Part(lamb, LilinFluff).offset);
            Near(Vector3.one, Part(Spawn("Lilin", map), LilinFluff).scale);
        }

        /// <summary>
        /// With animated parts off, the Lilin wool falls back to the static node, and its two
        /// colours come from the pawn kind; plain Lilin gets the default grey.
        /// </summary>
        [Fact]
        public void LilinStaticPartsAreTintedWithTheKindsColours()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            WithStartUpEdits(true, s => s.animatedKurinBodyParts = false, () =>
            {
                var lilin = Spawn("Lilin_PinkBrown", map);
                Assert.Null(Part(lilin, LilinFluff));
                var wool = Part(lilin, LilinStatic);
                Assert.IsType<PawnRenderNode_LilinBodyPart>(wool.node);
                Assert.Equal(LilinStatic, wool.graphic.path);
                Near(new Color(0.72f, 0.56f, 0.56f, 0.8f), wool.graphic.color);
                Near(new Color(0.4f, 0.24f, 0.16f, 0.8f), wool.graphic.colorTwo);
                Near(new Color(0.8f, 0.8f, 0.8f, 0.8f), Part(Spawn("Lilin", map), LilinStatic).graphic.color);
            });
        }

        /// <summary>
        /// Wears a new apparel item, optionally after setting its comp path, and returns the
        /// graphic for the wearer's body type; it asserts that a graphic was found.
        /// </summary>
        private static Graphic Look(Pawn wearer, string apparelDef, string compPath = null)
        {
            var apparel = (Apparel)ThingMaker.MakeThing(ThingDef.Named(apparelDef));
            if (compPath != null) apparel.GetComp<CompKurinApparel>().path = compPath;
            wearer.apparel.Wear(apparel);
            Assert.True(ApparelGraphicRecordGetter.TryGetGraphicApparel(apparel, wearer.story.bodyType, out var rec));
            return rec.graphic;
        }

        /// <summary>
        /// Kurin apparel graphics take the wearer's body type and the comp path or a random
        /// variant; teenagers get the gender-specific teen replacements.
        /// </summary>
        [Fact]
        public void ApparelIsDrawnFromTheKurinLookOrTheTeenReplacement()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kurin = Spawn("Kurin_Colonist", map, bodyType: "Thin");
            var dress = Look(kurin, "Kurin_Apparel_Dress");
            Assert.Contains(dress.path, new[] { "Kurin/Apparel/Dress/Red_Thin", "Kurin/Apparel/Dress/Blue_Thin" });
            Assert.Equal("CutoutComplex", dress.shader.name);
            var shirt = Look(kurin, "Kurin_Apparel_Shirt", "Kurin/Apparel/Shirt/Striped");
            Assert.Equal("Kurin/Apparel/Shirt/Striped_Thin", shirt.path);
            Assert.Equal("Cutout", shirt.shader.name);
            Assert.Equal("Kurin/Apparel/Shirt/Shirt_Thin", Look(kurin, "Kurin_Apparel_Shirt").path);
            Assert.Equal("Kurin/Apparel/Cap/Striped", Look(kurin, "Kurin_Apparel_Cap", "Kurin/Apparel/Cap/Striped").path);

            var teenBoy = Spawn("Kurin_Colonist", map, Gender.Male, 15f);
            Assert.Equal("Kurin/Apparel/Casual/Casual_MaleKurinTeenReplaced_Male", Look(teenBoy, "Kurin_Apparel_CasualWear").path);
            var teenGirl = Spawn("Kimiri_Colonist", map, Gender.Female, 15f);
            Assert.Equal("Kurin/Apparel/Casual/Casual_FemaleKurinTeenReplaced_Female", Look(teenGirl, "Kurin_Apparel_CasualWear").path);
        }

        /// <summary>
        /// A placeholder path is used unchanged, an adult female gets the plain casual look, and a
        /// hulk Kimiri boy gets the male shirt but the hulk casual wear.
        /// </summary>
        [Fact]
        public void ApparelLookRules_PlaceholderHulkKimiriAndWhoIsNotReplaced()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var kurin = Spawn("Kurin_Colonist", map);
            Assert.Equal(BaseContent.PlaceholderImagePath, Look(kurin, "Kurin_Apparel_Shirt", BaseContent.PlaceholderImagePath).path);
            Assert.Equal("Kurin/Apparel/Casual/Casual_Female", Look(kurin, "Kurin_Apparel_CasualWear").path);

            var kimiriBoy = Spawn("Kimiri_Colonist", map, Gender.Male, 15f, "Hulk");
            Assert.Equal("Kurin/Apparel/Shirt/Shirt_Male", Look(kimiriBoy, "Kurin_Apparel_Shirt").path);
            Assert.Equal("Kurin/Apparel/Casual/Casual_Hulk", Look(kimiriBoy, "Kurin_Apparel_CasualWear").path);
        }
    }
}
