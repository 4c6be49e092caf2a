// Stand-in for the host game (Verse), not the real thing: a map's areas, each a set of cells.
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    /// <summary>A set of a map's cells.</summary>
    public abstract class Area
    {
        public AreaManager areaManager;
        private readonly HashSet<IntVec3> cells = new HashSet<IntVec3>();
        protected Area(AreaManager areaManager) { this.areaManager = areaManager; }
        public bool this[IntVec3 c]
        {
            get => cells.Contains(c);
            set { if (value) cells.Add(c); else cells.Remove(c); }
        }
        public IEnumerable<IntVec3> ActiveCells => cells;
    }

    /// <summary>The areas of a map.</summary>
    public class AreaManager
    {
        public readonly List<Area> AllAreas = new List<Area>();
        public T Get<T>() where T : Area => AllAreas.OfType<T>().FirstOrDefault();
    }

    public partial class Map
    {
        public readonly AreaManager areaManager = new AreaManager();
    }
}
