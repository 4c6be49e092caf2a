/*
 * Scales the node by the current life stage's body size factor and shrinks the node's authored
 * draw offset to match.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_TransformScale_Lilin : PawnRenderSubWorker
    {
        public override void TransformScale(PawnRenderNode node, PawnDrawParms parms, ref Vector3 scale)
        {
            base.TransformScale(node, parms, ref scale);
            float bodyGraphicScale = parms.pawn.ageTracker.CurLifeStageRace.def.bodySizeFactor;
            scale *= bodyGraphicScale;
        }

        public override void TransformOffset(PawnRenderNode node, PawnDrawParms parms, ref Vector3 offset, ref Vector3 pivot)
        {
            base.TransformOffset(node, parms, ref offset, ref pivot);
            Vector3 drawOffset = node.Props.drawData.OffsetForRot(parms.facing);
            float bodyGraphicScale = parms.pawn.ageTracker.CurLifeStageRace.def.bodySizeFactor;
            // The offset is reduced by the authored offset times (1 − factor): with a factor of
            // 0.5 and an authored z offset of 0.4, 0.2 is subtracted, while a factor of 1 leaves
            // it unchanged.
            drawOffset -= drawOffset * bodyGraphicScale;
            offset -= drawOffset;
        }
    }
}
