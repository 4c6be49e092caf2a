/*
 * Tests the mod's settings page, its saved XML file and a DefOf field against the shared game
 * fixture of the "Game" collection. Each settings test renders the page into Widgets.drawn through
 * Draw. Clicks are queued by widget label before a redraw, so the toggles flip during that draw.
 * The test then checks the settings object, the written file or a newly built mod.
 */
using System.IO;
using System.Linq;
using System.Xml;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    [Collection("Game")]
    public class SettingsTests
    {
        private readonly GameFixture fixture;
        public SettingsTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// Clears the recorded widgets first so the array holds only this draw; the 860 by 600 rect
        /// is the bound the width checks compare against.
        /// </summary>
        private static DrawnWidget[] Draw()
        {
            Widgets.drawn.Clear();
            Mod_Kurin.Instance.DoSettingsWindowContents(new Rect(0f, 0f, 860f, 600f));
            return Widgets.drawn.ToArray();
        }

        [Fact]
        public void SettingsPageLaysOutTogglesResetsAndSavesUnderFieldNames()
        {
            var settings = ModSettings_Kurin.Instance;
            Assert.Same(settings, Mod_Kurin.Instance.GetSettings<ModSettings_Kurin>());
            Assert.Equal("KurinDeluxeEdition", Mod_Kurin.Instance.SettingsCategory());

            var drawn = Draw();
            Assert.Equal(Mod_Kurin.version, drawn.First().label);
            // 420 is half of 860, so widgets starting left of it form the left column; the two
            // Ideology checkboxes must be the only ones on the right, in this order.
            var left = drawn.Where(w => w.rect.x < 420f).ToList();
            Assert.Equal(7, left.Count(w => w.kind == "Checkbox"));
            Assert.Equal(2, left.Count(w => w.kind == "Slider"));
            Assert.Contains(left, w => w.kind == "Button" && w.label == "Default");
            Assert.Equal(new[] { "KurinSettingsPolygamyActive", "KurinSettingsMinimalisticKurinism" },
                drawn.Where(w => w.rect.x >= 420f && w.kind == "Checkbox").Select(w => w.label));
            Assert.All(drawn, w => Assert.True(w.rect.x + w.rect.width <= 860f, w.label));

            // Queued clicks take effect during the next Draw, which should leave eyes off and
            // minimalism on.
            Widgets.QueueClick("KurinSettingsVanillaEyes");
            Widgets.QueueClick("KurinSettingsMinimalisticKurinism");
            Draw();
            Assert.False(settings.vanillaKurinEyes);
            Assert.True(settings.minimalisticKurinism);

            Mod_Kurin.Instance.WriteSettings();
            var file = Directory.GetFiles(fixture.ConfigFolder).Single(f => f.EndsWith("_Mod_Kurin.xml"));
            var doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal("False", doc.SelectSingleNode("//ModSettings/vanillaKurinEyes").InnerText);
            Assert.Equal("True", doc.SelectSingleNode("//ModSettings/minimalisticKurinism").InnerText);

            // Building a new mod loads from the written file, so these asserts read the saved
            // values; animatedKurinBodyParts shows untouched fields survive too.
            var fresh = new Mod_Kurin(Mod_Kurin.Instance.Content);
            Assert.False(ModSettings_Kurin.Instance.vanillaKurinEyes);
            Assert.True(ModSettings_Kurin.Instance.minimalisticKurinism);
            Assert.True(ModSettings_Kurin.Instance.animatedKurinBodyParts);

            Widgets.QueueClick("Default");
            Draw();
            Assert.True(ModSettings_Kurin.Instance.vanillaKurinEyes);
            Assert.False(ModSettings_Kurin.Instance.minimalisticKurinism);
            // Saving the reset values keeps this test's changes out of the shared config folder.
            fresh.WriteSettings();
        }

        [Fact]
        public void IdeologyOptionsAreHiddenWithoutIdeology()
        {
            // With Ideology off only the seven left-column checkboxes remain; the finally block
            // restores it for the other tests.
            ModsConfig.SetActive(ModContentPack.IdeologyModPackageId, "Ideology", false);
            try
            {
                var drawn = Draw();
                Assert.DoesNotContain(drawn, w => w.label == "KurinSettingsPolygamyActive" || w.label == "KurinSettingsMinimalisticKurinism");
                Assert.Equal(7, drawn.Count(w => w.kind == "Checkbox"));
            }
            finally
            {
                ModsConfig.SetActive(ModContentPack.IdeologyModPackageId, "Ideology", true);
            }
        }

        [Fact]
        public void DefOfFieldHoldsTheRepublicFromThePartsDefs()
        {
            // The field must be the same instance the database holds, loaded from this mod and
            // carrying the faction extension.
            var republic = KurinDefOf.Kurin_Faction_Republic;
            Assert.NotNull(republic);
            Assert.Same(DefDatabase<FactionDef>.GetNamed("Kurin_Faction_Republic"), republic);
            Assert.Equal("KurinDeluxeEdition", republic.modContentPack.Name);
            Assert.NotNull(republic.GetModExtension<DefModExtension_KurinFaction>());
        }
    }
}
