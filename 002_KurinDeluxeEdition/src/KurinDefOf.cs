/*
 * Gives the mod's code typed static handles to defs: backstories, traits, head types, thing set
 * makers, pawn kinds, jobs, incidents, site parts, precepts, genes and more. After defs load, the
 * game's DefOf binding sets each field to the def of the field's type whose defName equals the
 * field name, so renaming a field or a def breaks the link. Fields tagged with a MayRequire
 * attribute stay null when that DLC is inactive; untagged ones are expected to resolve.
 */
using AlienRace;
using LudeonTK;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition
{
	/// <summary>
	/// The DefOf attribute enlists this class in the binding pass; without it every field would
	/// stay null.
	/// </summary>
	[DefOf]
	public static class KurinDefOf
	{
		/// <summary>
		/// Runs on first access to the class and has DefOfHelper log a warning if that happens
		/// before binding, while every field is still null.
		/// </summary>
		static KurinDefOf()
		{
			DefOfHelper.EnsureInitializedInCtor(typeof(KurinDefOf));
		}

		/// <summary>
		/// Backstory type from the Humanoid Alien Races framework, bound by name like the base-game
		/// types.
		/// </summary>
		public static AlienBackstoryDef Kurin_BackstoryChild_OneTailed;

		/// <summary>
		/// Each trait field name must equal a TraitDef defName exactly, including case, or binding
		/// reports it missing.
		/// </summary>
		public static TraitDef Kurin_Trait;

		public static TraitDef Kimiri_Trait;

		public static TraitDef Kurin_Trait_StrangeKurin;

		public static TraitDef Kurin_Trait_FuriousKurin;

		public static HeadTypeDef Kurin_Head_Female;

		public static HeadTypeDef Kurin_Head_Male;

		/// <summary>
		/// One field binds one def, so each thing set maker below needs its own ThingSetMakerDef.
		/// </summary>
		public static ThingSetMakerDef Kurin_RewardStandard;

		public static ThingSetMakerDef Kurin_KurinProbationerMaker;

		public static ThingSetMakerDef Kurin_KurinWorkerMaker;

		public static ThingSetMakerDef Kurin_KurinMinerMaker;

		public static ThingSetMakerDef Kurin_KurinFarmerMaker;

        public static ThingSetMakerDef Kurin_KurinSoldierMaker;

		public static ThingSetMakerDef KurinSettlement_ApparelStockpile;

		public static ThingSetMakerDef KurinSettlement_MedicalStockpile;

		public static ThingSetMakerDef KurinSettlement_WeaponStockpile;

		public static ThingSetMakerDef KurinSettlement_FoodStockpile;

		public static ThingSetMakerDef KurinSettlement_ResourceStockpile;

		public static ThingSetMakerDef KurinSettlement_ExoticStockpile;

        public static ThingSetMakerDef Kimiri_KimiriProbationerMaker;

        public static ThingSetMakerDef Kurin_TickRunnerMaker;

        public static ThingSetMakerDef Kurin_TickCrawlerMaker;

        /// <summary>
        /// The Lilin colour variants are separate pawn kind defs, each bound by its own field.
        /// </summary>
        public static PawnKindDef Kurin_Colonist;

		public static PawnKindDef Kimiri_Colonist;

		public static PawnKindDef Kurin_Soldier;

		public static PawnKindDef Kurin_Worker;

		public static PawnKindDef Kurin_Miner;

		public static PawnKindDef Kurin_Farmer;

		public static PawnKindDef Lilin;

		public static PawnKindDef Lilin_PaleBrown;

		public static PawnKindDef Lilin_DesertSand;

		public static PawnKindDef Lilin_PinkBrown;

		public static PawnKindDef Lilin_DarkGrey;

		public static PawnKindDef Lilin_LightGrey;

		public static PawnKindDef Kurin_Killer;

		public static PawnKindDef KurinMechanoid_Tick_Crawler;

		public static PawnKindDef KurinMechanoid_Tick_Runner;

		/// <summary>
		/// Pawn group kinds, a separate def type from the pawn kinds above.
		/// </summary>
		public static PawnGroupKindDef Kurin_Assault;

		public static PawnGroupKindDef Kurin_Laboratores;

		public static MessageTypeDef Kurin_FabricatorThingPrinted;

		public static MessageTypeDef Kurin_ChargerThingCharged;

		public static HistoryEventDef Kurin_RequestedProbationer;

		public static HistoryEventDef Kurin_RequestedTrading;

		public static HistoryEventDef Kurin_ComfortedMember;

		public static HistoryEventDef Kimiri_RechargedMember;

		public static HediffDef Kurin_Noose_Trap_Hediff;

		public static HediffDef Kurin_Stun_Gun_Hediff;

		public static HediffDef Kurin_Practical_Helping_Hediff;

		public static LetterDef KurinCampDefence_AcceptComrades;

		public static LetterDef KurinReceptionCamp_GetRidOfComrades;

        public static LetterDef KurinEndGameShip_GiveEndGameShip;

		public static ThoughtDef Kurin_StrangeKurinSowedPlant;

		public static ThoughtDef Kimiri_SowedPlant;

		public static ThoughtDef Kurin_ComfortedSomeone;

		public static ThoughtDef Kurin_KilledComrade;

		public static ThoughtDef Kurin_FuriousKurinKilledEnemy;

		public static ThoughtDef Kurin_FuriousKurinKilledMachine;

		public static JobDef KurinTradingRequests_TradeWithShuttle;

		public static JobDef ShearLilin;

		public static JobDef KurinNooseTrap_UnnoosePawn;

		public static JobDef KurinTickGoRescueDeadComrade;

		public static JobDef KurinTickGoRescueDownedComrade;

		public static DutyDef KurinSettlement_DefendDuty;

		public static DutyDef KurinSettlement_DefendDuty_Peaceful;

		public static DutyDef KurinSettlement_WorkerDuty;

		public static IncidentDef Kurin_EnemyCamp;

		public static IncidentDef Kurin_LargeEnemyCamp;

		public static IncidentDef Kurin_StandardTradingShuttle;

		public static IncidentDef Kurin_ExoticTradingShuttle;

		public static IncidentDef Kurin_FoodTradingShuttle;

		public static IncidentDef Kurin_MedicalTradingShuttle;

		public static IncidentDef Kurin_ResellerTradingShuttle;

		public static IncidentDef Kurin_ProbationerJoin;

		public static IncidentDef Kurin_SoldierProbationerJoin;

		public static IncidentDef Kurin_WorkerProbationerJoin;

		public static IncidentDef Kurin_MinerProbationerJoin;

		public static IncidentDef Kurin_FarmerProbationerJoin;

		public static IncidentDef Kimiri_ProbationerJoin;

		public static IncidentDef Kurin_ReceptionCamp;

		public static SitePartDef KurinReceptionCamp_SitePart;

		public static SitePartDef KurinEnemyCamp_SitePart;

		public static SitePartDef KurinLargeEnemyCamp_SitePart;

		/// <summary>
		/// Without Ideology, binding skips this missing def without an error and leaves the field
		/// null; every field tagged this way, through ConvertIdeoAttempt, behaves the same.
		/// </summary>
		[MayRequireIdeology]
		public static MemeDef Kurin_Kurinism;

		/// <summary>
		/// Precept fields bind to whichever loaded mod or DLC defines a PreceptDef of that exact
		/// name, not only to defs from this mod.
		/// </summary>
		[MayRequireIdeology]
		public static PreceptDef SpouseCount_Male_MaxTwo;

        [MayRequireIdeology]
        public static PreceptDef SpouseCount_Male_MaxOne;

		[MayRequireIdeology]
		public static PreceptDef BodyMod_Approved;

		[MayRequireIdeology]
		public static PreceptDef Apostasy_Abhorrent;

		[MayRequireIdeology]
		public static PreceptDef SpouseCount_Female_MaxOne;

		[MayRequireIdeology]
		public static PreceptDef Blinding_Horrible;

		[MayRequireIdeology]
		public static PreceptDef IdeoDiversity_Standard;

		[MayRequireIdeology]
		public static PreceptDef Lovin_Free;

		[MayRequireIdeology]
		public static PreceptDef Nudity_Male_UncoveredGroinDisapproved;

		[MayRequireIdeology]
		public static PreceptDef Nudity_Female_UncoveredGroinOrChestDisapproved;

		[MayRequireIdeology]
		public static PreceptDef OrganUse_HorribleSellOK;

		[MayRequireIdeology]
		public static PreceptDef Scarification_Horrible;

		[MayRequireIdeology]
		public static PreceptDef HAR_AlienRaces_Standard;

		[MayRequireIdeology]
		public static PreceptDef HAR_AlienDating_Acceptable;

		/// <summary>
		/// An InteractionDef rather than a precept, yet gated on Ideology as well, so it is null
		/// without that DLC.
		/// </summary>
		[MayRequireIdeology]
		public static InteractionDef ConvertIdeoAttempt;

		/// <summary>
		/// The seven gene fields need Biotech and stay null without it.
		/// </summary>
		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Tail_Left;

		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Tail_Middle;

		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Tail_Right;

		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Ear_Left_A;

		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Ear_Left_B;

		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Ear_Right_A;

		[MayRequireBiotech]
		public static GeneDef Kurin_Gene_Ear_Right_B;

		/// <summary>
		/// The only Royalty-gated field: this thought is null without Royalty, while the other
		/// thoughts above always bind.
		/// </summary>
		[MayRequireRoyalty]
		public static ThoughtDef Kurin_FuriousKurinKilledImperialScum;

		/// <summary>
		/// Gated on Anomaly and null without that DLC.
		/// </summary>
		[MayRequireAnomaly]
		public static HistoryEventDef Kurin_CuredGhoulism;

		/// <summary>
		/// From here to the end no field has a MayRequire tag, so each of these defs must be
		/// present once defs load.
		/// </summary>
		public static DamageDef Kurin_Damage_Stun_Gun;

		public static FactionDef Kurin_Faction_Republic;

		public static WorldObjectDef KurinEnemyCamp_WorldObject;

		public static WeaponClassDef Kurin_Relic;

		public static ThingCategoryDef Kurin_SacredFoxes;

		public static SongDef Kurin_Credits_Song;

        public static TaleDef Kurin_KurinKillerTale;

		/// <summary>
		/// A field binds to any def of its type with that defName, whichever mod supplies it.
		/// </summary>
		public static StatDef CookSpeed;

		public static WorkTypeDef BasicWorker;

		public static EffecterDef Damage_HitMechanoid;

		public static EffecterDef Damage_HitFlesh;

		public static EffecterDef Damage_HitInsect;

		public static EffecterDef Surgery;

		/// <summary>
		/// A second pair of head types besides the Kurin heads above.
		/// </summary>
		public static HeadTypeDef Female_AverageNormal;

		public static HeadTypeDef Male_AverageNormal;

		/// <summary>
		/// Colour defs, bound by name like every field here.
		/// </summary>
		public static ColorDef Structure_Green;

		public static ColorDef Structure_White;

		public static ColorDef Structure_Black;
	}
}
