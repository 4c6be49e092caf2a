// Stand-in for the host game (Verse), not the real thing: a pawn with plain trackers.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public enum Gender : byte { None, Male, Female }
    public enum DevelopmentalStage { None = 0, Newborn = 1, Baby = 2, Child = 4, Adult = 8 }

    public partial class RaceProperties
    {
        public Intelligence intelligence = Intelligence.Humanlike;
        public FleshTypeDef fleshType;
        public BodyDef body;
        public float baseBodySize = 1f;
        public List<LifeStageAge> lifeStageAges = new List<LifeStageAge>();
        public ThingDef meatDef, leatherDef;
        public bool IsMechanoid;
        public bool Humanlike => intelligence == Intelligence.Humanlike;
        public bool Animal => intelligence == Intelligence.Animal && !IsMechanoid;
        public bool IsFlesh => !IsMechanoid;
        public bool ToolUser => intelligence >= Intelligence.ToolUser;
        public FleshTypeDef FleshType => fleshType;
    }

    public enum Intelligence : byte { Animal, ToolUser, Humanlike }

    public class LifeStageAge
    {
        public LifeStageDef def;
        public float minAge;
    }

    public partial class ThingDef
    {
        public RaceProperties race;
        public ApparelProperties apparel;
        public IngestibleProperties ingestible;
        public bool IsIngestible => ingestible != null;
        public bool IsNutritionGivingIngestible => ingestible != null && GetStatValueAbstract(StatDefOf.Nutrition) > 0f;
    }

    public partial class PawnKindDef
    {
        public ThingDef race;
        public float combatPower = 100f;
        public List<LifeStageDef> lifeStages;
        public Gender? fixedGender;
    }

    public partial class Pawn : ThingWithComps, IThingHolder
    {
        public ThingOwner GetDirectlyHeldThings() => inventory?.innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
        public PawnKindDef kindDef;
        public Gender gender;
        public Name Name;
        public Pawn_HealthTracker health;
        public Pawn_NeedsTracker needs;
        public Pawn_StoryTracker story;
        public Pawn_ApparelTracker apparel;
        public Pawn_EquipmentTracker equipment;
        public Pawn_JobTracker jobs;
        public Pawn_MindState mindState;
        public Pawn_RecordsTracker records;
        public Pawn_SkillTracker skills;
        public Pawn_AgeTracker ageTracker;
        public Pawn_RelationsTracker relations;
        public Pawn_CarryTracker carryTracker;
        public Pawn_InventoryTracker inventory;
        public Pawn_GeneTracker genes;
        public Pawn_GuestTracker guest;
        public Pawn_DraftController drafter;
        public Pawn_IdeoTracker ideo;
        public Pawn_PathFollower pather;
        public Pawn_StanceTracker stances;
        public Pawn_DrawTracker drawer;

        public RaceProperties RaceProps => def.race;
        public bool Dead => health?.Dead ?? false;
        public bool Downed => health?.Downed ?? false;
        public bool Drafted => drafter?.Drafted ?? false;
        public bool IsColonist => Faction != null && Faction.IsPlayer && RaceProps.Humanlike && !IsPrisoner;
        /// <summary>
        /// Same as IsColonist in this stub, which has no slaves; in RimWorld a free colonist must
        /// also not be a slave.
        /// </summary>
        public bool IsFreeColonist => IsColonist;
        public bool IsPrisoner => guest?.IsPrisoner ?? false;
        public bool IsPrisonerOfColony => IsPrisoner && guest.HostFaction == Faction.OfPlayer;
        public bool IsColonyMech => RaceProps.IsMechanoid && Faction == Faction.OfPlayer;
        /// <summary>
        /// A bool here, true when a host faction is set; RimWorld's Pawn.HostFaction gives the host
        /// Faction itself.
        /// </summary>
        public bool HostFaction => guest?.HostFaction != null;
        public Job CurJob => jobs?.curJob;
        public JobDef CurJobDef => CurJob?.def;
        public MentalState MentalState => mindState?.mentalStateHandler.CurState;
        public MentalStateDef MentalStateDef => MentalState?.def;
        public bool InMentalState => MentalState != null;
        public bool InAggroMentalState => MentalState != null && MentalState.def.IsAggro;
        public Corpse Corpse => corpse;
        public Corpse corpse;
        public Pawn_DrawTracker Drawer => drawer ??= new Pawn_DrawTracker(this);
        public float BodySize => (ageTracker?.CurLifeStage?.bodySizeFactor ?? 1f) * RaceProps.baseBodySize;
        public DevelopmentalStage DevelopmentalStage => ageTracker?.CurLifeStage?.developmentalStage ?? DevelopmentalStage.Adult;
        public override string LabelNoCount => Name?.ToStringShort ?? kindDef?.label ?? base.LabelNoCount;
        public string LabelShortCap => LabelShort.CapitalizeFirst();
        /// <summary>
        /// Plain short label with no color markup, unlike RimWorld, which colors these names.
        /// </summary>
        public string NameShortColored => LabelShort;
        public string NameFullColored => LabelShort;
        public bool Awake() => !(jobs?.curDriver?.asleep ?? false);
        public bool HostileTo(Thing t) => t.Faction != null && Faction != null && Faction.HostileTo(t.Faction);
        public bool HostileTo(Faction f) => Faction != null && Faction.HostileTo(f);

        /// <summary>
        /// Adds nothing to the base call here, unlike RimWorld's pawn override.
        /// </summary>
        public override void SetFaction(Faction newFaction, Pawn recruiter = null)
        {
            base.SetFaction(newFaction, recruiter);
        }

        /// <summary>
        /// Ticks only jobs, needs, health and mind state; RimWorld's pawn ticks many more trackers.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (!Spawned || Dead) return;
            jobs?.JobTrackerTick();
            needs?.NeedsTrackerTick();
            health?.HealthTick();
            mindState?.MindStateTick();
        }

        /// <summary>Dies: a corpse holding the pawn takes its place.</summary>
        public override void Kill(DamageInfo? dinfo, Hediff exactCulprit = null)
        {
            if (Dead) return;
            var map = Map; var pos = Position;
            health.Dead = true;
            jobs?.EndCurrentJob(JobCondition.Incompletable);
            if (map != null) DeSpawn();
            corpse = (Corpse)ThingMaker.MakeThing(def.race.corpseDef ?? ThingDefOf.Corpse);
            corpse.InnerPawn = this;
            if (map != null) { GenSpawn.Spawn(corpse, pos, map); RaceProps.DeathActionWorker?.PawnDied(corpse, Verse.AI.Group.LordUtility.GetLord(this)); }
            PawnDiedOrDownedThoughtsUtility.TryGiveThoughts(this, dinfo, PawnDiedOrDownedThoughtsKind.Died);
        }

        public override string GetUniqueLoadID() => "Pawn_" + ThingID;

        /// <summary>
        /// Saves only kindDef and gender besides the base data; RimWorld also saves the pawn's
        /// trackers.
        /// </summary>
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Defs.Look(ref kindDef, "kindDef");
            Scribe_Values.Look(ref gender, "gender");
        }
    }

    public partial class Corpse : ThingWithComps, IThingHolder
    {
        private ThingOwner<Pawn> innerContainer;
        public Corpse() { innerContainer = new ThingOwner<Pawn>(this); }
        public Pawn InnerPawn
        {
            get => innerContainer.Count > 0 ? (Pawn)innerContainer[0] : null;
            set { innerContainer.Clear(); if (value != null) innerContainer.TryAdd(value); }
        }
        /// <summary>
        /// Always false here, so a corpse never counts as rotting; RimWorld checks the corpse's rot
        /// stage.
        /// </summary>
        public bool IsNotFresh() => false;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
    }

    public class Name
    {
        public string first, nick, last;
        public string ToStringShort => nick ?? first;
        public string ToStringFull => $"{first} '{nick}' {last}";
    }

    public class NameTriple : Name
    {
        public NameTriple(string first, string nick, string last) { this.first = first; this.nick = nick; this.last = last; }
    }
}
