// Stand-in for the host game (Verse), not the real thing: IMGUI draws nothing, records what was laid out,
// and reports a click only when a test queued one for that label.
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public enum GameFont { Tiny, Small, Medium }

    public static class Text
    {
        public static GameFont Font = GameFont.Small;
        public static TextAnchor Anchor = TextAnchor.UpperLeft;
        public static bool WordWrap = true;
        public static float LineHeight => Font == GameFont.Medium ? 32f : Font == GameFont.Small ? 22f : 18f;
        /// <summary>
        /// Width here is a flat seven units per character, with a null string measuring zero,
        /// unlike the game, which measures the text in the current font.
        /// </summary>
        public static Vector2 CalcSize(string text) => new Vector2((text?.Length ?? 0) * 7f, LineHeight);
        public static float CalcHeight(string text, float width) => LineHeight * Mathf.Max(1, Mathf.CeilToInt(CalcSize(text).x / Mathf.Max(1f, width)));
    }

    /// <summary>One widget laid out by the last frames drawn: its kind, label and place.</summary>
    public struct DrawnWidget
    {
        public string kind, label;
        public Rect rect;
        public override string ToString() => $"{kind}:{label}";
    }

    public static partial class Widgets
    {
        public static readonly List<DrawnWidget> drawn = new List<DrawnWidget>();
        private static readonly List<string> queuedClicks = new List<string>();

        /// <summary>Queues a click on the widget with this label; the next such widget drawn reports it.</summary>
        public static void QueueClick(string label) => queuedClicks.Add(label);

        private static bool Clicked(string kind, Rect rect, string label)
        {
            drawn.Add(new DrawnWidget { kind = kind, label = label, rect = rect });
            return queuedClicks.Remove(label);
        }

        public static void Label(Rect rect, string label) => drawn.Add(new DrawnWidget { kind = "Label", label = label, rect = rect });

        public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn, bool disabled = false, Texture2D texChecked = null, Texture2D texUnchecked = null, bool placeCheckboxNearText = false)
        {
            if (Clicked("Checkbox", rect, label) && !disabled) checkOn = !checkOn;
        }

        public static bool ButtonText(Rect rect, string label, bool drawBackground = true, bool doMouseoverSound = true, bool active = true) =>
            Clicked("Button", rect, label) && active;

        public static bool ButtonImage(Rect butRect, Texture2D tex, bool doMouseoverSound = true) => Clicked("ButtonImage", butRect, tex?.name);

        public static bool ButtonInvisible(Rect butRect, bool doMouseoverSound = true) => Clicked("ButtonInvisible", butRect, null);

        public static float HorizontalSlider(Rect rect, float value, float min, float max, bool middleAlignment = false, string label = null)
        {
            drawn.Add(new DrawnWidget { kind = "Slider", label = label, rect = rect });
            return Mathf.Clamp(value, min, max);
        }

        public static void DrawTextureFitted(Rect outerRect, Texture tex, float scale) => drawn.Add(new DrawnWidget { kind = "Texture", label = tex?.name, rect = outerRect });
        public static void DrawLineHorizontal(float x, float y, float length) { }
        public static void DrawBox(Rect rect, int thickness = 1) { }
        public static void DrawHighlightIfMouseover(Rect rect) { }
        public static void DrawWindowBackground(Rect rect) { }
    }

    public static class TooltipHandler
    {
        /// <summary>
        /// Both overloads drop the tip here, unlike the game, which registers a tooltip for the
        /// region.
        /// </summary>
        public static void TipRegion(Rect rect, string tip) { }
        public static void TipRegion(Rect rect, TaggedString tip) { }
    }

    public class Listing_Standard
    {
        private Rect listingRect;
        private float curX, curY;
        public float ColumnWidth;
        public float verticalSpacing = 2f;

        public float CurHeight => curY;

        public void Begin(Rect rect)
        {
            listingRect = rect;
            curX = rect.x;
            curY = 0f;
            ColumnWidth = rect.width;
        }

        public void End() { }

        public Rect GetRect(float height, float widthPct = 1f)
        {
            // Rects here carry the listing's own x and y, so they are absolute; the game's listing
            // begins a GUI group and lays out from zero inside it.
            var r = new Rect(curX, listingRect.y + curY, ColumnWidth * widthPct, height);
            curY += height + verticalSpacing;
            return r;
        }

        public void Gap(float gapHeight = 12f) => curY += gapHeight;
        /// <summary>
        /// GapLine only advances here, like Gap; the game also draws a line across the gap.
        /// </summary>
        public void GapLine(float gapHeight = 12f) => curY += gapHeight;

        public void NewColumn()
        {
            curY = 0f;
            curX += ColumnWidth + 17f;
        }

        public Rect Label(string label, float maxHeight = -1f, string tooltip = null)
        {
            var r = GetRect(Text.CalcHeight(label, ColumnWidth));
            Widgets.Label(r, label);
            return r;
        }

        public bool ButtonText(string label, string highlightTag = null, float widthPct = 1f) => Widgets.ButtonText(GetRect(30f, widthPct), label);

        public void CheckboxLabeled(string label, ref bool checkOn, string tooltip = null) => Widgets.CheckboxLabeled(GetRect(Text.LineHeight), label, ref checkOn);

        public float Slider(float val, float min, float max) => Widgets.HorizontalSlider(GetRect(22f), val, min, max);
    }
}
