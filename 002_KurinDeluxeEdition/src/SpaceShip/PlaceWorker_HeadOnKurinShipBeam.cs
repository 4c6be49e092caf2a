/*
 * Allows placing only when the cell directly behind the facing direction holds a Kurin_Ship_Beam
 * edifice.
 */
using Verse;

namespace KurinDeluxeEdition.SpaceShip;

public class PlaceWorker_HeadOnKurinShipBeam : PlaceWorker
{
    public override AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map,
        Thing thingToIgnore = null, Thing thing = null)
    {
        // Facing north, FacingCell is (0, 0, 1), so the beam cell is one step south of loc.
        var beamCell = loc + rot.FacingCell * -1;
        if (!beamCell.InBounds(map))
        {
            return false;
        }

        var edifice = beamCell.GetEdifice(map);
        if (edifice == null || edifice.def != ThingDef.Named("Kurin_Ship_Beam"))
        {
            return "MustPlaceHeadOnShipBeam".Translate();
        }

        return true;
    }
}
