/*
 * Gives each pawn one ear variant that is rolled once and saved, and in dev mode adds a button to
 * flip it.
 */
using System.Collections.Generic;
using Verse;

namespace KurinDeluxeEdition;

public class CompKurin : ThingComp
{
    public CompProperties_CompKurin Props => props as CompProperties_CompKurin;

    /// <summary>
    /// Set once the ear type has been rolled; it is saved so that loading a game doesn't roll
    /// again.
    /// </summary>
    public bool earInitialized;

    public bool earTypeA;

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        if (parent is Pawn && !earInitialized)
        {
            earInitialized = true;
            // A near-even split, with type A slightly favoured at 50.1%.
            if (Rand.Chance(0.501f))
            {
                earTypeA = true;
            }
            else
            {
                earTypeA = false;
            }
        }
    }

    public void Notify_ChangeEarType()
    {
        // Flips the variant without touching earInitialized, so the flipped choice survives saving
        // and loading.
        earTypeA = !earTypeA;
    }

    public override void PostExposeData()
    {
        Scribe_Values.Look(ref earInitialized, "earInitialized", defaultValue: false);
        Scribe_Values.Look(ref earTypeA, "earTypeA", defaultValue: false);
    }

    public override IEnumerable<Gizmo> CompGetGizmosExtra()
    {
        // Dead pawns and non-pawn parents get no gizmos.
        if (!(parent is Pawn pawn) || pawn.Dead)
        {
            yield break;
        }
        if (DebugSettings.ShowDevGizmos)
        {
            Command_Action command_Action = new Command_Action();
            command_Action.defaultLabel = "DEBUG: Change ear type";
            command_Action.action = delegate
            {
                Notify_ChangeEarType();
            };
            yield return command_Action;
        }
    }
}
