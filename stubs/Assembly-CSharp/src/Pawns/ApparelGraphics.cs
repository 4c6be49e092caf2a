// Stand-in for the host game (RimWorld/Verse), not the real thing: apparel categories and layers, body types, styles
// and the worn graphic of a piece of apparel.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public partial class ThingDef
    {
        public List<ThingCategoryDef> thingCategories = new List<ThingCategoryDef>();
        public bool IsWithinCategory(ThingCategoryDef category) => thingCategories.Any(c => c.IsOrIsWithin(category));
        public ThingCategoryDef FirstThingCategory => thingCategories.FirstOrDefault();
    }

    public partial class ThingCategoryDef
    {
        public ThingCategoryDef parent;
        public bool IsOrIsWithin(ThingCategoryDef other) => this == other || (parent != null && parent.IsOrIsWithin(other));
    }

    public partial class Thing
    {
        public RimWorld.ThingStyleDef StyleDef;
    }

    public static class BaseContent
    {
        public const string PlaceholderImagePath = "PlaceholderImage";
    }
}

namespace RimWorld
{
    using Verse;

    public partial class ThingStyleDef : Def
    {
        public string wornGraphicPath;
    }

    public static class ThingStyleHelper
    {
        public static ThingStyleDef GetStyleDef(this Thing thing) => thing.StyleDef;
    }

    [DefOf]
    public static partial class ThingCategoryDefOf
    {
        public static ThingCategoryDef ArmorHeadgear;
    }

    [DefOf]
    public static class ApparelLayerDefOf
    {
        public static ApparelLayerDef Overhead;
        public static ApparelLayerDef Belt;
    }

    [DefOf]
    public static class BodyTypeDefOf
    {
        public static BodyTypeDef Male;
        public static BodyTypeDef Female;
        public static BodyTypeDef Hulk;
    }

    public struct ApparelGraphicRecord
    {
        public Graphic graphic;
        public Apparel sourceApparel;
        public ApparelGraphicRecord(Graphic graphic, Apparel sourceApparel) { this.graphic = graphic; this.sourceApparel = sourceApparel; }
    }

    public static class ApparelGraphicRecordGetter
    {
        /// <summary>The worn graphic: the worn path with the body type's suffix (none for overhead and belt apparel), in the apparel's shader and colours.</summary>
        public static bool TryGetGraphicApparel(Apparel apparel, BodyTypeDef bodyType, out ApparelGraphicRecord rec)
        {
            var path = apparel.StyleDef?.wornGraphicPath ?? apparel.def.apparel.wornGraphicPath;
            if (path.NullOrEmpty())
            {
                rec = new ApparelGraphicRecord(null, null);
                return false;
            }
            // Unlike RimWorld, this stub still adds the body type suffix when the worn path is the
            // placeholder image path.
            if (apparel.def.apparel.LastLayer != ApparelLayerDefOf.Overhead && apparel.def.apparel.LastLayer != ApparelLayerDefOf.Belt) path += "_" + bodyType.defName;
            var graphic = GraphicDatabase.Get<Graphic_Multi>(path, apparel.def.graphicData?.shaderType?.Shader ?? ShaderDatabase.Cutout,
                apparel.def.graphicData?.drawSize ?? Vector2.one, apparel.DrawColor, apparel.DrawColorTwo);
            rec = new ApparelGraphicRecord(graphic, apparel);
            return true;
        }
    }
}
