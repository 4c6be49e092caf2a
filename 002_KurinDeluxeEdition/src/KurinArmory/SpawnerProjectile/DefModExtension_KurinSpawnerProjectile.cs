/*
 * Configures the spawner bullet from XML; generated pawns join the player unless setPlayerFaction
 * is false.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinArmory.SpawnerProjectile
{
    public class DefModExtension_KurinSpawnerProjectile : DefModExtension
    {
		public ThingSetMakerDef thingSetMakerDefToSpawn;
		public HediffDef hediffDefToAdd;
		public bool setPlayerFaction = true;
	}
}
