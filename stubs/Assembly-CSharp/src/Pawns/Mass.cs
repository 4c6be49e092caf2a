// Stand-in for the host game (RimWorld), not the real thing: a pawn's mass capacity, and item quality.
using System.Text;
using Verse;

namespace Verse
{
    public partial class Thing
    {
        public string LabelCapNoCount => LabelNoCount.CapitalizeFirst();
    }
}

namespace RimWorld
{
    public static class MassUtility
    {
        public const float CapacityPerBodySize = 35f;

        /// <summary>What the pawn can carry: its body size times the capacity per body size; the explanation gets that line.</summary>
        public static float Capacity(Pawn p, StringBuilder explanation = null)
        {
            var capacity = p.BodySize * CapacityPerBodySize;
            explanation?.AppendLine($"{p.LabelShortCap}: {capacity}");
            return capacity;
        }
    }

    public partial class CompProperties_Quality : CompProperties
    {
        public CompProperties_Quality() { compClass = typeof(CompQuality); }
    }

    public partial class CompQuality : ThingComp
    {
        public QualityCategory Quality = QualityCategory.Normal;
    }

    public static class QualityUtility
    {
        public static bool TryGetQuality(this Thing t, out QualityCategory qc)
        {
            var comp = t.TryGetComp<CompQuality>();
            qc = comp?.Quality ?? QualityCategory.Normal;
            return comp != null;
        }

        public static string GetLabel(this QualityCategory cat) => cat.ToString().ToLowerInvariant();
    }
}
