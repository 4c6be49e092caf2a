// Stand-in for the host game (Verse/RimWorld), not the real thing: buildings, the host's DefOf classes and pawn generation.
using System;
using System.Linq;
using RimWorld;
using Verse.AI;

namespace Verse
{
    public partial class Building : ThingWithComps { }

    public partial class Map
    {
        public readonly ReservationManager reservationManager = new ReservationManager();
    }

    public partial class PawnGenerationRequest
    {
        public PawnKindDef KindDef;
        public Faction Faction;
        public Gender? FixedGender;
        public PawnGenerationRequest(PawnKindDef kind, Faction faction = null, PawnGenerationContext context = PawnGenerationContext.NonPlayer, int tile = -1, bool forceGenerateNewPawn = false, bool allowDead = false, bool allowDowned = false, bool canGeneratePawnRelations = true, bool mustBeCapableOfViolence = false, float colonistRelationChanceFactor = 1f, bool forceAddFreeWarmLayerIfNeeded = false, bool allowGay = true, bool allowPregnant = false, bool allowFood = true, bool allowAddictions = true, bool inhabitant = false, bool certainlyBeenInCryptosleep = false, bool forceRedressWorldPawnIfFormerColonist = false, bool worldPawnFactionDoesntMatter = false, float biocodeWeaponChance = 0f, float biocodeApparelChance = 0f, Pawn extraPawnForExtraRelationChance = null, float relationWithExtraPawnChanceFactor = 1f, Predicate<Pawn> validatorPreGear = null, Predicate<Pawn> validatorPostGear = null, System.Collections.Generic.IEnumerable<TraitDef> forcedTraits = null, System.Collections.Generic.IEnumerable<TraitDef> prohibitedTraits = null, float? minChanceToRedressWorldPawn = null, float? fixedBiologicalAge = null, float? fixedChronologicalAge = null, Gender? fixedGender = null)
        {
            // Of the arguments, this stub keeps only the kind, the faction and the fixed gender,
            // while RimWorld's request also honours the others.
            KindDef = kind; Faction = faction; FixedGender = fixedGender;
        }
    }

    public enum PawnGenerationContext : byte { All, PlayerStarter, NonPlayer }

    public static class PawnGenerator
    {
        public static Pawn GeneratePawn(PawnKindDef kindDef, Faction faction = null) => GeneratePawn(new PawnGenerationRequest(kindDef, faction));

        /// <summary>A pawn of the kind's race, with the trackers its intelligence calls for and the needs the race's NeedDefs name;
        /// a humanlike gets the body type of its gender, a style tracker, a melanin and a hair colour gene.</summary>
        public static Pawn GeneratePawn(PawnGenerationRequest request)
        {
            var race = request.KindDef.race;
            var pawn = (Pawn)ThingMaker.MakeThing(race);
            pawn.kindDef = request.KindDef;
            pawn.gender = request.FixedGender ?? request.KindDef.fixedGender ?? (Rand.Value < race.MaleProbability ? Gender.Male : Gender.Female);
            pawn.health = new Pawn_HealthTracker(pawn);
            pawn.records = new Pawn_RecordsTracker(pawn);
            pawn.ageTracker = new Pawn_AgeTracker(pawn);
            pawn.mindState = new Pawn_MindState(pawn);
            pawn.jobs = new Pawn_JobTracker(pawn);
            pawn.pather = new Pawn_PathFollower(pawn);
            pawn.stances = new Pawn_StanceTracker(pawn);
            pawn.carryTracker = new Pawn_CarryTracker(pawn);
            pawn.inventory = new Pawn_InventoryTracker(pawn);
            pawn.needs = new Pawn_NeedsTracker(pawn);
            pawn.relations = new Pawn_RelationsTracker(pawn);
            pawn.guest = new Pawn_GuestTracker(pawn);
            pawn.drafter = new Pawn_DraftController(pawn);
            pawn.equipment = new Pawn_EquipmentTracker(pawn);
            if (race.race.Humanlike)
            {
                pawn.story = new Pawn_StoryTracker(pawn);
                pawn.apparel = new Pawn_ApparelTracker(pawn);
                pawn.skills = new Pawn_SkillTracker(pawn);
                pawn.ideo = new Pawn_IdeoTracker(pawn);
                pawn.genes = new Pawn_GeneTracker(pawn);
                pawn.style = new Pawn_StyleTracker();
                pawn.story.bodyType = pawn.gender == Gender.Female ? BodyTypeDefOf.Female : BodyTypeDefOf.Male;
                pawn.genes.genes.Add(DefDatabase<GeneDef>.AllDefs.Where(g => g.skinColorBase.HasValue).RandomElement());
                pawn.genes.genes.Add(DefDatabase<GeneDef>.AllDefs.Where(g => g.hairColorOverride.HasValue).RandomElement());
                // Each humanlike here gets the first name First, the last name Last and a nickname
                // made of its kind def name and ID number, while RimWorld generates varied names.
                pawn.Name = new NameTriple("First", pawn.kindDef.defName + pawn.thingIDNumber, "Last");
            }
            foreach (var need in DefDatabase<NeedDef>.AllDefs.Where(n => n.Applies(pawn))) pawn.needs.AddNeed(need);
            if (request.Faction != null) pawn.SetFaction(request.Faction);
            return pawn;
        }
    }

    public partial class RaceProperties
    {
        public float maleProbability = 0.5f;
        public ThingDef corpseDef;
    }

    public partial class ThingDef
    {
        /// <summary>The chance that a new pawn of this race is male; a framework's race def may give its own.</summary>
        public virtual float MaleProbability => race.maleProbability;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class NeedDef
    {
        public bool onlyIfCausedByHediff, neverOnPrisoner, colonistsOnly;
        public Intelligence minIntelligence = Intelligence.Animal;
        /// <summary>Whether a pawn gets this need: the race's own need list when it has one, else by intelligence.</summary>
        public bool Applies(Pawn pawn) => pawn.def.race.needs != null ? pawn.def.race.needs.Contains(this) : pawn.RaceProps.intelligence >= minIntelligence && !onlyIfCausedByHediff;
    }

    [DefOf]
    public static partial class ThingDefOf
    {
        public static ThingDef Corpse;
        public static ThingDef Explosion;
        public static ThingDef Silver;
        public static ThingDef Gold;
    }
}

namespace Verse
{
    public partial class RaceProperties
    {
        public System.Collections.Generic.List<RimWorld.NeedDef> needs;
    }
}
