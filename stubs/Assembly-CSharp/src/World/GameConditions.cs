// Stand-in for the host game (RimWorld), not the real thing: game conditions on a map, ticked by its manager until their duration has passed.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class GameConditionDef : Def
    {
        public Type conditionClass = typeof(GameCondition);
        public static GameConditionDef Named(string defName) => DefDatabase<GameConditionDef>.GetNamed(defName);
    }

    public class GameCondition
    {
        public GameConditionDef def;
        public GameConditionManager gameConditionManager;
        public int startTick;
        public int duration = -1;
        public Map SingleMap => gameConditionManager?.ownerMap;
        public bool Expired => duration >= 0 && Find.TickManager.TicksGame - startTick >= duration;
        public virtual void GameConditionTick() { }
    }

    /// <summary>A map's conditions: each ticks until it has lasted its duration, then ends.</summary>
    public class GameConditionManager
    {
        public Map ownerMap;
        private readonly List<GameCondition> activeConditions = new List<GameCondition>();
        public List<GameCondition> ActiveConditions => activeConditions;
        public GameConditionManager(Map map) { ownerMap = map; }
        public bool ConditionIsActive(GameConditionDef def) => activeConditions.Any(c => c.def == def);

        public void RegisterCondition(GameCondition cond)
        {
            cond.gameConditionManager = this;
            cond.startTick = Find.TickManager.TicksGame;
            activeConditions.Add(cond);
        }

        public void GameConditionManagerTick()
        {
            foreach (var c in activeConditions.ToList())
            {
                c.GameConditionTick();
                // Here an expired condition is only taken out of the list, after it has ticked
                // once more. The game calls the condition's End instead and does not tick it on
                // that tick.
                if (c.Expired) activeConditions.Remove(c);
            }
        }
    }

    public static class GameConditionMaker
    {
        public static GameCondition MakeCondition(GameConditionDef def, int duration = -1)
        {
            var cond = (GameCondition)Activator.CreateInstance(def.conditionClass);
            cond.def = def;
            cond.duration = duration;
            return cond;
        }
    }
}

namespace Verse
{
    public partial class Map
    {
        private RimWorld.GameConditionManager gameConditionManagerInt;
        public RimWorld.GameConditionManager GameConditionManager => gameConditionManagerInt ??= new RimWorld.GameConditionManager(this);
    }
}
