using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

/// <summary>
/// The current recipe's requests, checked against what the building's container holds.
/// </summary>
public class KurinFabricator_IngredientsUtility : IExposable
{
    public List<KurinFabricator_RequestUtility> ingredients = new List<KurinFabricator_RequestUtility>();
    private readonly ThingOwner<Thing> container;

    public KurinFabricator_IngredientsUtility(ThingOwner<Thing> container, StorageSettings storageSettings)
    {
        this.container = container;
    }

    /// <summary>
    /// What is still missing of each request of which the container holds fewer than amount.
    /// </summary>
    public IEnumerable<KurinFabricator_RequestUtility> PendingRequests()
    {
        return ingredients.Select(request => new KurinFabricator_RequestUtility { thingDef = request.thingDef, amount = request.amount - container.TotalStackCountOfDef(request.thingDef) })
            .Where(missing => missing.amount > 0).ToList();
    }

    public void ExposeData()
    {
        Scribe_Collections.Look(ref ingredients, "ingredients", LookMode.Deep);
    }
}
