/*
 * Turns a projectile's landing into a pawn. SpawnStuff generates things from the extension's thing
 * set maker and picks a pawn from them. It optionally moves that pawn to the player faction and
 * gives it the extension's hediff at severity 1, then places it near the impact cell. Impact
 * spawns first, then marks the projectile landed and calls BulletCE's Impact.
 */
using CombatExtended;
using KurinDeluxeEdition.KurinArmory.SpawnerProjectile;
using RimWorld;
using Verse;

namespace KurinDeluxeEditionCE.KurinArmory.SpawnerProjectile
{
    public class Bullet_KurinSpawnerProjectile : BulletCE
    {
		private DefModExtension_KurinSpawnerProjectile kurinSpawnerProjectileModExtension => def.GetModExtension<DefModExtension_KurinSpawnerProjectile>();

		public override void Impact(Thing hitThing)
		{
			this.SpawnStuff();
			landed = true;
			base.Impact(hitThing);
		}

		public void SpawnStuff()
		{   if(kurinSpawnerProjectileModExtension.thingSetMakerDefToSpawn != null)
            {
				Pawn spawnedPawn = ThingUtility.FindPawn(kurinSpawnerProjectileModExtension.thingSetMakerDefToSpawn.root.Generate());
				if (kurinSpawnerProjectileModExtension.setPlayerFaction)
                {
					Faction faction = Find.FactionManager.OfPlayer;
					spawnedPawn.SetFaction(faction);
				}
				if(kurinSpawnerProjectileModExtension.hediffDefToAdd != null)
                {
					Hediff hediff = HediffMaker.MakeHediff(kurinSpawnerProjectileModExtension.hediffDefToAdd, spawnedPawn);
					hediff.Severity = 1;
					spawnedPawn.health.AddHediff(hediff);
				}
				GenPlace.TryPlaceThing(spawnedPawn, this.Position, Map, ThingPlaceMode.Near);

			}
		}
	}
}
