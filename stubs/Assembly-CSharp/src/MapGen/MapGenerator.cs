// Stand-in for the host game (Verse/RimWorld), not the real thing: a map generator runs its gen steps, in order, on a new map.
using System.Collections.Generic;
using System.Linq;
using RimWorld.Planet;

namespace Verse
{
    public partial class MapGeneratorDef : Def
    {
        public List<GenStepDef> genSteps = new List<GenStepDef>();
    }

    public partial class GenStepDef : Def
    {
        public GenStep genStep;
        public float order;
        public override void ResolveReferences() { if (genStep != null) genStep.def = this; }
    }

    public struct GenStepParams { }

    public abstract class GenStep
    {
        public GenStepDef def;
        public abstract int SeedPart { get; }
        public abstract void Generate(Map map, GenStepParams parms);
    }

    public static partial class MapGenerator
    {
        /// <summary>A new map of the given size for the parent; each gen step (the generator's and the parent's extra ones) runs in order with the random numbers seeded by the tile and its seed part.</summary>
        public static Map GenerateMap(IntVec3 mapSize, MapParent parent, MapGeneratorDef mapGenerator)
        {
            var map = Current.Game.AddMap(mapSize, parent);
            data.Clear();
            foreach (var step in mapGenerator.genSteps.Concat(parent.ExtraGenStepDefs).OrderBy(s => s.order))
            {
                Rand.PushState(map.Tile * 397 ^ step.genStep.SeedPart);
                try { step.genStep.Generate(map, default); }
                finally { Rand.PopState(); }
            }
            return map;
        }
    }
}

namespace RimWorld
{
    using Verse;

    /// <summary>Scatters count times, each at a random cell that CanScatterAt accepts; nothing when no cell does.</summary>
    public abstract class GenStep_Scatterer : GenStep
    {
        public int count = 1;

        public override void Generate(Map map, GenStepParams parms)
        {
            for (var i = 0; i < count; i++)
                foreach (var c in map.AllCells.InRandomOrder())
                    if (CanScatterAt(c, map)) { ScatterAt(c, map, parms); break; }
        }

        protected virtual bool CanScatterAt(IntVec3 loc, Map map) => loc.InBounds(map);
        protected abstract void ScatterAt(IntVec3 loc, Map map, GenStepParams parms, int count = 1);
    }
}
