using System;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

/// <summary>
/// One ingredient of a recipe: amount things of thingDef, loaded from a recipe's costList and
/// saved with the building.
/// </summary>
public class KurinFabricator_RequestUtility : IExposable
{
    public ThingDef thingDef;
    public int amount;

    public Predicate<Thing> ExtraPredicate()
    {
        return thing => thing.def == thingDef;
    }

    public ThingRequest Request()
    {
        return ThingRequest.ForDef(thingDef);
    }

    public void ExposeData()
    {
        Scribe_Defs.Look(ref thingDef, "thingDef");
        Scribe_Values.Look(ref amount, "amount");
    }
}
