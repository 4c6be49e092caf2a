// Stand-in for the host game (RimWorld.BaseGen), not the real thing: the symbol stack, its global settings, and the rule defs that map a symbol to its resolvers.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI.Group;

namespace RimWorld.BaseGen
{
    public partial struct ResolveParams
    {
        public CellRect rect;
        public Faction faction;
        public TerrainDef floorDef;
        public ThingDef wallStuff;
        public ThingDef wallThingDef;
        public bool? floorOnlyIfTerrainSupports;
        public bool? allowBridgeOnAnyImpassableTerrain;
        public float? chanceToSkipFloor;
        public PawnGroupKindDef pawnGroupKindDef;
        public PawnGroupMakerParms pawnGroupMakerParams;
        public Lord singlePawnLord;
        public Predicate<IntVec3> singlePawnSpawnCellExtraPredicate;
        public Lord settlementLord;
        public int? settlementPawnGroupSeed;
        public bool? settlementDontGeneratePawns;
        public bool? attackWhenPlayerBecameEnemy;
        public ThingSetMakerDef thingSetMakerDef;
        public float? stockpileMarketValue;
        public float? edgeUnpolluteChance;
    }

    public partial class GlobalSettings
    {
        public Map map;
    }

    /// <summary>Last in, first out.</summary>
    public class SymbolStack
    {
        private readonly Stack<(string symbol, ResolveParams rp)> stack = new Stack<(string, ResolveParams)>();
        public bool Empty => stack.Count == 0;
        public void Push(string symbol, ResolveParams resolveParams, string customNameForPath = null) => stack.Push((symbol, resolveParams));
        public (string symbol, ResolveParams rp) Pop() => stack.Pop();
        public void Clear() => stack.Clear();
    }

    public static class BaseGen
    {
        public static GlobalSettings globalSettings = new GlobalSettings();
        public static SymbolStack symbolStack = new SymbolStack();

        /// <summary>Pops and resolves symbols until the stack is empty; each symbol goes to a resolver of its rules that can resolve it.</summary>
        public static void Generate()
        {
            while (!symbolStack.Empty)
            {
                var (symbol, rp) = symbolStack.Pop();
                var resolvers = DefDatabase<RuleDef>.AllDefs.Where(r => r.symbol == symbol).SelectMany(r => r.resolvers).Where(r => r.CanResolve(rp)).ToList();
                if (resolvers.Count == 0)
                {
                    Log.Error("Could not find any RuleDef for symbol \"" + symbol + "\" with any resolver that could resolve it.");
                    continue;
                }
                resolvers.RandomElement().Resolve(rp);
            }
        }
    }

    public abstract class SymbolResolver
    {
        public virtual bool CanResolve(ResolveParams rp) => true;
        public abstract void Resolve(ResolveParams rp);
    }

    public class RuleDef : Def
    {
        public string symbol;
        public List<SymbolResolver> resolvers = new List<SymbolResolver>();
    }

    public static class BaseGenUtility
    {
        /// <summary>A random floor (layerable terrain); carpets only when allowed.</summary>
        public static TerrainDef RandomBasicFloorDef(Faction faction, bool allowCarpet = false) =>
            DefDatabase<TerrainDef>.AllDefs.Where(t => t.layerable && (allowCarpet || !t.IsCarpet)).RandomElement();
    }
}
