/*
 * Harmony postfix on ApparelGraphicRecordGetter.TryGetGraphicApparel that replaces the worn
 * graphic the game has just built. For apparel with a CompKurinApparel, it rebuilds rec.graphic
 * from a chain of path sources, where each later source overrides the earlier one: the existing
 * graphic path, the style or def worn path, the comp's path, then a random texture from the comp
 * props. Kimiri male teenagers with the Hulk body then get Male-body textures. Apparel whose def
 * carries DefModExtension_KurinInator gets teen-specific texture paths for Kurin wearers of either
 * gender and for female Kimiri wearers.
 */
using HarmonyLib;
using RimWorld;
using Verse;
using UnityEngine;
using AlienRace;

namespace KurinDeluxeEdition.KurinApparel
{
    [HarmonyPatch(typeof(ApparelGraphicRecordGetter))]
    [HarmonyPatch("TryGetGraphicApparel")]
    public static class HarmonyPatches_TryGetGraphicApparel
    {
        /// <summary>
        /// Resolves the base worn texture path without a body-type suffix. A style's
        /// wornGraphicPath wins, then the def's wornGraphicPaths list, then the single
        /// wornGraphicPath, and otherwise null, which the callers treat as having no worn texture.
        /// </summary>
        public static string WornGraphicPath(Apparel apparel)
        {
            if (ThingStyleHelper.GetStyleDef(apparel) == null || GenText.NullOrEmpty(ThingStyleHelper.GetStyleDef(apparel).wornGraphicPath))
            {
                if ((apparel.def.apparel.wornGraphicPaths == null) || (apparel.def.apparel.wornGraphicPaths.NullOrEmpty()))
                {
                    if (apparel.def.apparel.wornGraphicPath != null)
                    {
                        string path = apparel.def.apparel.wornGraphicPath;
                        return path;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Indexing by thingIDNumber keeps each item on the same variant across calls;
                    // for example, ID 17 with three paths gives index 2.
                    string path = apparel.def.apparel.wornGraphicPaths[apparel.thingIDNumber % apparel.def.apparel.wornGraphicPaths.Count];
                    return path;
                }
            }
            else
            {
                return ThingStyleHelper.GetStyleDef(apparel).wornGraphicPath;
            }
        }
        [HarmonyPostfix]
        private static void Postfix(Apparel apparel, BodyTypeDef bodyType, ref ApparelGraphicRecord rec)
        {
            CompKurinApparel KompKurin = apparel.GetComp<CompKurinApparel>();
            // Overhead, Belt and the layers named OnHead, StrappedHead and Backpack use textures
            // without a body-type suffix; every other last layer gets "_" plus the body type's
            // defName appended.
            bool hasBodyType = ((apparel.def.apparel.LastLayer != ApparelLayerDefOf.Overhead) && (apparel.def.apparel.LastLayer != ApparelLayerDefOf.Belt) && (apparel.def.apparel.LastLayer.defName != "OnHead") && (apparel.def.apparel.LastLayer.defName != "StrappedHead") && (apparel.def.apparel.LastLayer.defName != "Backpack"));
            if (KompKurin != null)
            {
                // Starts from the graphic the original method produced, or the placeholder if it
                // produced none, so each later step only changes the path when its own source is
                // set.
                string pathDEF = rec.graphic != null ? rec.graphic.path : BaseContent.PlaceholderImagePath;
                if ((WornGraphicPath(apparel) != null && hasBodyType == true))
                {
                    // For example, worn path Things/Shirt with body type Thin becomes
                    // Things/Shirt_Thin.
                    pathDEF = WornGraphicPath(apparel) + "_" + bodyType.defName;
                }
                // A non-empty comp path overrides the worn path, and the placeholder path is left
                // without a suffix.
                if (KompKurin.path != string.Empty)
                {
                    pathDEF = hasBodyType == true && KompKurin.path != BaseContent.PlaceholderImagePath ? KompKurin.path + "_" + bodyType.defName : KompKurin.path;
                }
                // A non-empty random texture list overrides both earlier sources and is drawn
                // again on every call rather than stored.
                if (KompKurin.GetProps().randomTextureWhenWorn.Count > 0)
                {
                    pathDEF = KompKurin.GetProps().randomTextureWhenWorn.RandomElement();
                    pathDEF = hasBodyType == true && pathDEF != BaseContent.PlaceholderImagePath ? pathDEF + "_" + bodyType.defName : pathDEF;
                }
                // The comp props' shader takes precedence over the def's graphic shader.
                Shader shader = KompKurin.GetProps().shaderType != null ? KompKurin.GetProps().shaderType.Shader : apparel.def.graphicData.shaderType.Shader;
                rec.graphic = GraphicDatabase.Get<Graphic_Multi>(pathDEF, shader, apparel.def.graphicData.drawSize, apparel.DrawColor, apparel.DrawColorTwo);
                //Kimiri
                if ((apparel.Wearer.kindDef.race.defName == "Kimiri" && apparel.Wearer.ageTracker.CurLifeStage.defName == "HumanlikeTeenager" && apparel.Wearer.gender == Gender.Male && bodyType == BodyTypeDefOf.Hulk && hasBodyType == true))
                {
                    // Kimiri male teenagers with the Hulk body type are redrawn with the Male
                    // body-type texture, or the placeholder when there is no worn path; this
                    // discards any comp path or random texture chosen above.
                    if (WornGraphicPath(apparel) != null)
                    {
                        pathDEF = WornGraphicPath(apparel) + "_" + BodyTypeDefOf.Male.defName;
                    }

                    else
                    {
                        pathDEF = BaseContent.PlaceholderImagePath;
                    }
                    rec.graphic = GraphicDatabase.Get<Graphic_Multi>(pathDEF, shader, apparel.def.graphicData.drawSize, apparel.DrawColor, apparel.DrawColorTwo);
                }
            }
            //Casual Clothing Age Check
            DefModExtension_KurinInator kurinInator = apparel.def.GetModExtension<DefModExtension_KurinInator>();
            // Runs whether or not the comp exists, and overrides any graphic set above for teenage
            // wearers of body-typed layers.
            if (((kurinInator != null && (hasBodyType == true)) && (apparel.Wearer.ageTracker.CurLifeStage.defName == "HumanlikeTeenager")))
            {
                if (apparel.Wearer.kindDef.race.defName == "Kurin")
                {
                    if (apparel.Wearer.gender == Gender.Male)
                    {
                        string pathDEF = rec.graphic.path;
                        if (WornGraphicPath(apparel) != null)
                        {
                            // For example, Things/Shirt with body type Thin becomes
                            // Things/Shirt_MaleKurinTeenReplaced_Thin.
                            pathDEF = WornGraphicPath(apparel) + "_" + "MaleKurinTeenReplaced" + "_" + bodyType.defName;
                        }
                        else
                        {
                            pathDEF = BaseContent.PlaceholderImagePath;
                        }
                        // The extension's shader takes precedence over the def's graphic shader.
                        Shader shader = kurinInator.shaderType != null ? kurinInator.shaderType.Shader : apparel.def.graphicData.shaderType.Shader;
                        rec.graphic = GraphicDatabase.Get<Graphic_Multi>(pathDEF, shader, apparel.def.graphicData.drawSize, apparel.DrawColor, apparel.DrawColorTwo);
                    }
                    else if (apparel.Wearer.gender == Gender.Female)
                    {
                        string pathDEF = rec.graphic.path;
                        if (WornGraphicPath(apparel) != null)
                        {
                            pathDEF = WornGraphicPath(apparel) + "_" + "FemaleKurinTeenReplaced" + "_" + bodyType.defName;
                        }
                        else
                        {
                            pathDEF = BaseContent.PlaceholderImagePath;
                        }
                        Shader shader = kurinInator.shaderType != null ? kurinInator.shaderType.Shader : apparel.def.graphicData.shaderType.Shader;
                        rec.graphic = GraphicDatabase.Get<Graphic_Multi>(pathDEF, shader, apparel.def.graphicData.drawSize, apparel.DrawColor, apparel.DrawColorTwo);
                    }
                }
                else if (apparel.Wearer.kindDef.race.defName == "Kimiri")
                {
                    // Only female Kimiri teenagers are covered, and they reuse the female Kurin
                    // teen textures; male Kimiri keep the graphic set above.
                    if (apparel.Wearer.gender == Gender.Female)
                    {

                        string pathDEF = rec.graphic.path;
                        if (WornGraphicPath(apparel) != null)
                        {
                            pathDEF = WornGraphicPath(apparel) + "_" + "FemaleKurinTeenReplaced" + "_" + bodyType.defName;
                        }
                        else
                        {
                            pathDEF = BaseContent.PlaceholderImagePath;
                        }
                        Shader shader = kurinInator.shaderType != null ? kurinInator.shaderType.Shader : apparel.def.graphicData.shaderType.Shader;
                        rec.graphic = GraphicDatabase.Get<Graphic_Multi>(pathDEF, shader, apparel.def.graphicData.drawSize, apparel.DrawColor, apparel.DrawColorTwo);
                    }
                }
            }
        }
    }
}
