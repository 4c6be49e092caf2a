/*
 * Two precept workers supply the candidate things for precepts, each with chance 1. One offers
 * every ThingDef in the Kurin_SacredFoxes thing category, and the other every weapon def with the
 * Kurin_Relic weapon class.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.PreceptWorker_Kurin;

public class PreceptWorker_SacredFoxes : PreceptWorker
{
    public override IEnumerable<PreceptThingChance> ThingDefs
    {
        get
        {
            // The query reruns over all defs each time ThingDefs is enumerated. Defs with no
            // categories are skipped rather than causing a null error.
            foreach (var thingDef in from x in DefDatabase<ThingDef>.AllDefs
                     where x.thingCategories != null && x.thingCategories.Contains(KurinDefOf.Kurin_SacredFoxes)
                     select x)
            {
                yield return new PreceptThingChance
                {
                    def = thingDef,
                    chance = 1f
                };
            }
        }
    }

    /// <summary>
    /// Rejects a def that any animal precept of the ideo already uses, so two animal precepts never
    /// pick the same animal; an empty precept list accepts any def.
    /// </summary>
    public override AcceptanceReport CanUse(ThingDef def, Ideo ideo, FactionDef generatingFor)
    {
        var precepts = ideo.PreceptsListForReading;
        foreach (var precept in precepts)
        {
            if (precept is Precept_Animal precept_Animal && precept_Animal.ThingDef == def)
            {
                return false;
            }
        }

        return true;
    }
}

public class PreceptWorker_KurinMeleeRelic : PreceptWorker
{
    public override IEnumerable<PreceptThingChance> ThingDefs
    {
        get
        {
            foreach (var thingDef in from x in DefDatabase<ThingDef>.AllDefs
                     where x.weaponClasses != null && x.weaponClasses.Contains(KurinDefOf.Kurin_Relic)
                     select x)
            {
                yield return new PreceptThingChance
                {
                    def = thingDef,
                    chance = 1f
                };
            }
        }
    }
}
