using RimWorld;
using Verse;

namespace KurinDeluxeEdition.Kimiri
{
    /// <summary>
    /// A Kimiri's energy. Eating raises it (see HarmonyPatches_KurinBulkPatches.Kimiri_FinalizeIngest).
    /// </summary>
    public class Need_KimiriEnergy : Need
    {
        public Need_KimiriEnergy(Pawn pawn) : base(pawn) { }
    }
}
