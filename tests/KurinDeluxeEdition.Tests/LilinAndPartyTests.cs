/*
 * Covers the Lilin animals, the party ritual, posters, two precept workers and the ship head, each
 * driven through the game's own entry points. These entry points are the shearing work giver and
 * job, ButcherProducts, a LordJob_Ritual, the poster gizmo and window, the precept workers and the
 * place worker. StartParty and PoweredLoudspeaker build the shared setup. The facts mostly assert
 * on recorded side effects such as SoundStarter.sustainers, Widgets.drawn, GUI.drawnTextures and
 * Find.WindowStack.
 */
using System.Linq;
using HarmonyLib;
using KurinDeluxeEdition.Lilin;
using KurinDeluxeEdition.Poster;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Lilin shearing and leather, the party, posters, precept workers and the ship head.</summary>
    [Collection("Game")]
    public class LilinAndPartyTests
    {
        /// <summary>
        /// These are the Lilin pawn kinds the butchering test walks through; every one must give
        /// the same leather.
        /// </summary>
        private static readonly string[] LilinKinds = { "Lilin", "Lilin_PaleBrown", "Lilin_DesertSand", "Lilin_PinkBrown", "Lilin_DarkGrey", "Lilin_LightGrey" };

        /// <summary>
        /// The shearing work giver is looked up on each access, from the Handling work type by its
        /// Kurin_ShearLilin name.
        /// </summary>
        private static WorkGiver_Scanner ShearGiver => TestGame.WorkGiver("Handling", "Kurin_ShearLilin");

        /// <summary>
        /// Sums stack counts, so several partial stacks count as one total.
        /// </summary>
        private static int CountOf(Map map, string def) => map.listerThings.ThingsOfDef(ThingDef.Named(def)).Sum(t => t.stackCount);

        /// <summary>A party (the part's ritual behaviour) at the target with the given guests.</summary>
        private static LordJob_Ritual StartParty(Map map, Thing target, int durationTicks, params Pawn[] guests)
        {
            // The ritual gets only a target, the Kurin_Party behaviour and a duration. With an
            // empty guests array the lord starts without pawns, which the stage-failure test
            // relies on.
            var ritual = new LordJob_Ritual(target, DefDatabase<RitualBehaviorDef>.GetNamed("Kurin_Party"), durationTicks);
            LordMaker.MakeNewLord(Faction.OfPlayer, ritual, map, guests);
            return ritual;
        }

        private static Thing PoweredLoudspeaker(Map map, IntVec3 cell)
        {
            var speaker = TestGame.Spawn("Kurin_Party_Loudspeaker", map, cell);
            // The battery sits one cell east of the speaker and is set to full charge; the tests
            // expect the speaker to count as powered with it there.
            TestGame.Spawn("Battery", map, cell + IntVec3.East).TryGetComp<CompPowerBattery>().SetStoredEnergyPct(1f);
            return speaker;
        }

        [Fact]
        public void ShearerGathersWoolFromAFullLilin()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shearer = TestGame.SpawnPawn("Colonist", map, new IntVec3(10, 0, 10));
            var lilin = TestGame.SpawnPawn("Lilin_PaleBrown", map, new IntVec3(14, 0, 10));
            var comp = lilin.TryGetComp<CompLilinShearable>();
            // Setting fullness to 1 makes the Lilin ready at once instead of waiting out its
            // growth.
            comp.fullness = 1f;
            Assert.Contains("WoolGrowth: 100%", lilin.GetInspectString());

            // With one full Lilin on the map, the giver must pick it as the job's target A.
            var job = ShearGiver.TryGiveJob(shearer);
            Assert.Equal(KurinDefOf.ShearLilin, job.def);
            Assert.Same(lilin, job.targetA.Thing);
            shearer.jobs.StartJob(job);
            // As soon as the shearer's job starts, the Lilin is put into Wait_MaintainPosture so
            // that it holds still.
            Assert.Equal(JobDefOf.Wait_MaintainPosture, lilin.CurJobDef);

            // Shearing takes exactly 1700 ticks. After 1699 ticks no wool exists yet, and the
            // 1700th tick ends both jobs, empties the fleece and drops the yield.
            TestGame.Tick(1699);
            Assert.Equal(0, CountOf(map, "Lilin_Wool"));
            TestGame.Tick(1);
            Assert.Null(shearer.CurJob);
            Assert.Equal(JobCondition.Succeeded, shearer.jobs.lastJobCondition);
            Assert.Null(lilin.CurJob);
            Assert.True(comp.fullness < 0.001f);
            // At full fleece the expected drop is 100 Lilin_Wool plus 50 of the creamy add-on,
            // half the wool count.
            Assert.Equal(100, CountOf(map, "Lilin_Wool"));
            Assert.Equal(50, CountOf(map, "Lilin_Wool_CreamyAddon"));
            // Every wool stack must lie within three cells of the shearer, so the yield drops
            // where the shearer stands.
            Assert.All(map.listerThings.AllThings.Where(t => t.def.defName.StartsWith("Lilin_Wool")), w => Assert.True(w.Position.DistanceTo(shearer.Position) < 3f));
            // The shearer must also gain some Animals experience.
            Assert.True(shearer.skills.GetSkill(SkillDefOf.Animals).xpSinceLastLevel > 0f);
        }

        [Fact]
        public void ShearingOffersOnlyFullAvailableLilinsAndWastesOnAFailedYield()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var shearer = TestGame.SpawnPawn("Colonist", map, new IntVec3(10, 0, 10));
            var lilin = TestGame.SpawnPawn("Lilin", map, new IntVec3(14, 0, 10));
            var comp = lilin.TryGetComp<CompLilinShearable>();

            // After 6000 ticks the inspect string reads 1%, and a Lilin short of full is not
            // offered for shearing.
            TestGame.Tick(6000);
            Assert.Contains("WoolGrowth: 1%", lilin.GetInspectString());
            Assert.Null(ShearGiver.TryGiveJob(shearer));

            comp.fullness = 1f;
            // A full Lilin that is downed, or reserved by another pawn, is refused. The
            // reservation is released afterwards so the later job can take this Lilin.
            lilin.health.Downed = true;
            Assert.Null(ShearGiver.TryGiveJob(shearer));
            lilin.health.Downed = false;
            var other = TestGame.SpawnPawn("Colonist", map, new IntVec3(20, 0, 10));
            other.Reserve(lilin, null);
            Assert.Null(ShearGiver.TryGiveJob(shearer));
            map.reservationManager.ReleaseAllClaimedBy(other);

            var wild = TestGame.SpawnPawn("Lilin", map, new IntVec3(30, 0, 30));
            // A full Lilin with no faction shows an empty inspect string and is no valid target.
            wild.SetFaction(null);
            wild.TryGetComp<CompLilinShearable>().fullness = 1f;
            Assert.Equal("", wild.GetInspectString());
            Assert.False(ShearGiver.HasJobOnThing(shearer, wild));

            // This offset pushes AnimalGatherYield to -1 so the yield roll fails. It is removed in
            // finally because StatWorker.offsets is static and later tests would otherwise see it.
            System.Func<Thing, StatDef, float> noYield = (t, s) => s == StatDefOf.AnimalGatherYield ? -1f : 0f;
            StatWorker.offsets.Add(noYield);
            try
            {
                shearer.jobs.StartJob(ShearGiver.TryGiveJob(shearer));
                TestGame.Tick(1700);
            }
            finally { StatWorker.offsets.Remove(noYield); }
            // A failed yield still ends the job as Succeeded and still empties the fleece, but it
            // drops no wool.
            Assert.Equal(JobCondition.Succeeded, shearer.jobs.lastJobCondition);
            Assert.Equal(0, CountOf(map, "Lilin_Wool"));
            Assert.True(comp.fullness < 0.001f);
        }

        [Fact]
        public void ButcheringAnyLilinGivesLilinLeatherInPlaceOfFoxLeather()
        {
            TestGame.NewGame();
            foreach (var kind in LilinKinds)
            {
                var lilin = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed(kind));
                // Each kind must give a single Lilin_Leather product; at efficiency 0.5 that
                // product is a stack of 15.
                var product = Assert.Single(lilin.ButcherProducts(null, 0.5f));
                Assert.Equal("Lilin_Leather", product.def.defName);
                Assert.Equal(15, product.stackCount);
            }

            // The fennec fox is the control case: at efficiency 1 it gives 20 of its own
            // Leather_Fox, so the leather swap must not reach other animals.
            var fox = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed("Fox_Fennec"));
            var foxLeather = Assert.Single(fox.ButcherProducts(null, 1f));
            Assert.Equal("Leather_Fox", foxLeather.def.defName);
            Assert.Equal(20, foxLeather.stackCount);

            // Setting butcherLeatherDef on the DarkGrey kind's extension must switch the product
            // to that def. At efficiency 1 the test expects 30, twice the 15 seen at 0.5. The
            // field is reset to null in finally because defs are shared by every test.
            var extension = KurinDefOf.Lilin_DarkGrey.GetModExtension<DefModExtension_LilinPawnkind>();
            extension.butcherLeatherDef = ThingDef.Named("Lilin_Wool");
            try
            {
                var product = Assert.Single(PawnGenerator.GeneratePawn(KurinDefOf.Lilin_DarkGrey).ButcherProducts(null, 1f));
                Assert.Equal("Lilin_Wool", product.def.defName);
                Assert.Equal(30, product.stackCount);
            }
            finally { extension.butcherLeatherDef = null; }
        }

        [Fact]
        public void PartyAtTheBallPlaysItsSustainerUntilCleanup()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap(30);
            var ball = TestGame.Spawn("Kurin_Party_Ball", map, new IntVec3(10, 0, 10));
            PoweredLoudspeaker(map, new IntVec3(12, 0, 10));
            var guest = TestGame.SpawnPawn("Colonist", map, new IntVec3(11, 0, 11));
            var ritual = StartParty(map, ball, 300, guest);

            // The sustainer starts on tick 100 of the party: none exists after 99 ticks and
            // exactly one after the next tick.
            TestGame.Tick(99);
            Assert.Empty(SoundStarter.sustainers);
            TestGame.Tick(1);
            var sustainer = Assert.Single(SoundStarter.sustainers);
            Assert.Equal("Kurin_Sound_PartySustainer", sustainer.def.defName);
            // The behaviour's SoundPlaying must refer to that very sustainer.
            Assert.Same(sustainer, ritual.behavior.SoundPlaying);

            // The party is 300 ticks long, so 200 more ticks finish it without failure. The lord
            // is gone and SoundPlaying is cleared at once, but the sustainer is reported ended
            // only one tick later.
            TestGame.Tick(200);
            Assert.Empty(map.lordManager.lords);
            Assert.False(ritual.failed);
            Assert.Null(ritual.behavior.SoundPlaying);
            TestGame.Tick(1);
            Assert.True(sustainer.Ended);
            Assert.Empty(SoundStarter.sustainers);
        }

        [Fact]
        public void PartyIsSilentWithoutTheBallOrAGuestInTheArea()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap(30);
            var ball = TestGame.Spawn("Kurin_Party_Ball", map, new IntVec3(10, 0, 10));
            PoweredLoudspeaker(map, new IntVec3(12, 0, 10));
            // Two parties that should stay silent are set up. The first has its only guest at
            // (25,25), far from the ball. The second targets a poster instead of the ball, with
            // its guest right next to it.
            StartParty(map, ball, 1000, TestGame.SpawnPawn("Colonist", map, new IntVec3(25, 0, 25)));
            var poster = TestGame.Spawn("Kurin_Poster_A", map, new IntVec3(3, 0, 3));
            StartParty(map, poster, 1000, TestGame.SpawnPawn("Colonist", map, new IntVec3(4, 0, 3)));
            TestGame.Tick(200);
            // Both lords still exist after 200 ticks, so the silence does not come from the
            // parties having ended.
            Assert.Equal(2, map.lordManager.lords.Count);
            Assert.Empty(SoundStarter.sustainers);
        }

        [Fact]
        public void PartyStageFailsWithoutAPoweredLoudspeakerInTheBallsRoom()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap(30);
            var ball = TestGame.Spawn("Kurin_Party_Ball", map, new IntVec3(10, 0, 10));
            // Each call starts a party with no guests and ticks once so the stage check runs. It
            // then clears all lords so the next call starts clean, and returns whether the ritual
            // failed.
            bool FailsAfterATick()
            {
                var ritual = StartParty(map, ball, 1000);
                TestGame.Tick(1);
                map.lordManager.lords.Clear();
                return ritual.failed;
            }

            // With only the ball and no loudspeaker at all, the stage fails.
            Assert.True(FailsAfterATick());
            // A loudspeaker without power is not enough, so the stage still fails.
            var unpowered = TestGame.Spawn("Kurin_Party_Loudspeaker", map, new IntVec3(12, 0, 10));
            Assert.True(FailsAfterATick());
            unpowered.Destroy();
            // A powered speaker at (23,10), thirteen cells east of the ball at (10,10), still
            // fails.
            PoweredLoudspeaker(map, new IntVec3(23, 0, 10));
            Assert.True(FailsAfterATick());
            PoweredLoudspeaker(map, new IntVec3(16, 0, 10));
            // The walls trace a 6 by 5 ring from (14,8), so cells x 15 to 18 and z 9 to 11 are
            // enclosed. The speaker at (16,10) is thus walled off from the ball and the stage
            // still fails.
            foreach (var cell in new CellRect(14, 8, 6, 5).EdgeCells) TestGame.Spawn("Wall", map, cell);
            Assert.True(FailsAfterATick());
            // A powered speaker at (8,14), in the open space around the ball, lets the stage pass.
            // Destroying the ball afterwards makes it fail again.
            PoweredLoudspeaker(map, new IntVec3(8, 0, 14));
            Assert.False(FailsAfterATick());
            ball.Destroy();
            Assert.True(FailsAfterATick());
        }

        [Fact]
        public void PosterGizmoOpensItsArtWindowWhichClosesWithItsButton()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            foreach (var letter in new[] { "A", "B", "C", "D", "E" })
            {
                var poster = TestGame.Spawn("Kurin_Poster_" + letter, map, new IntVec3(10, 0, 10));
                // Each poster must offer exactly one gizmo, a Command_Action on the Misc4 hotkey.
                var command = (Command_Action)Assert.Single(poster.GetGizmos());
                Assert.Equal("KurinPosterShowArt", command.defaultLabel);
                Assert.Same(KeyBindingDefOf.Misc4, command.hotKey);
                command.ProcessInput(Event.current);
                var window = Assert.Single(Find.WindowStack.Windows);
                // Each letter opens its own window type, Window_KurinPoster plus that letter.
                Assert.Equal("Window_KurinPoster" + letter, window.GetType().Name);

                // The recorded widgets and textures are cleared so that only this window's drawing
                // is checked.
                Widgets.drawn.Clear();
                GUI.drawnTextures.Clear();
                window.DoWindowContents(new Rect(0f, 0f, 736f, 700f));
                Assert.Contains(Widgets.drawn, w => w.kind == "Label" && w.label == "KurinPosterNote");
                // The window draws exactly one texture, the art at Kurin/Posters/<letter>/Texture.
                Assert.Equal($"Kurin/Posters/{letter}/Texture", Assert.Single(GUI.drawnTextures).image.name);
                // A queued click on the Close button, followed by another draw, must remove the
                // window from the stack.
                Widgets.QueueClick("Close");
                window.DoWindowContents(new Rect(0f, 0f, 736f, 700f));
                Assert.Empty(Find.WindowStack.Windows);
                poster.Destroy();
            }

            // A CompKurinPoster attached by hand to a ship beam, not a poster, opens the A window.
            var other = (ThingWithComps)ThingMaker.MakeThing(ThingDef.Named("Kurin_Ship_Beam"));
            new CompKurinPoster { parent = other }.ShowReport();
            Assert.IsType<Window_KurinPosterA>(Assert.Single(Find.WindowStack.Windows));
        }

        [Fact]
        public void PreceptWorkersOfferSacredFoxesAndRelicsAndRefuseAnAnimalInUse()
        {
            TestGame.NewGame();
            var foxes = DefDatabase<PreceptDef>.GetNamed("Kurin_Precept_SacredFoxes").Worker;
            var relics = DefDatabase<PreceptDef>.GetNamed("Kurin_Precept_MeleeRelic").Worker;
            var lilin = ThingDef.Named("Lilin");
            var fennec = ThingDef.Named("Fox_Fennec");

            // The sacred-foxes worker must offer Lilin but not the fennec fox, and every candidate
            // it offers must have chance 1.
            var offered = foxes.ThingDefs.ToList();
            Assert.Contains(offered, c => c.def == lilin);
            Assert.DoesNotContain(offered, c => c.def == fennec);
            Assert.All(offered, c => Assert.Equal(1f, c.chance));
            var relicDefs = relics.ThingDefs.Select(c => c.def).ToList();
            // The relic worker's list must include the Kurin melee relic, and every candidate must
            // carry the Kurin_Relic weapon class.
            Assert.Contains(ThingDef.Named("Kurin_MeleeRelic"), relicDefs);
            Assert.All(relicDefs, d => Assert.Contains(KurinDefOf.Kurin_Relic, d.weaponClasses));

            var ideo = new Ideo();
            Assert.True(foxes.CanUse(lilin, ideo, null).Accepted);
            // Once the ideo holds an animal precept for Lilin, Lilin is refused while the fennec
            // stays allowed, so the refusal is per animal.
            ideo.precepts.Add(new Precept_Animal { ThingDef = lilin });
            Assert.False(foxes.CanUse(lilin, ideo, null).Accepted);
            Assert.True(foxes.CanUse(fennec, ideo, null).Accepted);
        }

        [Fact]
        public void ShipHeadIsPlacedOnlyWithAShipBeamBehindIt()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var head = ThingDef.Named("Kurin_Ship_Head");
            // The ship head must have exactly one place worker.
            var worker = Assert.Single(head.PlaceWorkers);
            TestGame.Spawn("Kurin_Ship_Beam", map, new IntVec3(10, 0, 10));
            TestGame.Spawn("Wall", map, new IntVec3(20, 0, 10));

            // With the beam at (10,10), a head at (10,11) facing north or at (11,10) facing east
            // has the beam directly behind it and is accepted. At (10,11) facing south, the cell
            // behind is (10,12), so placement is refused.
            Assert.True(worker.AllowsPlacing(head, new IntVec3(10, 0, 11), Rot4.North, map).Accepted);
            Assert.True(worker.AllowsPlacing(head, new IntVec3(11, 0, 10), Rot4.East, map).Accepted);
            var refused = worker.AllowsPlacing(head, new IntVec3(10, 0, 11), Rot4.South, map);
            Assert.False(refused.Accepted);
            Assert.Equal("MustPlaceHeadOnShipBeam", refused.Reason);
            // A wall behind the head gives the same refusal as an empty cell.
            Assert.Equal("MustPlaceHeadOnShipBeam", worker.AllowsPlacing(head, new IntVec3(20, 0, 11), Rot4.North, map).Reason);
            // At (5,0) facing north the cell behind is (5,-1), off the map; that refusal carries
            // no reason string.
            var outside = worker.AllowsPlacing(head, new IntVec3(5, 0, 0), Rot4.North, map);
            Assert.False(outside.Accepted);
            Assert.Null(outside.Reason);
        }
    }
}
