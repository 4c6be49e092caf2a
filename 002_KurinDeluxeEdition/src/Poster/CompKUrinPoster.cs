/*
 * Gives a poster thing a button that opens a full-size art window, choosing the window class by
 * the poster's defName.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.Poster;

public class CompKurinPoster : ThingComp
{
    /// <summary>
    /// Yields a single command bound to the Misc4 key whose action is ShowReport.
    /// </summary>
    public override IEnumerable<Gizmo> CompGetGizmosExtra()
    {
        var command_Action = new Command_Action();
        command_Action.action = ShowReport;
        command_Action.defaultLabel = "KurinPosterShowArt".Translate();
        command_Action.defaultDesc = "KurinPosterShowArtDesc".Translate();
        command_Action.hotKey = KeyBindingDefOf.Misc4;
        // The icon texture is looked up each time gizmos are requested.
        command_Action.icon = ContentFinder<Texture2D>.Get("UI/Commands/LaunchReport");
        yield return command_Action;
    }

    public void ShowReport()
    {
        // Matches the five poster defNames Kurin_Poster_A to Kurin_Poster_E. Any other defName
        // falls through to the default and opens the A window.
        switch (parent.def.defName)
        {
            case "Kurin_Poster_A":
            {
                var window_PosterA = new Window_KurinPosterA();
                Find.WindowStack.Add(window_PosterA);
                break;
            }
            case "Kurin_Poster_B":
            {
                var window_PosterB = new Window_KurinPosterB();
                Find.WindowStack.Add(window_PosterB);
                break;
            }
            case "Kurin_Poster_C":
            {
                var window_PosterC = new Window_KurinPosterC();
                Find.WindowStack.Add(window_PosterC);
                break;
            }
            case "Kurin_Poster_D":
            {
                var window_PosterD = new Window_KurinPosterD();
                Find.WindowStack.Add(window_PosterD);
                break;
            }
            case "Kurin_Poster_E":
            {
                var window_PosterE = new Window_KurinPosterE();
                Find.WindowStack.Add(window_PosterE);
                break;
            }
            default:
            {
                var window_PosterA = new Window_KurinPosterA();
                Find.WindowStack.Add(window_PosterA);
                break;
            }
        }
    }
}

/// <summary>
/// Referencing this properties class in a def is what attaches CompKurinPoster, since the
/// constructor sets compClass.
/// </summary>
public class CompProperties_CompKurinPoster : CompProperties
{
    public CompProperties_CompKurinPoster()
    {
        compClass = typeof(CompKurinPoster);
    }
}
