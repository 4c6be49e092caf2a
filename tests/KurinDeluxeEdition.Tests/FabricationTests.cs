/*
 * Drives fabrication buildings as a player would: each test starts a new game and map, spawns
 * buildings, picks recipes through gizmo clicks and float-menu options, has a colonist haul
 * ingredients through hauling work givers, and advances ticks to check stage, products, messages
 * and sounds. Click and OpenMenu find gizmos by their label, Haul runs one work-giver job to
 * completion, and Count totals stacks of a def on the map. Menus left open must be closed before
 * the next OpenMenu so the wrong window is not picked up.
 */
using System.IO;
using System.Linq;
using KurinDeluxeEdition.KurinFabrication;
using KurinDeluxeEdition.KurinFabrication.ChargingStation;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using KurinDeluxeEdition.KurinFabrication.FabricatorAdvanced;
using KurinDeluxeEdition.KurinFabrication.FabricatorMaterial;
using KurinDeluxeEdition.KurinFabrication.FoodApparatus;
using RimWorld;
using Verse;
using Verse.AI;
using Verse.Sound;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Fabricators, food apparatus, charging station, meat converter, body devourer and hopper.</summary>
    [Collection("Game")]
    public class FabricationTests
    {
        /// <summary>
        /// Main building cell; tests that spawn several buildings give each its own cell so none
        /// overlap.
        /// </summary>
        private static readonly IntVec3 At = new IntVec3(10, 0, 10);

        /// <summary>
        /// First throws when no Command carries the label, so a missing or renamed gizmo fails the
        /// test.
        /// </summary>
        private static void Click(Thing t, string label) =>
            t.GetGizmos().OfType<Command>().First(g => g.defaultLabel == label).ProcessInput(Event.current);

        private static FloatMenu OpenMenu(Thing t, string label)
        {
            Click(t, label);
            // The float menu opened by the click is fetched from the window stack; it is null if
            // the click opened none.
            return Find.WindowStack.WindowOfType<FloatMenu>();
        }

        private static Job JobFrom(string workGiver, Pawn pawn) =>
            TestGame.WorkGiver("Hauling", workGiver).TryGiveJob(pawn);

        private static void Haul(string workGiver, Pawn pawn)
        {
            var job = JobFrom(workGiver, pawn);
            Assert.NotNull(job);
            pawn.jobs.StartJob(job);
            // A null current job after StartJob means the whole haul finished inside that call,
            // which the tests rely on instead of ticking the pawn.
            Assert.Null(pawn.jobs.curJob);
        }

        /// <summary>
        /// Sums every stack, so split piles count as one total: 30 steel spawned less 10 hauled
        /// gives 20.
        /// </summary>
        private static int Count(Map map, string def) => map.listerThings.ThingsOfDef(ThingDef.Named(def)).Sum(t => t.stackCount);

        private static Corpse CorpseOf(string kind, Map map, IntVec3 cell)
        {
            // Killing a spawned pawn leaves its corpse on the pawn's cell, which lets the tests
            // put corpses straight into hoppers.
            var pawn = TestGame.SpawnPawn(kind, map, cell);
            pawn.Kill(null);
            return pawn.Corpse;
        }

        [Fact]
        public void AdvancedFabricatorPrintsThroughTheWholeCycle()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var fab = (Building_KurinFabricatorAdvanced)TestGame.Spawn("Kurin_Fabricator_Advanced", map, At);
            var menu = OpenMenu(fab, "KurinFabricatorChoose");
            // The second option is a locked recipe, listed but disabled, so only the first can be
            // chosen.
            Assert.Equal(new[] { "KurinFabricatorPrint component", "KurinFabricatorNeedResearch advanced component Advanced fabrication" },
                menu.options.Select(o => o.Label));
            Assert.True(menu.options[1].Disabled);
            menu.options[0].Chosen();
            Assert.Equal(PrintingStage.Filling, fab.printingStage);
            // Choosing the recipe moves the building to Filling and its inspect text asks for 10
            // steel.
            Assert.Contains("KurinFabricatorNeed 10 Steel", fab.GetInspectString());

            TestGame.Spawn("Steel", map, new IntVec3(20, 0, 20), stackCount: 30);
            Haul("Kurin_FillFabricatorAdvanced", TestGame.SpawnPawn("Colonist", map, new IntVec3(5, 0, 5)));
            Assert.Equal(10, fab.ingredients.TotalStackCountOfDef(ThingDef.Named("Steel")));
            Assert.Equal(20, Count(map, "Steel"));

            // After 750 ticks the filled fabricator is Working at full power and halfway done.
            TestGame.Tick(750);
            Assert.Equal(PrintingStage.Working, fab.printingStage);
            var inspect = fab.GetInspectString();
            Assert.Contains("KurinFabricatorPowerStatus 100%", inspect);
            Assert.Contains("KurinFabricatorStatus KurinFabricatorStatusEnum2", inspect);
            Assert.Contains("KurinFabricatorStatusProgress 50%", inspect);
            Click(fab, "KurinFabricatorInfoCard component");
            Assert.Same(fab.thingPrinted, Find.WindowStack.WindowOfType<Dialog_InfoCard>().thing);

            fab.compPowerTrader.PowerOn = false;
            TestGame.Tick(1000);
            // The tick count is still 500 after 1000 unpowered ticks, so printing does not advance
            // without power.
            Assert.Equal(500, fab.printingTicksLeft);
            fab.compPowerTrader.PowerOn = true;
            // Once power is back, 1000 ticks are more than the 500 that remain.
            TestGame.Tick(1000);

            Assert.Equal(PrintingStage.Idle, fab.printingStage);
            var product = map.listerThings.ThingsOfDef(ThingDef.Named("ComponentIndustrial")).Single();
            Assert.Equal(2, product.stackCount);
            // The two components drop on the interaction cell, and the ingredient container is
            // emptied.
            Assert.Equal(fab.InteractionCell, product.Position);
            Assert.Equal(0, fab.ingredients.Count);
            // Single requires exactly one message: the finished print posts one and nothing else
            // does.
            var message = Messages.received.Single();
            Assert.Equal("KurinFabricatorThingPrinted component", message.text);
            Assert.Same(KurinDefOf.Kurin_FabricatorThingPrinted, message.def);
        }

        [Fact]
        public void StoppingWhileFillingOrWorkingGivesTheIngredientsBack()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var fab = (Building_KurinFabricatorAdvanced)TestGame.Spawn("Kurin_Fabricator_Advanced", map, At);
            var pawn = TestGame.SpawnPawn("Colonist", map, new IntVec3(5, 0, 5));
            TestGame.Spawn("Steel", map, new IntVec3(20, 0, 20), stackCount: 30);
            // Runs the stop twice with the same pawn and steel: at 0 ticks the fabricator is still
            // Filling, at 250 it is Working, and each stop must put all 30 steel back on the map
            // so the next round can haul again.
            foreach (var ticks in new[] { 0, 250 })
            {
                OpenMenu(fab, "KurinFabricatorChoose").options[0].Chosen();
                Haul("Kurin_FillFabricatorAdvanced", pawn);
                TestGame.Tick(ticks);
                Assert.Equal(ticks == 0 ? PrintingStage.Filling : PrintingStage.Working, fab.printingStage);
                Click(fab, "KurinFabricatorStop");
                Assert.Equal(PrintingStage.Idle, fab.printingStage);
                Assert.Null(fab.thingPrinted);
                Assert.Equal(0, fab.ingredients.Count);
                Assert.Equal(30, Count(map, "Steel"));
                // Closes the leftover menu so the next round's OpenMenu finds the new one.
                Find.WindowStack.TryRemove(Find.WindowStack.WindowOfType<FloatMenu>());
            }
        }

        [Fact]
        public void MaterialAndFoodFabricatorsReadTheirOwnRecipesAndFoodRepeats()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var material = TestGame.Spawn("Kurin_Fabricator_Material", map, At);
            // The material fabricator lists only its own recipe.
            Assert.Equal(new[] { "KurinFabricatorPrint plasteel" }, OpenMenu(material, "KurinFabricatorChoose").options.Select(o => o.Label));
            Find.WindowStack.TryRemove(Find.WindowStack.WindowOfType<FloatMenu>());

            var food = (Building_KurinFoodApparatus)TestGame.Spawn("Kurin_Food_Apparatus", map, new IntVec3(20, 0, 10));
            var menu = OpenMenu(food, "KurinFabricatorChoose");
            Assert.Equal(new[] { "KurinFabricatorPrint simple meal" }, menu.options.Select(o => o.Label));
            menu.options[0].Chosen();
            Click(food, "Repeat");
            // Repeat is a gizmo toggle that sets repeatLastDef.
            Assert.True(food.repeatLastDef);
            TestGame.Spawn("Meat_Cow", map, new IntVec3(30, 0, 30), stackCount: 20);
            Haul("Kurin_FillFoodApparatus", TestGame.SpawnPawn("Colonist", map, new IntVec3(5, 0, 5)));
            TestGame.Tick(1250);

            // After one print of two meals the apparatus posts no message and goes back to Filling
            // for the same meal, asking for another 10 cow meat.
            Assert.Equal(2, Count(map, "MealSimple"));
            Assert.Empty(Messages.received);
            Assert.Equal(PrintingStage.Filling, food.printingStage);
            Assert.Equal("MealSimple", food.thingPrinted.def.defName);
            var pending = food.ingredientsUtility.PendingRequests().Single();
            Assert.Equal(("Meat_Cow", 10), (pending.thingDef.defName, pending.amount));
        }

        [Fact]
        public void ChargingStationChargesABatteryAndCancellingGivesADischargedOneBack()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var station = (Building_KurinChargingStation)TestGame.Spawn("Kurin_Charging_Station", map, At);
            var pawn = TestGame.SpawnPawn("Colonist", map, new IntVec3(5, 0, 5));
            var menu = OpenMenu(station, "KurinChargerChoose");
            Assert.Equal(new[] { "KurinChargerCharge kurin battery" }, menu.options.Select(o => o.Label));
            menu.options[0].Chosen();
            TestGame.Spawn("Kurin_Discharged_Battery", map, new IntVec3(20, 0, 20));
            Haul("Kurin_FillChargingStation", pawn);

            TestGame.Tick(300);
            Assert.Equal(PrintingStage.Working, station.printingStage);
            // While charging, exactly one sustainer plays the station's sound; it is gone once the
            // station is Idle.
            Assert.Equal("Kurin_Sound_Charging_Station", SoundStarter.sustainers.Single().def.defName);
            TestGame.Tick(1500);
            Assert.Equal(PrintingStage.Idle, station.printingStage);
            Assert.Equal(1, Count(map, "Kurin_Battery"));
            Assert.Empty(SoundStarter.sustainers);
            var message = Messages.received.Single();
            Assert.Equal(("KurinChargerThingCharged kurin battery", KurinDefOf.Kurin_ChargerThingCharged), (message.text, message.def));

            // Closes the first menu before the station is used again.
            Find.WindowStack.TryRemove(menu);
            OpenMenu(station, "KurinChargerChoose").options[0].Chosen();
            TestGame.Spawn("Kurin_Discharged_Battery", map, new IntVec3(20, 0, 20));
            Haul("Kurin_FillChargingStation", pawn);
            TestGame.Tick(500);
            Click(station, "DesignatorCancel");
            Assert.Equal(PrintingStage.Idle, station.printingStage);
            Assert.Null(station.thingPrinted);
            // Cancelling while Working drops the battery, still discharged, on the interaction
            // cell.
            Assert.Equal(station.InteractionCell, map.listerThings.ThingsOfDef(ThingDef.Named("Kurin_Discharged_Battery")).Single().Position);
        }

        [Fact]
        public void EachWorkGiverHaulsOnlyForItsOwnFillingBuildingWithAnIngredientInReach()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var pawn = TestGame.SpawnPawn("Colonist", map, new IntVec3(5, 0, 5));
            var advanced = (Building_KurinFabricatorAdvanced)TestGame.Spawn("Kurin_Fabricator_Advanced", map, new IntVec3(10, 0, 10));
            var material = (Building_KurinFabricatorMaterial)TestGame.Spawn("Kurin_Fabricator_Material", map, new IntVec3(20, 0, 10));
            var food = (Building_KurinFoodApparatus)TestGame.Spawn("Kurin_Food_Apparatus", map, new IntVec3(30, 0, 10));
            var station = (Building_KurinChargingStation)TestGame.Spawn("Kurin_Charging_Station", map, new IntVec3(40, 0, 10));
            var steel = TestGame.Spawn("Steel", map, new IntVec3(10, 0, 30), stackCount: 50);
            TestGame.Spawn("Meat_Cow", map, new IntVec3(20, 0, 30), stackCount: 20);
            TestGame.Spawn("Kurin_Discharged_Battery", map, new IntVec3(30, 0, 30));
            // Each work giver with its building, the ingredient it should fetch and the amount one
            // recipe needs: 10 steel, 20 steel, 10 cow meat, 1 battery.
            var givers = new (string giver, Thing building, string ingredient, int count)[]
            {
                ("Kurin_FillFabricatorAdvanced", advanced, "Steel", 10), ("Kurin_FillFabricatorMaterial", material, "Steel", 20),
                ("Kurin_FillFoodApparatus", food, "Meat_Cow", 10), ("Kurin_FillChargingStation", station, "Kurin_Discharged_Battery", 1),
            };
            // Idle buildings request nothing, so no giver offers a job even with ingredients on
            // the map.
            Assert.All(givers, g => Assert.Null(JobFrom(g.giver, pawn)));

            // Recipes are started directly rather than through menus; each PrintDef is
            // namespace-qualified because several namespaces declare one.
            advanced.StartProcessing(DefDatabase<KurinFabrication.FabricatorAdvanced.PrintDef>.GetNamed("Kurin_PrintComponentIndustrial"));
            material.StartProcessing(DefDatabase<KurinFabrication.FabricatorMaterial.PrintDef>.GetNamed("Kurin_PrintPlasteel"));
            food.StartProcessing(DefDatabase<KurinFabrication.FoodApparatus.PrintDef>.GetNamed("Kurin_PrintMealSimple"));
            station.StartProcessing(DefDatabase<ChargeDef>.GetNamed("Kurin_ChargeBattery"));
            foreach (var g in givers)
            {
                var job = JobFrom(g.giver, pawn);
                // The job carries the ingredient as target A, the building as target B, and the
                // amount one recipe needs.
                Assert.Equal(("HaulToContainer", g.building, g.ingredient, g.count), (job.def.defName, job.targetB.Thing, job.targetA.Thing.def.defName, job.count));
            }

            steel.Destroy();
            map.designationManager.AddDesignation(new Designation(food, DesignationDefOf.Deconstruct));
            // With the steel gone both steel givers fail, and the deconstruct designation stops
            // the food giver even though meat is still in reach; only the charging station still
            // gets a job.
            Assert.Null(JobFrom("Kurin_FillFabricatorAdvanced", pawn));
            Assert.Null(JobFrom("Kurin_FillFabricatorMaterial", pawn));
            Assert.Null(JobFrom("Kurin_FillFoodApparatus", pawn));
            Assert.NotNull(JobFrom("Kurin_FillChargingStation", pawn));
        }

        [Fact]
        public void MeatConverterTurnsHopperMeatIntoHareOrBeefAndLosesTheBatchWithoutPowerOrFuel()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var converter = (Building_KurinMeatConverter)TestGame.Spawn("Kurin_Fabricator_MeatConverter", map, At);
            // The converter gets 10 fuel, and a hopper on its east and north sides holds cow meat
            // and human meat respectively.
            converter.compRefuelable.Refuel(10f);
            TestGame.Spawn("Kurin_Fabricator_Hopper", map, new IntVec3(11, 0, 10));
            TestGame.Spawn("Kurin_Fabricator_Hopper", map, new IntVec3(10, 0, 11));
            TestGame.Spawn("Meat_Cow", map, new IntVec3(10, 0, 11), stackCount: 7);
            var human = TestGame.Spawn("Meat_Human", map, new IntVec3(11, 0, 10), stackCount: 20);

            TestGame.Tick(250);
            Assert.True(human.Destroyed);
            // After 250 ticks only the human meat has been taken in, 20 of it, and the cow meat is
            // left.
            Assert.Equal(20, converter.amount);
            Click(converter, "KurinMeatConverterMode");
            Assert.True(converter.hareMeatMode);
            // The click during a batch flips hareMeatMode and also posts one message.
            Assert.Equal("KurinMeatConverterCannotChangeMode Meat converter", Messages.received.Single().text);
            TestGame.Tick(6000);
            Assert.Equal(20, Count(map, "Meat_Hare"));
            // The running batch comes out as 20 hare meat, and the 7 cow meat in the other hopper
            // stay untouched.
            Assert.Equal(7, Count(map, "Meat_Cow"));

            Click(converter, "KurinMeatConverterMode");
            TestGame.Spawn("Meat_Human", map, new IntVec3(11, 0, 10), stackCount: 5);
            TestGame.Tick(6250);
            // Switched back, 5 human meat become cow meat: 7 + 5 = 12.
            Assert.Equal(12, Count(map, "Meat_Cow"));

            Messages.received.Clear();
            TestGame.Spawn("Meat_Human", map, new IntVec3(11, 0, 10), stackCount: 5);
            TestGame.Tick(250);
            converter.compRefuelable.ConsumeFuel(10f);
            TestGame.Tick(250);
            converter.compRefuelable.Refuel(10f);
            TestGame.Spawn("Meat_Human", map, new IntVec3(11, 0, 10), stackCount: 5);
            TestGame.Tick(250);
            converter.compPowerTrader.PowerOn = false;
            TestGame.Tick(250);
            // Emptying the fuel during one batch and cutting the power during the next each post a
            // failure message, in that order.
            Assert.Equal(new[] { "KurinMeatConverterFailedFuel", "KurinMeatConverterFailed" }, Messages.received.Select(m => m.text));
            // A failed batch resets amount and time to zero, and its human meat is gone rather
            // than returned.
            Assert.Equal((0, 0), (converter.amount, converter.printingTime));
            Assert.Equal(0, Count(map, "Meat_Human"));
        }

        [Fact]
        public void BodyDevourerTurnsFreshCorpsesIntoMeatAndLeatherByItsMode()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var devourer = (Building_KurinBodyDevourer)TestGame.Spawn("Kurin_Fabricator_BodyDevourer", map, At);
            devourer.compRefuelable.Refuel(10f);
            TestGame.Spawn("Kurin_Fabricator_Hopper", map, new IntVec3(11, 0, 10));
            TestGame.Spawn("Kurin_Fabricator_Hopper", map, new IntVec3(10, 0, 11));
            // A colonist corpse and a cow corpse sit in the two hoppers.
            var human = CorpseOf("Colonist", map, new IntVec3(10, 0, 11));
            var cow = CorpseOf("Cow", map, new IntVec3(11, 0, 10));

            TestGame.Tick(250);
            Assert.True(cow.Destroyed);
            Assert.False(human.Destroyed);
            // In the default mode only the cow corpse is taken, giving 280 meat and 68 leather,
            // which drop unchanged after 5000 ticks.
            Assert.Equal((280, 68), (devourer.amount, devourer.amountLeather));
            TestGame.Tick(5000);
            Assert.Equal((280, 68), (Count(map, "Meat_Cow"), Count(map, "Leather_Plain")));

            var rotten = CorpseOf("Cow", map, new IntVec3(11, 0, 10));
            // Rot progress of three days makes this corpse count as not fresh, and the devourer
            // leaves it.
            rotten.GetComp<CompRottable>().rotProgress = 3 * GenDate.TicksPerDay;
            TestGame.Tick(250);
            Assert.False(rotten.Destroyed);
            Click(devourer, "KurinMeatConverterMode");
            TestGame.Tick(250);
            Assert.True(human.Destroyed);
            // After the mode click the human corpse is taken, giving 140 meat and 64 leather; the
            // rotten cow is still refused.
            Assert.Equal((140, 64), (devourer.amount, devourer.amountLeather));
            TestGame.Tick(2500);
            Assert.Equal((140, 64), (Count(map, "Meat_Human"), Count(map, "Leather_Human")));
            Assert.False(rotten.Destroyed);
        }

        [Fact]
        public void HopperGoesOnlyNextToABuiltOrPlannedDevourerOrConverter()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var hopper = ThingDef.Named("Kurin_Fabricator_Hopper");
            TestGame.Spawn("Kurin_Fabricator_BodyDevourer", map, At);
            // A hand-made blueprint def whose entityDefToBuild is the converter stands for a
            // planned converter.
            var blueprint = new ThingDef { defName = "Blueprint_Kurin_Fabricator_MeatConverter", entityDefToBuild = ThingDef.Named("Kurin_Fabricator_MeatConverter") };
            GenSpawn.Spawn(ThingMaker.MakeThing(blueprint), new IntVec3(30, 0, 31), map);

            Assert.True(GenConstruct.CanPlaceBlueprintAt(hopper, new IntVec3(11, 0, 10), Rot4.North, map).Accepted);
            // Cells beside the built devourer and beside the planned converter are both accepted.
            Assert.True(GenConstruct.CanPlaceBlueprintAt(hopper, new IntVec3(30, 0, 30), Rot4.North, map).Accepted);
            foreach (var cell in new[] { new IntVec3(11, 0, 11), new IntVec3(40, 0, 40) })
            {
                var report = GenConstruct.CanPlaceBlueprintAt(hopper, cell, Rot4.North, map);
                // A cell at a diagonal from the devourer and a cell far from both are refused with
                // the same reason key.
                Assert.Equal((false, "KurinHopperMustBeNextToAccepter"), (report.Accepted, report.Reason));
            }
        }

        [Fact]
        public void SavedFabricatorKeepsItsRecipeAndChecksRequestsAgainstItsLoadedContainer()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var fab = (Building_KurinFabricatorAdvanced)TestGame.Spawn("Kurin_Fabricator_Advanced", map, At);
            OpenMenu(fab, "KurinFabricatorChoose").options[0].Chosen();
            var steel = ThingMaker.MakeThing(ThingDef.Named("Steel"));
            steel.stackCount = 4;
            // Four steel put into the container leave the recipe short.
            fab.ingredients.TryAdd(steel);

            var copy = (Building_KurinFabricatorAdvanced)TestGame.SaveAndLoad<Thing>(fab);
            Assert.Equal((PrintingStage.Filling, "Kurin_PrintComponentIndustrial", "ComponentIndustrial"), (copy.printingStage, copy.lastDef.defName, copy.thingPrinted.def.defName));
            Assert.Equal(4, copy.ingredients.TotalStackCountOfDef(ThingDef.Named("Steel")));
            // After save and load the copy keeps its stage, recipe, product and 4 steel, and asks
            // for the missing 6 of 10.
            Assert.Equal(("Steel", 6), copy.ingredientsUtility.PendingRequests().Select(r => (r.thingDef.defName, r.amount)).Single());
            var more = ThingMaker.MakeThing(ThingDef.Named("Steel"));
            more.stackCount = 6;
            copy.ingredients.TryAdd(more);
            Assert.Empty(copy.ingredientsUtility.PendingRequests());
            // Filling the copy clears only the copy's requests, so each fabricator checks its own
            // container.
            Assert.NotEmpty(fab.ingredientsUtility.PendingRequests());
        }
    }
}
