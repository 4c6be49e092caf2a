/*
 * At game startup Harmony applies every patch class in this assembly to Hediff_Psylink. After a
 * psylink is added to a Kurin pawn, its level is set by pawn kind, and a prefix runs before
 * ChangeLevel without changing what it does.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace KurinDeluxeEditionRoyaltyPatch
{
    [StaticConstructorOnStartup]
    public static class HarmonyPatches_KurinRoyalty
    {
        static HarmonyPatches_KurinRoyalty()
        {
            // PatchAll scans this assembly for HarmonyPatch attributes, so the nested classes
            // below are applied without being registered by hand.
            new Harmony("ExampleAuthor.KTTFDERoyaltyPatch").PatchAll(System.Reflection.Assembly.GetExecutingAssembly());
        }
    }

    class HarmonyPatches_KurinRoyaltyBulkPatches
    {
        [HarmonyPatch(typeof(Hediff_Psylink), "PostAdd")]
        public static class HarmonyPatches_Hediff_Psylink_PostAdd
        {
            public static void Postfix(Hediff_Psylink __instance)
            {
                // Race and kind must both match. Any other pawn keeps the level that PostAdd gave
                // it.
                if (__instance.pawn.kindDef.race.defName == "Kurin" && __instance.pawn.kindDef.defName == "Kurin_Commissar")
                {
                    __instance.SetLevelTo(5);
                }

                if (__instance.pawn.kindDef.race.defName == "Kurin" && __instance.pawn.kindDef.defName == "Kurin_Psymaster")
                {
                    __instance.SetLevelTo(10);
                }
            }
        }

        [HarmonyPatch(typeof(Hediff_Psylink), "ChangeLevel", new[] { typeof(int) })]
        public static class HarmonyPatches_Hediff_Psylink_ChangeLevel
        {
            // int.MaxValue places this prefix ahead of any prefix with a lower priority.
            [HarmonyPriority(int.MaxValue)]
            static bool Prefix(Hediff_Psylink __instance)
            {
                if (__instance.pawn.kindDef.race.defName == "Kurin")
                {
                    if (__instance.pawn.kindDef.defName == "Kurin_Commissar")
                    {
                        // Every branch returns true, so the original ChangeLevel always runs.
                        return true;
                    }
                    else if (__instance.pawn.kindDef.defName == "Kurin_Psymaster")
                    {
                        return true;
                    }
                    else { return true; }
                }
                else { return true; }
            }
        }
    }
}
