/*
 * Draws a fixed 140 by 75 gizmo that shows the exosuit's shield energy as a labelled bar with a
 * numeric readout and a tooltip. Current energy comes from the vehicle and the maximum from the
 * vehicle def's shield extension, so the Vehicle field must be set before the gizmo is drawn.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit
{
    public class Gizmo_KurinExosuitShield : Gizmo
    {
        public VehiclePawn_KurinExosuit Vehicle;
        private DefModExtension_KurinExosuitShield kurinExosuitShieldModExtension => Vehicle.def.GetModExtension<DefModExtension_KurinExosuitShield>();

        public Gizmo_KurinExosuitShield()
        {
            // A lower order sorts this gizmo ahead of gizmos with higher order values.
            Order = -100f;
        }

        public override float GetWidth(float maxWidth)
        {
            return 140f;
        }

        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms)
        {
            var rect = new Rect(topLeft.x, topLeft.y, GetWidth(maxWidth), 75f);
            var innerRect = rect.ContractedBy(6f);
            Widgets.DrawWindowBackground(rect);
            var labelRect = innerRect;
            labelRect.height = rect.height / 2f;
            Text.Font = GameFont.Tiny;
            Widgets.Label(labelRect, StatDefOf.EnergyShieldEnergyMax.label);
            var barRect = innerRect;
            barRect.yMin = innerRect.y + innerRect.height / 2f;
            // The bar fill divides by at least 1, while the colour ratio divides by at least 0.1.
            // For energyMax 0.8 and energy 0.4, the bar is 40% full but the ratio is 0.5, which
            // picks the safe texture.
            var fillPercent = Vehicle.Energy / Mathf.Max(1f, kurinExosuitShieldModExtension.energyMax);
            var barTexture = KurinExosuit_ShieldUtility.FullShieldBarTex;
            var colourRatio = Vehicle.Energy / Mathf.Max(0.1f, kurinExosuitShieldModExtension.energyMax);
            // Below 0.25 uses the low texture and below 1 the safe one; a full shield keeps the
            // full texture.
            if (colourRatio < 0.25f)
            {
                barTexture = KurinExosuit_ShieldUtility.LowShieldBarTex;
            }
            else if (colourRatio < 1f)
            {
                barTexture = KurinExosuit_ShieldUtility.SafeShieldBarTex;
            }

            Widgets.FillableBar(barRect, fillPercent, barTexture, KurinExosuit_ShieldUtility.EmptyShieldBarTex,
                false);
            Text.Font = GameFont.Small;
            Text.Anchor = TextAnchor.MiddleCenter;
            // Values are shown scaled by 100 and rounded, so 0.4 of 0.8 reads 40 / 80.
            Widgets.Label(barRect, (Vehicle.Energy * 100f).ToString("F0") + " / " + (kurinExosuitShieldModExtension.energyMax * 100f).ToString("F0"));
            // Font and anchor are global text state, so they are restored here for any GUI drawn
            // afterwards.
            Text.Anchor = TextAnchor.UpperLeft;
            TooltipHandler.TipRegion(innerRect, StatDefOf.EnergyShieldEnergyMax.description);
            return new GizmoResult(GizmoState.Clear);
        }
    }
}
