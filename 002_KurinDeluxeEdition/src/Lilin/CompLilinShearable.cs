/*
 * Adds a wool-growing body-resource comp for Lilin animals, driven by the shearing job driver in
 * this folder. Growth interval and full amount come from CompProperties_CompLilinShearable.
 * LilinGathered turns the accumulated fullness into paired stacks of a main and a secondary wool,
 * using the pawnkind's DefModExtension_LilinPawnkind defs when set. Fullness is reset afterwards.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.Lilin;

public class CompLilinShearable : CompHasGatherableBodyResource
{
    /// <summary>
    /// Per-batch stack caps for the main and secondary wool spawned in LilinGathered.
    /// </summary>
    public int mainWoolAmount = 75;
    public int secondaryWoolAmount = 25;
    
    protected override int GatherResourcesIntervalDays => Props.shearIntervalDays;

    protected override int ResourceAmount => Props.woolAmount;

    protected override ThingDef ResourceDef => ThingDef.Named("Lilin_Wool");

    protected override string SaveKey => "woolGrowth";

    public CompProperties_CompLilinShearable Props => (CompProperties_CompLilinShearable)props;

    protected override bool Active
    {
        get
        {
            if (!base.Active)
            {
                return false;
            }

            // Pawn parents also need a shearable current life stage; any other parent only needs
            // the base check.
            return parent is not Pawn pawn || pawn.ageTracker.CurLifeStage.shearable;
        }
    }

    public override string CompInspectStringExtra()
    {
        return !Active ? null : ("WoolGrowth".Translate() + ": " + fullness.ToStringPercent());
    }

    public void LilinGathered(Pawn doer, Pawn animal)
    {
        if (!Active)
        {
            Log.Error($"{doer} gathered body resources while not Active: {parent}");
        }

        var statValue = doer.GetStatValue(StatDefOf.AnimalGatherYield);
        var threshold = statValue;
        // The doer's gather-yield stat is used directly as the success chance, so a value of 0.8
        // wastes the whole harvest one time in five.
        if (!Rand.Chance(threshold))
        {
            MoteMaker.ThrowText((doer.DrawPos + parent.DrawPos) / 2f, parent.Map,
                "TextMote_ProductWasted".Translate(), 3.65f);
        }

        else
        {
            // Each pass spawns one main stack of up to 75 and one secondary stack of up to 25, but
            // only the main count is subtracted; 100 wool gives main 75 plus secondary 25, then
            // main 25 plus secondary 25.
            var woolLeft = GenMath.RoundRandom(ResourceAmount * fullness);
            while (woolLeft > 0)
            {
                var mainCount = Mathf.Clamp(woolLeft, 1, mainWoolAmount);
                var secondaryCount = Mathf.Clamp(woolLeft, 1, secondaryWoolAmount);
                woolLeft -= mainCount;
                var mainWool = ThingMaker.MakeThing(ThingDef.Named("Lilin_Wool"));
                var secondaryWool = ThingMaker.MakeThing(ThingDef.Named("Lilin_Wool_CreamyAddon"));
                
                // Pawnkinds without the extension, or with null defs, keep the default Lilin_Wool
                // and Lilin_Wool_CreamyAddon things.
                if (animal.kindDef.GetModExtension<DefModExtension_LilinPawnkind>() is { } modExtension)
                {
                    if (modExtension.mainWoolDef != null)
                    {
                        mainWool = ThingMaker.MakeThing(modExtension.mainWoolDef);
                    }

                    if (modExtension.secondaryWoolDef != null)
                    {
                        secondaryWool = ThingMaker.MakeThing(modExtension.secondaryWoolDef);
                    }
                }
                mainWool.stackCount = mainCount;
                GenPlace.TryPlaceThing(mainWool, doer.Position, doer.Map, ThingPlaceMode.Near);
                secondaryWool.stackCount = secondaryCount;
                GenPlace.TryPlaceThing(secondaryWool, doer.Position, doer.Map, ThingPlaceMode.Near);
            }
        }

        // Reached after both success and waste, and even after the not-Active error, so the animal
        // always restarts growth from zero.
        fullness = 0f;
    }
}
