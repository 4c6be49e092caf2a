/*
 * The constructor sets compClass to CompSetPlayerFactionOnSpawn, so defs using these properties
 * create that component.
 */
using Verse;

namespace KurinDeluxeEdition
{
    public class CompProperties_CompSetPlayerFactionOnSpawn : CompProperties
    {
        public CompProperties_CompSetPlayerFactionOnSpawn() => compClass = typeof(CompSetPlayerFactionOnSpawn);
    }
}
