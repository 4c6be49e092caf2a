/*
 * Mirror of the ear A handler: hides the node when CompKurin has earTypeA set, so a pawn with the
 * comp shows at most one of the two ear nodes, while a pawn without it may show both.
 */
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_EarBHandler : PawnRenderSubWorker
    {
        public override bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms)
        {
            var comp = parms.pawn.TryGetComp<CompKurin>();
            if(comp is not null && comp.earTypeA)
            {
                return false;
            }
            return base.CanDrawNowSub(node, parms);
        }
    }
}
