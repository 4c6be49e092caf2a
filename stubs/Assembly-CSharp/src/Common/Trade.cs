// Stand-in for the host game (RimWorld), not the real thing: trader kinds and their stock generators, trade deals, the game's history.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public abstract partial class StockGenerator
    {
        public abstract IEnumerable<Thing> GenerateThings(int forTile, Faction faction = null);
        public abstract bool HandlesThingDef(ThingDef thingDef);
    }

    public partial class TraderKindDef : Def
    {
        public List<StockGenerator> stockGenerators = new List<StockGenerator>();
        public bool WillTrade(ThingDef td) => stockGenerators.Any(g => g.HandlesThingDef(td));
    }

    /// <summary>One line of a deal: how many of it change hands.</summary>
    public partial class Tradeable
    {
        public int countToTransfer;
    }

    public partial class TradeDeal
    {
        public readonly List<Tradeable> tradeables = new List<Tradeable>();

        /// <summary>Executes the deal; something was traded when any line moves a count.</summary>
        public bool TryExecute(out bool actuallyTraded)
        {
            actuallyTraded = tradeables.Any(t => t.countToTransfer != 0);
            return true;
        }
    }

    /// <summary>The game's history, saved with the game.</summary>
    public partial class History : IExposable
    {
        public virtual void ExposeData() { }
    }
}

namespace Verse
{
    using RimWorld;

    public partial class ThingDef
    {
        public float volumePerUnit = 1f;
        public float VolumePerUnit => volumePerUnit;
        public float BaseMarketValue => GetStatValueAbstract(StatDefOf.MarketValue);
    }

    public partial class Game
    {
        public History history = new History();
    }
}
