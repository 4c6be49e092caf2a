/*
 * Bullet whose unshielded impact generates a set from the extension's thing set maker and takes a
 * pawn from it. It can make that pawn the player's and can add a hediff at severity 1. It places
 * the pawn near the impact cell before the normal bullet impact runs.
 */
using RimWorld;
using Verse;
using UnityEngine;
using Verse.Sound;
using HarmonyLib;

namespace KurinDeluxeEdition.KurinArmory.SpawnerProjectile
{
    public class Bullet_KurinSpawnerProjectile : Bullet
    {
		//extensions
		private DefModExtension_KurinSpawnerProjectile kurinSpawnerProjectileModExtension
		{
			get
			{
				return def.GetModExtension<DefModExtension_KurinSpawnerProjectile>();
			}
		}
		//override
		protected override void Impact(Thing hitThing, bool blockedByShield)
		{
			if (blockedByShield == false)
			{
				SpawnStuff();
				//prevents double spawning
				landed = true;
			}
			base.Impact(hitThing, blockedByShield);
		}

		//working
		public void SpawnStuff()
		{
			if (kurinSpawnerProjectileModExtension.thingSetMakerDefToSpawn != null)
			{
				// Only the pawn found in the generated set is placed; other generated things are
				// never spawned.
				Pawn pawn = kurinSpawnerProjectileModExtension.thingSetMakerDefToSpawn.root.Generate().FindPawn();
				if (kurinSpawnerProjectileModExtension.setPlayerFaction)
				{
					Faction playerFaction = Find.FactionManager.OfPlayer;
					pawn.SetFaction(playerFaction);
				}
				if (kurinSpawnerProjectileModExtension.hediffDefToAdd != null)
				{
					Hediff hediff = HediffMaker.MakeHediff(kurinSpawnerProjectileModExtension.hediffDefToAdd, pawn);
					hediff.Severity = 1f;
					pawn.health.AddHediff(hediff, null, null);
				}
				// Near mode lets placement fall back to a nearby free cell when the impact cell is
				// occupied.
				GenPlace.TryPlaceThing(pawn, this.Position, Map, ThingPlaceMode.Near);
			}
		}
	}
}
