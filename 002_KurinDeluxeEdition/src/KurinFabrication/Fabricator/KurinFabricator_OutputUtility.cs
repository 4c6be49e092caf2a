/*
 * Builds a single fresh instance of a product def through ThingMaker and hands it back, or null
 * when nothing is produced.
 */
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

public static class KurinFabricator_OutputUtility
{
    public static Thing PrintProduct(ThingDef thingDef, int tile)
    {
        var thing = ThingMaker.MakeThing(thingDef);
        if (thing is null)
        {
            return null;
        }


        return thing;
    }
}
