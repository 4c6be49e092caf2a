// Stand-in for the host game (Verse.AI.Group), not the real thing: a lord runs its job's state graph, whose toils give the lord's pawns their duty.
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse.AI.Group
{
    public partial class Lord : IExposable, ILoadReferenceable
    {
        private static int nextId;
        /// <summary>
        /// Ids come from a static counter that runs on for the whole process; the game takes lord
        /// ids from its unique ID manager.
        /// </summary>
        public int loadID = nextId++;
        public Faction faction;
        public List<Pawn> ownedPawns = new List<Pawn>();
        public LordManager lordManager;
        private LordJob curJob;
        private StateGraph graph;
        private LordToil curLordToil;
        public LordJob LordJob => curJob;
        public StateGraph Graph => graph;
        public LordToil CurLordToil => curLordToil;
        public Map Map => lordManager?.map;

        public void SetJob(LordJob lordJob, bool reinitialize = true)
        {
            curJob = lordJob;
            curJob.lord = this;
            hostileToPlayer = HostileToPlayerNow;
            graph = lordJob.CreateGraph();
            graph.lord = this;
            foreach (var t in graph.lordToils) t.lord = this;
        }

        public void GotoToil(LordToil newLordToil)
        {
            curLordToil?.Cleanup();
            curLordToil = newLordToil;
            newLordToil.lord = this;
            newLordToil.Init();
            newLordToil.UpdateAllDuties();
        }

        public void AddPawn(Pawn p)
        {
            if (ownedPawns.Contains(p)) return;
            ownedPawns.Add(p);
            curLordToil?.UpdateAllDuties();
        }

        public void AddPawns(IEnumerable<Pawn> pawns) { foreach (var p in pawns) AddPawn(p); }
        public void RemovePawn(Pawn p) => ownedPawns.Remove(p);

        public void LordTick()
        {
            curJob?.LordJobTick();
            curLordToil?.LordToilTick();
            CheckTransitions();
        }

        /// <summary>
        /// Only loadID is saved here; the game's lord also saves its faction, job, owned pawns and
        /// current toil.
        /// </summary>
        public void ExposeData() { Scribe_Values.Look(ref loadID, "loadID"); }
        public string GetUniqueLoadID() => "Lord_" + loadID;
    }

    public partial class LordManager
    {
        public Map map;
        public List<Lord> lords = new List<Lord>();
        public LordManager(Map map) { this.map = map; }
        public void AddLord(Lord newLord) { lords.Add(newLord); newLord.lordManager = this; }
        public void RemoveLord(Lord oldLord) => lords.Remove(oldLord);
        public Lord LordOf(Pawn p) => lords.FirstOrDefault(l => l.ownedPawns.Contains(p));
        public void LordManagerTick() { foreach (var l in lords.ToList()) l.LordTick(); }
    }

    public abstract partial class LordJob : IExposable
    {
        public Lord lord;
        public Map Map => lord?.Map;
        public abstract StateGraph CreateGraph();
        public virtual void LordJobTick() { }
        public virtual void ExposeData() { }
    }

    public partial class StateGraph
    {
        public Lord lord;
        public List<LordToil> lordToils = new List<LordToil>();
        public List<Transition> transitions = new List<Transition>();
        public LordToil StartingToil
        {
            get => lordToils.FirstOrDefault();
            set { lordToils.Remove(value); lordToils.Insert(0, value); }
        }
        public void AddToil(LordToil toil) => lordToils.Add(toil);
        /// <summary>
        /// The highPriority flag is ignored, so every transition goes to the end of the list; the
        /// game puts a high-priority transition first.
        /// </summary>
        public void AddTransition(Transition transition, bool highPriority = false) => transitions.Add(transition);
    }

    public abstract partial class LordToil
    {
        public Lord lord;
        public Map Map => lord?.Map;
        public virtual void Init() { }
        public abstract void UpdateAllDuties();
        public virtual void LordToilTick() { }
        public virtual void Cleanup() { }
    }

    public partial class Transition
    {
        public List<LordToil> sources = new List<LordToil>();
        public LordToil target;
        public List<Trigger> triggers = new List<Trigger>();
        /// <summary>
        /// The canMoveToSameState and updateDutiesIfMovedToSameState flags are not kept by this
        /// stub, unlike the game, which stores both on the transition.
        /// </summary>
        public Transition(LordToil firstSource, LordToil target, bool canMoveToSameState = false, bool updateDutiesIfMovedToSameState = true)
        {
            sources.Add(firstSource); this.target = target;
        }
        public void AddTrigger(Trigger trigger) => triggers.Add(trigger);
        public void AddSource(LordToil source) => sources.Add(source);
    }

    public abstract partial class Trigger { }

    public static class LordMaker
    {
        public static Lord MakeNewLord(Faction faction, LordJob lordJob, Map map, IEnumerable<Pawn> startingPawns = null)
        {
            var lord = new Lord { faction = faction };
            map.lordManager.AddLord(lord);
            lord.SetJob(lordJob);
            lord.GotoToil(lord.Graph.StartingToil);
            if (startingPawns != null) lord.AddPawns(startingPawns);
            return lord;
        }
    }

    public static class LordUtility
    {
        public static Lord GetLord(this Pawn p) => p.MapHeld?.lordManager.LordOf(p);
    }
}

namespace Verse
{
    public partial class Map
    {
        private Verse.AI.Group.LordManager lordManagerInt;
        public Verse.AI.Group.LordManager lordManager => lordManagerInt ??= new Verse.AI.Group.LordManager(this);
    }
}
