/*
 * Assigns the player faction to its parent thing on every spawn, including respawns after loading
 * a save.
 */
using Verse;
using RimWorld;

namespace KurinDeluxeEdition;

public class CompSetPlayerFactionOnSpawn : ThingComp
{
    public CompProperties_CompSetPlayerFactionOnSpawn Props => props as CompProperties_CompSetPlayerFactionOnSpawn;

    public override void PostSpawnSetup(bool respawningAfterLoad)
    {
        if (parent != null)
        {
            parent.SetFaction(Faction.OfPlayer);
        }
    }
}
