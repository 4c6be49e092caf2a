// Stand-in for the host game (Verse), not the real thing: acceptance reports, and the place workers a buildable def lists.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    /// <summary>Yes, or no with a reason.</summary>
    public struct AcceptanceReport
    {
        private readonly string reasonText;
        private readonly bool acceptedInt;
        public AcceptanceReport(string reasonText) { acceptedInt = false; this.reasonText = reasonText; }
        public bool Accepted => acceptedInt;
        public string Reason => reasonText;
        public static AcceptanceReport WasAccepted => new AcceptanceReport(null, true);
        public static AcceptanceReport WasRejected => new AcceptanceReport(null, false);
        private AcceptanceReport(string reasonText, bool accepted) { this.reasonText = reasonText; acceptedInt = accepted; }
        public static implicit operator AcceptanceReport(bool value) => value ? WasAccepted : WasRejected;
        public static implicit operator AcceptanceReport(string value) => new AcceptanceReport(value);
        public static implicit operator AcceptanceReport(TaggedString value) => new AcceptanceReport(value.RawText);
    }

    public partial class PlaceWorker
    {
        public virtual AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map, Thing thingToIgnore = null, Thing thing = null) => true;
    }

    public partial class BuildableDef
    {
        public List<Type> placeWorkers;
        private List<PlaceWorker> placeWorkersInstantiatedInt;
        public List<PlaceWorker> PlaceWorkers => placeWorkersInstantiatedInt ??= (placeWorkers ?? new List<Type>()).Select(t => (PlaceWorker)Activator.CreateInstance(t)).ToList();
    }
}
