using Verse;

namespace KurinDeluxeEdition.Party;

/// <summary>
/// Marks the party ball: a party held at a target with this comp plays the party sound.
/// </summary>
public class CompKurinLightball : ThingComp
{
}
