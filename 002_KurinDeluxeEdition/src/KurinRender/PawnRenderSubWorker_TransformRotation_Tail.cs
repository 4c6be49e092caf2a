/*
 * Turns the node about the up axis by the facing angle, for example 90 degrees when facing east,
 * without calling the base rotation.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_TransformRotation_Tail : PawnRenderSubWorker
    {
        public override void TransformRotation(PawnRenderNode node, PawnDrawParms parms, ref Quaternion rotation)
        {
            rotation *= Quaternion.AngleAxis(parms.facing.AsAngle, Vector3.up);
        }
    }
}
