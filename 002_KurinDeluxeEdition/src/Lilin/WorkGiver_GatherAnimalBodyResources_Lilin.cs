/*
 * Offers the ShearLilin job for animals whose CompLilinShearable is active and full. ShouldSkip is
 * a cheap scan of the worker's spawned faction pawns. HasJobOnThing then screens each candidate
 * for being downed, being roped by a pawn, casual interactability and reservability.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.Lilin;

public class WorkGiver_GatherAnimalBodyResources_Lilin : WorkGiver_GatherAnimalBodyResources
{
    protected override JobDef JobDef => KurinDefOf.ShearLilin;

    protected override CompHasGatherableBodyResource GetComp(Pawn animal)
    {
        return animal.TryGetComp<CompLilinShearable>();
    }

    /// <summary>
    /// Skips unless at least one spawned animal of the worker's faction has an active, full Lilin
    /// comp; non-animals and animals lacking the comp are passed over.
    /// </summary>
    public override bool ShouldSkip(Pawn pawn, bool forced = false)
    {
        var factionPawns = pawn.Map.mapPawns.SpawnedPawnsInFaction(pawn.Faction);
        for (var i = 0; i < factionPawns.Count; i++)
        {
            if (!factionPawns[i].RaceProps.Animal)
            {
                continue;
            }

            var comp = GetComp(factionPawns[i]);
            if (comp is { ActiveAndFull: true })
            {
                return false;
            }
        }

        return true;
    }

    public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (t is not Pawn { RaceProps.Animal: true } animal)
        {
            return false;
        }

        var comp = GetComp(animal);
        // A null comp fails the property pattern, so animals without CompLilinShearable never
        // yield a job.
        if (comp is not { ActiveAndFull: true } || animal.Downed || (animal.roping is { IsRopedByPawn: true }))
        {
            return false;
        }

        if (!animal.CanCasuallyInteractNow() || !pawn.CanReserve(animal, 1, -1, null, forced))
        {
            return false;
        }

        return true;
    }
}
