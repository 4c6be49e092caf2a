/*
 * Same check as the armor sub-worker but for the KurinTacticalArmorHelmet tag, so a node can hide
 * under the helmet independently of the body armor.
 */
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_HiddenUnder_KurinTacticalArmorHelmet : PawnRenderSubWorker
    {
        public override bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms)
        {
            if (parms.pawn.apparel.WornApparel != null)
            {
                foreach (var apparel in parms.pawn.apparel.WornApparel)
                {
                    if (apparel.def.apparel.tags.Contains("KurinTacticalArmorHelmet"))
                    {
                        return false;
                    }
                }
            }
            return base.CanDrawNowSub(node, parms);
        }
    }
}
