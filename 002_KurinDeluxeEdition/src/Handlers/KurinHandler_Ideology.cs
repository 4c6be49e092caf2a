/*
 * Adds precept requirements to the Kurin ideology's meme once at game startup, but only when the
 * Ideology expansion is active. Two mod settings choose the outcome. If minimalisticKurinism is
 * on, nothing is added. Otherwise twelve single-precept groups are appended to the meme's
 * requireOne list. The two non-minimal sets differ only in the male spouse-count precept, which
 * follows the polygamy setting.
 */
using HarmonyLib;
using RimWorld;
using System;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.Handlers
{
    /// <summary>
    /// RimWorld runs the static constructor of a class with this attribute once at startup, after
    /// defs are loaded, so KurinDefOf fields are filled in by the time the constructor reads them.
    /// </summary>
    [StaticConstructorOnStartup]
    public static class KurinHandler_Ideology
    {
        static KurinHandler_Ideology()
        {
            // The expansion is detected either by its package id or by a mod named "Ideology", so
            // either match is enough to proceed.
            if (ModsConfig.IsActive("Ludeon.RimWorld.Ideology") || ModLister.HasActiveModWithName("Ideology"))
            {
                // A failure here is caught and logged rather than thrown, so a missing def does
                // not stop startup. Any groups added before the failure stay in the list.
                try
                {
                    //Kurin Ideo Rules
                    if (ModSettings_Kurin.Instance.isKurinPolygamyActive && ModSettings_Kurin.Instance.minimalisticKurinism)
                    {
                        // When minimalisticKurinism is on, the meme keeps only the requirements it
                        // already has, whatever the polygamy setting is.
                        return;
                    }
                    // This branch returns for the same reason as the one above; the polygamy value
                    // makes no difference once minimalism is on.
                    if (!ModSettings_Kurin.Instance.isKurinPolygamyActive && ModSettings_Kurin.Instance.minimalisticKurinism)
                    {
                        return;
                    }
                    // With polygamy on and minimalism off, males get the two-spouse limit. The
                    // other eleven precepts match the non-polygamy branch.
                    if (ModSettings_Kurin.Instance.isKurinPolygamyActive && !ModSettings_Kurin.Instance.minimalisticKurinism)
                    {
                        // Each Add appends a group holding one precept. Since the group's only
                        // option is that precept, it must be the one chosen.
                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.SpouseCount_Male_MaxTwo
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.BodyMod_Approved
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.SpouseCount_Female_MaxOne
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Blinding_Horrible
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.IdeoDiversity_Standard
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Lovin_Free
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Nudity_Male_UncoveredGroinDisapproved
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Nudity_Female_UncoveredGroinOrChestDisapproved
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.OrganUse_HorribleSellOK
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Scarification_Horrible
                        });

                        // Both HAR_* entries are added unconditionally in this branch, along with
                        // the rest, so KurinDefOf must resolve them or the catch below is reached.
                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.HAR_AlienRaces_Standard
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.HAR_AlienDating_Acceptable
                        });

                        // Without this return, the final branch's condition would be tested next;
                        // it is false here anyway, since polygamy is on.
                        return;
                    }
                    // With both settings off, the list matches the polygamy branch except that the
                    // male spouse limit is one instead of two.
                    if (!ModSettings_Kurin.Instance.isKurinPolygamyActive && !ModSettings_Kurin.Instance.minimalisticKurinism)
                    {
                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.SpouseCount_Male_MaxOne
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.BodyMod_Approved
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.SpouseCount_Female_MaxOne
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Blinding_Horrible
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.IdeoDiversity_Standard
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Lovin_Free
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Nudity_Male_UncoveredGroinDisapproved
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Nudity_Female_UncoveredGroinOrChestDisapproved
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.OrganUse_HorribleSellOK
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.Scarification_Horrible
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.HAR_AlienRaces_Standard
                        });

                        KurinDefOf.Kurin_Kurinism.requireOne.Add(new List<PreceptDef>()
                        {
                            KurinDefOf.HAR_AlienDating_Acceptable
                        });
                    }
                }
                catch (Exception e)
                {
                    // Only the exception message is logged, not its stack trace.
                    Log.Error("Something went wrong during adding precepts to kurin ideo. " + "Exception message: " + e.Message);
                }
            }
        }
    }
}
