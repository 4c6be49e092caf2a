/*
 * Quest-generation node that creates one world object for a practical-helping offer and stamps a
 * category-specific expiration tick on its WorldObjectCompKurinPracticalHelping component. RunInt
 * reads the quest key from the slate and picks one of eight matching cases. Each case builds the
 * object from def at tile and calls the single Start helper for that category, which sets the
 * expiry to the current tick plus seven in-game days. The faction and storeAs values are applied
 * only when non-null, so later quest nodes can fetch the object from the slate by the storeAs
 * name. A quest key outside the eight cases creates and stores nothing.
 */
using RimWorld;
using RimWorld.Planet;
using RimWorld.QuestGen;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition.KurinQuests.KurinPracticalHelping
{
    /// <summary>
    /// Runs during quest generation; every input is a SlateRef, so each value is resolved against
    /// the active slate at run time rather than fixed in XML.
    /// </summary>
    public class QuestNode_ExecuteKurinPracticalHelping : QuestNode
    {
        /// <summary>
        /// World object definition to instantiate; the same def is used for every category, and the
        /// category only decides which expiration field gets written.
        /// </summary>
        public SlateRef<WorldObjectDef> def;

        /// <summary>
        /// World tile assigned to the new object before any category setup or faction change
        /// happens.
        /// </summary>
        public SlateRef<int> tile;

        /// <summary>
        /// Optional owning faction; when it resolves to null the object keeps whatever faction it
        /// was created with.
        /// </summary>
        public SlateRef<Faction> faction;

        /// <summary>
        /// Selects the category case; it must equal one of the eight case strings exactly, with
        /// matching case, or RunInt does nothing. NoTranslate marks it as an identifier, not
        /// display text.
        /// </summary>
        [NoTranslate]
        public SlateRef<string> questKey;

        /// <summary>
        /// Slate variable name under which the created object is published; when null the object is
        /// not written to the slate at all.
        /// </summary>
        [NoTranslate]
        public SlateRef<string> storeAs;

        /// <summary>
        /// Offer length in days; min and max are both 7, so RandomInRange always yields 7 and the
        /// expiry is effectively fixed.
        /// </summary>
        private static readonly IntRange OfferDurationRange = new IntRange(7, 7);

        protected override void RunInt()
        {
            Slate slate = QuestGen.slate;
            Map map = Find.CurrentMap;
            // Resolved once and reused as the switch subject; a null or unknown key falls through
            // every case without error.
            string value = this.questKey.GetValue(slate);

            switch (value)
            {
                case "KurinPracticalHelping_Plants":
                    {
                        // The object is created fresh for each run, so two runs with the same key
                        // produce two separate objects.
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        // The tile is set before the component is touched, so the object already
                        // has its location when the helper runs.
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        // Each category has its own expiration field on the component, so only the
                        // Plants field is set here and the other seven keep their defaults.
                        StartKurinHelpingPlants(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        // The faction is set after the expiry stamp; the two steps read different
                        // state, so their order does not change the result.
                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        // Publishing through QuestGen.slate lets later nodes in the same quest
                        // look the object up by the storeAs name.
                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }

                        break;
                    }
                // Same sequence as Plants, but the helper writes kurinHelpingExpirationAnimals.
                case "KurinPracticalHelping_Animals":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingAnimals(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
                // Same sequence; the helper writes the Construction expiry field.
                case "KurinPracticalHelping_Construction":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingConstruction(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
                // Same sequence; the helper writes the Intellectual expiry field.
                case "KurinPracticalHelping_Intellectual":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingIntellectual(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
                // Same sequence; the helper writes the Mining expiry field.
                case "KurinPracticalHelping_Mining":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingMining(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
                // Same sequence; the helper writes the Social expiry field.
                case "KurinPracticalHelping_Social":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingSocial(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
                // Same sequence; the helper writes the Cooking expiry field.
                case "KurinPracticalHelping_Cooking":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingCooking(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
                // Same sequence; the helper writes the Medicine expiry field.
                case "KurinPracticalHelping_Medicine":
                    {
                        var kurinPracticalHelping = WorldObjectMaker.MakeWorldObject(this.def.GetValue(slate));
                        kurinPracticalHelping.Tile = this.tile.GetValue(slate);

                        StartKurinHelpingMedicine(kurinPracticalHelping.GetComponent<WorldObjectCompKurinPracticalHelping>(), map);

                        if (this.faction.GetValue(slate) != null)
                        {
                            kurinPracticalHelping.SetFaction(this.faction.GetValue(slate));
                        }

                        if (this.storeAs.GetValue(slate) != null)
                        {
                            QuestGen.slate.Set(this.storeAs.GetValue(slate), kurinPracticalHelping);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the absolute game tick at which the Plants offer lapses: current tick plus days
        /// times 60000, the number of ticks in a RimWorld day.
        /// </summary>
        private static void StartKurinHelpingPlants(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            // Worked example: at TicksGame 1,000,000 with 7 days, the value is 1,000,000 + 420,000
            // = 1,420,000.
            target.kurinHelpingExpirationPlants = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula as Plants, written to the Animals field.
        /// </summary>
        private static void StartKurinHelpingAnimals(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationAnimals = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula, written to the Construction field.
        /// </summary>
        private static void StartKurinHelpingConstruction(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationConstruction = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula, written to the Intellectual field.
        /// </summary>
        private static void StartKurinHelpingIntellectual(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationIntellectual = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula, written to the Mining field.
        /// </summary>
        private static void StartKurinHelpingMining(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationMining = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula, written to the Social field.
        /// </summary>
        private static void StartKurinHelpingSocial(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationSocial = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula, written to the Cooking field.
        /// </summary>
        private static void StartKurinHelpingCooking(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationCooking = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Same formula, written to the Medicine field.
        /// </summary>
        private static void StartKurinHelpingMedicine(WorldObjectCompKurinPracticalHelping target, Map map)
        {
            int randomInRange = OfferDurationRange.RandomInRange;
            target.kurinHelpingExpirationMedicine = Find.TickManager.TicksGame + 60000 * randomInRange;
        }
        /// <summary>
        /// Always reports success, so the quest generator's dry run never rejects the quest because
        /// of this node, whatever the slate holds.
        /// </summary>
        protected override bool TestRunInt(Slate slate)
        {
            return true;
        }
    }
}
