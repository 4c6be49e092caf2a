// Stand-in for the host game (Verse.AI.Group), not the real thing: a lord moves along its graph's transitions when a trigger fires, and an assault toil.
using System.Linq;
using RimWorld;
using Verse.AI;

namespace Verse.AI.Group
{
    public enum TriggerSignalType { Tick, FactionRelationsChanged }

    public struct TriggerSignal
    {
        public TriggerSignalType type;
        public TriggerSignal(TriggerSignalType type) { this.type = type; }
    }

    public abstract partial class Trigger
    {
        public abstract bool ActivateOn(Lord lord, TriggerSignal signal);
    }

    public partial class Lord
    {
        private bool? hostileToPlayer;
        private bool HostileToPlayerNow => faction != null && faction.HostileTo(Faction.OfPlayer);

        /// <summary>On the lord's tick: a FactionRelationsChanged signal when its faction's hostility to the player changed since its job was set
        /// or the last tick, then a Tick signal.</summary>
        public void CheckTransitions()
        {
            var hostile = HostileToPlayerNow;
            if (hostileToPlayer.HasValue && hostileToPlayer != hostile) CheckTransitionOnSignal(new TriggerSignal(TriggerSignalType.FactionRelationsChanged));
            hostileToPlayer = hostile;
            CheckTransitionOnSignal(new TriggerSignal(TriggerSignalType.Tick));
        }

        /// <summary>Goes to the target of the first transition out of the current toil that one of its triggers fires.</summary>
        public bool CheckTransitionOnSignal(TriggerSignal signal)
        {
            var transition = Graph?.transitions.FirstOrDefault(t => t.sources.Contains(CurLordToil) && t.triggers.Any(tr => tr.ActivateOn(this, signal)));
            if (transition == null) return false;
            GotoToil(transition.target);
            return true;
        }
    }

    public class Trigger_BecamePlayerEnemy : Trigger
    {
        public override bool ActivateOn(Lord lord, TriggerSignal signal) =>
            signal.type == TriggerSignalType.FactionRelationsChanged && lord.faction != null && lord.faction.HostileTo(Faction.OfPlayer);
    }
}

namespace RimWorld
{
    using Verse;
    using Verse.AI.Group;

    public class LordToil_AssaultColony : LordToil
    {
        public override void UpdateAllDuties()
        {
            foreach (var p in lord.ownedPawns) p.mindState.duty = new PawnDuty(DutyDefOf.AssaultColony);
        }
    }

    [DefOf]
    public static class DutyDefOf
    {
        public static DutyDef AssaultColony;
    }
}
