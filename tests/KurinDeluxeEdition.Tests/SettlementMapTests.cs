/*
 * Builds Republic settlement maps and single BaseGen symbols, then checks what lands where: the
 * full hostile and peaceful maps, the scatterer's site test, each room resolver, climate devices,
 * perimeter defences, roads, utilities and the garrison lords. Resolve sets BaseGen's map, pushes
 * one symbol with a rect centred on the map and generates, so room checks are offsets from that
 * rect's centre cell. Whole-map checks find the layout centre with CentreFromShuttle, which takes
 * the single main shuttle and steps 35 cells north. Probe exposes the protected CanScatterAt so
 * the site test can be called directly.
 */
using System.Collections.Generic;
using System.Linq;
using DubsBadHygiene;
using KurinDeluxeEditionSettlement;
using RimWorld;
using RimWorld.BaseGen;
using RimWorld.Planet;
using Verse;
using Verse.AI.Group;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Parts 005 and 001: the Republic settlement's map, its rooms, defences, roads and utilities.</summary>
    [Collection("Game")]
    public class SettlementMapTests
    {
        private static Faction Republic => TestGame.FactionOf("Kurin_Faction_Republic");

        /// <summary>
        /// Returns the first thing of that def on the cell, or null, so callers can assert NotNull
        /// or chain with ?.
        /// </summary>
        private static Thing At(Map map, IntVec3 cell, string defName) => cell.GetThingList(map).FirstOrDefault(t => t.def.defName == defName);

        private static List<Thing> All(Map map, string defName) => map.listerThings.ThingsOfDef(ThingDef.Named(defName));

        /// <summary>Resolves one symbol on a rect of the given size centred on the map, the way BaseGen does.</summary>
        private static CellRect Resolve(Map map, string symbol, int width, int height, Faction faction, TerrainDef floor = null)
        {
            // BaseGen reads its target map from globalSettings, so the map must be set before
            // Generate runs.
            BaseGen.globalSettings.map = map;
            var rect = CellRect.CenteredOn(map.Center, width, height);
            // Only rect, faction and the optional floor are set; every other ResolveParams field
            // keeps its default.
            BaseGen.symbolStack.Push(symbol, new ResolveParams { rect = rect, faction = faction, floorDef = floor });
            BaseGen.Generate();
            return rect;
        }

        /// <summary>The settlement's centre: its main shuttle stands 35 cells south of it.</summary>
        private static IntVec3 CentreFromShuttle(Map map, string shuttle) => All(map, shuttle).Single().Position + new IntVec3(0, 0, 35);

        private class Probe : GenStep_Scatterer_KurinSettlement
        {
            public bool Can(IntVec3 c, Map map) => CanScatterAt(c, map);
        }

        [Fact]
        public void HostileSettlementMapHasTheRoomsDefencesRoadsShuttlesStockpilesAndGarrison()
        {
            TestGame.NewGame();
            var republic = Republic;
            // The generator is given a Republic-owned Settlement world object at tile 7 as the
            // map's parent, added to the world first.
            var parent = (MapParent)WorldObjectMaker.MakeWorldObject(DefDatabase<WorldObjectDef>.GetNamed("Settlement"));
            parent.Tile = 7;
            parent.SetFaction(republic);
            Find.WorldObjects.Add(parent);

            // A 130 by 130 map fits the layout; the scatter test shows that a 60-cell map gets
            // nothing built.
            var map = MapGenerator.GenerateMap(new IntVec3(130, 1, 130), parent, DefDatabase<MapGeneratorDef>.GetNamed("KurinSettlement_MapGenerator"));

            Assert.Empty(Log.errors);
            var c = CentreFromShuttle(map, "Kurin_Shuttle_MotherlandEvac");
            // The footprint is 91 by 109 around the centre, spanning x c-45 to c+45 and z c-54 to
            // c+54, clipped to the map. Clipping can shift its CenterCell away from c, which is
            // why the corners and the duty focus are checked against rect.CenterCell.
            var rect = new CellRect(c.x - 45, c.z - 54, 91, 109).ClipInsideMap(map);
            // Inner storage: doors in its marble walls on a concrete floor; conduits and roof along the outer storage's edge.
            Assert.Same(republic, At(map, c + new IntVec3(0, 0, -3), "Door").Faction);
            // The inner storage's east wall at +5 is marble, its door at -3 south is
            // Republic-owned, and the centre floor is concrete.
            Assert.Equal("BlocksMarble", At(map, c + new IntVec3(5, 0, 3), "Wall").Stuff.defName);
            Assert.Equal("Concrete", map.terrainGrid.TerrainAt(c).defName);
            // The conduit at (-10,-9) must also be under a roof.
            Assert.NotNull(At(map, c + new IntVec3(-10, 0, -9), "PowerConduit"));
            Assert.True((c + new IntVec3(-10, 0, -9)).Roofed(map));
            // Rooms further out, a road and the granite perimeter without a gap.
            IntVec3 Room(int x, int z, int w, int h) => new CellRect(c.x + x, c.z + z, w, h).CenterCell;
            Assert.NotNull(At(map, Room(-34, 27, 21, 13) + new IntVec3(-8, 0, -6), "Door"));
            Assert.Same(republic, At(map, Room(14, 1, 21, 9) + new IntVec3(-7, 0, 3), "Bed").Faction);
            // The marble tile at (+20,-17) must carry the Structure_Green colour.
            Assert.Equal("TileMarble", map.terrainGrid.TerrainAt(c + new IntVec3(20, 0, -17)).defName);
            Assert.Same(KurinDefOf.Structure_Green, map.terrainGrid.ColorAt(c + new IntVec3(20, 0, -17)));
            // The granite ring is 75 by 93, spanning x c-37 to c+37 and z c-46 to c+46. Every
            // in-bounds edge cell must hold an edifice, and more than three quarters of them must
            // be granite walls.
            var perimeter = new CellRect(c.x - 37, c.z - 46, 75, 93).EdgeCells.Where(x => x.InBounds(map)).ToList();
            Assert.All(perimeter, x => Assert.Contains(x.GetThingList(map), t => t.def.IsEdifice()));
            Assert.True(perimeter.Count(x => At(map, x, "Wall")?.Stuff.defName == "BlocksGranite") > perimeter.Count * 3 / 4);
            // Defences, shuttles and stockpiles.
            foreach (var (turret, count) in new[] { ("Turret_MiniTurret", 20), ("Turret_Autocannon", 16), ("Turret_Sniper", 6) })
                Assert.Equal(count, All(map, turret).Count(t => t.Faction == republic));
            // Two opposite corners of the footprint, at (-39,+48) and (+39,-48), must hold a
            // corner building.
            foreach (var offset in new[] { new IntVec3(-39, 0, 48), new IntVec3(39, 0, -48) })
                Assert.NotNull(At(map, rect.CenterCell + offset, "Kurin_Settlement_Corner"));
            Assert.NotEmpty(All(map, "Sandbags"));
            Assert.NotEmpty(All(map, "TrapIED_HighExplosive"));
            // The Harbinger evacuation shuttle stands at (+6,-41), six cells east of the main
            // shuttle at (0,-35).
            Assert.NotNull(At(map, c + new IntVec3(6, 0, -41), "Kurin_Shuttle_HarbingerEvac"));
            // The cloth and potato stockpiles are checked by area rather than by cell, since the
            // exact stack positions may vary.
            Assert.Contains(All(map, "Cloth"), t => new CellRect(c.x + 6, c.z - 8, 4, 17).Contains(t.Position));
            Assert.Contains(All(map, "RawPotatoes"), t => new CellRect(c.x - 34, c.z - 24, 14, 13).Contains(t.Position));
            // The garrison: Republic soldiers in the footprint, defending its centre under one lord.
            var lord = Assert.Single(map.lordManager.lords);
            Assert.IsType<LordJob_DefendKurinSettlement>(lord.LordJob);
            // The one lord owns between 81 and 106 pawns.
            Assert.InRange(lord.ownedPawns.Count, 81, 106);
            Assert.All(lord.ownedPawns, p =>
            {
                // Every garrison pawn must be a spawned Republic Kurin soldier inside the
                // footprint, with the defend duty focused on the footprint's centre.
                Assert.True(p.Spawned && rect.Contains(p.Position) && p.Faction == republic && p.kindDef == KurinDefOf.Kurin_Soldier);
                Assert.Same(KurinDefOf.KurinSettlement_DefendDuty, p.mindState.duty.def);
                Assert.Equal(rect.CenterCell, p.mindState.duty.focus.Cell);
            });
        }

        [Fact]
        public void CanScatterAtRefusesCellsThatCannotHostTheLayout()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap(100, Republic);
            var probe = new Probe();
            var centre = new IntVec3(50, 0, 50);
            // On an empty 100-cell map, the centre (50,50) is accepted, while (44,50), six cells
            // west, is refused.
            Assert.True(probe.Can(centre, map));
            Assert.False(probe.Can(new IntVec3(44, 0, 50), map));
            // A constructed roof on the centre makes the cell unacceptable; the roof is cleared
            // again before the next case.
            map.roofGrid.SetRoof(centre, RoofDefOf.RoofConstructed);
            Assert.False(probe.Can(centre, map));
            map.roofGrid.SetRoof(centre, null);
            // A wall ring around the centre is refused. The ring stays in place when a wall is
            // then added on the centre itself, which is refused too.
            foreach (var cell in CellRect.CenteredOn(centre, 1).EdgeCells) GenSpawn.Spawn(ThingDef.Named("Wall"), cell, map);
            Assert.False(probe.Can(centre, map));
            GenSpawn.Spawn(ThingDef.Named("Wall"), centre, map);
            Assert.False(probe.Can(centre, map));

            // No cell of a map too small for the layout is accepted: nothing is built.
            var small = TestGame.NewMap(60, Republic);
            // On a 60-cell map, Generate finds no acceptable cell and places nothing at all.
            new Probe().Generate(small, default);
            Assert.Empty(small.listerThings.AllThings);
        }

        [Fact]
        public void PeacefulSettlementHasPeacefulDefencesAndShuttlesAndEightLords()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(130, republic);
            // Seeding Rand with 12 fixes the layout so the counts below are repeatable. Popping
            // the state afterwards restores the random state for later code.
            Rand.PushState(12);
            DefDatabase<GenStepDef>.GetNamed("KurinSettlement_Peaceful").genStep.Generate(map, default);
            Rand.PopState();

            Assert.Empty(Log.errors);
            // The peaceful layout has dummy shuttles instead of evacuation ones, so its centre is
            // found from the Motherland dummy.
            var c = CentreFromShuttle(map, "Kurin_Shuttle_MotherlandDummy");
            // The Harbinger dummy stands at -6 east-west, opposite the +6 of the hostile map's
            // evacuation shuttle.
            Assert.NotNull(At(map, c + new IntVec3(-6, 0, -41), "Kurin_Shuttle_HarbingerDummy"));
            Assert.Empty(All(map, "Kurin_Shuttle_HarbingerEvac"));
            // The inner storage door here is at +3 north of the centre, where the hostile map has
            // it at -3.
            Assert.Same(republic, At(map, c + new IntVec3(0, 0, 3), "Door").Faction);
            // The peaceful defences are four corners, eight autocannons and six snipers, with no
            // mini turrets and no antigrain IEDs.
            Assert.Equal(4, All(map, "Kurin_Settlement_Corner").Count);
            Assert.Equal(8, All(map, "Turret_Autocannon").Count);
            Assert.Equal(6, All(map, "Turret_Sniper").Count);
            Assert.Empty(All(map, "Turret_MiniTurret"));
            Assert.Empty(All(map, "TrapIED_AntigrainWarhead"));

            var lords = map.lordManager.lords;
            Assert.Equal(8, lords.Count);
            // Every one of the eight lords must own at least one pawn.
            Assert.All(lords, l => Assert.NotEmpty(l.ownedPawns));
            // Garrison lords match the peaceful job type exactly, while worker lords match with
            // is. The 3 + 5 split therefore covers all eight lords.
            var garrison = lords.Where(l => l.LordJob.GetType() == typeof(LordJob_DefendKurinSettlement_Peaceful)).ToList();
            var workers = lords.Where(l => l.LordJob is LordJob_DefendKurinSettlement_Worker).ToList();
            Assert.Equal(3, garrison.Count);
            Assert.Equal(5, workers.Count);
            Assert.All(garrison.SelectMany(l => l.ownedPawns), p => Assert.Same(KurinDefOf.KurinSettlement_DefendDuty_Peaceful, p.mindState.duty.def));
            Assert.All(workers.SelectMany(l => l.ownedPawns), p => Assert.Same(KurinDefOf.KurinSettlement_WorkerDuty, p.mindState.duty.def));
            var labourers = new[] { KurinDefOf.Kurin_Worker, KurinDefOf.Kurin_Miner, KurinDefOf.Kurin_Farmer };
            // Exactly three worker lords hold only workers, miners and farmers; each of the other
            // two has at least one pawn of another kind.
            Assert.Equal(3, workers.Count(l => l.ownedPawns.All(p => labourers.Contains(p.kindDef))));
        }

        [Fact]
        public void EachRoomSpawnsItsFurnitureOwnedAtItsOffsetsWithFloorRoofAndWalls()
        {
            TestGame.NewGame();
            var republic = Republic;
            // The storages' and the jail hallway's roofs come from the gen step, not from the room.
            var rooms = new (string symbol, int w, int h, int x, int z, string thing, string floor, bool walled)[]
            {
                ("StorageInner", 11, 7, 0, -3, "Door", "Concrete", true), ("Storage", 21, 19, -9, 9, "Door", "Concrete", true),
                ("JailHallway", 11, 7, -4, 2, "Kurin_Noose_Trap", "Concrete", true), ("Jail", 21, 13, -4, 3, "DiningChair", "PavedTile", true),
                ("Hospital", 11, 13, 0, 4, "VitalsMonitor", "SterileTile", true), ("HospitalJail", 11, 13, 0, 4, "VitalsMonitor", "SterileTile", true),
                ("Recreation", 21, 13, -8, 3, "Table2x2c", "Concrete", true), ("WorkshopMain", 21, 13, -5, -2, "Table1x2c", "MetalTile", true),
                ("WorkshopSec", 21, 13, -6, -5, "CommsConsole", "PavedTile", true), ("RoomBlock", 21, 9, -9, -4, "Door", "CarpetRed", true),
                ("Kitchen", 7, 13, 2, -2, "ToolCabinet", "SterileTile", true), ("KitchenStorage", 14, 13, -7, 4, "Cooler", "Concrete", true),
                ("Hydroponics", 21, 13, -5, 1, "SunLamp", "Concrete", true), ("PowerPlantSolar", 21, 4, -8, -1, "SolarGenerator", "PavedTile", false),
                ("PowerPlantFuel", 21, 4, -9, 0, "WoodFiredGenerator", "PavedTile", false), ("PowerPlantMisc", 21, 4, -10, 0, "ChemfuelPoweredGenerator", "PavedTile", false),
                ("Scanners", 21, 4, -6, -1, "LongRangeMineralScanner", "PavedTile", false), ("Lab", 21, 13, -4, -2, "MultiAnalyzer", "SterileTile", true),
                ("Extra1", 21, 9, -5, 3, "Bed", "CarpetRed", true), ("Bathroom", 21, 13, -9, 5, "ShowerStuff", "Concrete", true),
                ("Garage", 21, 13, -9, -5, "Shelf", "Concrete", true), ("Shuttles", 21, 17, -6, -6, "Kurin_Shuttle_HarbingerEvac", null, false),
                ("ShuttlesPeaceful", 21, 17, 6, -6, "Kurin_Shuttle_HarbingerDummy", null, false),
            };
            // Each tuple gives a symbol suffix, the rect size, and one thing's offset from the
            // rect's centre. It also gives the floor expected on at least one cell (null meaning
            // untouched soil) and whether the whole edge is walled. A fresh map per room keeps one
            // room's output from satisfying another's checks.
            foreach (var room in rooms)
            {
                var map = TestGame.NewMap(100, republic);
                var rect = Resolve(map, "symbolResolverKurinSettlement" + room.symbol, room.w, room.h, republic);
                var thing = At(map, rect.CenterCell + new IntVec3(room.x, 0, room.z), room.thing);
                // The chosen thing must exist at its offset and belong to the Republic; the symbol
                // name is the failure message.
                Assert.True(thing != null && thing.Faction == republic, room.symbol);
                var floors = rect.Cells.Select(x => map.terrainGrid.TerrainAt(x).defName).ToList();
                // A room with no floor leaves every cell as soil; the others need their floor on
                // at least one cell, not on all of them.
                Assert.True(room.floor == null ? floors.All(f => f == "Soil") : floors.Contains(room.floor), room.symbol);
                // Walled rooms are roofed at their centre, except the storages and the jail
                // hallway; unwalled rooms are not roofed.
                Assert.True((room.walled && !room.symbol.StartsWith("Storage") && room.symbol != "JailHallway") == rect.CenterCell.Roofed(map), room.symbol);
                // A walled room has an edifice on every edge cell, and at least one of those is a
                // Wall. An unwalled room must leave a gap somewhere in its edge.
                Assert.True(room.walled == rect.EdgeCells.All(x => x.GetThingList(map).Any(t => t.def.IsEdifice())), room.symbol);
                Assert.True(!room.walled || rect.EdgeCells.Any(x => At(map, x, "Wall") != null), room.symbol);
                // Any symbol containing Jail, apart from the hallway, must make every bed a
                // prisoner bed; this includes HospitalJail.
                if (room.symbol.Contains("Jail") && room.symbol != "JailHallway")
                    Assert.All(map.listerThings.AllThings.OfType<Building_Bed>(), b => Assert.True(b.ForPrisoners));
            }
        }

        [Fact]
        public void ClimateDevicesFollowTheOutdoorTemperature()
        {
            TestGame.NewGame();
            // Each case is an outdoor temperature, a faction and the device it should produce. At
            // 30 the room gets passive coolers. At -10 it gets heaters for the Republic but torch
            // lamps for the player. At -30 it gets campfires, and at 15 nothing.
            var cases = new (float temp, Faction faction, string device)[]
            {
                (30f, Republic, "PassiveCooler"), (-10f, Republic, "Heater"), (-10f, Faction.OfPlayer, "TorchLamp"), (-30f, Faction.OfPlayer, "Campfire"), (15f, Republic, null),
            };
            foreach (var (temp, faction, device) in cases)
                foreach (var room in new[] { "Hydroponics", "Bathroom", "Garage" })
                {
                    var map = TestGame.NewMap(100, faction);
                    // The outdoor temperature is set before resolving, since the room picks its
                    // device from it.
                    map.mapTemperature.outdoorTemp = temp;
                    var rect = Resolve(map, "symbolResolverKurinSettlement" + room, 21, 13, faction);
                    // Across the four device defs, the room must hold either none or exactly four,
                    // all of the expected kind.
                    var climate = new[] { "PassiveCooler", "Heater", "TorchLamp", "Campfire" }.SelectMany(d => All(map, d)).ToList();
                    if (device == null) Assert.Empty(climate);
                    else Assert.True(climate.Count == 4 && climate.All(t => t.def.defName == device), $"{room} at {temp}");
                    // In hydroponics, one of the devices stands at (+8,+1) from the rect's centre.
                    if (room == "Hydroponics" && device != null) Assert.NotNull(At(map, rect.CenterCell + new IntVec3(8, 0, 1), device));
                }
        }

        [Fact]
        public void PerimeterDefencesStandWhereTheCodePutsThem()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(120, republic);
            // The defence symbol on the 91 by 109 footprint puts an autodoor at (-12,+46) with a
            // high-explosive IED one cell south of it.
            var c = Resolve(map, "symbolResolverKurinSettlementDefence", 91, 109, republic).CenterCell;
            var door = At(map, c + new IntVec3(-12, 0, 46), "Autodoor");
            // The autodoor is made of uranium and owned by the Republic.
            Assert.Equal("Uranium", door.Stuff.defName);
            Assert.Same(republic, door.Faction);
            Assert.NotNull(At(map, c + new IntVec3(-12, 0, 45), "TrapIED_HighExplosive"));
            // A Republic corner stands at each of the four footprint corners, and there are 20
            // mini turrets.
            foreach (var corner in new[] { new IntVec3(-39, 0, 48), new IntVec3(39, 0, 48), new IntVec3(-39, 0, -48), new IntVec3(39, 0, -48) })
                Assert.Same(republic, At(map, c + corner, "Kurin_Settlement_Corner").Faction);
            Assert.Equal(20, All(map, "Turret_MiniTurret").Count);

            var peaceful = TestGame.NewMap(120, republic);
            // The peaceful variant keeps the corners but has eight autocannons, no mini turrets
            // and no IED traps of any kind.
            c = Resolve(peaceful, "symbolResolverKurinSettlementDefencePeaceful", 91, 109, republic).CenterCell;
            Assert.NotNull(At(peaceful, c + new IntVec3(39, 0, -48), "Kurin_Settlement_Corner"));
            Assert.Equal(8, All(peaceful, "Turret_Autocannon").Count);
            Assert.Empty(All(peaceful, "Turret_MiniTurret"));
            Assert.DoesNotContain(peaceful.listerThings.AllThings, t => t.def.defName.StartsWith("TrapIED"));

            // Edge lines: sandbags in runs with gaps, skipping concrete and roofed cells; IEDs alone with 4-6 cells between; a lamp every 17 cells.
            var bags = TestGame.NewMap(60, republic);
            var rect = CellRect.CenteredOn(bags.Center, 30, 20);
            // The north edge is paved with concrete and the west edge roofed, so neither may get
            // sandbags. A 30 by 20 rect has 2*30 + 2*20 - 4 = 96 edge cells, of which the test
            // expects 30 to 45 bagged.
            foreach (var x in rect.GetEdgeCells(Rot4.North)) bags.terrainGrid.SetTerrain(x, TerrainDef.Named("Concrete"));
            foreach (var x in rect.GetEdgeCells(Rot4.West)) bags.roofGrid.SetRoof(x, RoofDefOf.RoofConstructed);
            Resolve(bags, "symbolResolverKurinSettlementDefenceSandbags", 30, 20, republic);
            var bagCells = All(bags, "Sandbags").Select(t => t.Position).ToList();
            // Every bag must be on the edge, but not on the north side (z == maxZ) or the west
            // side (x == minX).
            Assert.All(bagCells, x => Assert.True(rect.EdgeCells.Contains(x) && x.z != rect.maxZ && x.x != rect.minX));
            Assert.InRange(bagCells.Count, 30, 45);

            foreach (var (symbol, def, minGap, maxGap) in new[] { ("symbolResolverKurinSettlementDefenceIED", "TrapIED_HighExplosive", 5, 7), ("symbolResolverKurinSettlementOutdoorLamps", "StandingLamp", 17, 17) })
            {
                var m = TestGame.NewMap(60, republic);
                var edge = Resolve(m, symbol, 30, 20, republic).EdgeCells.ToList();
                // Positions are turned into indices in EdgeCells order, which walks the ring. A
                // gap is therefore a difference of sorted indices, and an index of -1 marks a
                // thing placed off the edge.
                var indices = All(m, def).Select(t => edge.IndexOf(t.Position)).OrderBy(i => i).ToList();
                Assert.True(indices.Count > 3 && indices.All(i => i >= 0), symbol);
                Assert.All(indices.Zip(indices.Skip(1), (a, b) => b - a), d => Assert.InRange(d, minGap, maxGap));
                // All placed IEDs and lamps must belong to the Republic.
                Assert.All(All(m, def), t => Assert.Same(republic, t.Faction));
            }
        }

        [Fact]
        public void RoadsLayTheirFloorOnEveryCellPaintedWhereThePaintHolds()
        {
            TestGame.NewGame();
            // Each road is resolved on a 19 by 2 rect, once with marble tile and once with slate
            // flagstone as the floor.
            foreach (var (road, colour) in new[] { ("RoadBlack", KurinDefOf.Structure_Black), ("RoadGreen", KurinDefOf.Structure_Green), ("RoadWhite", KurinDefOf.Structure_White) })
                foreach (var floor in new[] { "TileMarble", "FlagstoneSlate" })
                {
                    var map = TestGame.NewMap(40);
                    var rect = Resolve(map, "symbolResolverKurinSettlement" + road, 19, 2, Republic, TerrainDef.Named(floor));
                    // Every cell must get the given floor, but the road's colour holds only on
                    // marble; slate stays unpainted.
                    Assert.All(rect.Cells, x =>
                    {
                        Assert.Equal(floor, map.terrainGrid.TerrainAt(x).defName);
                        Assert.Same(floor == "TileMarble" ? colour : null, map.terrainGrid.ColorAt(x));
                    });
                    // The cell just west of the rect stays soil, so the road does not spill past
                    // its rect.
                    Assert.Equal("Soil", map.terrainGrid.TerrainAt(rect.Min - new IntVec3(1, 0, 0)).defName);
                }
        }

        [Fact]
        public void UtilitiesLayPipesAndWellsSetCoolersAndFillTanks()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(40, republic);
            var rect = Resolve(map, "symbolResolverKurinSettlementPlumbing", 10, 8, republic);
            // Plumbing is resolved twice on the same rect, yet each edge cell must hold exactly
            // one steel Republic pipe, and the total equals the edge cell count.
            Resolve(map, "symbolResolverKurinSettlementPlumbing", 10, 8, republic);
            Assert.All(rect.EdgeCells, x => Assert.Single(x.GetThingList(map), t => t.def.defName == "sewagePipeStuff" && t.Faction == republic && t.Stuff.defName == "Steel"));
            Assert.Equal(rect.EdgeCellsCount, All(map, "sewagePipeStuff").Count);

            var water = TestGame.NewMap(110, republic);
            // The water facility on a 77 by 95 rect places a Republic deep-well inlet at
            // (-35,+39). It also places a trough at (+8,-25), eight troughs in all, and a pipe at
            // (+2,+5).
            var c = Resolve(water, "symbolResolverKurinSettlementWaterFacility", 77, 95, republic).CenterCell;
            Assert.Same(republic, At(water, c + new IntVec3(-35, 0, 39), "DeepWaterWellInlet").Faction);
            Assert.NotNull(At(water, c + new IntVec3(8, 0, -25), "WaterTrough"));
            Assert.NotNull(At(water, c + new IntVec3(2, 0, 5), "sewagePipeStuff"));
            Assert.Equal(8, All(water, "WaterTrough").Count);

            var climate = TestGame.NewMap(40, republic);
            var inside = new[] { TestGame.Spawn("Cooler", climate, climate.Center), TestGame.Spawn("Heater", climate, climate.Center + IntVec3.East) };
            var outside = TestGame.Spawn("Cooler", climate, climate.Center + new IntVec3(10, 0, 0));
            // CoolerTemp on a 5 by 5 rect at the centre sets the cooler and the heater inside it
            // to -12. The cooler ten cells east stays at 21.
            Resolve(climate, "symbolResolverKurinSettlementCoolerTemp", 5, 5, republic);
            Assert.All(inside, t => Assert.Equal(-12f, t.TryGetComp<CompTempControl>().targetTemperature));
            Assert.Equal(21f, outside.TryGetComp<CompTempControl>().targetTemperature);

            var tanks = TestGame.NewMap(40, republic);
            var tank = TestGame.Spawn("WaterTowerL", tanks, tanks.Center).TryGetComp<CompWaterStorage>();
            var far = TestGame.Spawn("WaterTowerL", tanks, tanks.Center + new IntVec3(10, 0, 0)).TryGetComp<CompWaterStorage>();
            // FillWater fills the tank inside its rect to capacity and leaves the tower ten cells
            // east at 0.
            Resolve(tanks, "symbolResolverKurinSettlementFillWater", 5, 5, republic);
            Assert.Equal(tank.Props.capacity, tank.waterStorage);
            Assert.Equal(0f, far.waterStorage);
        }

        [Fact]
        public void GarrisonTurnsOnThePlayerOnlyWhenAskedAndOnceThePlayerBecomesHostile()
        {
            TestGame.NewGame();
            var republic = Republic;
            var map = TestGame.NewMap(40, republic);
            Pawn Soldier(int x) => TestGame.SpawnPawn("Kurin_Soldier", map, new IntVec3(x, 0, 5), republic);
            // The third constructor argument is true for the lord expected to turn on the player
            // and false for the worker lord. Both start with their own duty, focused on the map
            // centre.
            var turning = LordMaker.MakeNewLord(republic, new LordJob_DefendKurinSettlement(republic, map.Center, true), map, new[] { Soldier(1) });
            var staying = LordMaker.MakeNewLord(republic, new LordJob_DefendKurinSettlement_Worker(republic, map.Center, false), map, new[] { Soldier(2) });
            Assert.Same(KurinDefOf.KurinSettlement_DefendDuty, turning.ownedPawns[0].mindState.duty.def);
            Assert.Equal(map.Center, turning.ownedPawns[0].mindState.duty.focus.Cell);

            // Dropping goodwill to -100 and ticking once switches only the lord made with true to
            // AssaultColony; the worker keeps its duty.
            republic.SetGoodwillWith(Faction.OfPlayer, -100);
            TestGame.Tick(1);
            Assert.Same(DutyDefOf.AssaultColony, turning.ownedPawns[0].mindState.duty.def);
            Assert.Same(KurinDefOf.KurinSettlement_WorkerDuty, staying.ownedPawns[0].mindState.duty.def);

            // A lord made while already hostile keeps defending: only a change to hostility turns it.
            var later = LordMaker.MakeNewLord(republic, new LordJob_DefendKurinSettlement_Peaceful(republic, map.Center, true), map, new[] { Soldier(3) });
            // Two ticks give this lord at least the reaction time the first lord had, yet it keeps
            // its peaceful defend duty.
            TestGame.Tick(2);
            Assert.Same(KurinDefOf.KurinSettlement_DefendDuty_Peaceful, later.ownedPawns[0].mindState.duty.def);
        }
    }
}
