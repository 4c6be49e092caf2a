/*
 * Declares the properties that attach WorldObjectCompKurinEnemyCamp to a world object def. After
 * any errors from the base class, it also reports a config error when that def's worldObjectClass
 * does not derive from MapParent.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;

public class WorldObjectCompProperties_WorldObjectCompKurinEnemyCamp : WorldObjectCompProperties
{
    public WorldObjectCompProperties_WorldObjectCompKurinEnemyCamp()
    {
        compClass = typeof(WorldObjectCompKurinEnemyCamp);
    }

    public override IEnumerable<string> ConfigErrors(WorldObjectDef parentDef)
    {
        foreach (var item in base.ConfigErrors(parentDef))
        {
            yield return item;
        }

        if (!typeof(MapParent).IsAssignableFrom(parentDef.worldObjectClass))
        {
            yield return parentDef.defName + " has WorldObjectCompProperties_WorldObjectCompKurinEnemyCamp but it's not MapParent.";
        }
    }
}
