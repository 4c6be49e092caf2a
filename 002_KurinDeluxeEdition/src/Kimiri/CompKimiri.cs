using Verse;

namespace KurinDeluxeEdition.Kimiri
{
    /// <summary>
    /// Marks a Kimiri; its props say how much energy food gives.
    /// </summary>
    public class CompKimiri : ThingComp
    {
        public CompProperties_CompKimiri Props => (CompProperties_CompKimiri)props;
    }
}
