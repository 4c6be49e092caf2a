// Stand-in for the host game (Verse / RimWorld), not the real thing: what a hauling work giver and its job check:
// forbidden things, designations, fire, fail reasons, destination claims and progress bars.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;

namespace Verse
{
    public partial class CompForbiddable : ThingComp
    {
        public bool Forbidden;
        public override void PostExposeData() { Scribe_Values.Look(ref Forbidden, "forbidden"); }
    }

    public static partial class ForbidUtility
    {
        /// <summary>Forbidden to a player's pawn when the thing's forbiddable comp says so.</summary>
        public static bool IsForbidden(this Thing t, Pawn pawn) => pawn.Faction == Faction.OfPlayer && (t.TryGetComp<CompForbiddable>()?.Forbidden ?? false);
    }

    public partial class DesignationDef : Def { }

    public class Designation
    {
        public LocalTargetInfo target;
        public DesignationDef def;
        public Designation(LocalTargetInfo target, DesignationDef def) { this.target = target; this.def = def; }
    }

    public class DesignationManager
    {
        public readonly List<Designation> designations = new List<Designation>();
        public void AddDesignation(Designation newDes) => designations.Add(newDes);
        public Designation DesignationOn(Thing t, DesignationDef def) => designations.FirstOrDefault(d => d.target.Thing == t && d.def == def);
    }

    public class PawnDestinationReservationManager
    {
        public readonly Dictionary<Pawn, IntVec3> reservations = new Dictionary<Pawn, IntVec3>();
        public void Reserve(Pawn p, Job job, IntVec3 loc) => reservations[p] = loc;
    }

    public partial class Map
    {
        public readonly DesignationManager designationManager = new DesignationManager();
        public readonly PawnDestinationReservationManager pawnDestinationReservationManager = new PawnDestinationReservationManager();
    }
}

namespace Verse.AI
{
    public static class JobFailReason
    {
        public static string Reason;
        public static void Is(string reason, string jobString = null) => Reason = reason;
    }

    public static partial class ToilEffects
    {
        /// <summary>Progress bars are drawing only.</summary>
        public static Toil WithProgressBarToilDelay(this Toil toil, TargetIndex ind, bool interpolateBetweenActorAndTarget = false, float offsetZ = -0.5f) => toil;
    }
}

namespace RimWorld
{
    [DefOf]
    public static partial class DesignationDefOf
    {
        public static DesignationDef Deconstruct;
    }
}
