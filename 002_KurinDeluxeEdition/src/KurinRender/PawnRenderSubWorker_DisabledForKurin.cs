/*
 * Hides the node for any pawn whose race def name is Kurin and otherwise leaves the decision to
 * the base sub-worker.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_DisabledForKurin : PawnRenderSubWorker
    {
        public override bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms)
        {
            if (parms.pawn.def.defName == "Kurin")
            {
                return false;
            }
            return base.CanDrawNowSub(node, parms);
        }
    }
}
