// Stand-in for the host game (Verse/RimWorld), not the real thing: terrain and roof grids, the map's outdoor temperature, and reaching the map edge.
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class BuildableDef
    {
        public TerrainAffordanceDef terrainAffordanceNeeded;
    }

    public partial class TerrainDef
    {
        public bool layerable;
        public bool carpet;
        public bool isPaintable;
        public Traversability passability;
        public List<TerrainAffordanceDef> affordances = new List<TerrainAffordanceDef>();
        public TerrainDef driesTo;
        public bool IsCarpet => carpet;
        public static TerrainDef Named(string defName) => DefDatabase<TerrainDef>.GetNamed(defName);
    }

    public partial class TerrainAffordanceDef : Def { }

    public partial class RoofDef : Def { }

    public partial class ThingDef
    {
        public bool destroyable = true;
    }

    /// <summary>The terrain of each cell (soil on a new map; a floor is laid over what was there, which stays underneath) and its paint colour.</summary>
    public class TerrainGrid
    {
        private readonly Map map;
        private readonly TerrainDef[] topGrid, underGrid;
        private readonly ColorDef[] colorGrid;

        public TerrainGrid(Map map)
        {
            this.map = map;
            var n = map.cellIndices.NumGridCells;
            topGrid = new TerrainDef[n]; underGrid = new TerrainDef[n]; colorGrid = new ColorDef[n];
            var soil = DefDatabase<TerrainDef>.GetNamedSilentFail("Soil");
            for (var i = 0; i < n; i++) topGrid[i] = soil;
        }

        private int Ind(IntVec3 c) => map.cellIndices.CellToIndex(c);
        public TerrainDef TerrainAt(IntVec3 c) => topGrid[Ind(c)];
        public ColorDef ColorAt(IntVec3 c) => colorGrid[Ind(c)];
        public void SetTerrainColor(IntVec3 c, ColorDef color) => colorGrid[Ind(c)] = color;

        public void SetTerrain(IntVec3 c, TerrainDef newTerr)
        {
            var i = Ind(c);
            if (newTerr.layerable && !(topGrid[i]?.layerable ?? false)) underGrid[i] = topGrid[i];
            else if (!newTerr.layerable) underGrid[i] = null;
            topGrid[i] = newTerr;
            colorGrid[i] = null;
        }

        /// <summary>Takes the floor off: the terrain underneath comes back.</summary>
        public void RemoveTopLayer(IntVec3 c, bool doLeavings = true)
        {
            var i = Ind(c);
            // doLeavings is ignored in this stub, where only the grids change; the game drops the
            // floor's leavings when it is true.
            if (underGrid[i] == null) return;
            topGrid[i] = underGrid[i];
            underGrid[i] = null;
            colorGrid[i] = null;
        }
    }

    public class RoofGrid
    {
        private readonly Map map;
        private readonly RoofDef[] roofs;
        public RoofGrid(Map map) { this.map = map; roofs = new RoofDef[map.cellIndices.NumGridCells]; }
        public RoofDef RoofAt(IntVec3 c) => c.InBounds(map) ? roofs[map.cellIndices.CellToIndex(c)] : null;
        public bool Roofed(IntVec3 c) => RoofAt(c) != null;
        public void SetRoof(IntVec3 c, RoofDef def) { if (c.InBounds(map)) roofs[map.cellIndices.CellToIndex(c)] = def; }
    }

    /// <summary>The map's outdoor temperature, 21 °C unless set.</summary>
    public class MapTemperature
    {
        /// <summary>
        /// A plain field in this stub that stays at 21 unless it is set; the game's OutdoorTemp
        /// follows the tile's climate, season and weather.
        /// </summary>
        public float outdoorTemp = 21f;
        public float OutdoorTemp => outdoorTemp;
    }

    public enum TraverseMode : byte { ByPawn, PassDoors, NoPassClosedDoors, PassAllDestroyableThings }

    /// <summary>Reaching by walking over cells that hold nothing impassable (doors pass).</summary>
    public class Reachability
    {
        private readonly Map map;
        public Reachability(Map map) { this.map = map; }

        /// <summary>
        /// traverseParams is ignored in this stub: only impassable terrain or impassable things
        /// block, whatever the traverse mode. The game's check depends on the mode and the pawn.
        /// </summary>
        public bool CanReachMapEdge(IntVec3 c, TraverseParms traverseParams)
        {
            if (!Passable(c)) return false;
            var seen = new bool[map.cellIndices.NumGridCells];
            seen[map.cellIndices.CellToIndex(c)] = true;
            var open = new Queue<IntVec3>();
            open.Enqueue(c);
            while (open.Count > 0)
            {
                var cur = open.Dequeue();
                if (cur.x == 0 || cur.z == 0 || cur.x == map.Size.x - 1 || cur.z == map.Size.z - 1) return true;
                foreach (var d in GenAdj.CardinalDirections)
                {
                    var next = cur + d;
                    if (!next.InBounds(map) || seen[map.cellIndices.CellToIndex(next)]) continue;
                    seen[map.cellIndices.CellToIndex(next)] = true;
                    if (Passable(next)) open.Enqueue(next);
                }
            }
            return false;
        }

        private bool Passable(IntVec3 c)
        {
            if (!c.InBounds(map) || map.terrainGrid.TerrainAt(c)?.passability == Traversability.Impassable) return false;
            foreach (var t in map.thingGrid.ThingsListAt(c))
                if (t.def.passability == Traversability.Impassable) return false;
            return true;
        }
    }

    public partial class Map
    {
        private TerrainGrid terrainGridInt;
        private RoofGrid roofGridInt;
        private Reachability reachabilityInt;
        public MapTemperature mapTemperature = new MapTemperature();
        public TerrainGrid terrainGrid => terrainGridInt ??= new TerrainGrid(this);
        public RoofGrid roofGrid => roofGridInt ??= new RoofGrid(this);
        public Reachability reachability => reachabilityInt ??= new Reachability(this);
    }

    public static partial class GenGrid
    {
        public static bool Roofed(this IntVec3 c, Map map) => map.roofGrid.Roofed(c);
        public static bool SupportsStructureType(this IntVec3 c, Map map, TerrainAffordanceDef surfaceType) =>
            surfaceType == null || c.GetTerrain(map).affordances.Contains(surfaceType);
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static class TerrainAffordanceDefOf
    {
        public static TerrainAffordanceDef Heavy;
    }

    [DefOf]
    public static class RoofDefOf
    {
        public static RoofDef RoofConstructed;
    }

    public static partial class GenConstruct
    {
        public static bool CanBuildOnTerrain(BuildableDef entDef, IntVec3 c, Map map, Rot4 rot, Thing thingToIgnore = null, ThingDef stuffDef = null) =>
            c.SupportsStructureType(map, entDef.terrainAffordanceNeeded);
    }

    public partial class CompTerrainPumpDry : ThingComp
    {
        /// <summary>Dries the cell: wet terrain turns into what it dries to.</summary>
        public static void AffectCell(Map map, IntVec3 c)
        {
            var dry = map.terrainGrid.TerrainAt(c).driesTo;
            if (dry != null) map.terrainGrid.SetTerrain(c, dry);
        }
    }
}
