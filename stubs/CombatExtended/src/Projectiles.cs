// Stand-in for the CombatExtended framework, not the real thing: its projectiles fly a straight line from origin to
// Destination on ticks; its explosions are the host's; suppression and danger are plain numbers.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace CombatExtended
{
    public class ProjectilePropertiesCE : ProjectileProperties
    {
        public float suppressionFactor = 1f;
        public float dangerFactor = 1f;
    }

    /// <summary>A projectile flying from origin to Destination (map x and z) in startingTicksToImpact ticks; on arrival it
    /// hits the first pawn or building in its cell, else the ground.</summary>
    public abstract class ProjectileCE : ThingWithComps
    {
        public Thing launcher;
        public ThingDef equipmentDef;
        public Vector2 origin, Destination;
        public int ticksToImpact, startingTicksToImpact = 1;
        public bool landed;

        public virtual float DamageAmount => def.projectile.GetDamageAmount(1f);
        public virtual Vector3 ExactPosition =>
            Vector3.Lerp(new Vector3(origin.x, 0f, origin.y), new Vector3(Destination.x, 0f, Destination.y), 1f - ticksToImpact / (float)startingTicksToImpact) + Vector3.up * def.Altitude;
        public virtual Quaternion ExactRotation => Quaternion.LookRotation(new Vector3(Destination.x - origin.x, 0f, Destination.y - origin.y));
        public override Vector3 DrawPos => ExactPosition;
        protected DangerTracker DangerTracker => Map.GetComponent<DangerTracker>();
        public Vector2 Vec2Position() => new Vector2(ExactPosition.x, ExactPosition.z);
        public T TryGetComp<T>() where T : ThingComp => GetComp<T>();

        public override void Tick()
        {
            base.Tick();
            if (landed) return;
            ticksToImpact--;
            var cell = ExactPosition.ToIntVec3();
            if (cell != Position) { Map.thingGrid.Deregister(this); Position = cell; Map.thingGrid.Register(this); }
            // Only the cell reached on the last tick is searched, and the first pawn or building
            // listed there is hit. CombatExtended's own projectile tests for collisions along its
            // path on every tick of flight, so things crossed on the way are never hit here.
            if (ticksToImpact <= 0) Impact(Position.GetThingList(Map).FirstOrDefault(t => t is Pawn || t is Building));
        }

        public virtual void Impact(Thing hitThing)
        {
            landed = true;
            Destroy();
        }

        /// <summary>The host's draw reaches the framework's own (public) DrawAt.</summary>
        public override void Draw() => DrawAt(DrawPos);
        public new virtual void DrawAt(Vector3 drawLoc, bool flip = false) { }

        /// <summary>The pawn's suppression grows by the projectile's suppression factor times the multiplier.</summary>
        public void ApplySuppression(Pawn pawn, float suppressionMultiplier = 1f) =>
            pawn.TryGetComp<CompSuppressable>()?.AddSuppression(((ProjectilePropertiesCE)def.projectile).suppressionFactor * suppressionMultiplier);
    }

    /// <summary>Deals its damage to what it hits.</summary>
    public class BulletCE : ProjectileCE
    {
        public override void Impact(Thing hitThing)
        {
            hitThing?.TakeDamage(new DamageInfo(def.projectile.damageDef, DamageAmount, def.projectile.GetArmorPenetration(1f), -1f, launcher, null, equipmentDef));
            base.Impact(hitThing);
        }
    }

    public class CompProperties_Suppressable : CompProperties
    {
        public CompProperties_Suppressable() { compClass = typeof(CompSuppressable); }
    }

    public class CompSuppressable : ThingComp
    {
        public float CurrentSuppression;
        public void AddSuppression(float amount) => CurrentSuppression += amount;
    }

    public class CompProperties_ExplosiveCE : CompProperties
    {
        public float damageAmountBase = -1f;
        public float explosiveRadius;
        public DamageDef explosiveDamageType;
        public CompProperties_ExplosiveCE() { compClass = typeof(CompExplosiveCE); }
    }

    public class CompExplosiveCE : ThingComp
    {
        /// <summary>The comp's explosion at the position, its radius and damage scaled.</summary>
        public void Explode(Thing instigator, Vector3 pos, Map map, float scaleFactor = 1f, float? direction = null, List<Thing> ignoredThings = null)
        {
            var p = (CompProperties_ExplosiveCE)props;
            GenExplosionCE.DoExplosion(pos.ToIntVec3(), map, p.explosiveRadius * scaleFactor, p.explosiveDamageType, instigator, Mathf.RoundToInt(p.damageAmountBase * scaleFactor), direction: direction, ignoredThings: ignoredThings);
        }
    }

    public static class GenExplosionCE
    {
        /// <summary>The host's explosion with the same values; the height does not change it.</summary>
        public static void DoExplosion(IntVec3 position, Map map, float radius, DamageDef source, Thing instigator, int damAmount = -1, float armorPenetration = -1f, SoundDef explosionSound = null, ThingDef weapon = null, ThingDef projectile = null, Thing intendedTarget = null, ThingDef postExplosionSpawnThingDef = null, float postExplosionSpawnChance = 0f, int postExplosionSpawnThingCount = 1, GasType? postExplosionGasType = null, bool applyDamageToExplosionCellsNeighbors = false, ThingDef preExplosionSpawnThingDef = null, float preExplosionSpawnChance = 0f, int preExplosionSpawnThingCount = 1, float chanceToStartFire = 0f, bool damageFalloff = false, float? direction = null, List<Thing> ignoredThings = null, ThingDef postExplosionSpawnThingDefWater = null, float screenShakeFactor = 1f, float height = 0f) =>
            GenExplosion.DoExplosion(position, map, radius, source, instigator, damAmount, armorPenetration, explosionSound, weapon, projectile, intendedTarget, postExplosionSpawnThingDef, postExplosionSpawnChance, postExplosionSpawnThingCount, postExplosionGasType, applyDamageToExplosionCellsNeighbors, preExplosionSpawnThingDef, preExplosionSpawnChance, preExplosionSpawnThingCount, chanceToStartFire, damageFalloff, direction, ignoredThings, postExplosionSpawnThingDefWater: postExplosionSpawnThingDefWater, screenShakeFactor: screenShakeFactor);
    }

    public static class AmmoUtility
    {
        public static float GetExplosionArmorPenetration(ProjectileProperties props) => props.GetArmorPenetration(1f);
    }

    /// <summary>The danger reported on each cell of the map.</summary>
    public class DangerTracker : MapComponent
    {
        public readonly Dictionary<IntVec3, float> dangerAt = new Dictionary<IntVec3, float>();
        public DangerTracker(Map map) : base(map) { }
        public void Notify_DangerRadiusAt(IntVec3 pos, float radius, float dangerAmount, bool reduceOverTime = false)
        {
            foreach (var c in GenRadial.RadialCellsAround(pos, radius, true))
                dangerAt[c] = Mathf.Max(dangerAt.TryGetValue(c, out var d) ? d : 0f, dangerAmount);
        }
    }
}

namespace CombatExtended.Utilities
{
    public static class GenClosestUtility
    {
        public static IEnumerable<Pawn> PawnsInRange(this IntVec3 cell, Map map, float range) =>
            map.mapPawns.AllPawnsSpawned.Where(p => p.Position.DistanceTo(cell) <= range).ToList();
    }
}
