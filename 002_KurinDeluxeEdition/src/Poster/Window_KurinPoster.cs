/*
 * Defines five poster windows that differ only in the texture path they load. Each shows a
 * translated note in medium font, a 600 by 600 image below it, and a close button in a strip
 * reserved at the bottom. The texture is read once into a static field. Clicking outside the
 * window or clicking the button closes it.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.Poster;

/// <summary>
/// StaticConstructorOnStartup makes the game run this class's static initializer at startup, so the
/// texture lookup happens then rather than on first opening.
/// </summary>
[StaticConstructorOnStartup]
public class Window_KurinPosterE : Window
{
    private static readonly Texture2D Portrait = ContentFinder<Texture2D>.Get("Kurin/Posters/E/Texture");

    /// <summary>
    /// 736 by 700 leaves room for the 600-pixel image plus the note row above it.
    /// </summary>
    public override Vector2 InitialSize => new Vector2(736f, 700f);

    public Window_KurinPosterE()
    {
        closeOnClickedOutside = true;
    }

    public override void PostOpen()
    {
        base.PostOpen();
    }

    public override void DoWindowContents(Rect inRect)
    {
        // Cutting CloseButSize.y off the bottom first reserves the strip where the close button is
        // placed later.
        inRect.yMax = inRect.yMax - CloseButSize.y;
        var rect = inRect;
        rect.xMin += 20f;
        Text.Font = GameFont.Medium;
        Widgets.Label(rect, "KurinPosterNote".Translate());
        Text.Font = GameFont.Small;
        GUI.color = Color.white;
        inRect.yMin = inRect.yMin + 34f;
        // Multiplying by zero pins the image to x 0 and y 40 of the content area, whatever the
        // label rect is, so it always starts 40 pixels down.
        GUI.DrawTexture(new Rect(rect.x * 0f, rect.y * 0f + 40f, 600f, 600f), Portrait);
        var closeButtonRect = new Rect(inRect.xMax - CloseButSize.x, inRect.yMax, CloseButSize.x, CloseButSize.y);
        if (Widgets.ButtonText(closeButtonRect, "Close".Translate(), true, true))
        {
            Close(true);
        }
    }
}

[StaticConstructorOnStartup]
public class Window_KurinPosterD : Window
{
    /// <summary>
    /// Same layout as the E window; only this texture path differs.
    /// </summary>
    private static readonly Texture2D Portrait = ContentFinder<Texture2D>.Get("Kurin/Posters/D/Texture");

    public override Vector2 InitialSize => new Vector2(736f, 700f);

    public Window_KurinPosterD()
    {
        closeOnClickedOutside = true;
    }

    public override void PostOpen()
    {
        base.PostOpen();
    }

    public override void DoWindowContents(Rect inRect)
    {
        inRect.yMax = inRect.yMax - CloseButSize.y;
        var rect = inRect;
        rect.xMin += 20f;
        Text.Font = GameFont.Medium;
        Widgets.Label(rect, "KurinPosterNote".Translate());
        // The font goes back to Small after the label because Text.Font is global and other UI
        // drawing reads it.
        Text.Font = GameFont.Small;
        GUI.color = Color.white;
        inRect.yMin = inRect.yMin + 34f;
        GUI.DrawTexture(new Rect(rect.x * 0f, rect.y * 0f + 40f, 600f, 600f), Portrait);
        // The button's top edge is the reduced yMax, so a close button of size w by h fills the
        // bottom-right w by h corner of the original content area.
        var closeButtonRect = new Rect(inRect.xMax - CloseButSize.x, inRect.yMax, CloseButSize.x, CloseButSize.y);
        if (Widgets.ButtonText(closeButtonRect, "Close".Translate(), true, true))
        {
            Close(true);
        }
    }
}

[StaticConstructorOnStartup]
public class Window_KurinPosterC : Window
{
    /// <summary>
    /// Texture for the C poster, opened by CompKurinPoster.ShowReport for defName Kurin_Poster_C.
    /// </summary>
    private static readonly Texture2D Portrait = ContentFinder<Texture2D>.Get("Kurin/Posters/C/Texture");

    public override Vector2 InitialSize => new Vector2(736f, 700f);

    public Window_KurinPosterC()
    {
        closeOnClickedOutside = true;
    }

    public override void PostOpen()
    {
        base.PostOpen();
    }

    public override void DoWindowContents(Rect inRect)
    {
        inRect.yMax = inRect.yMax - CloseButSize.y;
        var rect = inRect;
        rect.xMin += 20f;
        Text.Font = GameFont.Medium;
        Widgets.Label(rect, "KurinPosterNote".Translate());
        Text.Font = GameFont.Small;
        GUI.color = Color.white;
        inRect.yMin = inRect.yMin + 34f;
        GUI.DrawTexture(new Rect(rect.x * 0f, rect.y * 0f + 40f, 600f, 600f), Portrait);
        var closeButtonRect = new Rect(inRect.xMax - CloseButSize.x, inRect.yMax, CloseButSize.x, CloseButSize.y);
        // Close(true) closes the window with its close sound.
        if (Widgets.ButtonText(closeButtonRect, "Close".Translate(), true, true))
        {
            Close(true);
        }
    }
}

[StaticConstructorOnStartup]
public class Window_KurinPosterB : Window
{
    /// <summary>
    /// Texture for the B poster, opened for defName Kurin_Poster_B.
    /// </summary>
    private static readonly Texture2D Portrait = ContentFinder<Texture2D>.Get("Kurin/Posters/B/Texture");

    public override Vector2 InitialSize => new Vector2(736f, 700f);

    public Window_KurinPosterB()
    {
        // Lets a click anywhere off the window dismiss it, in addition to the close button.
        closeOnClickedOutside = true;
    }

    public override void PostOpen()
    {
        base.PostOpen();
    }

    public override void DoWindowContents(Rect inRect)
    {
        inRect.yMax = inRect.yMax - CloseButSize.y;
        var rect = inRect;
        rect.xMin += 20f;
        Text.Font = GameFont.Medium;
        Widgets.Label(rect, "KurinPosterNote".Translate());
        Text.Font = GameFont.Small;
        GUI.color = Color.white;
        inRect.yMin = inRect.yMin + 34f;
        GUI.DrawTexture(new Rect(rect.x * 0f, rect.y * 0f + 40f, 600f, 600f), Portrait);
        var closeButtonRect = new Rect(inRect.xMax - CloseButSize.x, inRect.yMax, CloseButSize.x, CloseButSize.y);
        if (Widgets.ButtonText(closeButtonRect, "Close".Translate(), true, true))
        {
            Close(true);
        }
    }
}

[StaticConstructorOnStartup]
public class Window_KurinPosterA : Window
{
    /// <summary>
    /// Texture for the A poster; this window also serves as the fallback for unknown poster
    /// defNames.
    /// </summary>
    private static readonly Texture2D Portrait = ContentFinder<Texture2D>.Get("Kurin/Posters/A/Texture");

    public override Vector2 InitialSize => new Vector2(736f, 700f);

    public Window_KurinPosterA()
    {
        closeOnClickedOutside = true;
    }

    public override void PostOpen()
    {
        base.PostOpen();
    }

    public override void DoWindowContents(Rect inRect)
    {
        inRect.yMax = inRect.yMax - CloseButSize.y;
        var rect = inRect;
        rect.xMin += 20f;
        Text.Font = GameFont.Medium;
        Widgets.Label(rect, "KurinPosterNote".Translate());
        Text.Font = GameFont.Small;
        GUI.color = Color.white;
        inRect.yMin = inRect.yMin + 34f;
        // The image is drawn after the label, so it paints on top wherever the two overlap.
        GUI.DrawTexture(new Rect(rect.x * 0f, rect.y * 0f + 40f, 600f, 600f), Portrait);
        var closeButtonRect = new Rect(inRect.xMax - CloseButSize.x, inRect.yMax, CloseButSize.x, CloseButSize.y);
        if (Widgets.ButtonText(closeButtonRect, "Close".Translate(), true, true))
        {
            Close(true);
        }
    }
}
