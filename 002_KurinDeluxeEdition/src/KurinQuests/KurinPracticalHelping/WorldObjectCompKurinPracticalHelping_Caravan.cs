/*
 * Caravan-side state and timing for helping work done at Kurin Republic settlements, in eight
 * categories from plants to medicine, each tracked as a working flag plus a game tick when the
 * work finishes. KurinSettlementVisitedNow finds the helping settlement the caravan is stopped at,
 * and both the inspect string and the tick handler go through it to reach that settlement's
 * WorldObjectCompKurinPracticalHelping. CompTick compares each deadline with the game clock and
 * hands the caravan to the matching ExecuteOutcome method on the settlement component. All sixteen
 * fields are saved and loaded in PostExposeData, so pending work survives a reload.
 */
using RimWorld;
using RimWorld.Planet;
using System;
using System.Linq;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinPracticalHelping
{
    /// <summary>
    /// Code here reads it as a caravan's component: every method casts parent to Caravan, so
    /// attaching it to any other world object fails at the first inspect or tick.
    /// </summary>
    public class WorldObjectCompKurinPracticalHelping_Caravan : WorldObjectComp
    {
        /// <summary>
        /// Each category pairs a bool with an int: the bool marks work as pending, and the int is
        /// the absolute game tick (compared against Find.TickManager.TicksGame) after which the
        /// outcome is due.
        /// </summary>
        public bool kurinHelpingCaravanWorkingPlants = false;
        /// <summary>
        /// Zero is only a default; it matters only while the matching flag is true, because
        /// CompTick checks the flag first.
        /// </summary>
        public int kurinHelpingWorkWillBeDoneAtTickPlants = 0;
        public bool kurinHelpingCaravanWorkingAnimals = false;
        public int kurinHelpingWorkWillBeDoneAtTickAnimals = 0;
        public bool kurinHelpingCaravanWorkingConstruction = false;
        public int kurinHelpingWorkWillBeDoneAtTickConstruction = 0;
        public bool kurinHelpingCaravanWorkingIntellectual = false;
        public int kurinHelpingWorkWillBeDoneAtTickIntellectual = 0;
        public bool kurinHelpingCaravanWorkingMining = false;
        public int kurinHelpingWorkWillBeDoneAtTickMining = 0;
        public bool kurinHelpingCaravanWorkingSocial = false;
        public int kurinHelpingWorkWillBeDoneAtTickSocial = 0;
        public bool kurinHelpingCaravanWorkingCooking = false;
        public int kurinHelpingWorkWillBeDoneAtTickCooking = 0;
        public bool kurinHelpingCaravanWorkingMedicine = false;
        public int kurinHelpingWorkWillBeDoneAtTickMedicine = 0;

        /// <summary>
        /// Returns null unless the caravan is spawned, not moving, and sharing a tile with a
        /// Republic settlement that has the helping component and a different faction from the
        /// caravan.
        /// </summary>
        public MapParent_KurinPracticalHelping KurinSettlementVisitedNow(Caravan caravan)
        {
            // A moving caravan has no settlement, so CompTick defers any due outcome until the
            // caravan stops on the tile again.
            if (!caravan.Spawned || caravan.pather.Moving) 
                return null;

            // The first map parent on the caravan's tile with the helping component and a Republic
            // faction is taken, and only that one is tested.
            MapParent_KurinPracticalHelping settlementToView = (MapParent_KurinPracticalHelping)Find.WorldObjects.MapParents.Where(settlement => settlement != null && settlement.Tile == caravan.Tile && settlement.GetComponent<WorldObjectCompKurinPracticalHelping>() != null && settlement.Faction.def.defName.Contains("Kurin_Faction_Republic")).FirstOrDefault();

            // The faction test drops a settlement of the caravan's own faction; for example, if
            // both report the same faction, null is returned even though the tile matches.
            if (settlementToView != null && settlementToView.Tile == caravan.Tile && settlementToView.Faction != caravan.Faction)
                return settlementToView;

            return null;
        }

        /// <summary>
        /// Shows the busy text if the settlement the caravan is visiting reports the caravan as
        /// helping in any of the eight categories, and an empty string otherwise.
        /// </summary>
        public override string CompInspectStringExtra()
        {
            // The random pick is used only as a null check: it is non-null whenever any Republic
            // settlement with the helping component exists anywhere on the world map, not just on
            // this tile.
            var kurinPracticalHelpingSearchable = Find.WorldObjects.Settlements.Where(settlement => settlement != null && settlement.GetComponent<WorldObjectCompKurinPracticalHelping>() != null && settlement.Faction.def.defName.Contains("Kurin_Faction_Republic")).RandomElementWithFallback();

            // The settlement lookup is redone for each category; the checks short-circuit at the
            // first one that is true, so the text is the same whichever category is busy.
            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingPlants == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingAnimals == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingConstruction == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingIntellectual == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingMining == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingSocial == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingCooking == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            // The busy flags read here belong to the settlement's component, not to the caravan's
            // own working fields above.
            if (kurinPracticalHelpingSearchable != null && KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.CaravanDoingHelpingMedicine == true)
                return (string)"KurinPracticalHelpingPawnsBusy".Translate();

            else
                return string.Empty;
        }

        /// <summary>
        /// Each category is checked on its own, so several outcomes can run in the same tick if
        /// their deadlines have passed.
        /// </summary>
        public override void CompTick()
        {
            // The comparison is strict: with a deadline of 60000, the outcome first runs at tick
            // 60001. This method never clears the flag, so while it stays set the outcome call is
            // tried again on every tick.
            if (kurinHelpingCaravanWorkingPlants && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickPlants)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Plants((Caravan)parent);

            if (kurinHelpingCaravanWorkingAnimals && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickAnimals)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Animals((Caravan)parent);

            if (kurinHelpingCaravanWorkingConstruction && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickConstruction)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Construction((Caravan)parent);

            if (kurinHelpingCaravanWorkingIntellectual && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickIntellectual)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Intellectual((Caravan)parent);

            if (kurinHelpingCaravanWorkingMining && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickMining)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Mining((Caravan)parent);

            if (kurinHelpingCaravanWorkingSocial && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickSocial)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Social((Caravan)parent);

            if (kurinHelpingCaravanWorkingCooking && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickCooking)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Cooking((Caravan)parent);

            // If the caravan has left the settlement or is moving, the lookup yields null and the
            // call is skipped, leaving the flag and deadline as they were.
            if (kurinHelpingCaravanWorkingMedicine && Find.TickManager.TicksGame > kurinHelpingWorkWillBeDoneAtTickMedicine)
                KurinSettlementVisitedNow((Caravan)parent)?.GetComponent<WorldObjectCompKurinPracticalHelping>()?.ExecuteOutcome_Medicine((Caravan)parent); 
        }

        /// <summary>
        /// The keys equal the field names; renaming a key makes older saves load that field with
        /// its default, false or 0, which drops any work in progress.
        /// </summary>
        public override void PostExposeData()
        {
            base.PostExposeData();

            // The default passed here matches the field initialiser, so a save missing a key gives
            // the same state as a fresh component.
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingPlants, "kurinHelpingCaravanWorkingPlants", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickPlants, "kurinHelpingWorkWillBeDoneAtTickPlants", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingAnimals, "kurinHelpingCaravanWorkingAnimals", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickAnimals, "kurinHelpingWorkWillBeDoneAtTickAnimals", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingConstruction, "kurinHelpingCaravanWorkingConstruction", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickConstruction, "kurinHelpingWorkWillBeDoneAtTickConstruction", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingIntellectual, "kurinHelpingCaravanWorkingIntellectual", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickIntellectual, "kurinHelpingWorkWillBeDoneAtTickIntellectual", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingMining, "kurinHelpingCaravanWorkingMining", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickMining, "kurinHelpingWorkWillBeDoneAtTickMining", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingSocial, "kurinHelpingCaravanWorkingSocial", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickSocial, "kurinHelpingWorkWillBeDoneAtTickSocial", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingCooking, "kurinHelpingCaravanWorkingCooking", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickCooking, "kurinHelpingWorkWillBeDoneAtTickCooking", 0, false);
            
            Scribe_Values.Look(ref this.kurinHelpingCaravanWorkingMedicine, "kurinHelpingCaravanWorkingMedicine", false, false);
            Scribe_Values.Look(ref this.kurinHelpingWorkWillBeDoneAtTickMedicine, "kurinHelpingWorkWillBeDoneAtTickMedicine", 0, false);
        } 
    }

    /// <summary>
    /// Properties for the settlement-side component; the def that uses them gets
    /// WorldObjectCompKurinPracticalHelping, not the caravan component above.
    /// </summary>
    public class WorldObjectCompProperties_WorldObjectCompKurinPracticalHelping : WorldObjectCompProperties
    {
        public WorldObjectCompProperties_WorldObjectCompKurinPracticalHelping()
        {
            // compClass is the type the game creates for each world object whose def lists these
            // properties.
            this.compClass = typeof(WorldObjectCompKurinPracticalHelping);
        }
    }
}
