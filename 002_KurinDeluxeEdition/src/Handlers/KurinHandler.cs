/*
 * Edits the game's loaded definitions once at startup according to the mod's settings. It tags
 * helmets and armor suits, zeroes the Kurin male chance, prunes eye body addons for Kurin and
 * Kimiri, and strips either static addons or animated render nodes. Every step changes shared defs
 * in place, so later code sees only the pruned lists and the added tags. Each step has its own try
 * block, so a missing def or a null list logs an error and skips only that step while later steps
 * still run. Settings are read only here, so a changed setting takes effect on the next launch.
 */
using AlienRace;
using KurinDeluxeEdition.KurinRender;
using RimWorld;
using System;
using Verse;

namespace KurinDeluxeEdition.Handlers
{
    /// <summary>
    /// The attribute makes RimWorld run the static constructor during startup after defs are
    /// loaded, which is why the def lists below can be searched and edited here.
    /// </summary>
    [StaticConstructorOnStartup]
    public static class KurinHandler
    {
        static KurinHandler()
        {
            try
            {
                if (ModSettings_Kurin.Instance.kurinhelmetHidesEars)
                {
                    // Apparel counts as a helmet if it is in the armor headgear category or is the
                    // one named Kurin helmet def, so that def is tagged even if it sits in another
                    // category.
                    var allHelmets = DefDatabase<ThingDef>.AllDefsListForReading
                    .FindAll(x => x.IsApparel && (x.defName == "Kurin_Overhead_Military_Helmet" || x.IsWithinCategory(ThingCategoryDefOf.ArmorHeadgear)));

                    foreach (ThingDef helmetDef in allHelmets)
                            {
                        if(helmetDef is not null)
                        {
                            // List.Add does not check for an existing entry, so a def that already
                            // carries this tag gets a second copy. If a matching def has a null
                            // tags list, the exception ends the loop and the helmets after it stay
                            // untagged.
                            helmetDef.apparel.tags.Add("KurinTacticalArmorHelmet");
                        }
                            }
                    
                }
            }
            catch (Exception ex)
            {
                Log.Error("Something went wrong during giving KurinTacticalArmorHelmet tag to helmets. Exception message: " + ex.Message);
            }

            try
            {
                if (ModSettings_Kurin.Instance.kurinArmorHidesTails)
                {
                    // Only apparel that already carries the KurinArmorSuit tag is selected. The
                    // filter reads apparel.tags directly, so any apparel def with a null tags list
                    // throws inside FindAll and the whole step is skipped.
                    var allArmors = DefDatabase<ThingDef>.AllDefsListForReading
                    .FindAll(x => x.IsApparel && (x.apparel.tags.Contains("KurinArmorSuit")));

                    foreach (ThingDef armorDef in allArmors)
                    {
                        if (armorDef is not null)
                        {
                                armorDef.apparel.tags.Add("KurinTacticalArmor");
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Error("Something went wrong during giving KurinTacticalArmor tag to armors. Exception message: " + ex.Message);
            }


            try
            {
                if (ModSettings_Kurin.Instance.disableMaleKurins == true)
                {
                    // The as cast yields null when the def is not an alien race, and the next line
                    // then throws; the catch turns that into a logged error.
                    var kurinRaceDef = ThingDef.Named("Kurin") as ThingDef_AlienRace;
                    // Multiplying by zero gives zero whatever the loaded value was, e.g. 0.5 * 0 =
                    // 0, so the male chance becomes zero.
                    kurinRaceDef.alienRace.generalSettings.maleGenderProbability = kurinRaceDef.alienRace.generalSettings.maleGenderProbability * 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Something went wrong during disabling male kurins. Exception message: " + ex.Message);
            }

            try
            {
                // Each branch keeps one eye set by removing the other by exact texture path. With
                // the setting true, the plain Kurin/Eye paths go and the Kurin/Eye/Vanilla set
                // remains. With it false, the Vanilla set goes. With Facial Animation detected,
                // both sets go. The first two conditions use ||, so for a true or false setting
                // they match unless both detection checks succeed. For example, the package being
                // active while the name lookup fails still takes the first or second branch, so
                // the third runs only when both checks report the mod.
                if (ModSettings_Kurin.Instance.vanillaKurinEyes == true && (!ModsConfig.IsActive("Nals.FacialAnimation") || !ModLister.HasActiveModWithName("[NL] Facial Animation - WIP")))
                {
                    (ThingDef.Named("Kurin") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Eye/LC" || bodyAddon.path == "Kurin/Eye/RC" || bodyAddon.path == "Kurin/Eye/LA" || bodyAddon.path == "Kurin/Eye/RA" || bodyAddon.path == "Kurin/Eye/LB" || bodyAddon.path == "Kurin/Eye/RB");
                    Log.Message("[KurinDeluxeEdition] giving legacy eyes to kurins");
                }

                else if (ModSettings_Kurin.Instance.vanillaKurinEyes == false && (!ModsConfig.IsActive("Nals.FacialAnimation") || !ModLister.HasActiveModWithName("[NL] Facial Animation - WIP")))
                {
                    (ThingDef.Named("Kurin") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Eye/Vanilla/LC" || bodyAddon.path == "Kurin/Eye/Vanilla/RC" || bodyAddon.path == "Kurin/Eye/Vanilla/LA" || bodyAddon.path == "Kurin/Eye/Vanilla/RA" || bodyAddon.path == "Kurin/Eye/Vanilla/LB" || bodyAddon.path == "Kurin/Eye/Vanilla/RB");
                    Log.Message("[KurinDeluxeEdition] giving default eyes to kurins");
                }

                else if (ModsConfig.IsActive("Nals.FacialAnimation") || ModLister.HasActiveModWithName("[NL] Facial Animation - WIP"))
                {
                    (ThingDef.Named("Kurin") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Eye/Vanilla/LC" || bodyAddon.path == "Kurin/Eye/Vanilla/RC" || bodyAddon.path == "Kurin/Eye/Vanilla/LA" || bodyAddon.path == "Kurin/Eye/Vanilla/RA" || bodyAddon.path == "Kurin/Eye/Vanilla/LB" || bodyAddon.path == "Kurin/Eye/Vanilla/RB" || bodyAddon.path == "Kurin/Eye/LC" || bodyAddon.path == "Kurin/Eye/RC" || bodyAddon.path == "Kurin/Eye/LA" || bodyAddon.path == "Kurin/Eye/RA" || bodyAddon.path == "Kurin/Eye/LB" || bodyAddon.path == "Kurin/Eye/RB");
                    Log.Message("[KurinDeluxeEdition] giving Facial Animation mod's eyes to kurins");
                }
            }
            catch(Exception ex)
            {
                Log.Error("Something went wrong during giving eyes to kurins. Exception message: " + ex.Message);
            }

            try
            {
                // This is the same selection as for Kurin, applied to the Kimiri race with the
                // same Kurin texture paths. It has its own try block so that a missing Kimiri def
                // only skips this step.
                if (ModSettings_Kurin.Instance.vanillaKurinEyes == true && (!ModsConfig.IsActive("Nals.FacialAnimation") || !ModLister.HasActiveModWithName("[NL] Facial Animation - WIP")))
                {
                    (ThingDef.Named("Kimiri") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Eye/LC" || bodyAddon.path == "Kurin/Eye/RC" || bodyAddon.path == "Kurin/Eye/LA" || bodyAddon.path == "Kurin/Eye/RA" || bodyAddon.path == "Kurin/Eye/LB" || bodyAddon.path == "Kurin/Eye/RB");
                    Log.Message("[KurinDeluxeEdition] giving legacy eyes to kimiris");
                }

                else if (ModSettings_Kurin.Instance.vanillaKurinEyes == false && (!ModsConfig.IsActive("Nals.FacialAnimation") || !ModLister.HasActiveModWithName("[NL] Facial Animation - WIP")))
                {
                    (ThingDef.Named("Kimiri") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Eye/Vanilla/LC" || bodyAddon.path == "Kurin/Eye/Vanilla/RC" || bodyAddon.path == "Kurin/Eye/Vanilla/LA" || bodyAddon.path == "Kurin/Eye/Vanilla/RA" || bodyAddon.path == "Kurin/Eye/Vanilla/LB" || bodyAddon.path == "Kurin/Eye/Vanilla/RB");
                    Log.Message("[KurinDeluxeEdition] giving default eyes to kimiris");
                }

                else if (ModsConfig.IsActive("Nals.FacialAnimation") || ModLister.HasActiveModWithName("[NL] Facial Animation - WIP"))
                {
                    (ThingDef.Named("Kimiri") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Eye/Vanilla/LC" || bodyAddon.path == "Kurin/Eye/Vanilla/RC" || bodyAddon.path == "Kurin/Eye/Vanilla/LA" || bodyAddon.path == "Kurin/Eye/Vanilla/RA" || bodyAddon.path == "Kurin/Eye/Vanilla/LB" || bodyAddon.path == "Kurin/Eye/Vanilla/RB" || bodyAddon.path == "Kurin/Eye/LC" || bodyAddon.path == "Kurin/Eye/RC" || bodyAddon.path == "Kurin/Eye/LA" || bodyAddon.path == "Kurin/Eye/RA" || bodyAddon.path == "Kurin/Eye/LB" || bodyAddon.path == "Kurin/Eye/RB");
                    Log.Message("[KurinDeluxeEdition] giving Facial Animation mod's eyes to kimiris");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Something went wrong during giving eyes to kimiris. Exception message: " + ex.Message);
            }

            try
            {
                // With animated parts on, the Kurin tail and ear addons and the Lilin body-part
                // nodes are removed. With them off, the animated property nodes are removed from
                // the Kurin body and head and from the Lilin body. Kurin and Lilin edits share one
                // try block, so a failure in the Kurin part skips the Lilin part, and the error
                // message names only kurins.
                if (ModSettings_Kurin.Instance.animatedKurinBodyParts == true)
                {
                    (ThingDef.Named("Kurin") as ThingDef_AlienRace).alienRace.generalSettings.alienPartGenerator.bodyAddons.RemoveAll(bodyAddon => bodyAddon.path == "Kurin/Tail/A/Texture" || bodyAddon.path == "Kurin/Tail/B/Texture" || bodyAddon.path == "Kurin/Tail/C/Texture" || bodyAddon.path == "Kurin/Tail/D/Texture" || bodyAddon.path == "Kurin/Ear/LA" || bodyAddon.path == "Kurin/Ear/RA" || bodyAddon.path == "Kurin/Ear/LB" || bodyAddon.path == "Kurin/Ear/RB");
                    Log.Message("[KurinDeluxeEdition] giving animated body parts to kurins");

                    // List.Find returns null when nothing matches, for example with no
                    // Lilin_RenderTree def or no Body child, and the chained access then throws,
                    // so the message below is not logged.
                    DefDatabase<PawnRenderTreeDef>.AllDefsListForReading.Find(x => x.defName == "Lilin_RenderTree").root.children.Find(x => x.tagDef == PawnRenderNodeTagDefOf.Body).children.RemoveAll(x => x.nodeClass == typeof(PawnRenderNode_LilinBodyPart));
                    Log.Message("[KurinDeluxeEdition] giving animated body parts to lilins");
                }
                else if (ModSettings_Kurin.Instance.animatedKurinBodyParts == false)
                {
                    // The tree is kept in a local because both its Body and Head children are
                    // pruned. A missing tree makes the next line throw and skips every removal
                    // left in this branch, including the Lilin one.
                    PawnRenderTreeDef tree = DefDatabase<PawnRenderTreeDef>.AllDefsListForReading.Find(x => x.defName == "Kurin_RenderTree");
                    // The is test also matches subclasses of PawnRenderNodeProperties_Animated,
                    // while the Lilin removal in the other branch compares nodeClass against one
                    // exact type.
                    tree.root.children.Find(x => x.tagDef == PawnRenderNodeTagDefOf.Body).children.RemoveAll(x => x is PawnRenderNodeProperties_Animated);
                    tree.root.children.Find(x => x.tagDef == PawnRenderNodeTagDefOf.Head).children.RemoveAll(x => x is PawnRenderNodeProperties_Animated);
                    Log.Message("[KurinDeluxeEdition] giving static body parts to kurins");

                    // This is the same Body-child pruning as for Kurin, but only the Lilin body is
                    // pruned; the Lilin head children are left as loaded.
                    DefDatabase<PawnRenderTreeDef>.AllDefsListForReading.Find(x => x.defName == "Lilin_RenderTree").root.children.Find(x => x.tagDef == PawnRenderNodeTagDefOf.Body).children.RemoveAll(x => x is PawnRenderNodeProperties_Animated);
                    Log.Message("[KurinDeluxeEdition] giving static body parts to lilins");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Something went wrong during giving animated body parts to kurins. Exception message: " + ex.Message);
            }
        }
    }
}
