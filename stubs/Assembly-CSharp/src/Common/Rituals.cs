// Stand-in for the host game (RimWorld), not the real thing: a ritual is a lord job that ticks its behaviour worker,
// fails when a fail trigger of its stages says so and cleans the worker up when it ends.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI.Group;
using Verse.Sound;

namespace RimWorld
{
    public partial class RitualBehaviorDef : Def
    {
        public Type workerClass = typeof(RitualBehaviorWorker);
        public List<RitualStage> stages = new List<RitualStage>();
        public RitualBehaviorWorker GetInstance() => (RitualBehaviorWorker)Activator.CreateInstance(workerClass, this);
    }

    public partial class RitualStage
    {
        public List<StageFailTrigger> failTriggers = new List<StageFailTrigger>();
    }

    public abstract partial class StageFailTrigger : IExposable
    {
        public abstract bool Failed(LordJob_Ritual ritual, TargetInfo spot, TargetInfo focus);
        public virtual void ExposeData() { }
    }

    public partial class RitualBehaviorWorker
    {
        public RitualBehaviorDef def;
        public RitualBehaviorWorker() { }
        public RitualBehaviorWorker(RitualBehaviorDef def) { this.def = def; }
        public virtual Sustainer SoundPlaying => null;
        public virtual void Tick(LordJob_Ritual ritual) { }
        public virtual void Cleanup(LordJob_Ritual ritual) { }
    }

    /// <summary>A ritual at a target: runs for its duration unless a fail trigger of its stages fires first.</summary>
    public partial class LordJob_Ritual : LordJob
    {
        public TargetInfo selectedTarget;
        public RitualBehaviorWorker behavior;
        public int durationTicks;
        public int ticksPassed;
        public bool failed;

        public LordJob_Ritual(TargetInfo selectedTarget, RitualBehaviorDef behaviorDef, int durationTicks)
        {
            this.selectedTarget = selectedTarget;
            behavior = behaviorDef.GetInstance();
            this.durationTicks = durationTicks;
        }

        public override StateGraph CreateGraph()
        {
            var graph = new StateGraph();
            graph.AddToil(new LordToil_Ritual());
            return graph;
        }

        public override void LordJobTick()
        {
            ticksPassed++;
            behavior.Tick(this);
            failed = behavior.def.stages.SelectMany(s => s.failTriggers).Any(t => t.Failed(this, selectedTarget, selectedTarget));
            if (failed || ticksPassed >= durationTicks) End();
        }

        /// <summary>The ritual is over: the lord goes and the behaviour worker cleans up.</summary>
        public void End()
        {
            lord.lordManager.RemoveLord(lord);
            behavior.Cleanup(this);
        }
    }

    public partial class LordToil_Ritual : LordToil
    {
        public override void UpdateAllDuties() { }
    }

    public static partial class GatheringsUtility
    {
        public const float GatheringRadius = 10f;

        /// <summary>In the spot's room and within the gathering radius of it.</summary>
        public static bool InGatheringArea(this IntVec3 cell, IntVec3 partySpot, Map map) =>
            cell.DistanceTo(partySpot) <= GatheringRadius && RegionAndRoomQuery.RoomAt(cell, map) == RegionAndRoomQuery.RoomAt(partySpot, map);
    }
}

namespace Verse
{
}
