/*
 * Def references bound by RimWorld's DefOf loading. After defs load, each static field gets the
 * def whose defName equals the field name, and a missing def is logged as an error. Until then
 * every field is null.
 */
using RimWorld;
using Vehicles;
using Verse;

namespace KurinDeluxeEditionVehicles
{
    [DefOf]
    public static class KurinVehicleDefOf
    {
        public static ThingDef Kurin_Vehicle_Dominant;
        public static JobDef LoadKurinDominant;
        public static JobDef KurinVehicleDeployment;
        public static RetextureDef Kurin_Retexture_DominantDeployed;
        public static WorldObjectDef DictatorMissile_WorldObject;
        public static EffecterDef Damage_HitMechanoid;
        public static EffecterDef Damage_HitInsect;
        public static EffecterDef Damage_HitFlesh;
        public static TerrainAffordanceDef Diggable;
        public static ResearchProjectDef Stonecutting;
        public static HediffDef Kurin_Titanlink;
        public static DamageDef Kurin_Damage_Blast;
        public static DamageDef Kurin_Damage_Huge_Blast;

        static KurinVehicleDefOf()
        {
            // Warns when the class is used before the defs are bound.
            DefOfHelper.EnsureInitializedInCtor(typeof(KurinVehicleDefOf));
        }
    }
}
