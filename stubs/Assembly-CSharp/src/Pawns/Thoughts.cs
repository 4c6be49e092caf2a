// Stand-in for the host game (RimWorld), not the real thing: thought workers, thoughts on a death, hostility,
// history events and the sowing job.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI;

namespace RimWorld
{
    public struct ThoughtState
    {
        private int stageIndex;
        public static ThoughtState Inactive => new ThoughtState { stageIndex = -1 };
        public static ThoughtState ActiveAtStage(int stageIndex) => new ThoughtState { stageIndex = stageIndex };
        public bool Active => stageIndex >= 0;
        public int StageIndex => stageIndex;
        public static implicit operator ThoughtState(bool value) => value ? ActiveAtStage(0) : Inactive;
    }

    public partial class ThoughtWorker
    {
        public ThoughtDef def;
        public ThoughtState CurrentSocialState(Pawn p, Pawn other) => CurrentSocialStateInternal(p, other);
        protected virtual ThoughtState CurrentSocialStateInternal(Pawn p, Pawn other) => ThoughtState.Inactive;
    }

    public partial class ThoughtDef
    {
        private ThoughtWorker workerInt;
        public ThoughtWorker Worker
        {
            get
            {
                if (workerInt == null && workerClass != null) { workerInt = (ThoughtWorker)Activator.CreateInstance(workerClass); workerInt.def = this; }
                return workerInt;
            }
        }
    }

    public enum PawnDiedOrDownedThoughtsKind : byte { Died, Downed }

    public static class PawnDiedOrDownedThoughtsUtility
    {
        /// <summary>Called when a pawn dies or goes down; the host's own thoughts on it are not part of the stand-in.</summary>
        public static void TryGiveThoughts(Pawn victim, DamageInfo? dinfo, PawnDiedOrDownedThoughtsKind thoughtsKind) { }
    }

    public static class GenHostility
    {
        public static bool HostileTo(this Thing a, Thing b) => a.Faction != null && b.Faction != null && a.Faction.HostileTo(b.Faction);
    }

    public partial struct HistoryEvent
    {
        public HistoryEventDef def;
        public HistoryEvent(HistoryEventDef def) { this.def = def; }
    }

    /// <summary>Records the events of the game with their tick.</summary>
    public partial class HistoryEventsManager
    {
        public readonly List<(HistoryEventDef def, int tick)> events = new List<(HistoryEventDef, int)>();
        /// <summary>
        /// Only stores the event and its tick and ignores canApplySelfTookThoughts; RimWorld also
        /// passes the event on to ideos and thoughts.
        /// </summary>
        public void RecordEvent(HistoryEvent historyEvent, bool canApplySelfTookThoughts = true) => events.Add((historyEvent.def, Find.TickManager.TicksGame));
        public int GetRecentCountWithinTicks(HistoryEventDef def, int duration = GenDate.TicksPerDay) =>
            events.Count(e => e.def == def && Find.TickManager.TicksGame - e.tick <= duration);
    }

    [DefOf]
    public static partial class HistoryEventDefOf
    {
        public static HistoryEventDef SowedPlant;
    }

    /// <summary>Goes to the cell and sows the job's plant there.</summary>
    public partial class JobDriver_PlantSow : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job);

        /// <summary>
        /// The plant spawns at once on arrival with no work time or skill gain, unlike RimWorld,
        /// where sowing takes work and trains the Plants skill.
        /// </summary>
        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoCell(TargetIndex.A, PathEndMode.Touch);
            var sow = ToilMaker.MakeToil("Sow");
            sow.initAction = () =>
            {
                GenSpawn.Spawn(job.plantDefToSow, job.targetA.Cell, pawn.Map);
                pawn.records.Increment(RecordDefOf.PlantsSown);
                Find.HistoryEventsManager.RecordEvent(new HistoryEvent(HistoryEventDefOf.SowedPlant));
            };
            yield return sow;
        }
    }
}

namespace Verse
{
    using RimWorld;

    public partial class Game
    {
        public HistoryEventsManager historyEventsManager = new HistoryEventsManager();
    }

    public static partial class Find
    {
        public static HistoryEventsManager HistoryEventsManager => Current.Game?.historyEventsManager;
    }
}

namespace Verse.AI
{
    public partial class Job
    {
        public ThingDef plantDefToSow;
    }
}
