// Stand-in for the host game (RimWorld.Planet / Verse), not the real thing: choosing targets on the world and on a map
// (the chosen action is kept for a test to call, as a click would), destroyed settlements, quests and signals, saving targets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RimWorld.Planet;
using RimWorld;
using UnityEngine;
using Verse;

namespace RimWorld.Planet
{
    public partial class WorldGrid
    {
        public int TraversalDistanceBetween(int start, int end, bool passImpassable, int maxDist = int.MaxValue) => Math.Min(TraversalDistanceBetween(start, end), maxDist);
    }

    public partial class WorldObjectsHolder
    {
        public bool AnyMapParentAt(int tile) => MapParentAt(tile) != null;
    }

    public partial class DestroyedSettlement : MapParent { }

    /// <summary>Targeting on the world: the action waits until a target is chosen.</summary>
    public class WorldTargeter
    {
        public Func<GlobalTargetInfo, bool> action;
        public bool IsTargeting => action != null;

        public void BeginTargeting(Func<GlobalTargetInfo, bool> action, bool canTargetTiles, Texture2D mouseAttachment = null, bool closeWorldTabWhenFinished = false, Action onUpdate = null, Func<GlobalTargetInfo, string> extraLabelGetter = null, Func<GlobalTargetInfo, bool> canSelectTarget = null)
        {
            this.action = action;
        }

        /// <summary>A click on the target: the action runs, and targeting ends when it accepts.</summary>
        public void Choose(GlobalTargetInfo target)
        {
            if (action(target)) action = null;
        }
    }

    public class WorldSelector
    {
        public readonly List<WorldObject> selected = new List<WorldObject>();
        public void ClearSelection() => selected.Clear();
    }

    public static class CameraJumper
    {
        public static GlobalTargetInfo GetWorldTarget(GlobalTargetInfo target) => target.WorldObject != null ? target : new GlobalTargetInfo(target.Tile);
        /// <summary>The camera only looks: nothing is moved.</summary>
        public static void TryJump(GlobalTargetInfo target) { }
    }
}

namespace RimWorld
{
    [DefOf]
    public static partial class WorldObjectDefOf
    {
        public static WorldObjectDef Settlement;
        public static WorldObjectDef Site;
        public static WorldObjectDef DestroyedSettlement;
    }

    public partial class TargetingParameters
    {
        public bool canTargetLocations;
        public static TargetingParameters ForDropPodsDestination() => new TargetingParameters { canTargetLocations = true };
    }

    public partial class Quest
    {
        public bool dismissed;
        public bool Historical;
        public List<GlobalTargetInfo> lookTargets = new List<GlobalTargetInfo>();
        public IEnumerable<GlobalTargetInfo> QuestLookTargets => lookTargets;
    }

}

namespace Verse
{
    /// <summary>Targeting on a map: the action waits until a target is chosen.</summary>
    public class Targeter
    {
        public TargetingParameters targetParams;
        public Action<LocalTargetInfo> action;
        public Action actionWhenFinished;
        public bool IsTargeting => action != null;

        public void BeginTargeting(TargetingParameters targetParams, Action<LocalTargetInfo> action, Pawn caster = null, Action actionWhenFinished = null, Texture2D mouseAttachment = null, bool playSoundOnAction = true)
        {
            this.targetParams = targetParams;
            this.action = action;
            this.actionWhenFinished = actionWhenFinished;
        }

        /// <summary>A click on the target: the action runs and targeting ends.</summary>
        public void Choose(LocalTargetInfo target)
        {
            action(target);
            StopTargeting();
        }

        public void StopTargeting()
        {
            var finished = actionWhenFinished;
            action = null; actionWhenFinished = null;
            finished?.Invoke();
        }
    }

    public partial class Game
    {
        public readonly Targeter targeter = new Targeter();
        public readonly WorldTargeter worldTargeter = new WorldTargeter();
        public readonly WorldSelector worldSelector = new WorldSelector();
    }

    public static partial class Find
    {
        public static WorldTargeter WorldTargeter => Current.Game?.worldTargeter;
        public static Targeter Targeter => Current.Game?.targeter;
        public static WorldSelector WorldSelector => Current.Game?.worldSelector;
    }

    public static partial class GenDraw
    {
        public static void DrawWorldRadiusRing(int center, int radius) { }
    }

    public partial struct LocalTargetInfo
    {
        public GlobalTargetInfo ToGlobalTargetInfo(Map map) => HasThing ? new GlobalTargetInfo(Thing) : new GlobalTargetInfo(Cell, map);
    }

    /// <summary>Saves a global target by its cell and map, or else by its tile.</summary>
    public static class Scribe_TargetInfo
    {
        public static void Look(ref GlobalTargetInfo value, string label)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                Scribe.saver.EnterNode(label);
                Scribe.saver.WriteElement("cell", Scribe.ToSaveString(value.Cell));
                Scribe.saver.WriteElement("map", (value.Map?.uniqueID ?? -1).ToString());
                Scribe.saver.WriteElement("tile", value.Tile.ToString());
                Scribe.saver.ExitNode();
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                var node = Scribe.loader.curXmlParent?[label];
                if (node == null) { value = GlobalTargetInfo.Invalid; return; }
                var cell = (IntVec3)DirectXmlLoader.ParseValue(node["cell"].InnerText, typeof(IntVec3));
                var mapId = int.Parse(node["map"].InnerText);
                var map = Find.Maps?.FirstOrDefault(m => m.uniqueID == mapId);
                value = map != null && cell.IsValid ? new GlobalTargetInfo(cell, map) : new GlobalTargetInfo(int.Parse(node["tile"].InnerText));
            }
        }
    }

    public partial class ScribeSaver
    {
        /// <summary>The object saved as XML text, apart from any save in progress.</summary>
        public string DebugOutputFor(IExposable saveable)
        {
            var (oldDoc, oldCur, oldMode) = (doc, cur, Scribe.mode);
            doc = new XmlDocument();
            cur = doc.CreateElement("saveable");
            doc.AppendChild(cur);
            Scribe.mode = LoadSaveMode.Saving;
            Scribe_Deep.SaveInto(saveable);
            var text = doc.OuterXml;
            (doc, cur, Scribe.mode) = (oldDoc, oldCur, oldMode);
            return text;
        }
    }
}
