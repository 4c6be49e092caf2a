using Verse;

namespace KurinDeluxeEdition.KurinApparel
{
    /// <summary>
    /// Mass capacity that a worn item of this def adds to its wearer.
    /// </summary>
    public class DefModExtension_MassCapBooster : DefModExtension
    {
        public float MassCapBoost;
    }
}
