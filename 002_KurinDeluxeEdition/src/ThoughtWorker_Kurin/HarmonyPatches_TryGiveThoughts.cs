/*
 * Gives a Furious Kurin a memory thought when it kills a hostile mechanoid. A Harmony postfix runs
 * after the game's died-or-downed thought handling, with the same arguments, and passes through a
 * chain of guards. The damage must be external violence with a Pawn instigator. The victim must be
 * a mechanoid that died while still held on a map. The attacker must be alive, have mood and
 * story, not be the victim, carry the Furious Kurin trait and be hostile to the victim. Any failed
 * guard simply ends the method.
 */
using System;
using HarmonyLib;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.ThoughtWorker_Kurin
{
    //The Furious Kurin Kills a Mech
    [HarmonyPatch(typeof(PawnDiedOrDownedThoughtsUtility), nameof(PawnDiedOrDownedThoughtsUtility.TryGiveThoughts), new[] { typeof(Pawn), typeof(DamageInfo?), typeof(PawnDiedOrDownedThoughtsKind) })]
    public static class HarmonyPatches_TryGiveThoughts
    {
        // This is the Postfix method with the same signature as the original method
        public static void Postfix(Pawn victim, DamageInfo? dinfo, PawnDiedOrDownedThoughtsKind thoughtsKind)
        {
            // Any exception from the checks or from gaining the memory is caught and logged as an
            // error, so it does not propagate out of the patched thought handling.
            try
            {
                // Stop if a Kurin With FKT wasn't the "causer" of the Mechanoids death.
                if (dinfo.HasValue)
                {
                    if (dinfo.Value.Def.ExternalViolenceFor(victim))
                    {
                        if (dinfo.Value.Instigator != null)
                        {
                            if (dinfo.Value.Instigator is Pawn attacker)
                            {
                                if (victim.RaceProps.IsMechanoid)
                                {
                                    // Original Method Failsafe
                                    if (thoughtsKind != PawnDiedOrDownedThoughtsKind.Died || victim.MapHeld is null)
                                    {
                                        // Downed-only events, and victims no longer on any map,
                                        // give no thought.
                                        return;
                                    }
                                    if (!attacker.Dead && (attacker.needs.mood != null) && (attacker.story != null) && attacker != victim)
                                    {
                                        // Only if Furious Kurin
                                        if (attacker.story.traits.HasTrait(KurinDefOf.Kurin_Trait_FuriousKurin))
                                        {
                                            // Is the dead mechanoid hostile to the attacker?
                                            if (GenHostility.HostileTo(victim, attacker))
                                            {
                                                if (victim.RaceProps.IsMechanoid)
                                                {
                                                    // The dead mechanoid is passed as the other pawn of
                                                    // the memory.
                                                    attacker.needs.mood.thoughts.memories.TryGainMemory(
                                                        KurinDefOf.Kurin_FuriousKurinKilledMachine, victim);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Could not give thoughts: " + ex);
            }
        }
    }
}
