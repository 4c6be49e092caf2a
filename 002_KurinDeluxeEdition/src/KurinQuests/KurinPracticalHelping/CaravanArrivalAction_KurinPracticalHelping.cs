/*
 * Lets a player caravan travel to a MapParent_KurinPracticalHelping world object and, on arrival,
 * posts a neutral letter naming the caravan and its destination. GetFloatMenuOptions builds the
 * travel menu entry through CaravanArrivalActionUtility, with CanVisit as the gate and a factory
 * that makes an action bound to that settlement. While the caravan travels, StillValid repeats the
 * base check, the tile match and CanVisit. ExposeData saves the destination as a reference.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinPracticalHelping;

public class CaravanArrivalAction_KurinPracticalHelping : CaravanArrivalAction
{
    private MapParent_KurinPracticalHelping kurinPracticalHelping;
    public override string Label => "VisitSettlement".Translate(kurinPracticalHelping.Label);

    public override string ReportString => "CaravanVisiting".Translate(kurinPracticalHelping.Label);

    /// <summary>
    /// Empty constructor for recreating the action from a save, after which ExposeData restores the
    /// destination reference.
    /// </summary>
    public CaravanArrivalAction_KurinPracticalHelping()
    {
    }

    public CaravanArrivalAction_KurinPracticalHelping(MapParent_KurinPracticalHelping kurinPracticalHelping)
    {
        this.kurinPracticalHelping = kurinPracticalHelping;
    }

    public override FloatMenuAcceptanceReport StillValid(Caravan caravan, int destinationTile)
    {
        var floatMenuAcceptanceReport = base.StillValid(caravan, destinationTile);
        if (!floatMenuAcceptanceReport)
        {
            return floatMenuAcceptanceReport;
        }

        // A null destination skips the tile check and reaches CanVisit, which rejects it.
        if (kurinPracticalHelping != null && kurinPracticalHelping.Tile != destinationTile)
        {
            return false;
        }

        return CanVisit(caravan, kurinPracticalHelping);
    }

    public override void Arrived(Caravan caravan)
    {
        // Caravans the player doesn't control arrive without a letter.
        if (!caravan.IsPlayerControlled)
        {
            return;
        }

        Find.LetterStack.ReceiveLetter("LetterLabelCaravanEnteredMap".Translate(kurinPracticalHelping),
            "LetterCaravanEnteredMap".Translate(caravan.Label, kurinPracticalHelping).CapitalizeFirst(),
            LetterDefOf.NeutralEvent, caravan);
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_References.Look(ref kurinPracticalHelping, "kurinPracticalHelping");
    }

    public static FloatMenuAcceptanceReport CanVisit(Caravan caravan, MapParent_KurinPracticalHelping settlement)
    {
        // Passes only for a non-null settlement that is still spawned, so a removed site stops
        // being a valid destination.
        return settlement is { Spawned: true };
    }

    public static IEnumerable<FloatMenuOption> GetFloatMenuOptions(Caravan caravan,
        MapParent_KurinPracticalHelping settlement)
    {
        return CaravanArrivalActionUtility.GetFloatMenuOptions(
            delegate { return CanVisit(caravan, settlement); },
            delegate { return new CaravanArrivalAction_KurinPracticalHelping(settlement); },
            "VisitSettlement".Translate(settlement.Label),
            caravan, settlement.Tile, settlement);
    }
}
