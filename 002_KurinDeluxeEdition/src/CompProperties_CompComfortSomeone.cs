/*
 * Properties for the comfort ability effect; the constructor binds them to CompComfortSomeone.
 */
using RimWorld;

namespace KurinDeluxeEdition;

public class CompProperties_CompComfortSomeone : CompProperties_AbilityEffect
{
    public CompProperties_CompComfortSomeone()
    {
        compClass = typeof(CompComfortSomeone);
    }
}
