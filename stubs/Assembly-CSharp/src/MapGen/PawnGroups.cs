// Stand-in for the host game (RimWorld), not the real thing: a faction's pawn group makers, and thing set makers that fill stockpiles.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class FactionDef
    {
        public TechLevel techLevel;
        public List<PawnGroupMaker> pawnGroupMakers = new List<PawnGroupMaker>();
    }

    public class PawnGenOption
    {
        public PawnKindDef kind;
        public float selectionWeight = 1f;
    }

    public class PawnGroupMaker
    {
        public PawnGroupKindDef kindDef;
        public float commonality = 100f;
        public List<PawnGenOption> options = new List<PawnGenOption>();
    }

    public class PawnGroupMakerParms
    {
        public PawnGroupKindDef groupKind;
        public int tile = -1;
        public Faction faction;
        public float points;
        public bool inhabitants;
        public int? seed;
    }

    public static class PawnGroupMakerUtility
    {
        /// <summary>Pawns of one of the faction's makers of the group kind: options drawn by weight while their combat power fits in the points left.</summary>
        public static IEnumerable<Pawn> GeneratePawns(PawnGroupMakerParms parms)
        {
            var pawns = new List<Pawn>();
            if (parms.seed.HasValue) Rand.PushState(parms.seed.Value); else Rand.PushState();
            try
            {
                if (!parms.faction.def.pawnGroupMakers.Where(m => m.kindDef == parms.groupKind).TryRandomElementByWeight(m => m.commonality, out var maker))
                {
                    Log.Error($"Faction {parms.faction} of def {parms.faction.def} has no PawnGroupMakers of kind {parms.groupKind}");
                    return pawns;
                }
                // In this stub pawns are drawn only from the maker's options, by weight, until no
                // option fits the points left. The game hands the group to the worker of its kind,
                // which may add traders, carriers or guards.
                var points = parms.points;
                while (maker.options.Where(o => o.kind.combatPower <= points).TryRandomElementByWeight(o => o.selectionWeight, out var option))
                {
                    points -= option.kind.combatPower;
                    pawns.Add(PawnGenerator.GeneratePawn(new PawnGenerationRequest(option.kind, parms.faction, inhabitant: parms.inhabitants)));
                }
            }
            finally { Rand.PopState(); }
            return pawns;
        }
    }

    [DefOf]
    public static class PawnGroupKindDefOf
    {
        public static PawnGroupKindDef Settlement;
        public static PawnGroupKindDef Peaceful;
    }

    public partial class ThingSetMakerDef
    {
        public ThingSetMaker root;
    }

    public struct ThingSetMakerParams
    {
        public FloatRange? totalMarketValueRange;
    }

    public abstract partial class ThingSetMaker
    {
        public List<Thing> Generate() => Generate(default);
        public List<Thing> Generate(ThingSetMakerParams parms)
        {
            var things = new List<Thing>();
            Generate(parms, things);
            return things;
        }
        protected abstract void Generate(ThingSetMakerParams parms, List<Thing> outThings);
    }

    /// <summary>Full stacks of its defs in turn until their market value reaches the asked total (one stack of each when none is asked).</summary>
    public class ThingSetMaker_StacksOfDefs : ThingSetMaker
    {
        public List<ThingDef> thingDefs = new List<ThingDef>();

        protected override void Generate(ThingSetMakerParams parms, List<Thing> outThings)
        {
            var total = parms.totalMarketValueRange?.RandomInRange ?? 0f;
            var value = 0f;
            var i = 0;
            do
            {
                var thing = ThingMaker.MakeThing(thingDefs[i++ % thingDefs.Count]);
                thing.stackCount = thing.def.stackLimit;
                value += thing.MarketValue * thing.stackCount;
                outThings.Add(thing);
            } while (value < total || i < thingDefs.Count);
        }
    }
}
