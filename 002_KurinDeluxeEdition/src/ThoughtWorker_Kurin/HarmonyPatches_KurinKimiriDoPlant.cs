/*
 * Gives Strange Kurin and Kimiri pawns a memory thought when they sow a plant. A Harmony postfix
 * wraps the toils of the sowing job driver and yields them unchanged and in order. To each toil it
 * adds two actions: an init action that snapshots the actor's PlantsSown record, and a finish
 * action that compares the record against that snapshot. Only when the record rose during that
 * toil, and a SowedPlant history event is recent, are the two trait checks run.
 */
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using Verse;
using Verse.AI;

//Custom Kimiri Opinion
namespace KurinDeluxeEdition.ThoughtWorker_Kurin
{
    [HarmonyPatch(typeof(JobDriver_PlantSow), "MakeNewToils")]
    public static class HarmonyPatches_KurinKimiriDoPlant
    {
        public static IEnumerable<Toil> Postfix(IEnumerable<Toil> sowToils)
        {
            foreach (var sowToil in sowToils)
            {
                // Declared inside the loop, so each toil's two closures share their own snapshot.
                // Starting at float.MaxValue means no record value can exceed it, so if the init
                // action stored nothing, no thought is given.
                var sownBefore = float.MaxValue;
                sowToil.AddPreInitAction(() =>
                {
                    if (sowToil.actor?.records != null)
                    {
                        sownBefore = sowToil.actor.records.GetValue(RecordDefOf.PlantsSown);
                    }
                });
                // Finish actions run whenever the toil ends, including interrupted ones, so the
                // actor's sown-plant record below decides whether a thought is given.
                sowToil.AddFinishAction(() =>
                {
                    var recentCountWithinTicks =
                        Find.HistoryEventsManager.GetRecentCountWithinTicks(HistoryEventDefOf.SowedPlant);
                    // Thoughts are given only if this actor's sown-plant record rose during this
                    // toil.
                    if (sowToil.actor?.records != null && recentCountWithinTicks > 0 &&
                        sowToil.actor.records.GetValue(RecordDefOf.PlantsSown) > sownBefore)
                    {
                        GiveStrangeKurinThought(sowToil.actor);
                        GiveKimiriThought(sowToil.actor);
                    }
                });
                yield return sowToil;
            }
        }

        /// <summary>
        /// The memory is only gained when the planter has the Strange Kurin trait; other pawns are
        /// left unchanged.
        /// </summary>
        public static void GiveStrangeKurinThought(Pawn planter)
        {
            if (planter.story.traits.HasTrait(KurinDefOf.Kurin_Trait_StrangeKurin))
            {
                planter.needs.mood.thoughts.memories.TryGainMemory(KurinDefOf.Kurin_StrangeKurinSowedPlant);
            }
        }
        public static void GiveKimiriThought(Pawn planter)
        {
            if (planter.story.traits.HasTrait(KurinDefOf.Kimiri_Trait))
            {
                planter.needs.mood.thoughts.memories.TryGainMemory(KurinDefOf.Kimiri_SowedPlant);
            }
        }
    }
}
