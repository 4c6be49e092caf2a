/*
 * Applies Harmony patches once at startup: every attribute-based patch in this assembly, then two
 * manual ones. A postfix on MassUtility.Capacity adds a flat bonus for each worn apparel whose def
 * carries DefModExtension_MassCapBooster, and writes one line per item to the explanation when one
 * is asked for. A prefix on Toils_Ingest.FinalizeIngest swaps in its own eating toil for pawns
 * that have Need_KimiriEnergy, so eating also refills that energy by the nutrition taken divided
 * by a denominator from CompKimiri; all other pawns keep the original toil.
 */
using System.Reflection;
using HarmonyLib;
using RimWorld;
using System.Text;
using Verse;
using Verse.AI;
using KurinDeluxeEdition.Kimiri;
using UnityEngine;
using KurinDeluxeEdition.KurinApparel;
using System.Linq;
using System;

namespace KurinDeluxeEdition
{
    [StaticConstructorOnStartup]
    public static class HarmonyPatches_KurinBulkPatches
    {
        static HarmonyPatches_KurinBulkPatches()
        {
            var harmony = new Harmony("Elvomex.KTTFDE");
            // PatchAll handles every attribute-based patch class in this assembly before the two
            // manual patches below are added.
            harmony.PatchAll(Assembly.GetExecutingAssembly());

            // Both manual patches share this try block, so if the first throws the second is not
            // applied; the error is logged instead of stopping startup.
            try
            {
                harmony.Patch(AccessTools.Method(typeof(MassUtility), nameof(MassUtility.Capacity)),
                               postfix: new HarmonyMethod(typeof(HarmonyPatches_KurinBulkPatches), nameof(KurinApparel_MassCapBoost)));

                var type1 = typeof(Toils_Ingest);
                // The target is found by its public name, and the prefix is looked up by name the
                // same way, so Kimiri_FinalizeIngest must stay public.
                harmony.Patch(type1.GetMethod("FinalizeIngest"),
                    prefix: new HarmonyMethod(typeof(HarmonyPatches_KurinBulkPatches).GetMethod("Kimiri_FinalizeIngest"))
                    );
            }
            catch (Exception ex)
            {
                Log.Error("One of bulk kurin harmony patches went wrong. Exception message: " + ex.Message);
            }


        }
        /// <summary>
        /// Postfix: __result already holds the computed capacity and each matching apparel adds its
        /// MassCapBoost on top, so a base of 35 with two boosters of 10 becomes 55. The quality
        /// branch changes only the explanation text; the boost does not scale with quality.
        /// </summary>
        public static void KurinApparel_MassCapBoost(Pawn p, StringBuilder explanation, ref float __result)
        {
            // A null pawn, a missing apparel tracker or no worn apparel all leave the result
            // unchanged.
            if (p?.apparel?.WornApparel.NullOrEmpty() ?? true) return;

            foreach (Apparel apparel in p.apparel.WornApparel)
            {
                if (apparel.def.HasModExtension<DefModExtension_MassCapBooster>())
                {
                    if (apparel.TryGetQuality(out QualityCategory c))
                    {
                        __result += apparel.def.GetModExtension<DefModExtension_MassCapBooster>().MassCapBoost;
                        // The explanation may be null, in which case only the number changes.
                        explanation?.AppendLine(string.Format("{0}: +{1} ({2})", apparel.LabelCapNoCount, apparel.def.GetModExtension<DefModExtension_MassCapBooster>().MassCapBoost, c.GetLabel()));
                    }
                    else
                    {
                        __result += apparel.def.GetModExtension<DefModExtension_MassCapBooster>().MassCapBoost;
                        explanation?.AppendLine(string.Format("{0}: +{1}", apparel.LabelCapNoCount, apparel.def.GetModExtension<DefModExtension_MassCapBooster>().MassCapBoost));
                    }
                }
            }
        }
        /// <summary>
        /// Prefix: returning false skips the original method and hands back the toil built here
        /// through __result; returning true lets the original build it.
        /// </summary>
        public static bool Kimiri_FinalizeIngest(ref Toil __result, Pawn ingester, TargetIndex ingestibleInd)
        {
            // Only pawns with the Kimiri energy need get the replacement toil; this check reads
            // ingester.needs without a null test.
            if (ingester.needs.TryGetNeed<Need_KimiriEnergy>() != null)
            {
                Toil toil = new Toil();

                // Runs when the toil starts: grants the eating thoughts, consumes the food, then
                // credits energy and nutrition from the amount actually eaten.
                toil.initAction = delegate ()
                {
                    Pawn actor = toil.actor;
                    Job curJob = actor.jobs.curJob;
                    Thing thing = curJob.GetTarget(ingestibleInd).Thing;
                    Need_KimiriEnergy needKimiriEnergy = ingester.needs.TryGetNeed<Need_KimiriEnergy>();
                    CompKimiri compKimiri = ingester.TryGetComp<CompKimiri>();

                    // Thoughts need a mood need and nutritious food whose chairSearchRadius is
                    // above 10.
                    if (ingester.needs.mood != null && thing.def.IsNutritionGivingIngestible && thing.def.ingestible.chairSearchRadius > 10f)
                    {
                        IntVec3 position = ingester.Position;
                        Rot4 rotation = ingester.Rotation;
                        // AteWithoutTable needs all four: no eat surface on the faced cell,
                        // standing posture, not a wild man, and food that wants a table.
                        if (!GenGrid.HasEatSurface(position + rotation.FacingCell, actor.Map) && ingester.GetPosture() == PawnPosture.Standing && !ingester.IsWildMan())
                        {
                            if (thing.def.ingestible.tableDesired)
                            {
                                ingester.needs.mood.thoughts.memories.TryGainMemory(ThoughtDefOf.AteWithoutTable, null, null);

                            }
                        }
                        Room room = ingester.GetRoom(RegionType.Set_All);
                        if (room != null)
                        {
                            // The room's impressiveness is turned into a stage index, and that
                            // same index picks the AteInImpressiveDiningRoom stage; a null stage
                            // gives no thought.
                            int scoreStageIndex = RoomStatDefOf.Impressiveness.GetScoreStageIndex(room.GetStat(RoomStatDefOf.Impressiveness));
                            if (ThoughtDefOf.AteInImpressiveDiningRoom.stages[scoreStageIndex] != null)
                            {
                                ingester.needs.mood.thoughts.memories.TryGainMemory(ThoughtMaker.MakeThought(ThoughtDefOf.AteInImpressiveDiningRoom, scoreStageIndex), null);
                            }
                        }
                    }
                    // Starts from the food need's NutritionWanted; without a food need it asks for
                    // the whole stack, so 3 items at 0.9 each ask for 2.7.
                    float nutritionWanted = ingester.needs?.food?.NutritionWanted ?? thing.GetStatValue(StatDefOf.Nutrition, true) * thing.stackCount;
                    // ingestTotalCount asks for the whole stack whatever the hunger; overeat lifts
                    // the request to at least 0.75, so a want of 0.2 becomes 0.75.
                    if (curJob.ingestTotalCount)
                    {
                        nutritionWanted = thing.GetStatValue(StatDefOf.Nutrition, true) * thing.stackCount;
                    }
                    else if (curJob.overeat)
                    {
                        nutritionWanted = Mathf.Max(nutritionWanted, 0.75f);
                    }
                    // Ingested returns the nutrition actually taken, which drives both the energy
                    // gain and the food gain below.
                    float nutritionEaten = thing.Ingested(ingester, nutritionWanted);
                    // Energy is nutrition divided by the race's denominator: 0.9 eaten with a
                    // denominator of 3 adds 0.3. Any pawn with the energy need must also carry
                    // CompKimiri.
                    float energy = nutritionEaten / compKimiri.Props.energyFromFoodDenominator;
                    needKimiriEnergy.CurLevel += energy;
                    // Energy is credited even if eating killed the pawn; food level and the
                    // NutritionEaten record change only for a living pawn with a food need.
                    if (!ingester.Dead)
                    {
                        if (ingester.needs?.food != null)
                        {
                            ingester.needs.food.CurLevel += nutritionEaten;
                            ingester.records.AddTo(RecordDefOf.NutritionEaten, nutritionEaten);
                        }
                    }

                };

                // Instant completion ends the toil as soon as initAction has run.
                toil.defaultCompleteMode = ToilCompleteMode.Instant;
                __result = toil;
                return false;
            }
            return true;
        }
    }
}
