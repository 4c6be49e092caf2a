// Stand-in for the host game (Verse/RimWorld), not the real thing: edifices wiped on spawn, beds, geysers, power conduits, and the cell, rect and rounding helpers map generation uses.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public partial class ThingDef
    {
        /// <summary>A building one cannot walk on (a wall, a door, a cooler): one to a cell.</summary>
        public bool IsEdifice() => category == ThingCategory.Building && passability != Traversability.Standable;
    }

    public static partial class GenSpawn
    {
        /// <summary>An edifice takes the place of the edifices already in its cells.</summary>
        private static void WipeExistingThings(Thing newThing, Map map)
        {
            if (!newThing.def.IsEdifice()) return;
            foreach (var t in newThing.OccupiedRect().Cells.Where(c => c.InBounds(map)).SelectMany(c => c.GetThingList(map)).Distinct().ToList())
                if (t != newThing && t.def.IsEdifice() && t.def.destroyable) t.Destroy();
        }

        /// <summary>Whether a thing of the def placed there would cover a thing the predicate picks.</summary>
        public static bool WouldWipeAnythingWith(IntVec3 thingPos, Rot4 thingRot, BuildableDef thingDef, Map map, Predicate<Thing> predicate) =>
            GenAdj.OccupiedRect(thingPos, thingRot, ((ThingDef)thingDef).size).Cells.Any(c => c.GetThingList(map).Any(t => predicate(t)));
    }

    public partial struct CellRect
    {
        public int EdgeCellsCount => EdgeCells.Count();
        public bool FullyContainedWithin(CellRect within) => minX >= within.minX && maxX <= within.maxX && minZ >= within.minZ && maxZ <= within.maxZ;
    }

    public partial struct CellRect
    {
        public struct Enumerator : IEnumerator<IntVec3>
        {
            private readonly IEnumerator<IntVec3> cells;
            public Enumerator(CellRect rect) { cells = rect.Cells.GetEnumerator(); }
            public IntVec3 Current => cells.Current;
            object System.Collections.IEnumerator.Current => Current;
            public bool MoveNext() => cells.MoveNext();
            public void Reset() => cells.Reset();
            public void Dispose() => cells.Dispose();
        }
    }


    public static partial class ThingCompUtility
    {
        public static bool HasComp<T>(this Thing thing) where T : ThingComp => thing.TryGetComp<T>() != null;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Building_Bed : Building
    {
        public bool ForPrisoners;
    }

    public partial class Building_SteamGeyser : Building { }

    /// <summary>A conduit: carries power, draws none.</summary>
    public partial class CompPowerTransmitter : CompPower { }

    public static partial class ThingDefOf
    {
        public static ThingDef PowerConduit;
        public static ThingDef Sandbags;
        public static ThingDef Cloth;
        public static ThingDef Wall;
    }
}
