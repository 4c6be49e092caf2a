/*
 * Comp properties whose constructor sets compClass, so defs using them get a CompKurin component.
 */
using Verse;

namespace KurinDeluxeEdition
{
    public class CompProperties_CompKurin : CompProperties
    {
        public CompProperties_CompKurin() => compClass = typeof(CompKurin);
    }
}
