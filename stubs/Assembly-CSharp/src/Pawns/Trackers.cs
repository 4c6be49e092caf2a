// Stand-in for the host game (RimWorld/Verse), not the real thing: the pawn's plain trackers.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class LifeStageDef : Def
    {
        public float bodySizeFactor = 1f;
        public DevelopmentalStage developmentalStage = DevelopmentalStage.Adult;
        public bool shearable = true;
    }

    public partial class Pawn_AgeTracker
    {
        public Pawn pawn;
        public long ageBiologicalTicksInt = 20L * GenDate.TicksPerYear;
        public Pawn_AgeTracker(Pawn pawn) { this.pawn = pawn; }
        public float AgeBiologicalYearsFloat => ageBiologicalTicksInt / (float)GenDate.TicksPerYear;
        public int AgeBiologicalYears => (int)AgeBiologicalYearsFloat;
        public LifeStageAge CurLifeStageRace => pawn.RaceProps.lifeStageAges.LastOrDefault(l => l.minAge <= AgeBiologicalYearsFloat) ?? pawn.RaceProps.lifeStageAges.FirstOrDefault();
        public LifeStageDef CurLifeStage => CurLifeStageRace?.def;
        public bool Adult => pawn.DevelopmentalStage == DevelopmentalStage.Adult;
    }

    public partial class Pawn_InventoryTracker : IThingHolder
    {
        public Pawn pawn;
        public ThingOwner<Thing> innerContainer;
        public Pawn_InventoryTracker(Pawn pawn) { this.pawn = pawn; innerContainer = new ThingOwner<Thing>(this); }
        public IThingHolder ParentHolder => pawn;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
    }

    public partial class Pawn_CarryTracker : IThingHolder
    {
        public Pawn pawn;
        public ThingOwner<Thing> innerContainer;
        public Pawn_CarryTracker(Pawn pawn) { this.pawn = pawn; innerContainer = new ThingOwner<Thing>(this); }
        public Thing CarriedThing => innerContainer.Count > 0 ? innerContainer[0] : null;
        public IThingHolder ParentHolder => pawn;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
        public int TryStartCarry(Thing item, int count, bool reserve = true)
        {
            var piece = count >= item.stackCount ? item : item.SplitOff(count);
            if (piece.Spawned) piece.DeSpawn();
            return innerContainer.TryAddOrTransfer(piece) ? piece.stackCount : 0;
        }
        public bool TryDropCarriedThing(IntVec3 dropLoc, ThingPlaceMode mode, out Thing resultingThing, Action<Thing, int> placedAction = null) =>
            innerContainer.TryDrop(CarriedThing, dropLoc, pawn.MapHeld, mode, out resultingThing, placedAction);
    }

    public partial class Pawn_DraftController
    {
        public Pawn pawn;
        private bool draftedInt;
        public Pawn_DraftController(Pawn pawn) { this.pawn = pawn; }
        public bool Drafted { get => draftedInt; set => draftedInt = value; }
    }

    public partial class Pawn_PathFollower
    {
        public Pawn pawn;
        public bool Moving;
        public LocalTargetInfo Destination;
        public Pawn_PathFollower(Pawn pawn) { this.pawn = pawn; }
        /// <summary>Going somewhere arrives at once: there is no path finding.</summary>
        public void StartPath(LocalTargetInfo dest, PathEndMode peMode)
        {
            Destination = dest;
            var cell = dest.Cell;
            if (peMode == PathEndMode.Touch || peMode == PathEndMode.InteractionCell)
            {
                if (dest.HasThing && peMode == PathEndMode.InteractionCell && dest.Thing.def.hasInteractionCell) cell = dest.Thing.InteractionCell;
            }
            pawn.Position = cell;
            Moving = false;
        }
        public void StopDead() { Moving = false; }
    }

    public enum PathEndMode : byte { None, OnCell, Touch, ClosestTouch, InteractionCell }

    public partial class Pawn_StanceTracker
    {
        public Pawn pawn;
        public Pawn_StanceTracker(Pawn pawn) { this.pawn = pawn; }
        public readonly StaggerHandler stagger = new StaggerHandler();
    }

    public partial class StaggerHandler
    {
        public int staggerUntilTick = -1;
        public bool Staggered => Find.TickManager.TicksGame < staggerUntilTick;
        /// <summary>
        /// Ignores bulletImpactSpeedFactor and only sets the end tick; RimWorld also keeps that
        /// factor to slow the staggered pawn.
        /// </summary>
        public void StaggerFor(int ticks, float bulletImpactSpeedFactor = 0.17f) => staggerUntilTick = Find.TickManager.TicksGame + ticks;
    }

    public partial class Pawn_DrawTracker
    {
        public Pawn pawn;
        public Pawn_DrawTracker(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Centre of the pawn's cell, with no smoothing between cells as RimWorld's tweened draw
        /// position has.
        /// </summary>
        public Vector3 DrawPos => pawn.Position.ToVector3Shifted();
    }

    public partial class Pawn_RecordsTracker
    {
        public Pawn pawn;
        private readonly Dictionary<RecordDef, float> records = new Dictionary<RecordDef, float>();
        public Pawn_RecordsTracker(Pawn pawn) { this.pawn = pawn; }
        public void AddTo(RecordDef def, float value) => records[def] = GetValue(def) + value;
        public void Increment(RecordDef def) => AddTo(def, 1f);
        public float GetValue(RecordDef def) => records.TryGetValue(def, out var v) ? v : 0f;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class SkillDef : Def { }

    public partial class SkillRecord
    {
        public SkillDef def;
        public int levelInt;
        public float xpSinceLastLevel;
        public bool TotallyDisabled;
        public int Level { get => levelInt; set => levelInt = value; }
        /// <summary>
        /// Adds raw xp only: no learning-rate factor and no level-ups, so Level never changes
        /// through learning, unlike RimWorld.
        /// </summary>
        public void Learn(float xp, bool direct = false) { if (!TotallyDisabled) xpSinceLastLevel += xp; }
    }

    public partial class Pawn_SkillTracker
    {
        public Pawn pawn;
        public List<SkillRecord> skills = new List<SkillRecord>();
        public Pawn_SkillTracker(Pawn pawn)
        {
            this.pawn = pawn;
            foreach (var d in DefDatabase<SkillDef>.AllDefs) skills.Add(new SkillRecord { def = d });
        }
        public SkillRecord GetSkill(SkillDef def) => skills.FirstOrDefault(s => s.def == def) ?? AddSkill(def);
        private SkillRecord AddSkill(SkillDef def) { var r = new SkillRecord { def = def }; skills.Add(r); return r; }
        public void Learn(SkillDef def, float xp, bool direct = false) => GetSkill(def).Learn(xp, direct);
    }

    public partial class TraitDef
    {
        public List<TraitDegreeData> degreeDatas = new List<TraitDegreeData>();
    }

    public class TraitDegreeData
    {
        public string label;
        public int degree;
    }

    public partial class Trait : IExposable
    {
        public TraitDef def;
        public int degree;
        public Pawn pawn;
        public Trait() { }
        public Trait(TraitDef def, int degree = 0, bool forced = false) { this.def = def; this.degree = degree; }
        public void ExposeData() { Scribe_Defs.Look(ref def, "def"); Scribe_Values.Look(ref degree, "degree"); }
    }

    public partial class TraitSet
    {
        public Pawn pawn;
        public List<Trait> allTraits = new List<Trait>();
        public TraitSet(Pawn pawn) { this.pawn = pawn; }
        public bool HasTrait(TraitDef tDef) => allTraits.Any(t => t.def == tDef);
        public bool HasTrait(TraitDef tDef, int degree) => allTraits.Any(t => t.def == tDef && t.degree == degree);
        public Trait GetTrait(TraitDef tDef) => allTraits.FirstOrDefault(t => t.def == tDef);
        /// <summary>
        /// Appends the trait without checking conflicts or duplicates, unlike RimWorld, which also
        /// handles conflicting traits.
        /// </summary>
        public void GainTrait(Trait trait, bool suppressConflicts = false) { trait.pawn = pawn; allTraits.Add(trait); }
        public void RemoveTrait(Trait trait, bool unsuppressConflicts = false) => allTraits.Remove(trait);
    }

    public partial class BodyTypeDef : Def
    {
        public Vector2 bodyGraphicScale = Vector2.one;
    }

    public partial class BackstoryDef
    {
        public string title;
        public BackstorySlot slot;
    }

    public enum BackstorySlot : byte { Childhood, Adulthood }

    public partial class HairDef : Def { }

    public partial class Pawn_StoryTracker
    {
        public Pawn pawn;
        public TraitSet traits;
        public BackstoryDef Childhood, Adulthood;
        public BodyTypeDef bodyType;
        public HeadTypeDef headType;
        public HairDef hairDef;
        public Color? skinColorOverride;
        public Color HairColor = Color.white;
        public Color skinColorBase = Color.white;
        public Pawn_StoryTracker(Pawn pawn) { this.pawn = pawn; traits = new TraitSet(pawn); }
        public bool SkinColorOverriden => skinColorOverride.HasValue;
        public Color SkinColor => skinColorOverride ?? skinColorBase;
        public List<BackstoryDef> AllBackstories => new[] { Childhood, Adulthood }.Where(b => b != null).ToList();
        /// <summary>
        /// A method always giving false here; in RimWorld this is a WorkTags property combining the
        /// tags disabled by backstories and traits.
        /// </summary>
        public bool DisabledWorkTagsBackstoryAndTraits(WorkTags tags) => false;
    }

    [Flags]
    public enum WorkTags { None = 0, ManualDumb = 2, ManualSkilled = 4, Violent = 8, Caring = 16, Social = 32, Commoner = 64, Intellectual = 128, Animals = 256, Artistic = 512, Crafting = 1024, Cooking = 2048, Firefighting = 4096, Cleaning = 8192, Hauling = 16384, PlantWork = 32768, Mining = 65536, Hunting = 131072, Constructing = 262144, Shooting = 524288, AllWork = 1048576 }

    public partial class Pawn_EquipmentTracker
    {
        public Pawn pawn;
        public ThingOwner<ThingWithComps> equipment;
        public Pawn_EquipmentTracker(Pawn pawn) { this.pawn = pawn; equipment = new ThingOwner<ThingWithComps>(); }
        public ThingWithComps Primary => equipment.Count > 0 ? (ThingWithComps)equipment[0] : null;
        public List<ThingWithComps> AllEquipmentListForReading => equipment.InnerListForReading;
        public void AddEquipment(ThingWithComps newEq) => equipment.TryAdd(newEq);
    }

    public partial class Pawn_RelationsTracker
    {
        public Pawn pawn;
        public readonly Dictionary<Pawn, int> opinions = new Dictionary<Pawn, int>();
        public Pawn_RelationsTracker(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// Reads only the opinions dictionary, 0 for a pawn not in it; RimWorld works opinion out
        /// from social thoughts.
        /// </summary>
        public int OpinionOf(Pawn other) => opinions.TryGetValue(other, out var o) ? o : 0;
    }

    public partial class Pawn_GuestTracker
    {
        public Pawn pawn;
        public Faction HostFaction;
        public bool IsPrisoner;
        public Pawn_GuestTracker(Pawn pawn) { this.pawn = pawn; }
        /// <summary>
        /// A Slave status only sets the host faction, since this stub keeps no slave flag.
        /// </summary>
        public void SetGuestStatus(Faction newHost, GuestStatus guestStatus = GuestStatus.Guest) { HostFaction = newHost; IsPrisoner = guestStatus == GuestStatus.Prisoner && newHost != null; }
    }

    public enum GuestStatus : byte { Guest, Prisoner, Slave }

    public partial class Pawn_IdeoTracker
    {
        public Pawn pawn;
        public Ideo Ideo;
        public Pawn_IdeoTracker(Pawn pawn) { this.pawn = pawn; }
    }


    public partial class Pawn_GeneTracker
    {
        public Pawn pawn;
        public Pawn_GeneTracker(Pawn pawn) { this.pawn = pawn; }
    }
}
