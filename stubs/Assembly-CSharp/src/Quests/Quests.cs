// Stand-in for the host game (RimWorld), not the real thing: quests, their parts, the quest manager and the signals it delivers.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld.Planet;
using RimWorld.QuestGen;
using UnityEngine;
using Verse;
using Verse.Grammar;

namespace RimWorld
{
    /// <summary>
    /// This stub's quest states lack RimWorld's states for an expired offer and for an invalid
    /// quest.
    /// </summary>
    public enum QuestState { NotYetAccepted, Ongoing, EndedUnknownOutcome, EndedSuccess, EndedFailed }
    public enum QuestEndOutcome { Unknown, Success, Fail }

    public partial class QuestScriptDef
    {
        public QuestNode root;
        public QuestScriptDef epicParent;
        public bool sendAvailableLetter = true;
        /// <summary>Whether the root node would run on these variables.</summary>
        public bool CanRun(Slate slate) => QuestGen.QuestGen.TestRun(this, slate);
    }

    /// <summary>A quest: its parts receive the signals sent while it listens; accepting it sends its initiate signal.</summary>
    public partial class Quest
    {
        public string name;
        public string description;
        public Quest parent;
        public bool hidden;
        public int appearanceTick = -1;
        public int acceptanceTick = -1;
        private bool ended;
        private QuestEndOutcome endOutcome;
        private readonly List<QuestPart> parts = new List<QuestPart>();

        public List<QuestPart> PartsListForReading => parts;
        public string InitiateSignal => "Quest" + id + ".Initiate";
        public QuestState State => ended
            ? endOutcome == QuestEndOutcome.Success ? QuestState.EndedSuccess : endOutcome == QuestEndOutcome.Fail ? QuestState.EndedFailed : QuestState.EndedUnknownOutcome
            : acceptanceTick >= 0 ? QuestState.Ongoing : QuestState.NotYetAccepted;

        public void AddPart(QuestPart part)
        {
            part.quest = this;
            parts.Add(part);
        }

        /// <summary>
        /// The pawn passed as by is not stored in this stub, while RimWorld keeps it as the quest's
        /// accepter.
        /// </summary>
        public void Accept(Pawn by)
        {
            if (State != QuestState.NotYetAccepted) return;
            acceptanceTick = Find.TickManager.TicksGame;
            Find.SignalManager.SendSignal(new Signal(InitiateSignal));
        }

        /// <summary>
        /// In this stub sendLetter is ignored and ending only records the outcome and cleans up the
        /// parts, while RimWorld can also send a letter about how the quest ended.
        /// </summary>
        public void End(QuestEndOutcome outcome, bool sendLetter = true)
        {
            if (ended) return;
            ended = true;
            endOutcome = outcome;
            foreach (var part in parts.ToList()) part.Cleanup();
        }

        public IEnumerable<Quest> GetSubquests(QuestState? state = null) =>
            Find.QuestManager.QuestsListForReading.Where(q => q.parent == this && (state == null || q.State == state));

        public void QuestTick()
        {
            if (ended) return;
            foreach (var part in parts.ToList()) part.QuestPartTick();
        }

        public void Notify_SignalReceived(Signal signal)
        {
            foreach (var part in parts.ToList())
                if (Listens(part.signalListenMode)) part.Notify_QuestSignalReceived(signal);
        }

        private bool Listens(QuestPart.SignalListenMode mode)
        {
            switch (mode)
            {
                case QuestPart.SignalListenMode.OngoingOnly: return State == QuestState.Ongoing;
                case QuestPart.SignalListenMode.NotYetAcceptedOnly: return State == QuestState.NotYetAccepted;
                case QuestPart.SignalListenMode.OngoingOrNotYetAccepted: return State == QuestState.Ongoing || State == QuestState.NotYetAccepted;
                case QuestPart.SignalListenMode.HistoricalOnly: return ended;
                default: return true;
            }
        }
    }

    public class QuestManager
    {
        private readonly List<Quest> quests = new List<Quest>();
        public List<Quest> QuestsListForReading => quests;
        public void Add(Quest quest) => quests.Add(quest);
        public void QuestManagerTick() { foreach (var q in quests.ToList()) q.QuestTick(); }
        public void Notify_SignalReceived(Signal signal) { foreach (var q in quests.ToList()) q.Notify_SignalReceived(signal); }
    }

    public abstract partial class QuestPart : IExposable, ILoadReferenceable
    {
        public enum SignalListenMode { OngoingOnly, NotYetAcceptedOnly, OngoingOrNotYetAccepted, HistoricalOnly, Always }

        public Quest quest;
        public SignalListenMode signalListenMode;

        public virtual void Notify_QuestSignalReceived(Signal signal) { }
        public virtual void QuestPartTick() { }
        public virtual void Cleanup() { }
        public virtual void ExposeData() { Scribe_Values.Look(ref signalListenMode, "signalListenMode"); }
        public string GetUniqueLoadID() => "QuestPart_" + quest.id + "_" + quest.PartsListForReading.IndexOf(this);
    }

    /// <summary>Ends its quest with the outcome when its signal arrives.</summary>
    public class QuestPart_QuestEnd : QuestPart
    {
        public string inSignal;
        public QuestEndOutcome outcome;
        public override void Notify_QuestSignalReceived(Signal signal)
        {
            if (signal.tag == inSignal) quest.End(outcome);
        }
    }

    /// <summary>Sends its letter when its signal arrives.</summary>
    public class QuestPart_Letter : QuestPart
    {
        public string inSignal;
        public Letter letter;
        public override void Notify_QuestSignalReceived(Signal signal)
        {
            if (signal.tag == inSignal) Find.LetterStack.ReceiveLetter(letter);
        }
    }

    public abstract class QuestPart_RequirementsToAccept : QuestPart
    {
        public abstract AcceptanceReport CanAccept();
    }

    /// <summary>The quest can be accepted only while the player's relation with the faction is of the kind.</summary>
    public class QuestPart_RequirementsToAcceptFactionRelation : QuestPart_RequirementsToAccept
    {
        public Faction otherFaction;
        public FactionRelationKind relationKind;
        public override AcceptanceReport CanAccept() =>
            otherFaction.RelationKindWith(Faction.OfPlayer) == relationKind ? AcceptanceReport.WasAccepted
                : new AcceptanceReport("QuestRequiredRelation".Translate(otherFaction.Name, relationKind.ToString()));
    }

    /// <summary>The rewards the player chooses among.</summary>
    public class QuestPart_Choice : QuestPart
    {
        public List<Choice> choices = new List<Choice>();
        public class Choice
        {
            public List<Reward> rewards = new List<Reward>();
        }
    }

    /// <summary>
    /// Once enabled, makes a new subquest of its quest every interval while none is pending, until the number of
    /// subquests ended in success reaches maxSuccessfulSubquests; then sends its completed signals.
    /// </summary>
    public abstract class QuestPart_SubquestGenerator : QuestPart
    {
        public string inSignalEnable;
        public IntRange interval;
        public string expiryInfoPartKey;
        public int maxSuccessfulSubquests = -1;
        public MapParent useMapParentThreatPoints;
        public List<QuestScriptDef> subquestDefs = new List<QuestScriptDef>();
        public List<string> outSignalsCompleted = new List<string>();
        private bool enabled;
        private int nextGenerationTick = -1;

        protected abstract QuestScriptDef GetNextSubquestDef();
        protected abstract Slate InitSlate();

        public override void Notify_QuestSignalReceived(Signal signal)
        {
            if (signal.tag != inSignalEnable || enabled) return;
            enabled = true;
            nextGenerationTick = Find.TickManager.TicksGame + interval.RandomInRange;
        }

        public override void QuestPartTick()
        {
            if (!enabled) return;
            if (maxSuccessfulSubquests > 0 && quest.GetSubquests(QuestState.EndedSuccess).Count() >= maxSuccessfulSubquests)
            {
                enabled = false;
                foreach (var s in outSignalsCompleted) Find.SignalManager.SendSignal(new Signal(s));
                return;
            }
            if (Find.TickManager.TicksGame < nextGenerationTick) return;
            nextGenerationTick = Find.TickManager.TicksGame + interval.RandomInRange;
            if (quest.GetSubquests().Any(q => q.State == QuestState.NotYetAccepted || q.State == QuestState.Ongoing)) return;
            var def = GetNextSubquestDef();
            if (def == null) return;
            var subquest = QuestUtility.GenerateQuestAndMakeAvailable(def, InitSlate());
            subquest.parent = quest;
            if (!subquest.hidden && subquest.root.sendAvailableLetter) QuestUtility.SendLetterQuestAvailable(subquest);
        }
    }

    public struct RewardsGeneratorParams { }

    /// <summary>A reward a quest offers.</summary>
    public abstract class Reward
    {
        public abstract IEnumerable<GenUI.AnonymousStackElement> StackElements { get; }
        public abstract void InitFromValue(float rewardValue, RewardsGeneratorParams parms, out float valueActuallyUsed);
        public abstract IEnumerable<QuestPart> GenerateQuestParts(int index, RewardsGeneratorParams parms, string customLetterLabel, string customLetterText, RulePack customLetterLabelRules, RulePack customLetterTextRules);
        public abstract string GetDescription(RewardsGeneratorParams parms);
    }

    public static class QuestPartUtility
    {
        /// <summary>The reward's element in a row of rewards: its label and icon, with the tip on mouse-over.</summary>
        public static GenUI.AnonymousStackElement GetStandardRewardStackElement(string label, Texture2D icon, Func<string> tipGetter, Action onClick = null) =>
            new GenUI.AnonymousStackElement
            {
                width = Text.CalcSize(label).x + 24f,
                drawer = rect =>
                {
                    // Only the label is drawn in this stub and the icon argument is ignored, while
                    // RimWorld also draws the icon.
                    Widgets.Label(rect, label);
                    TooltipHandler.TipRegion(rect, tipGetter());
                    if (onClick != null && Widgets.ButtonInvisible(rect)) onClick();
                }
            };
    }

    public static class QuestUtility
    {
        public static Quest GenerateQuestAndMakeAvailable(QuestScriptDef root, Slate vars)
        {
            var quest = QuestGen.QuestGen.Generate(root, vars);
            Find.QuestManager.Add(quest);
            return quest;
        }

        public static void SendLetterQuestAvailable(Quest quest) =>
            Find.LetterStack.ReceiveLetter("LetterLabelNewQuest".Translate(quest.name), quest.description, LetterDefOf.NeutralEvent, default(LookTargets), null, quest);

        /// <summary>Tags the object so that its events reach the quest as signals named after the tag.</summary>
        public static void AddQuestTag(object target, string questTag)
        {
            // In this stub only factions and world objects take the tag, and any other target,
            // such as a thing or a pawn, stays untagged, unlike RimWorld, which tags those as
            // well.
            if (target is Faction faction) (faction.questTags ??= new List<string>()).Add(questTag);
            else if (target is WorldObject worldObject) (worldObject.questTags ??= new List<string>()).Add(questTag);
        }

        public static void SendQuestTargetSignals(List<string> questTags, string signalPart, NamedArgument arg1)
        {
            if (questTags == null) return;
            foreach (var tag in questTags.ToList()) Find.SignalManager.SendSignal(new Signal(tag + "." + signalPart, new SignalArgs(arg1)));
        }
    }

    /// <summary>Events of a faction the quests follow: becoming hostile to the player, and being defeated once its settlements are gone.</summary>
    public partial class Faction
    {
        public List<string> questTags;

        private void Notify_RelationKindChanged(Faction other, bool wasHostile)
        {
            if (wasHostile || !HostileTo(other)) return;
            if (other.IsPlayer) QuestUtility.SendQuestTargetSignals(questTags, "BecameHostileToPlayer", this.Named("SUBJECT"));
            else if (IsPlayer) QuestUtility.SendQuestTargetSignals(other.questTags, "BecameHostileToPlayer", other.Named("SUBJECT"));
        }

        public void CheckDefeated()
        {
            if (defeated || IsPlayer || Find.WorldObjects.Settlements.Any(s => s.Faction == this)) return;
            defeated = true;
            QuestUtility.SendQuestTargetSignals(questTags, "Defeated", this.Named("SUBJECT"));
        }
    }

    public class SignalManager
    {
        /// <summary>
        /// In this stub each signal goes only to the quest manager, while RimWorld's signal manager
        /// passes it to every receiver registered with it.
        /// </summary>
        public void SendSignal(Signal signal) => Find.QuestManager.Notify_SignalReceived(signal);
    }

    public class UniqueIDsManager
    {
        private int nextQuestID, nextLordID;
        public int GetNextQuestID() => nextQuestID++;
        public int GetNextLordID() => nextLordID++;
    }
}

namespace RimWorld.Planet
{
    using Verse;

    /// <summary>Events of world objects the quests follow: a site's enemies all defeated, a map parent's map removed.</summary>
    public partial class WorldObject
    {
        public List<string> questTags;
    }

    public partial class MapParent
    {
        public virtual void Notify_MyMapRemoved(Map map) => QuestUtility.SendQuestTargetSignals(questTags, "MapRemoved", this.Named("SUBJECT"));
    }

    public partial class Site
    {
        private bool allEnemiesDefeatedSignalSent;

        /// <summary>Once its map holds no hostile pawn that is neither dead nor downed, the site tells its quests, once.</summary>
        public override void Tick()
        {
            base.Tick();
            if (allEnemiesDefeatedSignalSent || !HasMap || Map.mapPawns.AllPawnsSpawned.Any(p => !p.Downed && p.HostileTo(Faction.OfPlayer))) return;
            allEnemiesDefeatedSignalSent = true;
            QuestUtility.SendQuestTargetSignals(questTags, "AllEnemiesDefeated", this.Named("SUBJECT"));
        }
    }
}

namespace Verse
{
    using RimWorld;

    public partial class Game
    {
        public readonly QuestManager questManager = new QuestManager();
        public readonly SignalManager signalManager = new SignalManager();
        public readonly UniqueIDsManager uniqueIDsManager = new UniqueIDsManager();
    }

    public static partial class Find
    {
        public static QuestManager QuestManager => Current.Game?.questManager;
        public static SignalManager SignalManager => Current.Game?.signalManager;
        public static UniqueIDsManager UniqueIDsManager => Current.Game?.uniqueIDsManager;
        public static Map AnyPlayerHomeMap => Current.Game?.AnyPlayerHomeMap;
    }

    public abstract partial class Letter
    {
        public virtual bool CanDismissWithRightClick => true;
        public virtual bool CanShowInLetterStack => true;
    }

    public partial class ChoiceLetter
    {
        public bool ArchivedOnly => !Find.LetterStack.LettersListForReading.Contains(this);
        /// <summary>
        /// In this stub the option ignores postpone and only closes the dialog, while in RimWorld
        /// it opens the quests tab at the related quest.
        /// </summary>
        protected DiaOption Option_ViewInQuestsTab(string labelKey = "ViewRelatedQuest", bool postpone = false) =>
            new DiaOption(labelKey.Translate()) { resolveTree = true };
    }

    public static partial class GenUI
    {
        /// <summary>One element of a row drawn by its drawer.</summary>
        public struct AnonymousStackElement
        {
            public Action<Rect> drawer;
            public float width;
        }
    }

    public partial class RulePackDef : Def { }
    public class RulePack { }
}

namespace Verse.Grammar
{
    public abstract class Rule
    {
        public string keyword;
        public abstract string Generate();
    }

    public class Rule_String : Rule
    {
        public string output;
        public Rule_String(string keyword, string output) { this.keyword = keyword; this.output = output; }
        public override string Generate() => output;
    }
}
