// Stand-in for the host game (Verse/RimWorld), not the real thing: rooms are the cells joined around a cell without crossing
// impassable things; a power net is the power buildings joined by touching cells; buildings of a def near a cell.
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    /// <summary>A room, named by its lowest cell index: two rooms are equal when they hold the same cells.</summary>
    public partial class Room
    {
        public Map map;
        public int ID = -1;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is Room r && ID >= 0 && r.map == map && r.ID == ID);
        public override int GetHashCode() => ID;
        public static bool operator ==(Room a, Room b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Room a, Room b) => !(a == b);
    }

    public static partial class RegionAndRoomQuery
    {
        /// <summary>The room around the cell: every cell reached through the four neighbours without crossing an impassable thing; none in such a thing.</summary>
        public static Room RoomAt(IntVec3 c, Map map, RegionType allowedRegionTypes = RegionType.Set_Passable)
        {
            if (map == null || !c.InBounds(map)) return null;
            var cells = map.cellIndices;
            var closed = new bool[cells.NumGridCells];
            foreach (var t in map.listerThings.AllThings.Where(t => t.def.passability == Traversability.Impassable))
                foreach (var x in t.OccupiedRect().Where(x => x.InBounds(map))) closed[cells.CellToIndex(x)] = true;
            var start = cells.CellToIndex(c);
            if (closed[start]) return null;
            var room = new Room { map = map, ID = start };
            var queue = new Queue<IntVec3>();
            queue.Enqueue(c);
            closed[start] = true;
            while (queue.Count > 0)
            {
                var cur = queue.Dequeue();
                foreach (var d in GenAdj.CardinalDirections)
                {
                    var next = cur + d;
                    if (!next.InBounds(map) || closed[cells.CellToIndex(next)]) continue;
                    closed[cells.CellToIndex(next)] = true;
                    room.ID = System.Math.Min(room.ID, cells.CellToIndex(next));
                    queue.Enqueue(next);
                }
            }
            return room;
        }

        /// <summary>A room laid out on the map (map.rooms) holding the thing's cell, else the room around it.</summary>
        public static Room GetRoom(this Thing thing, RegionType allowedRegionTypes = RegionType.Set_Passable) =>
            thing.MapHeld?.rooms.FirstOrDefault(r => r.cells.Contains(thing.PositionHeld)) ?? RoomAt(thing.PositionHeld, thing.MapHeld, allowedRegionTypes);
    }

    public static partial class GridsUtility
    {
        /// <summary>The building standing on the cell.</summary>
        public static Building GetEdifice(this IntVec3 c, Map map) => c.GetFirstBuilding(map);
    }

    public partial class ListerBuldingOfDefInProximity
    {
        public Map map;
        public ListerBuldingOfDefInProximity(Map map) { this.map = map; }
        public List<Thing> GetForCell(IntVec3 cell, float radius, ThingDef def) =>
            map.listerThings.ThingsOfDef(def).Where(t => t.Position.DistanceTo(cell) <= radius).ToList();
    }

    public partial class Map
    {
        private ListerBuldingOfDefInProximity listerBuldingOfDefInProximityInt;
        public ListerBuldingOfDefInProximity listerBuldingOfDefInProximity => listerBuldingOfDefInProximityInt ??= new ListerBuldingOfDefInProximity(this);
    }
}

namespace RimWorld
{
    using Verse;

    /// <summary>Power buildings joined together; it has an active source while a generator gives power or a battery holds some.</summary>
    public partial class PowerNet
    {
        public List<CompPower> connectors = new List<CompPower>();
        public bool HasActivePowerSource => connectors.Any(c => c is CompPowerTrader t && t.PowerOn && t.PowerOutput > 0f || c is CompPowerBattery b && b.StoredEnergy > 0f);
    }

    public abstract partial class CompPower
    {
        /// <summary>The power buildings reached from this one through touching cells.</summary>
        public PowerNet PowerNet
        {
            get
            {
                if (!parent.Spawned) return null;
                var net = new PowerNet();
                var queue = new Queue<CompPower>();
                queue.Enqueue(this);
                net.connectors.Add(this);
                while (queue.Count > 0)
                {
                    var cur = queue.Dequeue().parent;
                    foreach (var cell in cur.OccupiedRect().ExpandedBy(1).Cells.Where(c => c.InBounds(cur.Map)))
                        foreach (var comp in cell.GetThingList(cur.Map).OfType<ThingWithComps>().SelectMany(t => t.GetComps<CompPower>()))
                            if (!net.connectors.Contains(comp)) { net.connectors.Add(comp); queue.Enqueue(comp); }
                }
                return net;
            }
        }
    }
}
