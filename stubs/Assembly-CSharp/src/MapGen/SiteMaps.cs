// Stand-in for the host game (Verse/RimWorld.Planet), not the real thing: the gen steps a site's parts add to its map, the values gen steps hand on to each other, and a gen step that pushes a symbol.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using RimWorld.Planet;

namespace Verse
{
    public partial class GenStepDef
    {
        public SitePartDef linkWithSite;
    }

    public static partial class MapGenerator
    {
        private static readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public static bool TryGetVar<T>(string name, out T var)
        {
            var ok = data.TryGetValue(name, out var o);
            var = ok ? (T)o : default;
            return ok;
        }

        public static void SetVar<T>(string name, T var) => data[name] = var;
    }

    /// <summary>Pushes its symbol on the whole map, for the map's faction, and resolves it.</summary>
    public class GenStep_Symbol : GenStep
    {
        public string symbol;
        public override int SeedPart => 1731520389;

        public override void Generate(Map map, GenStepParams parms)
        {
            BaseGen.globalSettings.map = map;
            BaseGen.symbolStack.Push(symbol, new ResolveParams { rect = map.BoundsRect, faction = map.ParentFaction });
            BaseGen.Generate();
        }
    }
}

namespace Verse.Noise
{
    /// <summary>Only for the namespace: a part names it in a using and calls nothing in it.</summary>
    public static class NoiseNamespace { }
}

namespace RimWorld.Planet
{
    using Verse;

    public partial class MapParent
    {
        /// <summary>Gen steps added to the map generator's for this parent's map.</summary>
        public virtual IEnumerable<GenStepDef> ExtraGenStepDefs => Enumerable.Empty<GenStepDef>();
    }

    public partial class Site
    {
        /// <summary>The gen steps linked with the site's parts.</summary>
        public override IEnumerable<GenStepDef> ExtraGenStepDefs => DefDatabase<GenStepDef>.AllDefs.Where(s => s.linkWithSite != null && parts.Any(p => p.def == s.linkWithSite));
    }
}
