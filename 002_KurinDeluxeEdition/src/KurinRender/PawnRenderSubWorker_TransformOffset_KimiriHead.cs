/*
 * Shifts the node for male pawns in the HumanlikeTeenager life stage by subtracting the renderer's
 * base head offset, adjusted for facing; other pawns get only the base offset.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_TransformOffset_KimiriHead : PawnRenderSubWorker
    {
        public override void TransformOffset(PawnRenderNode node, PawnDrawParms parms, ref Vector3 offset, ref Vector3 pivot)
        {
            base.TransformOffset(node, parms, ref offset, ref pivot);
            if (parms.pawn.gender == Gender.Male && parms.pawn.ageTracker.CurLifeStage.defName == "HumanlikeTeenager")
            {
                // Facing east, the subtracted vector is the base head offset plus (0.05, 0,
                // -0.191), so the node moves 0.05 in negative x and 0.191 in positive z; facing
                // west the x shift is reversed, and north or south have none.
                Vector3 headOffset = parms.pawn.Drawer.renderer.BaseHeadOffsetAt(parms.facing) + new Vector3(0f, 0f, -0.191f);
                if (parms.facing == Rot4.East)
                {
                    headOffset.x += 0.05f;
                }
                else if (parms.facing == Rot4.West)
                {
                    headOffset.x -= 0.05f;
                }
                offset -= headOffset;
            }
        }
    }
}
