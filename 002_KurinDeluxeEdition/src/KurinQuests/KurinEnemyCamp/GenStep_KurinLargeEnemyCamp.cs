/*
 * Generates a large enemy camp at map generation. It takes a 60x60 area next to the
 * "RectOfInterest" map variable, or next to the map centre if that variable is not set. It pushes
 * one BaseGen symbol with 7000–7500 pawn points and the default stockpile for that area, runs
 * BaseGen, and records the area in the shared "UsedRects" list.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.BaseGen;
using RimWorld.Planet;
using UnityEngine;
using Verse;
using Verse.Noise;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp
{
    public class GenStep_KurinLargeEnemyCamp : GenStep
    {
        public override int SeedPart
        {
            get
            {
                return 398638181;
            }
        }

        public override void Generate(Map map, GenStepParams parms)
        {
            CellRect rectOfInterest;

            if (!MapGenerator.TryGetVar<CellRect>("RectOfInterest", out rectOfInterest))
            {
                rectOfInterest = CellRect.SingleCell(map.Center);
            }
            List<CellRect> usedRects;
            // Other gen steps read and add to "UsedRects", so a missing list is created and stored
            // for them rather than kept local.
            if (!MapGenerator.TryGetVar<List<CellRect>>("UsedRects", out usedRects))
            {
                usedRects = new List<CellRect>();
                MapGenerator.SetVar<List<CellRect>>("UsedRects", usedRects);
            }
            float pawnGroupPoints = this.defaultPawnGroupPointsRange.RandomInRange;

            ResolveParams resolveParams = default(ResolveParams);
            resolveParams.rect = KurinLargeEnemyCamp_GetOutpostRect(rectOfInterest, usedRects);
            resolveParams.settlementPawnGroupPoints = new float?(pawnGroupPoints);
            resolveParams.thingSetMakerDef = ThingSetMakerDefOf.MapGen_DefaultStockpile;
            // BaseGen reads the target map from its global settings, so this must be set before
            // Generate runs the pushed symbol.
            BaseGen.globalSettings.map = map;
            BaseGen.symbolStack.Push("symbolResolverKurinLargeEnemyCamp", resolveParams, null);



            BaseGen.Generate();

            usedRects.Add(resolveParams.rect);
        }

        private static CellRect KurinLargeEnemyCamp_GetOutpostRect(CellRect rectToDefend, ICollection<CellRect> usedRects)
        {
            // The area starts 31 cells below and left of the defended rect's corner. For example,
            // minX 100 and minZ 80 give a rect from (69,49) to (128,108).
            CellRect result = new CellRect(rectToDefend.minX - 1 - 30, rectToDefend.minZ - 1 - 30, 60, 60);
            usedRects.Add(result);
            return result;
        }

        private FloatRange defaultPawnGroupPointsRange = new FloatRange(7000f, 7500f);
    }
}
