/*
 * XML props of the apparel comp: randomTextureWhenWorn starts empty, not null, and the constructor
 * binds the comp class.
 */
using System.Collections.Generic;
using Verse;

namespace KurinDeluxeEdition.KurinApparel
{
    public class CompProperties_CompKurinApparel : CompProperties
    {
        public List<string> randomTextureWhenWorn = new List<string>();
        public ShaderTypeDef shaderType;

        public CompProperties_CompKurinApparel() => compClass = typeof(CompKurinApparel);
    }
}
