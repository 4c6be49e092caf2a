/*
 * Scales the node by the mean of the body type's two graphic scale components, so a scale of (1.2,
 * 1.0) multiplies the result by 1.1.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_TransformScale : PawnRenderSubWorker
    {
        public override void TransformScale(PawnRenderNode node, PawnDrawParms parms, ref Vector3 scale)
        {
            base.TransformScale(node, parms, ref scale);
            Vector2 value = parms.pawn.story.bodyType.bodyGraphicScale;
            scale *= (value.x + value.y) / 2f;
        }
    }
}
