// Stand-in for the host game (RimWorld/Verse), not the real thing: the faction dialog, message boxes, paying with
// launchable silver, weather, game conditions, orbital strikes, join and quest incidents, history event arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld.QuestGen;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public static class FactionDialogMaker
    {
        /// <summary>The faction's dialog: its root node, whose last option closes it.</summary>
        public static DiaNode FactionDialogFor(Pawn negotiator, Faction faction) =>
            new DiaNode(faction.Name) { options = { new DiaOption("(" + "Disconnect".Translate() + ")") { resolveTree = true } } };
    }

    /// <summary>Launchable things: plainly, the items on the map.</summary>
    public static class TradeUtility
    {
        public static IEnumerable<Thing> AllLaunchableThingsForTrade(Map map) =>
            map.listerThings.AllThings.Where(t => t.Spawned && t.def.category == ThingCategory.Item).ToList();

        public static bool ColonyHasEnoughSilver(Map map, int fee) => SilverOn(map) >= fee;

        public static Map PlayerHomeMapWithMostLaunchableSilver() => Find.Maps.Where(m => m.IsPlayerHome).MaxBy(SilverOn);

        public static void LaunchSilver(Map map, int fee) => LaunchThingsOfType(ThingDefOf.Silver, fee, map, null);

        /// <summary>Takes count of the def from the launchable stacks, splitting the last one.</summary>
        public static void LaunchThingsOfType(ThingDef resDef, int debt, Map map, TradeShip trader)
        {
            foreach (var t in AllLaunchableThingsForTrade(map).Where(t => t.def == resDef))
            {
                if (debt <= 0) return;
                var taken = Math.Min(debt, t.stackCount);
                t.SplitOff(taken).Destroy();
                debt -= taken;
            }
        }

        private static int SilverOn(Map map) => AllLaunchableThingsForTrade(map).Where(t => t.def == ThingDefOf.Silver).Sum(t => t.stackCount);
    }

    [DefOf]
    public static partial class GameConditionDefOf
    {
        public static GameConditionDef ToxicFallout, HeatWave, VolcanicWinter;
    }

    /// <summary>A strike from orbit on its cell: it lasts its duration from the start, then it is gone.</summary>
    public partial class OrbitalStrike : ThingWithComps
    {
        public int duration;
        public Thing instigator;
        public int startTick = -1;

        public void StartStrike() => startTick = Find.TickManager.TicksGame;

        public override void Tick()
        {
            base.Tick();
            if (startTick >= 0 && Find.TickManager.TicksGame >= startTick + duration) Destroy();
        }
    }

    public partial class PowerBeam : OrbitalStrike { }

    public partial class Bombardment : OrbitalStrike { }

    public static partial class ThingDefOf
    {
        public static ThingDef PowerBeam, Bombardment;
    }

    public partial class IncidentDef
    {
        public PawnKindDef pawnKind;
        public QuestScriptDef questScriptDef;
    }

    /// <summary>A pawn of the def's kind joins the player, arriving on the player's home map, with a letter.</summary>
    public class IncidentWorker_WandererJoin : IncidentWorker
    {
        protected override bool TryExecuteWorker(IncidentParms parms)
        {
            var map = Find.AnyPlayerHomeMap;
            if (map == null) return false;
            var pawn = PawnGenerator.GeneratePawn(def.pawnKind, Faction.OfPlayer);
            GenSpawn.Spawn(pawn, CellFinder.RandomClosewalkCellNear(map.Center, map, 10), map);
            Find.LetterStack.ReceiveLetter(def.LabelCap, pawn.LabelShort, LetterDefOf.PositiveEvent, pawn);
            return true;
        }
    }

    /// <summary>Makes the def's quest available and sends its letter.</summary>
    public class IncidentWorker_GiveQuest : IncidentWorker
    {
        protected override bool TryExecuteWorker(IncidentParms parms)
        {
            QuestUtility.SendLetterQuestAvailable(QuestUtility.GenerateQuestAndMakeAvailable(def.questScriptDef, new Slate()));
            return true;
        }
    }

    public partial struct HistoryEvent
    {
        public HistoryEvent(HistoryEventDef def, NamedArgument arg1) : this(def) { }
    }

    public static class HistoryEventArgsNames
    {
        public const string Doer = "DOER";
    }
}

namespace RimWorld.Planet
{
    public partial class Settlement
    {
        public MapGeneratorDef MapGeneratorDef => def.mapGenerator;
    }
}

namespace RimWorld
{
    public partial class WorldObjectDef
    {
        public MapGeneratorDef mapGenerator;
    }
}

namespace Verse
{
    using RimWorld;

    public partial class WeatherDef : Def
    {
        public static WeatherDef Named(string defName) => DefDatabase<WeatherDef>.GetNamed(defName);
    }

    public partial class WeatherManager
    {
        public WeatherDef curWeather;
        public void TransitionTo(WeatherDef newWeather) => curWeather = newWeather;
    }

    public partial class Map
    {
        public readonly WeatherManager weatherManager = new WeatherManager();
    }

    public enum WindowLayer { Dialog }

    /// <summary>A box with a text and up to two buttons: pressing one runs its action and closes the box.</summary>
    public class Dialog_MessageBox : Window
    {
        public TaggedString text;
        public string buttonAText, buttonBText;
        public Action buttonAAction, buttonBAction;

        public Dialog_MessageBox(TaggedString text, string buttonAText = null, Action buttonAAction = null, string buttonBText = null, Action buttonBAction = null, string title = null, bool buttonADestructive = false, Action acceptAction = null, Action cancelAction = null, WindowLayer layer = WindowLayer.Dialog)
        {
            this.text = text; this.buttonAText = buttonAText; this.buttonAAction = buttonAAction;
            this.buttonBText = buttonBText; this.buttonBAction = buttonBAction;
        }

        public override void DoWindowContents(Rect inRect)
        {
            Widgets.Label(inRect, text);
            if (buttonAText != null && Widgets.ButtonText(new Rect(inRect.x, inRect.yMax - 35f, inRect.width / 2f, 35f), buttonAText)) Press(buttonAAction);
            if (buttonBText != null && Widgets.ButtonText(new Rect(inRect.center.x, inRect.yMax - 35f, inRect.width / 2f, 35f), buttonBText)) Press(buttonBAction);
        }

        private void Press(Action action)
        {
            action?.Invoke();
            Close();
        }
    }

    public partial class DiaOption
    {
        public Func<DiaNode> linkLateBind;
    }
}
