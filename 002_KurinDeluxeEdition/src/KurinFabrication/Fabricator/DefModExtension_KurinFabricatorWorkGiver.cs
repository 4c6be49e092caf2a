using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

/// <summary>
/// On a fabricator work giver's def: the building it serves and the job that hauls an ingredient
/// into it.
/// </summary>
public class DefModExtension_KurinFabricatorWorkGiver : DefModExtension
{
    public ThingDef thingDef;
    public JobDef jobDef;
}
