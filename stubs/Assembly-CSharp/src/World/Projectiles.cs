// Stand-in for the host game (Verse/RimWorld), not the real thing: projectiles fly a straight line a step each tick
// and hit what stands at the target cell; sight lines are plain cell lines. Also the DefOf fields the armory names.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{

    public partial class ThingDef
    {
        public ProjectileProperties projectile;
        public AltitudeLayer altitudeLayer = AltitudeLayer.Item;
        public float fillPercent;
        public bool mineable;
        public float Altitude => (float)altitudeLayer;
        public Material DrawMatSingle => graphicData?.Graphic.MatSingle;
        public Thing GetConcreteExample(ThingDef stuff = null) => ThingMaker.MakeThing(this, stuff);
    }

    public partial class DamageDef
    {
        public float expolosionPropagationSpeed = 1f;
    }

    public static partial class GenThing
    {
        public static Vector3 TrueCenter(this Thing t) => t.OccupiedRect().CenterVector3 + Vector3.up * t.def.Altitude;
    }

    public partial class ProjectileProperties
    {
        /// <summary>Cells flown per tick.</summary>
        public float speed = 1f;
        public DamageDef damageDef;
        public int damageAmountBase = -1;
        public float armorPenetrationBase = -1f;
        public float explosionRadius, explosionChanceToStartFire, postExplosionSpawnChance, preExplosionSpawnChance, arcHeightFactor;
        public float screenShakeFactor = 1f;
        public int explosionEffectLifetimeTicks;
        public int postExplosionSpawnThingCount = 1, preExplosionSpawnThingCount = 1;
        public EffecterDef explosionEffect, landedEffecter;
        public SoundDef soundExplode;
        public ThingDef postExplosionSpawnThingDef, postExplosionSpawnThingDefWater, preExplosionSpawnThingDef, filth;
        public GasType? postExplosionGasType;
        public bool applyDamageToExplosionCellsNeighbors, explosionDamageFalloff, useGraphicClass;
        public bool doExplosionVFX = true;
        public int GetDamageAmount(float weaponDamageMultiplier) => Mathf.RoundToInt((damageAmountBase >= 0 ? damageAmountBase : damageDef.defaultDamage) * weaponDamageMultiplier);
        public float GetArmorPenetration(float weaponDamageMultiplier) => (armorPenetrationBase >= 0f ? armorPenetrationBase : damageDef.defaultArmorPenetration) * weaponDamageMultiplier;
    }

    [Flags]
    public enum ProjectileHitFlags { None = 0, IntendedTarget = 1, NonTargetPawns = 2, NonTargetWorld = 4, All = -1 }

    /// <summary>A projectile launched from its cell: each tick it moves along the line to its target and, on arrival,
    /// hits the target if it stands there, else the first pawn or building in the cell, else the ground.</summary>
    public abstract class Projectile : ThingWithComps
    {
        protected Vector3 origin, destination;
        public LocalTargetInfo usedTarget, intendedTarget;
        protected Thing launcher;
        protected ThingDef equipmentDef;
        protected ProjectileHitFlags desiredHitFlags = ProjectileHitFlags.All;
        public float weaponDamageMultiplier = 1f;
        protected bool landed;
        protected int ticksToImpact;

        public ProjectileHitFlags HitFlags => desiredHitFlags;
        public int StartingTicksToImpact => Mathf.Max(1, Mathf.CeilToInt((destination - origin).Yto0().magnitude / def.projectile.speed));
        protected float DistanceCoveredFraction => Mathf.Clamp01(1f - ticksToImpact / (float)StartingTicksToImpact);
        protected float DistanceCoveredFractionArc => DistanceCoveredFraction;
        public virtual Vector3 ExactPosition => origin.Yto0() + (destination - origin).Yto0() * DistanceCoveredFraction + Vector3.up * def.Altitude;
        public virtual Quaternion ExactRotation => Quaternion.LookRotation((destination - origin).Yto0());
        public override Vector3 DrawPos => ExactPosition;
        public virtual int DamageAmount => def.projectile.GetDamageAmount(weaponDamageMultiplier);
        public virtual float ArmorPenetration => def.projectile.GetArmorPenetration(weaponDamageMultiplier);
        public virtual Material DrawMat => Graphic.MatSingle;

        public virtual void Launch(Thing launcher, LocalTargetInfo usedTarget, LocalTargetInfo intendedTarget, ProjectileHitFlags hitFlags, bool preventFriendlyFire = false, Thing equipment = null)
        {
            this.launcher = launcher;
            this.usedTarget = usedTarget;
            this.intendedTarget = intendedTarget;
            desiredHitFlags = hitFlags;
            equipmentDef = equipment?.def;
            // The game's Launch takes an origin vector as an argument, but here the flight starts
            // from the projectile's own cell centre, so it must already be spawned at the launch
            // cell.
            origin = Position.ToVector3Shifted();
            destination = usedTarget.Cell.ToVector3Shifted();
            ticksToImpact = StartingTicksToImpact;
        }

        /// <summary>
        /// Unlike the game's projectiles, this one never checks the cells it crosses for pawns or
        /// shields that could intercept it. desiredHitFlags are never consulted when the hit is
        /// chosen.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (landed) return;
            ticksToImpact--;
            var cell = ExactPosition.ToIntVec3();
            if (!cell.InBounds(Map)) { Destroy(); return; }
            if (cell != Position) { Map.thingGrid.Deregister(this); Position = cell; Map.thingGrid.Register(this); }
            if (ticksToImpact <= 0) Impact(HitThingAtCell(usedTarget.Thing));
        }

        protected Thing HitThingAtCell(Thing target) =>
            target != null && target.Spawned && target.Position == Position ? target : Position.GetThingList(Map).FirstOrDefault(t => t is Pawn || t is Building);

        /// <summary>Landed: the projectile ends.</summary>
        protected virtual void Impact(Thing hitThing, bool blockedByShield = false)
        {
            landed = true;
            Destroy();
        }
    }

    /// <summary>The cells of a shot from source to destination, both included.</summary>
    public struct ShootLine
    {
        private readonly IntVec3 source, dest;
        public ShootLine(IntVec3 source, IntVec3 dest) { this.source = source; this.dest = dest; }
        public IEnumerable<IntVec3> Points() => GenSight.LineCells(source, dest);
    }

    public static class GenSight
    {
        /// <summary>The cells strictly between start and end.</summary>
        public static IEnumerable<IntVec3> PointsOnLineOfSight(IntVec3 start, IntVec3 end) => LineCells(start, end).Where(c => c != start && c != end);

        internal static IEnumerable<IntVec3> LineCells(IntVec3 a, IntVec3 b)
        {
            var steps = Math.Max(Math.Abs(b.x - a.x), Math.Abs(b.z - a.z));
            for (var i = 0; i <= steps; i++)
            {
                var t = steps == 0 ? 0f : i / (float)steps;
                yield return new IntVec3(Mathf.RoundToInt(a.x + (b.x - a.x) * t), 0, Mathf.RoundToInt(a.z + (b.z - a.z) * t));
            }
        }
    }

    public static partial class GenExplosion
    {
        /// <summary>The form without gas radius and amount: the same explosion.</summary>
        public static void DoExplosion(IntVec3 center, Map map, float radius, DamageDef damType, Thing instigator, int damAmount, float armorPenetration, SoundDef explosionSound, ThingDef weapon, ThingDef projectile, Thing intendedTarget, ThingDef postExplosionSpawnThingDef, float postExplosionSpawnChance, int postExplosionSpawnThingCount, GasType? postExplosionGasType, bool applyDamageToExplosionCellsNeighbors, ThingDef preExplosionSpawnThingDef, float preExplosionSpawnChance, int preExplosionSpawnThingCount, float chanceToStartFire, bool damageFalloff, float? direction = null, List<Thing> ignoredThings = null, FloatRange? affectedAngle = null, bool doVisualEffects = true, float propagationSpeed = 1f, float excludeRadius = 0f, bool doSoundEffects = true, ThingDef postExplosionSpawnThingDefWater = null, float screenShakeFactor = 1f) =>
            DoExplosion(center, map, radius, damType, instigator, damAmount, armorPenetration, explosionSound, weapon, projectile, intendedTarget, postExplosionSpawnThingDef, postExplosionSpawnChance, postExplosionSpawnThingCount, postExplosionGasType, null, 255, applyDamageToExplosionCellsNeighbors, preExplosionSpawnThingDef, preExplosionSpawnChance, preExplosionSpawnThingCount, chanceToStartFire, damageFalloff, direction, ignoredThings, affectedAngle, doVisualEffects, propagationSpeed, excludeRadius, doSoundEffects, postExplosionSpawnThingDefWater, screenShakeFactor);

        /// <summary>Pawns of the faction (any faction when null) within the projectile's blast radius learn of the explosive.</summary>
        public static void NotifyNearbyPawnsOfDangerousExplosive(Thing exploder, DamageDef damage, Faction onlyFaction = null)
        {
            var radius = exploder.def.projectile?.explosionRadius ?? 0f;
            foreach (var pawn in exploder.Map.mapPawns.AllPawnsSpawned.Where(p => (onlyFaction == null || p.Faction == onlyFaction) && p.Position.DistanceTo(exploder.Position) <= radius))
                pawn.mindState.knownExploder = exploder;
        }
    }

    public static partial class GenMath
    {
        /// <summary>0 at both ends, 1 halfway.</summary>
        public static float InverseParabola(float x) => 4f * x * (1f - x);
    }

    public static class GenGeo
    {
        public static float MagnitudeHorizontalSquared(this Vector3 v) => v.x * v.x + v.z * v.z;
    }

    public static partial class Vector3Utility
    {
        public static Vector3 Yto0(this Vector3 v) => new Vector3(v.x, 0f, v.z);
        /// <summary>Turned clockwise about the up axis by the angle in degrees.</summary>
        public static Vector3 RotatedBy(this Vector3 v, float angle)
        {
            var r = angle * Mathf.Deg2Rad;
            return new Vector3(v.x * Mathf.Cos(r) + v.z * Mathf.Sin(r), v.y, v.z * Mathf.Cos(r) - v.x * Mathf.Sin(r));
        }
        public static float AngleToFlat(this Vector3 from, Vector3 to) => Mathf.Atan2(to.z - from.z, to.x - from.x) * Mathf.Rad2Deg;
        public static IntVec3 ToIntVec3(this Vector3 v) => IntVec3.FromVector3(v);
        public static bool InBounds(this Vector3 v, Map map) => v.ToIntVec3().InBounds(map);
    }

    public static partial class Vector2Utility
    {
        public static float AngleTo(this Vector2 from, Vector2 to) => Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
    }

    public partial struct IntVec3
    {
        public static IntVec3 FromVector3(Vector3 v) => new IntVec3(Mathf.FloorToInt(v.x), 0, Mathf.FloorToInt(v.z));
    }
}

namespace RimWorld
{
    using Verse;

    /// <summary>A projectile that deals its damage to what it hits.</summary>
    public class Bullet : Projectile
    {
        protected override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            // The game's Bullet also writes battle log entries and plays impact effects, while
            // this one only applies the single DamageInfo.
            if (hitThing != null && !blockedByShield)
                hitThing.TakeDamage(new DamageInfo(def.projectile.damageDef, DamageAmount, ArmorPenetration, ExactRotation.eulerAngles.y, launcher, null, equipmentDef, DamageInfo.SourceCategory.ThingOrUnknown, intendedTarget.Thing));
            base.Impact(hitThing, blockedByShield);
        }
    }

    [DefOf]
    public static partial class DamageDefOf
    {
        public static DamageDef EMP;
        public static DamageDef Flame;
        public static DamageDef Deterioration;
    }

    [DefOf]
    public static partial class ThingCategoryDefOf
    {
        public static ThingCategoryDef CorpsesMechanoid;
    }

    public static partial class StatDefOf
    {
        public static StatDef ToxicEnvironmentResistance;
    }
}
