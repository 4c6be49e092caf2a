/*
 * Per-pawnkind overrides: non-null wool and leather defs replace shearing and butchering defaults;
 * two colours default to white.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.Lilin
{
    public class DefModExtension_LilinPawnkind : DefModExtension
    {
        public ThingDef mainWoolDef;
        public ThingDef secondaryWoolDef;
        public ThingDef butcherLeatherDef;

        public Color color = Color.white;
        public Color colorTwo = Color.white;
    }
}
