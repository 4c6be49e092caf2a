/*
 * Generates maps for the mod's camp sites and runs its BaseGen symbol resolvers directly, checking
 * where turrets, walls, IEDs, sandbags and pawns end up. The site tests fire an incident, take the
 * newest world site and generate a 100x100 encounter map for it. The resolver tests push one
 * symbol over a chosen rect and faction. Each test starts a new game, so counts of things on the
 * map come only from that generation.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using RimWorld.Planet;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Map generation: the large enemy camp's map and the endgame ship site's setup.</summary>
    [Collection("Game")]
    public class CampAndShipSiteMapTests
    {
        /// <summary>
        /// Things of one def currently on the map, read from the map's lister.
        /// </summary>
        private static List<Thing> All(Map map, string defName) => map.listerThings.ThingsOfDef(ThingDef.Named(defName));

        /// <summary>
        /// globalSettings.map has to be set before Generate, which resolves whatever is on the
        /// symbol stack, here only this one symbol with its rect and faction.
        /// </summary>
        private static void Resolve(Map map, string symbol, CellRect rect, Faction faction)
        {
            BaseGen.globalSettings.map = map;
            BaseGen.symbolStack.Push(symbol, new ResolveParams { rect = rect, faction = faction });
            BaseGen.Generate();
        }

        [Fact]
        public void LargeEnemyCampMapGeneratedThroughItsGenStepHasTurretsMortarsWallsAndIEDs()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            // The incident adds a site. Last() takes it, and its faction is the owner used by the
            // checks below.
            Assert.True(DefDatabase<IncidentDef>.GetNamed("Kurin_LargeEnemyCamp").Worker.TryExecute(new IncidentParms()));
            var site = Find.WorldObjects.Sites.Last();
            var pirates = site.Faction;

            var map = MapGenerator.GenerateMap(new IntVec3(100, 1, 100), site, DefDatabase<MapGeneratorDef>.GetNamed("Encounter"));

            Assert.Empty(Log.errors);
            // The camp: 60x60 from 31 cells below and left of the map's centre; walls and IEDs 12 cells outside it.
            var camp = new CellRect(19, 19, 60, 60);
            // The camp grown by 12 starts at (7,7) with sides of 84, so its border has 84*4-4 =
            // 332 cells.
            var ring = camp.ExpandedBy(12).EdgeCells.ToList();
            foreach (var (def, count) in new[] { ("Turret_Autocannon", 3), ("Turret_Sniper", 3) })
            {
                Assert.Equal(count, All(map, def).Count);
                // Autocannon and sniper turrets must sit on the edge one cell inside the camp.
                Assert.All(All(map, def), t => Assert.Contains(t.Position, camp.ContractedBy(1).EdgeCells));
            }
            foreach (var (def, count) in new[] { ("Turret_MiniTurret", 9), ("Turret_Mortar", 3) })
            {
                Assert.Equal(count, All(map, def).Count);
                // Mini-turrets and mortars may be anywhere in the camp's outer four-cell band.
                Assert.All(All(map, def), t => Assert.True(camp.Contains(t.Position) && !camp.ContractedBy(4).Contains(t.Position)));
            }
            var walls = All(map, "Wall");
            // At least three quarters of the ring (249 cells) is walled, but at most 331, so the
            // ring has at least one gap.
            Assert.InRange(walls.Count, ring.Count * 3 / 4, ring.Count - 1);
            Assert.All(walls, w => Assert.True(ring.Contains(w.Position) && w.Stuff == ThingDefOf.WoodLog));
            var ieds = All(map, "TrapIED_HighExplosive");
            Assert.NotEmpty(ieds);
            Assert.All(ieds, t => Assert.Contains(t.Position, ring));
            Assert.All(walls.Concat(ieds).Concat(All(map, "Turret_Mortar")), t => Assert.Same(pirates, t.Faction));
            // The settlement's defenders and stockpile.
            Assert.NotEmpty(map.mapPawns.SpawnedPawnsInFaction(pirates));
            Assert.All(map.mapPawns.SpawnedPawnsInFaction(pirates), p => Assert.True(camp.Contains(p.Position)));
            Assert.NotEmpty(All(map, "Steel"));
        }

        [Fact]
        public void LargeCampGenStepRunsOnlyOnTheMapOfASiteWithTheLargeCampPart()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            Assert.True(DefDatabase<IncidentDef>.GetNamed("Kurin_EnemyCamp").Worker.TryExecute(new IncidentParms()));
            var map = MapGenerator.GenerateMap(new IntVec3(100, 1, 100), Find.WorldObjects.Sites.Last(), DefDatabase<MapGeneratorDef>.GetNamed("Encounter"));
            // The ordinary camp incident gives 6 mini-turrets and 3 mortars, but none of the large
            // camp's autocannons or walls.
            Assert.Equal(6, All(map, "Turret_MiniTurret").Count);
            Assert.Equal(3, All(map, "Turret_Mortar").Count);
            Assert.Empty(All(map, "Turret_Autocannon").Concat(All(map, "Wall")));
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void ShipCoreClearsItsRectOfBuildingsAndRoofAndResolvesItsPregen()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var rect = CellRect.CenteredOn(map.Center, 20, 20);
            var pirates = TestGame.FactionOf("Pirate");
            var wall = TestGame.Spawn("Wall", map, rect.CenterCell, pirates);
            var steel = TestGame.Spawn("Steel", map, rect.CenterCell + IntVec3.East);
            var outside = TestGame.Spawn("Wall", map, rect.Min - new IntVec3(1, 0, 1));
            // The roof covers the rect plus a one-cell border. Afterwards the rect must be
            // unroofed and the border still roofed. Of the three things spawned, only the faction
            // wall inside the rect is removed. The steel item inside and the wall outside stay.
            foreach (var c in rect.ExpandedBy(1)) map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed);

            Resolve(map, "symbolResolverKurinEndGameShipCore", rect, pirates);

            Assert.Empty(Log.errors);
            Assert.True(wall.Destroyed);
            Assert.True(steel.Spawned && outside.Spawned);
            Assert.DoesNotContain(rect.Cells, c => c.Roofed(map));
            Assert.True(rect.ExpandedBy(1).EdgeCells.All(c => c.Roofed(map)));
        }

        [Fact]
        public void CampWallsAndSandbagsRingTheRectInLinesWithGapsOrWholeWhenItIsSmall()
        {
            // Runs the same checks for the walls resolver with wood and the sandbags resolver with
            // cloth, each in a new game.
            foreach (var (symbol, def, stuff) in new[] { ("symbolResolverKurinLargeEnemyCampWalls", "Wall", "WoodLog"), ("symbolResolverKurinLargeEnemyCampSandbags", "Sandbags", "Cloth") })
            {
                TestGame.NewGame();
                var map = TestGame.NewMap();
                var pirates = TestGame.FactionOf("Pirate");
                var big = new CellRect(5, 5, 40, 40);
                var small = new CellRect(50, 50, 6, 6);
                // Steel on the big rect's corner blocks that edge cell, so no piece may be built
                // there.
                var blocked = TestGame.Spawn("Steel", map, big.Min);

                Resolve(map, symbol, big, pirates);
                Resolve(map, symbol, small, pirates);

                Assert.Empty(Log.errors);
                var built = All(map, def);
                Assert.All(built, t => Assert.True(t.Faction == pirates && t.Stuff.defName == stuff));
                var onBig = built.Where(t => big.Contains(t.Position)).ToList();
                // The 40x40 rect has 156 edge cells, so between 117 and 154 pieces, which leaves
                // at least two gaps.
                Assert.InRange(onBig.Count, big.EdgeCellsCount * 3 / 4, big.EdgeCellsCount - 2);
                Assert.All(onBig, t => Assert.Contains(t.Position, big.EdgeCells));
                Assert.True(blocked.Spawned);
                Assert.DoesNotContain(onBig, t => t.Position == big.Min);
                // The 6x6 rect gets a piece on every one of its 20 edge cells. Both sides are
                // sorted by x then z so the sequences compare regardless of order.
                Assert.Equal(small.EdgeCells.OrderBy(c => c.x).ThenBy(c => c.z), built.Where(t => small.Contains(t.Position)).Select(t => t.Position).OrderBy(c => c.x).ThenBy(c => c.z));
            }
        }
    }
}
