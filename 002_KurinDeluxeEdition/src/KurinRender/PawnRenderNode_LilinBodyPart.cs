/*
 * Draws a body part whose texture is tinted with two colours taken from the pawn kind's
 * DefModExtension_LilinPawnkind. GraphicsFor yields one Graphic_Multi built by
 * LilinColorGraphicFor, whose first and second colours come from LilinColorFor and
 * LilinColorTwoFor. Both colours start at white and take the extension's value when present. They
 * are then scaled by the node's post factor and turned to the rotten colour while the pawn is
 * drawn rotting.
 */
using System.Collections.Generic;
using KurinDeluxeEdition.Lilin;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderNode_LilinBodyPart : PawnRenderNode
    {
        public Pawn actor;

        public PawnRenderNode_LilinBodyPart(Pawn pawn, PawnRenderNodeProperties props, PawnRenderTree tree) : base(pawn, props, tree)
        {
            this.actor = pawn;
        }
        /// <summary>
        /// Returns null for an empty path or when no shader is found; otherwise the graphic comes
        /// from the graphic database, keyed by path, shader, unit size and both colours.
        /// </summary>
        public Graphic LilinColorGraphicFor(Pawn pawn, string text)
        {
            if (text.NullOrEmpty())
            {
                return null;
            }

            Shader shader = this.ShaderFor(pawn);
            if (shader == null)
            {
                return null;
            }

            return GraphicDatabase.Get<Graphic_Multi>(text, shader, Vector2.one, LilinColorFor(pawn), LilinColorTwoFor(pawn));

        }

        public Color LilinColorFor(Pawn pawn)
        {
            Color color = Color.white;

            // Pawn kinds without the extension keep white.
            DefModExtension_LilinPawnkind extension = pawn.kindDef.GetModExtension<DefModExtension_LilinPawnkind>();
            if (extension != null)
            {
                color = extension.color;
            }

            color *= props.colorRGBPostFactor;

            // Rotting is checked after scaling, so the rotten colour is derived from the scaled
            // colour.
            if (props.useRottenColor && pawn.Drawer.renderer.CurRotDrawMode == RotDrawMode.Rotting)
            {
                color = PawnRenderUtility.GetRottenColor(color);
            }

            return color;
        }

        public Color LilinColorTwoFor(Pawn pawn)
        {
            Color color = Color.white;

            DefModExtension_LilinPawnkind extension = pawn.kindDef.GetModExtension<DefModExtension_LilinPawnkind>();
            if (extension != null)
            {
                color = extension.colorTwo;
            }

            color *= props.colorRGBPostFactor;

            if (props.useRottenColor && pawn.Drawer.renderer.CurRotDrawMode == RotDrawMode.Rotting)
            {
                color = PawnRenderUtility.GetRottenColor(color);
            }

            return color;
        }

        protected override IEnumerable<Graphic> GraphicsFor(Pawn pawn)
        {
            // Yields nothing when the node has no graphic for this pawn; otherwise exactly one
            // graphic is yielded, which may be null when LilinColorGraphicFor returns null.
            if (!this.HasGraphic(pawn))
                yield break;
            Graphic graphic = LilinColorGraphicFor(pawn, TexPathFor(pawn));
            yield return graphic;
        }
    }
}
