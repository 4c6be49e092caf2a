/*
 * Hides the node only for pawns with a CompKurin whose earTypeA is false; pawns without the comp
 * fall through to the base check.
 */
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_EarAHandler : PawnRenderSubWorker
    {
        public override bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms)
        {
            var comp = parms.pawn.TryGetComp<CompKurin>();
            if (comp is not null && !comp.earTypeA)
            {
                return false;
            }
            return base.CanDrawNowSub(node, parms);
        }
    }
}
