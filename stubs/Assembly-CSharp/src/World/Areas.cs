// Stand-in for the host game (Verse), not the real thing: a map's areas, each a set of cells.
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public abstract partial class Area
    {
        public IEnumerable<IntVec3> ActiveCells => areaManager.map.AllCells.Where(c => this[c]);
    }

    /// <summary>The areas of a map.</summary>
    public partial class AreaManager
    {
        public readonly List<Area> AllAreas = new List<Area>();
        public T Get<T>() where T : Area => AllAreas.OfType<T>().FirstOrDefault();
    }
}
