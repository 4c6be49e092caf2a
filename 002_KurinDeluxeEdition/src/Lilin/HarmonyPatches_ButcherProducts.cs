/*
 * Harmony postfix on Pawn.ButcherProducts that swaps leather for six Lilin pawnkinds. Being an
 * iterator, it runs lazily as the caller enumerates the original products. Any Leather_Fox product
 * from those kinds is replaced by Lilin_Leather, or by the kind's butcherLeatherDef when one is
 * set, keeping the original stack count. Every other product, and every product of other
 * pawnkinds, is yielded unchanged.
 */
using System.Collections.Generic;
using HarmonyLib;
using Verse;

namespace KurinDeluxeEdition.Lilin;

[HarmonyPatch(typeof(Pawn), "ButcherProducts")]
public static class HarmonyPatches_ButcherProducts
{
    /// <summary>
    /// Because the postfix takes __result and returns the same enumerable type, Harmony uses the
    /// returned sequence as the method's new result.
    /// </summary>
    public static IEnumerable<Thing> Postfix(IEnumerable<Thing> __result, Pawn __instance)
    {
        // Built once per call, before enumeration, even for non-Lilin pawns; the branches below
        // only swap it for the extension's def.
        var thingReplacing = ThingMaker.MakeThing(ThingDef.Named("Lilin_Leather"));
        
        // Null for pawnkinds without the extension, which the property patterns below treat as no
        // override.
        var modExtension = __instance.kindDef.GetModExtension<DefModExtension_LilinPawnkind>();
        foreach (var product in __result)
        {
            if (__instance.kindDef == KurinDefOf.Lilin && product.def == ThingDef.Named("Leather_Fox"))
            {
                
                if (modExtension is { butcherLeatherDef: not null })
                {
                    thingReplacing = ThingMaker.MakeThing(modExtension.butcherLeatherDef);
                }
                // Copies the butchered count, so a stack of 30 fox leather becomes 30 of the
                // replacement.
                thingReplacing.stackCount = product.stackCount;
                yield return thingReplacing;
                continue;
            }
                        
            if (__instance.kindDef == KurinDefOf.Lilin_DarkGrey && product.def == ThingDef.Named("Leather_Fox"))
            {
                if (modExtension is { butcherLeatherDef: not null })
                {
                    thingReplacing = ThingMaker.MakeThing(modExtension.butcherLeatherDef);
                }
                thingReplacing.stackCount = product.stackCount;
                yield return thingReplacing;
                continue;
            }
                        
            if (__instance.kindDef == KurinDefOf.Lilin_DesertSand && product.def == ThingDef.Named("Leather_Fox"))
            {
                if (modExtension is { butcherLeatherDef: not null })
                {
                    thingReplacing = ThingMaker.MakeThing(modExtension.butcherLeatherDef);
                }
                thingReplacing.stackCount = product.stackCount;
                yield return thingReplacing;
                continue;
            }
                        
            if (__instance.kindDef == KurinDefOf.Lilin_LightGrey && product.def == ThingDef.Named("Leather_Fox"))
            {
                if (modExtension is { butcherLeatherDef: not null })
                {
                    thingReplacing = ThingMaker.MakeThing(modExtension.butcherLeatherDef);
                }
                thingReplacing.stackCount = product.stackCount;
                yield return thingReplacing;
                continue;
            }
                        
            if (__instance.kindDef == KurinDefOf.Lilin_PaleBrown && product.def == ThingDef.Named("Leather_Fox"))
            {
                if (modExtension is { butcherLeatherDef: not null })
                {
                    thingReplacing = ThingMaker.MakeThing(modExtension.butcherLeatherDef);
                }
                thingReplacing.stackCount = product.stackCount;
                yield return thingReplacing;
                continue;
            }
                        
            if (__instance.kindDef == KurinDefOf.Lilin_PinkBrown && product.def == ThingDef.Named("Leather_Fox"))
            {
                if (modExtension is { butcherLeatherDef: not null })
                {
                    thingReplacing = ThingMaker.MakeThing(modExtension.butcherLeatherDef);
                }
                thingReplacing.stackCount = product.stackCount;
                yield return thingReplacing;
                continue;
            }
            
            // Reached for any product no branch above matched.
            yield return product;
        }
    }
}
