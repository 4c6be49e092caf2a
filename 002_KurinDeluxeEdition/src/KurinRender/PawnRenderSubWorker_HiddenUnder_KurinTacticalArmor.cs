/*
 * Hides the node while the pawn wears any apparel tagged KurinTacticalArmor; a null worn list or
 * no tagged item defers to the base check.
 */
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_HiddenUnder_KurinTacticalArmor : PawnRenderSubWorker
    {
        public override bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms)
        {
            if (parms.pawn.apparel.WornApparel != null)
            {
                foreach (var apparel in parms.pawn.apparel.WornApparel)
                {
                    // The first matching item ends the scan.
                    if (apparel.def.apparel.tags.Contains("KurinTacticalArmor"))
                    {
                        return false;
                    }
                }
            }
            return base.CanDrawNowSub(node, parms);
        }
    }
}
