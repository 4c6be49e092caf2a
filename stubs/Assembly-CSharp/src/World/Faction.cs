// Stand-in for the host game (RimWorld), not the real thing: factions, their goodwill and relations.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public enum FactionRelationKind : byte { Hostile, Neutral, Ally }

    public partial class FactionDef
    {
        public bool isPlayer;
        public bool hidden;
        public bool permanentEnemy;
        public bool humanlikeFaction = true;
        public int naturalGoodwill;
        public string fixedName;
        public ThingDef basicMemberKind_race;
        public PawnKindDef basicMemberKind;
    }

    public class FactionRelation
    {
        public Faction other;
        public int baseGoodwill;
        public FactionRelationKind kind = FactionRelationKind.Neutral;
    }

    public partial class Faction : IExposable, ILoadReferenceable
    {
        public FactionDef def;
        public int loadID;
        public string Name;
        public bool defeated;
        public Pawn leader;
        public Ideo ideos_primary;
        private readonly List<FactionRelation> relations = new List<FactionRelation>();

        public static Faction OfPlayer => Find.FactionManager.OfPlayer;
        public bool IsPlayer => def.isPlayer;
        public bool Hidden => def.hidden;
        public string NameColored => Name;
        public TaggedString LabelCap => (Name ?? def.label).CapitalizeFirst();
        public int PlayerGoodwill => GoodwillWith(OfPlayer);
        public FactionRelationKind PlayerRelationKind => RelationKindWith(OfPlayer);
        public bool HostileTo(Faction other) => other != null && other != this && RelationKindWith(other) == FactionRelationKind.Hostile;
        public bool AllyOrNeutralTo(Faction other) => !HostileTo(other);

        public FactionRelation RelationWith(Faction other, bool allowNull = false)
        {
            var rel = relations.FirstOrDefault(r => r.other == other);
            if (rel == null && other != this)
            {
                var initial = def.permanentEnemy || other.def.permanentEnemy ? -100 : 0;
                rel = new FactionRelation { other = other, baseGoodwill = initial, kind = initial <= -75 ? FactionRelationKind.Hostile : FactionRelationKind.Neutral };
                relations.Add(rel);
                other.relations.Add(new FactionRelation { other = this, baseGoodwill = rel.baseGoodwill, kind = rel.kind });
            }
            return rel;
        }

        public FactionRelationKind RelationKindWith(Faction other) => other == this ? FactionRelationKind.Ally : RelationWith(other).kind;
        public int GoodwillWith(Faction other) => other == this ? 100 : RelationWith(other).baseGoodwill;

        /// <summary>Sets goodwill both ways; the relation follows the goodwill (hostile at -75 or less, ally at 75 or more, else neutral).</summary>
        public void SetGoodwillWith(Faction other, int goodwill)
        {
            var wasHostile = HostileTo(other);
            foreach (var r in new[] { RelationWith(other), other.RelationWith(this) })
            {
                r.baseGoodwill = System.Math.Max(-100, System.Math.Min(100, goodwill));
                r.kind = def.permanentEnemy || other.def.permanentEnemy ? FactionRelationKind.Hostile
                    : r.baseGoodwill <= -75 ? FactionRelationKind.Hostile : r.baseGoodwill >= 75 ? FactionRelationKind.Ally : FactionRelationKind.Neutral;
            }
            Notify_RelationKindChanged(other, wasHostile);
        }

        /// <summary>
        /// The message and hostility-letter arguments are ignored here. The game can send a message
        /// and a letter when goodwill or the relation changes.
        /// </summary>
        public bool TryAffectGoodwillWith(Faction other, int goodwillChange, bool canSendMessage = true, bool canSendHostilityLetter = true, HistoryEventDef reason = null, GlobalTargetInfo? lookTarget = null)
        {
            if (other == this || def.permanentEnemy || other.def.permanentEnemy) return false;
            SetGoodwillWith(other, GoodwillWith(other) + goodwillChange);
            return true;
        }

        public void SetRelationDirect(Faction other, FactionRelationKind kind, bool canSendHostilityLetter = true, string reason = null, GlobalTargetInfo? lookTarget = null)
        {
            var wasHostile = HostileTo(other);
            RelationWith(other).kind = kind;
            other.RelationWith(this).kind = kind;
            Notify_RelationKindChanged(other, wasHostile);
        }

        /// <summary>
        /// Relations and the leader are not saved here, unlike the game's faction.
        /// </summary>
        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref loadID, "loadID");
            Scribe_Values.Look(ref Name, "name");
            Scribe_Values.Look(ref defeated, "defeated");
        }

        public string GetUniqueLoadID() => "Faction_" + loadID;
        public override string ToString() => Name ?? def?.defName;
    }

    public partial class Ideo { }

    public partial class FactionManager : IExposable
    {
        private readonly List<Faction> allFactions = new List<Faction>();
        public IEnumerable<Faction> AllFactions => allFactions;
        public List<Faction> AllFactionsListForReading => allFactions;
        public IEnumerable<Faction> AllFactionsVisible => allFactions.Where(f => !f.Hidden);
        public IEnumerable<Faction> AllFactionsInViewOrder => AllFactionsVisible;
        public Faction OfPlayer => allFactions.FirstOrDefault(f => f.IsPlayer);
        public void Add(Faction f) { allFactions.Add(f); }
        public Faction FirstFactionOfDef(FactionDef def) => allFactions.FirstOrDefault(f => f.def == def);
        /// <summary>
        /// The tech-level and temporary-faction filters are ignored here, though the game applies
        /// them.
        /// </summary>
        public IEnumerable<Faction> GetFactions(bool allowHidden = false, bool allowDefeated = false, bool allowNonHumanlike = true, TechLevel minTechLevel = TechLevel.Undefined, bool allowTemporary = false) =>
            allFactions.Where(f => (allowHidden || !f.Hidden) && (allowDefeated || !f.defeated) && (allowNonHumanlike || f.def.humanlikeFaction));
        /// <summary>
        /// The medieval-or-better preference is ignored here, though the game uses it to choose the
        /// faction.
        /// </summary>
        public bool TryGetRandomNonColonyHumanlikeFaction(out Faction faction, bool tryMedievalOrBetter, bool allowDefeated = false, TechLevel minTechLevel = TechLevel.Undefined, bool allowTemporary = false) =>
            GetFactions(false, allowDefeated, false).Where(f => !f.IsPlayer).TryRandomElement(out faction);
        public Faction RandomEnemyFaction(bool allowHidden = false, bool allowDefeated = false, bool allowNonHumanlike = true, TechLevel minTechLevel = TechLevel.Undefined) =>
            GetFactions(allowHidden, allowDefeated, allowNonHumanlike).Where(f => f.HostileTo(OfPlayer)).RandomElementWithFallback();
        /// <summary>
        /// Saves nothing here, whereas the game saves its list of factions.
        /// </summary>
        public void ExposeData() { }
    }

    public enum TechLevel { Undefined, Animal, Neolithic, Medieval, Industrial, Spacer, Ultra, Archotech }

    public static class FactionGenerator
    {
        private static int nextId;
        public static Faction NewGeneratedFaction(FactionDef def)
        {
            var f = new Faction { def = def, loadID = nextId++, Name = def.fixedName ?? def.label ?? def.defName };
            foreach (var other in Find.FactionManager?.AllFactions ?? Enumerable.Empty<Faction>())
                f.SetGoodwillWith(other, def.permanentEnemy || other.def.permanentEnemy ? -100 : def.naturalGoodwill);
            return f;
        }
    }
}
