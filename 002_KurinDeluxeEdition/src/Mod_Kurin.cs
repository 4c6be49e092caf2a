/*
 * Mod entry point: its constructor stores itself and loads the saved ModSettings_Kurin into that
 * class's static Instance, and the settings window's title and drawing go through that instance.
 */
using HarmonyLib;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition
{
    public class Mod_Kurin : Mod
    {
        public static Mod_Kurin Instance;
        public Mod_Kurin(ModContentPack content) : base(content)
        {
            Instance = this;
            ModSettings_Kurin.Instance = GetSettings<ModSettings_Kurin>();
        }

        public static string version = "KTTFDE v1.5.04112024";

        public override string SettingsCategory()
        {
            return "KurinDeluxeEdition".Translate();
        }

        public override void DoSettingsWindowContents(Rect canvas)
        {
            ModSettings_Kurin.Instance.DoWindowContents(canvas);
        }
    }
}
