/*
 * A def extension holding two reward ranges, with defaults of 6000–6500 and 14000–15000.
 */
using Verse;
using RimWorld;

namespace KurinDeluxeEdition;

public class DefModExtension_KurinFaction : DefModExtension
{
    public FloatRange rewardRangeEnemyCamp = new FloatRange(6000f, 6500f);

    public FloatRange rewardRangeLargeEnemyCamp = new FloatRange(14000f, 15000f);
}
