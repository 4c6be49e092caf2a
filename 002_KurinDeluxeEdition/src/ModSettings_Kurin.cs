/*
 * Holds the player's options for the mod, draws them in the settings window and saves them. The
 * fields are the live values: DoWindowContents edits them in place through checkbox refs and
 * sliders, ExposeData saves and loads each under its own key with a default, and SetDefault
 * restores those same defaults. A single instance is created by Mod_Kurin's constructor and
 * published in the static Instance field. The left column holds general options, two percentage
 * sliders and a reset button; the right column holds two options that appear only when Ideology is
 * active.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition
{
    public class ModSettings_Kurin : ModSettings
    {
        /// <summary>
        /// Multiplier shown as a percentage; its slider keeps it between 0.8 and 1.4, that is 80%
        /// to 140%.
        /// </summary>
        public float kurinCallsPriceOffsetFloat = 1f;

        /// <summary>
        /// Multiplier kept by its slider between 0.5 and 2.
        /// </summary>
        public float kurinCallsConditionsOffsetFloat = 1f;
        public bool isKurinPolygamyActive = true;
        public bool isOPKurinCallsPriceGold = true;
        public bool kurinhelmetHidesEars = true;
        public bool kurinArmorHidesTails = true;
        public bool kurinFabricatorPrintMessage = true;
        public bool vanillaKurinEyes = true;
        public bool animatedKurinBodyParts = true;
        public bool disableMaleKurins = false;
        /// <summary>
        /// One listing reused on every draw; each call of DoWindowContents opens it with Begin and
        /// closes it with End, so the two must stay paired.
        /// </summary>
        Listing_Standard ls = new();

        /// <summary>
        /// Set by Mod_Kurin's constructor from GetSettings, so it is null until the mod has been
        /// constructed.
        /// </summary>
        public static ModSettings_Kurin Instance;

        /// <summary>
        /// No initializer: it starts false, matching its saved default and SetDefault.
        /// </summary>
        public bool minimalisticKurinism;

        /// <summary>
        /// Called on each frame the settings window is open; widgets write straight into the
        /// fields, so a change takes effect at once.
        /// </summary>
        public void DoWindowContents(Rect canvas)
        {
            var outRect = new Rect(canvas);
            ls.Begin(canvas);
            // Splits the width into two equal columns with 20 left over. For example, an 860-wide
            // canvas gives 420 per column. Begin sets the whole width, so this comes after it.
            ls.ColumnWidth = (outRect.width - 20f) / 2f;
            ls.Label(Mod_Kurin.version);
            ls.GapLine(36f);
            Text.Font = GameFont.Medium;
            ls.Label("Vanilla game");
            Text.Font = GameFont.Small;
            // Each option row takes 30 units of height, and the tooltip uses the same rect, so
            // hovering anywhere on the row shows it.
            Rect rect3 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect3, "KurinSettingsVanillaEyes".Translate(), ref vanillaKurinEyes);
            TooltipHandler.TipRegion(rect3, "KurinSettingsVanillaEyesDesc".Translate());
            Rect rect4 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect4, "KurinSettingsAnimatedBodyParts".Translate(), ref animatedKurinBodyParts);
            TooltipHandler.TipRegion(rect4, "KurinSettingsAnimatedBodyPartsDesc".Translate());
            Rect rect5 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect5, "KurinSettingsHelmetHidesEars".Translate(), ref kurinhelmetHidesEars);
            TooltipHandler.TipRegion(rect5, "KurinSettingsHelmetHidesEarsDesc".Translate());
            Rect rect6 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect6, "KurinSettingsArmorHidesTails".Translate(), ref kurinArmorHidesTails);
            TooltipHandler.TipRegion(rect6, "KurinSettingsArmorHidesTailsDesc".Translate());
            Rect rect7 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect7, "KurinSettingsFabricatorMessage".Translate(), ref kurinFabricatorPrintMessage);
            TooltipHandler.TipRegion(rect7, "KurinSettingsFabricatorMessageDesc".Translate());
            Rect rect8 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect8, "KurinSettingsCallsPriceGold".Translate(), ref isOPKurinCallsPriceGold);
            TooltipHandler.TipRegion(rect8, "KurinSettingsCallsPriceGoldDesc".Translate());
            Rect rect11 = ls.GetRect(30f);
            Widgets.CheckboxLabeled(rect11, "KurinSettingsDisableMaleKurins".Translate(), ref disableMaleKurins);
            TooltipHandler.TipRegion(rect11, "KurinSettingsDisableMaleKurinsDesc".Translate());
            ls.Gap(12f);
            // Shows the current value as a percent, so 1.2 reads as 120%, with the description as
            // the label's tooltip.
            ls.Label(string.Concat(new string[]
            {
                "KurinSettingsCallsPriceOffset".Translate(),
                ": ",
                kurinCallsPriceOffsetFloat.ToStringPercent()
            }), -1f, "KurinSettingsCallsPriceOffsetDesc".Translate());
            // The slider returns a value clamped to 0.8–1.4, written straight back to the field.
            kurinCallsPriceOffsetFloat = ls.Slider(kurinCallsPriceOffsetFloat, 0.8f, 1.4f);
            ls.Label(string.Concat(new string[]
            {
                "KurinSettingsCallsConditionsOffset".Translate(),
                ": ",
                kurinCallsConditionsOffsetFloat.ToStringPercent()
            }), -1f, "KurinSettingsCallsConditionsOffsetDesc".Translate());
            kurinCallsConditionsOffsetFloat = ls.Slider(kurinCallsConditionsOffsetFloat, 0.5f, 2f);
            ls.GapLine(36f);
            // Reset changes only the fields; they are saved along with the other settings.
            if (ls.ButtonText("Default",null))
            {
                SetDefault();
            }
            // Rows after this go in the right column, at the width set above.
            ls.NewColumn();
            ls.Gap(24f);
            ls.GapLine(36f);

            Text.Font = GameFont.Medium;
            ls.Label("Ideology DLC");
            Text.Font = GameFont.Small;
            // The row height is taken even without Ideology, so the column layout stays the same
            // and only the checkbox is skipped.
            Rect rect = ls.GetRect(30f);
            // Ideology counts as present by its package id or, failing that, by an active mod with
            // that name.
            if (ModsConfig.IsActive("Ludeon.RimWorld.Ideology") || ModLister.HasActiveModWithName("Ideology"))
            {
                Widgets.CheckboxLabeled(rect, "KurinSettingsPolygamyActive".Translate(), ref isKurinPolygamyActive);
                TooltipHandler.TipRegion(rect, "KurinSettingsPolygamyActiveDesc".Translate());
            }
            Rect rect2 = ls.GetRect(30f);
            if (ModsConfig.IsActive("Ludeon.RimWorld.Ideology") || ModLister.HasActiveModWithName("Ideology"))
            {
                Widgets.CheckboxLabeled(rect2, "KurinSettingsMinimalisticKurinism".Translate(), ref minimalisticKurinism);
                TooltipHandler.TipRegion(rect2, "KurinSettingsMinimalisticKurinismDesc".Translate());
            }
            ls.GapLine(36f);
            ls.End();
        }
        /// <summary>
        /// Each key is the field's name; the final true forces a write even when the value equals
        /// its default.
        /// </summary>
        public override void ExposeData()
        {
            base.ExposeData();
            // On load, a missing key gives the default passed here, which must match the field
            // initializer and SetDefault.
            Scribe_Values.Look(ref isKurinPolygamyActive, "isKurinPolygamyActive", true, true);
            Scribe_Values.Look(ref minimalisticKurinism, "minimalisticKurinism", false, true);
            Scribe_Values.Look(ref isOPKurinCallsPriceGold, "isOPKurinCallsPriceGold", true, true);
            Scribe_Values.Look(ref kurinCallsPriceOffsetFloat, "kurinCallsPriceOffsetFloat", 1f, true);
            Scribe_Values.Look(ref kurinCallsConditionsOffsetFloat, "kurinCallsConditionsOffsetFloat", 1f, true);
            Scribe_Values.Look(ref kurinhelmetHidesEars, "kurinhelmetHidesEars", true, true);
            Scribe_Values.Look(ref kurinArmorHidesTails, "kurinArmorHidesTails", true, true);
            Scribe_Values.Look(ref kurinFabricatorPrintMessage, "kurinFabricatorPrintMessage", true, true);
            Scribe_Values.Look(ref vanillaKurinEyes, "vanillaKurinEyes", true, true);
            Scribe_Values.Look(ref animatedKurinBodyParts, "animatedKurinBodyParts", true, true);
            Scribe_Values.Look(ref disableMaleKurins, "disableMaleKurins", false, true);
        }

        /// <summary>
        /// A new option needs the same default in three places: its initializer, ExposeData and
        /// here.
        /// </summary>
        public void SetDefault()
        {
            kurinCallsPriceOffsetFloat = 1f;
            kurinCallsConditionsOffsetFloat = 1f;
            isOPKurinCallsPriceGold = true;
            isKurinPolygamyActive = true;
            minimalisticKurinism = false;
            kurinhelmetHidesEars = true;
            kurinArmorHidesTails = true;
            kurinFabricatorPrintMessage = true;
            vanillaKurinEyes = true;
            animatedKurinBodyParts = true;
            disableMaleKurins = false;
        }
    }
}
