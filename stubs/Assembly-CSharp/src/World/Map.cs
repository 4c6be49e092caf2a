// Stand-in for the host game (Verse), not the real thing: a map with plain grids and lists.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using UnityEngine;

namespace Verse
{
    public partial class Map : IThingHolder, ILoadReferenceable
    {
        public int uniqueID;
        public int generationTick;
        public IntVec3 Size;
        public MapParent info_parent;
        public readonly ThingGrid thingGrid;
        public readonly ListerThings listerThings = new ListerThings();
        public readonly MapPawns mapPawns;
        public readonly CellIndices cellIndices;
        public readonly List<MapComponent> components = new List<MapComponent>();

        public Map(IntVec3 size)
        {
            Size = size;
            cellIndices = new CellIndices(this);
            thingGrid = new ThingGrid(this);
            mapPawns = new MapPawns(this);
        }

        public int Index => Find.Maps.IndexOf(this);
        public MapParent Parent => info_parent;
        public int Tile => info_parent?.Tile ?? 0;
        public bool IsPlayerHome => info_parent != null && info_parent.Faction == Faction.OfPlayer;
        public Faction ParentFaction => info_parent?.Faction;
        public CellRect BoundsRect => new CellRect(0, 0, Size.x, Size.z);
        public IntVec3 Center => new IntVec3(Size.x / 2, 0, Size.z / 2);
        public IEnumerable<IntVec3> AllCells => BoundsRect.Cells;
        public T GetComponent<T>() where T : MapComponent => components.OfType<T>().FirstOrDefault();
        public IThingHolder ParentHolder => info_parent;
        public string GetUniqueLoadID() => "Map_" + uniqueID;
        /// <summary>
        /// This stub gives null, whereas the game's map hands back its owner of spawned things.
        /// </summary>
        public ThingOwner GetDirectlyHeldThings() => null;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
        public override string ToString() => "Map-" + uniqueID;
    }

    public class CellIndices
    {
        private readonly int mapSizeX, mapSizeZ;
        public CellIndices(Map map) { mapSizeX = map.Size.x; mapSizeZ = map.Size.z; }
        public int NumGridCells => mapSizeX * mapSizeZ;
        public int CellToIndex(IntVec3 c) => c.z * mapSizeX + c.x;
        public IntVec3 IndexToCell(int ind) => new IntVec3(ind % mapSizeX, 0, ind / mapSizeX);
    }

    public class ThingGrid
    {
        private readonly Map map;
        private readonly List<Thing>[] things;
        public ThingGrid(Map map)
        {
            this.map = map;
            things = new List<Thing>[map.cellIndices.NumGridCells];
            for (var i = 0; i < things.Length; i++) things[i] = new List<Thing>();
        }
        public void Register(Thing t) { foreach (var c in t.OccupiedRect()) if (c.InBounds(map)) things[map.cellIndices.CellToIndex(c)].Add(t); }
        public void Deregister(Thing t) { foreach (var l in things) l.Remove(t); }
        /// <summary>
        /// An out-of-bounds cell gives a fresh empty list here with no error, unlike the game,
        /// which logs one.
        /// </summary>
        public List<Thing> ThingsListAt(IntVec3 c) => c.InBounds(map) ? things[map.cellIndices.CellToIndex(c)] : new List<Thing>();
        public List<Thing> ThingsListAtFast(IntVec3 c) => ThingsListAt(c);
        public IEnumerable<Thing> ThingsAt(IntVec3 c) => ThingsListAt(c);
        public Thing ThingAt(IntVec3 c, ThingDef def) => ThingsListAt(c).FirstOrDefault(t => t.def == def);
        public Thing ThingAt(IntVec3 c, ThingCategory cat) => ThingsListAt(c).FirstOrDefault(t => t.def.category == cat);
        public T ThingAt<T>(IntVec3 c) where T : Thing => ThingsListAt(c).OfType<T>().FirstOrDefault();
    }

    public class ListerThings
    {
        private readonly List<Thing> all = new List<Thing>();
        public List<Thing> AllThings => all;
        public void Add(Thing t) => all.Add(t);
        public void Remove(Thing t) => all.Remove(t);
        public List<Thing> ThingsOfDef(ThingDef def) => all.Where(t => t.def == def).ToList();
        public List<Thing> ThingsInGroup(ThingRequestGroup group) => all.Where(t => ThingRequest.ForGroup(group).Accepts(t)).ToList();
        public List<Thing> ThingsMatching(ThingRequest req) => all.Where(req.Accepts).ToList();
        public IEnumerable<T> GetThingsOfType<T>() where T : Thing => all.OfType<T>();
        public List<Thing> GetAllThings(Predicate<Thing> validator = null, bool lookInHaulSources = false) => all.Where(t => validator == null || validator(t)).ToList();
    }

    public partial class MapPawns
    {
        private readonly Map map;
        public MapPawns(Map map) { this.map = map; }
        public IEnumerable<Pawn> AllPawnsSpawned => map.listerThings.AllThings.OfType<Pawn>().ToList();
        /// <summary>
        /// This holds only spawned pawns, all taken from listerThings. The game's AllPawns also
        /// includes the map's unspawned pawns, such as those held in containers.
        /// </summary>
        public List<Pawn> AllPawns => AllPawnsSpawned.ToList();
        public int AllPawnsSpawnedCount => AllPawnsSpawned.Count();
        public IEnumerable<Pawn> FreeColonistsSpawned => AllPawnsSpawned.Where(p => p.IsColonist).ToList();
        public int FreeColonistsSpawnedCount => FreeColonistsSpawned.Count();
        public IEnumerable<Pawn> FreeColonists => FreeColonistsSpawned;
        public IEnumerable<Pawn> PrisonersOfColonySpawned => AllPawnsSpawned.Where(p => p.IsPrisonerOfColony).ToList();
        public List<Pawn> SpawnedPawnsInFaction(Faction faction) => AllPawnsSpawned.Where(p => p.Faction == faction).ToList();
        public IEnumerable<Pawn> PawnsInFaction(Faction faction) => SpawnedPawnsInFaction(faction);
        public List<Pawn> SpawnedColonyAnimals => AllPawnsSpawned.Where(p => p.Faction == Faction.OfPlayer && p.RaceProps.Animal).ToList();
        public bool AnyPawnBlockingMapRemoval => FreeColonistsSpawned.Any();
    }

    public abstract class MapComponent : IExposable
    {
        public Map map;
        public MapComponent(Map map) { this.map = map; }
        public virtual void MapComponentTick() { }
        public virtual void FinalizeInit() { }
        public virtual void ExposeData() { }
    }

    public partial struct CellRect : IEnumerable<IntVec3>
    {
        public int minX, maxX, minZ, maxZ;
        public CellRect(int minX, int minZ, int width, int height) { this.minX = minX; this.minZ = minZ; maxX = minX + width - 1; maxZ = minZ + height - 1; }
        public static CellRect Empty => new CellRect(0, 0, 0, 0);
        public static CellRect SingleCell(IntVec3 c) => new CellRect(c.x, c.z, 1, 1);
        public static CellRect CenteredOn(IntVec3 center, int radius) => new CellRect(center.x - radius, center.z - radius, radius * 2 + 1, radius * 2 + 1);
        public static CellRect CenteredOn(IntVec3 center, int width, int height) => new CellRect(center.x - width / 2, center.z - height / 2, width, height);
        public static CellRect FromLimits(int minX, int minZ, int maxX, int maxZ) => new CellRect { minX = Math.Min(minX, maxX), minZ = Math.Min(minZ, maxZ), maxX = Math.Max(minX, maxX), maxZ = Math.Max(minZ, maxZ) };
        public int Width { get => maxX - minX + 1; set => maxX = minX + value - 1; }
        public int Height { get => maxZ - minZ + 1; set => maxZ = minZ + value - 1; }
        public int Area => Width * Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;
        public IntVec3 CenterCell => new IntVec3(minX + Width / 2, 0, minZ + Height / 2);
        public Vector3 CenterVector3 => new Vector3(minX + Width / 2f, 0f, minZ + Height / 2f);
        public IntVec3 Min => new IntVec3(minX, 0, minZ);
        public IntVec3 Max => new IntVec3(maxX, 0, maxZ);
        public IntVec3 BottomLeft => new IntVec3(minX, 0, minZ);
        public IntVec3 TopRight => new IntVec3(maxX, 0, maxZ);
        public IntVec3 RandomCell => new IntVec3(Rand.RangeInclusive(minX, maxX), 0, Rand.RangeInclusive(minZ, maxZ));
        public bool Contains(IntVec3 c) => c.x >= minX && c.x <= maxX && c.z >= minZ && c.z <= maxZ;
        public CellRect ExpandedBy(int dist) => new CellRect(minX - dist, minZ - dist, Width + dist * 2, Height + dist * 2);
        public CellRect ContractedBy(int dist) => ExpandedBy(-dist);
        /// <summary>Clips this rect to the map's bounds in place and returns it.</summary>
        public CellRect ClipInsideMap(Map map) => this = FromLimits(Math.Max(minX, 0), Math.Max(minZ, 0), Math.Min(maxX, map.Size.x - 1), Math.Min(maxZ, map.Size.z - 1));
        public bool InBounds(Map map) => minX >= 0 && minZ >= 0 && maxX < map.Size.x && maxZ < map.Size.z;
        public bool Overlaps(CellRect o) => !IsEmpty && !o.IsEmpty && minX <= o.maxX && maxX >= o.minX && minZ <= o.maxZ && maxZ >= o.minZ;
        public IEnumerable<IntVec3> Cells { get { for (var z = minZ; z <= maxZ; z++) for (var x = minX; x <= maxX; x++) yield return new IntVec3(x, 0, z); } }
        /// <summary>Once around the edge: east along the bottom, north up the right side, west along the top, south down the left side.</summary>
        public IEnumerable<IntVec3> EdgeCells
        {
            get
            {
                var cells = new List<IntVec3>();
                if (IsEmpty) return cells;
                for (var x = minX; x <= maxX; x++) cells.Add(new IntVec3(x, 0, minZ));
                for (var z = minZ + 1; z <= maxZ; z++) cells.Add(new IntVec3(maxX, 0, z));
                if (maxZ > minZ) for (var x = maxX - 1; x >= minX; x--) cells.Add(new IntVec3(x, 0, maxZ));
                if (maxX > minX) for (var z = maxZ - 1; z > minZ; z--) cells.Add(new IntVec3(minX, 0, z));
                return cells;
            }
        }
        public IEnumerable<IntVec3> Corners { get { yield return new IntVec3(minX, 0, minZ); yield return new IntVec3(minX, 0, maxZ); yield return new IntVec3(maxX, 0, maxZ); yield return new IntVec3(maxX, 0, minZ); } }
        public IEnumerable<IntVec3> GetEdgeCells(Rot4 dir)
        {
            var r = this;
            return dir.AsInt switch
            {
                0 => Cells.Where(c => c.z == r.maxZ).ToList(),
                1 => Cells.Where(c => c.x == r.maxX).ToList(),
                2 => Cells.Where(c => c.z == r.minZ).ToList(),
                _ => Cells.Where(c => c.x == r.minX).ToList(),
            };
        }
        public Enumerator GetEnumerator() => new Enumerator(this);
        IEnumerator<IntVec3> IEnumerable<IntVec3>.GetEnumerator() => GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => $"({minX},{minZ},{maxX},{maxZ})";
    }

    public static partial class GenGrid
    {
        public static bool InBounds(this IntVec3 c, Map map) => c.x >= 0 && c.z >= 0 && c.x < map.Size.x && c.z < map.Size.z;
        public static List<Thing> GetThingList(this IntVec3 c, Map map) => map.thingGrid.ThingsListAt(c);
        public static T GetFirstThing<T>(this IntVec3 c, Map map) where T : Thing => map.thingGrid.ThingAt<T>(c);
        public static Thing GetFirstThing(this IntVec3 c, Map map, ThingDef def) => map.thingGrid.ThingAt(c, def);
        public static Building GetFirstBuilding(this IntVec3 c, Map map) => map.thingGrid.ThingAt<Building>(c);
        public static Pawn GetFirstPawn(this IntVec3 c, Map map) => map.thingGrid.ThingAt<Pawn>(c);
        public static Thing GetFirstItem(this IntVec3 c, Map map) => c.GetThingList(map).FirstOrDefault(t => t.def.category == ThingCategory.Item);
        /// <summary>
        /// Only things marked Impassable block a cell here, and PassThroughOnly things and terrain
        /// are not checked. The game's Standable rules out both, and Walkable below is the same
        /// test as this one.
        /// </summary>
        public static bool Standable(this IntVec3 c, Map map) => c.InBounds(map) && !c.GetThingList(map).Any(t => t.def.passability == Traversability.Impassable);
        public static bool Walkable(this IntVec3 c, Map map) => c.Standable(map);
    }

    public static class GenAdj
    {
        public static readonly IntVec3[] AdjacentCells = { IntVec3.North, IntVec3.East, IntVec3.South, IntVec3.West, new IntVec3(1, 0, 1), new IntVec3(1, 0, -1), new IntVec3(-1, 0, -1), new IntVec3(-1, 0, 1) };
        public static readonly IntVec3[] CardinalDirections = { IntVec3.North, IntVec3.East, IntVec3.South, IntVec3.West };
        /// <summary>
        /// East and west swap width and depth, but even sizes are not shifted by rotation as in the
        /// game. For example, a 2x2 at (5,5) covers x and z from 5 to 6 whatever the rotation.
        /// </summary>
        public static CellRect OccupiedRect(IntVec3 center, Rot4 rot, IntVec2 size)
        {
            var w = rot.IsHorizontal ? size.z : size.x;
            var h = rot.IsHorizontal ? size.x : size.z;
            return new CellRect(center.x - (w - 1) / 2, center.z - (h - 1) / 2, w, h);
        }
        public static IEnumerable<IntVec3> CellsAdjacent8Way(Thing t) => t.OccupiedRect().ExpandedBy(1).Cells.Where(c => !t.OccupiedRect().Contains(c));
        public static IEnumerable<IntVec3> CellsAdjacentCardinal(Thing t) => CellsAdjacent8Way(t).Where(c => t.OccupiedRect().Cells.Any(o => o.AdjacentToCardinal(c)));
        public static IEnumerable<IntVec3> CellsOccupiedBy(Thing t) => t.OccupiedRect().Cells;
    }
}
