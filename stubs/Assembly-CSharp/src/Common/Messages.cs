// Stand-in for the host game (Verse/RimWorld), not the real thing: messages and letters are recorded for a test to read.
using System.Collections.Generic;
using RimWorld;
using RimWorld.Planet;

namespace Verse
{
    public partial class MessageTypeDef { }

    public class Message
    {
        public string text;
        public MessageTypeDef def;
        public LookTargets lookTargets;
        public override string ToString() => text;
    }

    public static class Messages
    {
        public static readonly List<Message> received = new List<Message>();
        /// <summary>
        /// A message is only appended to received, which nothing here clears, and historical is
        /// ignored; the game shows the message on screen.
        /// </summary>
        public static void Message(string text, MessageTypeDef def, bool historical = true) => received.Add(new Message { text = text, def = def });
        public static void Message(string text, LookTargets lookTargets, MessageTypeDef def, bool historical = true) => received.Add(new Message { text = text, def = def, lookTargets = lookTargets });
    }

    public partial class LetterDef
    {
        public System.Type letterClass = typeof(StandardLetter);
    }

    public abstract partial class Letter : IExposable, ILoadReferenceable
    {
        private static int nextId;
        public int ID = nextId++;
        public LetterDef def;
        public TaggedString label;
        public LookTargets lookTargets;
        public Faction relatedFaction;
        public int arrivalTick;
        public virtual void ExposeData() { Scribe_Defs.Look(ref def, "def"); }
        public string GetUniqueLoadID() => "Letter_" + ID;
        public virtual void Received() { }
        public override string ToString() => label;
    }

    public abstract partial class LetterWithTimeout : Letter { public int disappearAtTick = -1; }

    public partial class ChoiceLetter : LetterWithTimeout
    {
        public TaggedString text;
        public Quest quest;
        public virtual IEnumerable<DiaOption> Choices { get { yield return Option_Close; } }
        protected DiaOption Option_Close => new DiaOption("Close") { action = () => Find.LetterStack.RemoveLetter(this), resolveTree = true };
    }

    public partial class StandardLetter : ChoiceLetter { }

    public class LetterStack
    {
        private readonly List<Letter> letters = new List<Letter>();
        public List<Letter> LettersListForReading => letters;
        /// <summary>
        /// The hyperlinks and debug info are dropped before the letter is made.
        /// </summary>
        public void ReceiveLetter(TaggedString label, TaggedString text, LetterDef textLetterDef, LookTargets lookTargets, Faction relatedFaction = null, Quest quest = null, List<ThingDef> hyperlinkThingDefs = null, string debugInfo = null, int delayTicks = 0, bool playSound = true)
        {
            var letter = LetterMaker.MakeLetter(label, text, textLetterDef, lookTargets, relatedFaction, quest);
            ReceiveLetter(letter);
        }
        public void ReceiveLetter(TaggedString label, TaggedString text, LetterDef textLetterDef, string debugInfo = null) => ReceiveLetter(label, text, textLetterDef, default(LookTargets), null, null, null, debugInfo);
        /// <summary>
        /// The delayTicks and playSound arguments are ignored, so a letter always arrives at once;
        /// the game holds back a letter given a positive delay.
        /// </summary>
        public void ReceiveLetter(Letter let, string debugInfo = null, int delayTicks = 0, bool playSound = true)
        {
            // Without a tick manager the arrival tick is 0.
            let.arrivalTick = Find.TickManager?.TicksGame ?? 0;
            letters.Add(let);
            let.Received();
        }
        public void RemoveLetter(Letter let) => letters.Remove(let);
    }

    public static class LetterMaker
    {
        public static Letter MakeLetter(LetterDef def)
        {
            var l = (Letter)System.Activator.CreateInstance(def.letterClass);
            l.def = def;
            return l;
        }
        public static ChoiceLetter MakeLetter(TaggedString label, TaggedString text, LetterDef def, LookTargets lookTargets, Faction relatedFaction = null, Quest quest = null, List<ThingDef> hyperlinkThingDefs = null)
        {
            var l = (ChoiceLetter)MakeLetter(def);
            l.label = label; l.text = text; l.lookTargets = lookTargets; l.relatedFaction = relatedFaction; l.quest = quest;
            return l;
        }
    }

    /// <summary>A dialog option: a test chooses it by calling its action.</summary>
    public partial class DiaOption
    {
        public string text;
        public System.Action action;
        public bool resolveTree;
        public bool disabled;
        public string disabledReason;
        public DiaNode link;
        public DiaOption() { }
        public DiaOption(string text) { this.text = text; }
        public void Disable(string newDisabledReason) { disabled = true; disabledReason = newDisabledReason; }
        public override string ToString() => text;
    }

    public class DiaNode
    {
        public TaggedString text;
        public List<DiaOption> options = new List<DiaOption>();
        public DiaNode(TaggedString text) { this.text = text; }
    }

    public static partial class Find
    {
        private static LetterStack letterStack = new LetterStack();
        public static LetterStack LetterStack => letterStack;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Quest : IExposable, ILoadReferenceable
    {
        public int id;
        public QuestScriptDef root;
        public virtual void ExposeData() { Scribe_Values.Look(ref id, "id"); }
        public string GetUniqueLoadID() => "Quest_" + id;
    }

    public partial class QuestScriptDef : Def { }

    [DefOf]
    public static class MessageTypeDefOf
    {
        public static MessageTypeDef ThreatBig, ThreatSmall, PawnDeath, NegativeHealthEvent, NegativeEvent, NeutralEvent, TaskCompletion, PositiveEvent, SituationResolved, RejectInput, CautionInput, SilentInput;
    }

    [DefOf]
    public static class LetterDefOf
    {
        public static LetterDef ThreatBig, ThreatSmall, NegativeEvent, NeutralEvent, PositiveEvent, Death;
    }
}
