/*
 * Def extension giving an optional shader for the teen apparel graphic replacement.
 */
using Verse;

namespace KurinDeluxeEdition.KurinApparel
{
    public class DefModExtension_KurinInator : DefModExtension
    {
        public ShaderTypeDef shaderType;
    }
}
