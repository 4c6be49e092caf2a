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
            // Negative order sorts this gauge ahead of most other gizmos.
            Order = -100f;
        }

        public override float GetWidth(float maxWidth)
        {
            return 140f;
        }

        public override GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms)
        {
            var rect = new Rect(topLeft.x, topLeft.y, GetWidth(maxWidth), 75f);
            var rect2 = rect.ContractedBy(6f);
            Widgets.DrawWindowBackground(rect);
            var rect3 = rect2;
            rect3.height = rect.height / 2f;
            Text.Font = GameFont.Tiny;
            Widgets.Label(rect3, StatDefOf.EnergyShieldEnergyMax.label);
            var rect4 = rect2;
            rect4.yMin = rect2.y + rect2.height / 2f;
            // The bar fill is energy over max, with max floored at 1 so a zero or tiny max cannot
            // divide by zero; e.g. energy 0.6 of max 1.5 fills 40%.
            var fillPercent = Vehicle.Energy / Mathf.Max(1f, kurinExosuitShieldModExtension.energyMax);
            var barTexture = KurinExosuit_ShieldUtility.FullShieldBarTex;
            // Colour is picked from the same ratio but floored at 0.1: under a quarter shows the
            // low colour, a full bar keeps the full colour, anything between shows the safe
            // colour.
            var divider = Vehicle.Energy / Mathf.Max(0.1f, kurinExosuitShieldModExtension.energyMax);
            if (divider < 0.25f)
            {
                barTexture = KurinExosuit_ShieldUtility.LowShieldBarTex;
            }
            else if (divider < 1f)
            {
                barTexture = KurinExosuit_ShieldUtility.SafeShieldBarTex;
            }

            Widgets.FillableBar(rect4, fillPercent, barTexture, KurinExosuit_ShieldUtility.EmptyShieldBarTex,
                false);
            Text.Font = GameFont.Small;
            Text.Anchor = TextAnchor.MiddleCenter;
            // Energy is shown scaled by 100 with no decimals, so 0.6 of 1.5 reads "60 / 150".
            Widgets.Label(rect4, (Vehicle.Energy * 100f).ToString("F0") + " / " + (kurinExosuitShieldModExtension.energyMax * 100f).ToString("F0"));
            // Text anchor and font are shared global state and must be reset, or every later label
            // drawn this frame inherits them.
            Text.Anchor = TextAnchor.UpperLeft;
            TooltipHandler.TipRegion(rect2, StatDefOf.EnergyShieldEnergyMax.description);
            return new GizmoResult(GizmoState.Clear);
        }
    }
}
