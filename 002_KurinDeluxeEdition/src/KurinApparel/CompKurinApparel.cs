using Verse;

namespace KurinDeluxeEdition.KurinApparel
{
    /// <summary>
    /// Apparel look: a chosen texture path (empty for none), and the props' random worn textures
    /// and shader.
    /// </summary>
    public class CompKurinApparel : ThingComp
    {
        public string path = string.Empty;

        public CompProperties_CompKurinApparel GetProps() => (CompProperties_CompKurinApparel)props;
    }
}
