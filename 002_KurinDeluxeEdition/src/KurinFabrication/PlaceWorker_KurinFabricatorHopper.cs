/*
 * Lets a hopper be placed only if one of the four cardinal cells next to its target cell holds a
 * body devourer or meat converter. A blueprint or frame of either building also counts, because
 * the check looks at what the thing will become once built.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication;

public class PlaceWorker_KurinFabricatorHopper : PlaceWorker
{
    public override AcceptanceReport AllowsPlacing(BuildableDef checkingDef, IntVec3 loc, Rot4 rot, Map map,
        Thing thingToIgnore = null, Thing thing = null)
    {
        for (var i = 0; i < 4; i++)
        {
            var adjacentCell = loc + GenAdj.CardinalDirections[i];
            if (adjacentCell.InBounds(map))
            {
                var thingList = adjacentCell.GetThingList(map);
                for (var j = 0; j < thingList.Count; j++)
                {
                    if (thingList[j].def.BuiltDefOf() is ThingDef { defName: "Kurin_Fabricator_BodyDevourer" or "Kurin_Fabricator_MeatConverter" })
                    {
                        return true;
                    }
                }
            }
        }

        // The translated string converts to a rejecting AcceptanceReport that carries this
        // message.
        return "KurinHopperMustBeNextToAccepter".Translate();
    }
}
