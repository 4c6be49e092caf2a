/*
 * A render node worker that applies the draw data of an animated node's current line on top of the
 * base worker's values: graphic, offset, pivot, layer, rotation and scale. Each override uses the
 * base result unchanged when the node is not a PawnRenderNode_Animated or its current line has no
 * drawData. The animation state lives on the node, and this worker only reads it.
 */
using RimWorld;
using Verse;
using UnityEngine;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderNodeWorker_Animated : PawnRenderNodeWorker
    {
        protected override Graphic GetGraphic(PawnRenderNode node, PawnDrawParms parms)
        {
            // The animated node supplies its own graphic, which replaces the base lookup.
            if (node is PawnRenderNode_Animated animatedNode)
            {
                return animatedNode.Graphic;
            }
            return base.GetGraphic(node, parms);
        }

        public override Vector3 OffsetFor(PawnRenderNode node, PawnDrawParms parms, out Vector3 pivot)
        {
            Vector3 offset = base.OffsetFor(node, parms, out pivot);
            if (node is PawnRenderNode_Animated animatedNode && animatedNode.CurrentLine.drawData != null)
            {
                Vector3 lineOffset = animatedNode.CurrentLine.drawData.OffsetForRot(parms.facing);
                // With body-size scaling, the line's offset is multiplied by the mean of the body
                // type's graphic scale. For example, (1.2, 1.0) gives 1.1.
                if (node.Props.drawData != null && node.Props.drawData.scaleOffsetByBodySize && parms.pawn.story != null)
                {
                    Vector2 size = parms.pawn.story.bodyType.bodyGraphicScale;
                    float bodySize = (size.x + size.y) / 2;
                    lineOffset *= bodySize;
                }
                offset += lineOffset;
            }
            return offset;
        }

        protected override Vector3 PivotFor(PawnRenderNode node, PawnDrawParms parms)
        {
            Vector3 pivot = base.PivotFor(node, parms);
            if (node is PawnRenderNode_Animated animatedNode && animatedNode.CurrentLine.drawData != null)
            {
                // Only the line pivot's distance from the center moves the pivot, so a centered
                // line pivot leaves the base pivot as it is.
                pivot -= (animatedNode.CurrentLine.drawData.PivotForRot(parms.facing) - DrawData.PivotCenter).ToVector3();
            }
            return pivot;
        }

        public override float LayerFor(PawnRenderNode node, PawnDrawParms parms)
        {
            if (node is PawnRenderNode_Animated animatedNode && animatedNode.CurrentLine.drawData != null)
            {
                // A value of -1000 is returned when the line has no layer for this facing. The
                // check against -99 sends that case to the base layer.
                float layer = animatedNode.CurrentLine.drawData.LayerForRot(parms.facing, -1000) + node.debugLayerOffset;
                if (layer > -99) return layer;
            }
            return base.LayerFor(node, parms); ;
        }

        public override Quaternion RotationFor(PawnRenderNode node, PawnDrawParms parms)
        {
            Quaternion quaternion = base.RotationFor(node, parms);
            if (node is PawnRenderNode_Animated animatedNode)
            {
                if (animatedNode.CurrentLine.drawData is DrawData drawData)
                {
                    // The line's angle for this facing is applied around the up axis, after the
                    // base rotation.
                    quaternion *= Quaternion.AngleAxis(drawData.RotationOffsetForRot(parms.facing), Vector3.up);
                }
            }
            return quaternion;
        }

        public override Vector3 ScaleFor(PawnRenderNode node, PawnDrawParms parms)
        {
            Vector3 mainScale = base.ScaleFor(node, parms);
            if (node is PawnRenderNode_Animated animatedNode)
            {
                if (animatedNode.CurrentLine.drawData is DrawData drawData)
                {
                    // The base scale is multiplied by the line's scale for this pawn.
                    mainScale *= drawData.ScaleFor(parms.pawn);
                }
            }
            return mainScale;
        }
    }
}
