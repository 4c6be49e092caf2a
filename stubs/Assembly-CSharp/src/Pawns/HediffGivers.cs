// Stand-in for the host game (Verse/RimWorld), not the real thing: the race's hediff givers, caravans and world pawns.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;

namespace Verse
{
    /// <summary>Gives its hediff: run on the pawn's health interval, and told of each hediff added to the pawn.</summary>
    public partial class HediffGiver
    {
        public HediffDef hediff;
        public List<BodyPartDef> partsToAffect;
        public virtual void OnIntervalPassed(Pawn pawn, Hediff cause) { }
        /// <summary>False when the hediff did not stay on the pawn.</summary>
        public virtual bool OnHediffAdded(Pawn pawn, Hediff hediff) => true;
    }

    public partial class HediffGiverSetDef : Def
    {
        public List<HediffGiver> hediffGivers = new List<HediffGiver>();
    }

    public partial class RaceProperties
    {
        public List<HediffGiverSetDef> hediffGiverSets;
    }

    public partial class HediffDef
    {
        public static HediffDef Named(string defName) => DefDatabase<HediffDef>.GetNamed(defName);
    }

    public partial class Pawn_HealthTracker
    {
        public IEnumerable<HediffGiver> HediffGivers => pawn.RaceProps.hediffGiverSets?.SelectMany(s => s.hediffGivers) ?? Enumerable.Empty<HediffGiver>();
        public bool WouldDieAfterAddingHediff(Hediff hediff) => WouldDieAfterAddingHediff(hediff.def, hediff.Part, hediff.Severity);
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static partial class HediffDefOf
    {
        public static HediffDef ResurrectionSickness;
    }
}

namespace RimWorld.Planet
{
    using Verse;

    public partial class Caravan : WorldObject { }

    public static class CaravanUtility
    {
        public static bool IsCaravanMember(this Pawn pawn) => pawn.ParentHolder is Caravan;
    }

    public partial class WorldPawns
    {
        public readonly List<Pawn> pawns = new List<Pawn>();
        public bool Contains(Pawn p) => pawns.Contains(p);
    }

    public partial class World
    {
        public WorldPawns worldPawns = new WorldPawns();
    }

    public static class WorldPawnsUtility
    {
        public static bool IsWorldPawn(this Pawn p) => Find.WorldPawns.Contains(p);
    }
}

namespace Verse
{
    public static partial class Find
    {
        public static WorldPawns WorldPawns => World?.worldPawns;
    }
}
