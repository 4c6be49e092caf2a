// Stand-in for the host game (Verse), not the real thing: damage is plain hit-point loss; pawns die at zero.
using System;
using System.Collections.Generic;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class DamageDef
    {
        public Type workerClass = typeof(DamageWorker);
        public int defaultDamage = -1;
        public float defaultArmorPenetration = -1f;
        public bool harmsHealth = true;
        public HediffDef hediff;
        public SoundDef soundExplosion;
        public bool isExplosive;
        private DamageWorker workerInt;
        public DamageWorker Worker
        {
            get
            {
                if (workerInt == null) { workerInt = (DamageWorker)Activator.CreateInstance(workerClass); workerInt.def = this; }
                return workerInt;
            }
        }
    }

    public partial struct DamageInfo
    {
        private DamageDef defInt;
        private float amountInt, armorPenetrationInt, angleInt;
        private Thing instigatorInt;
        private ThingDef weaponInt;
        private BodyPartRecord hitPartInt;
        public BodyPartHeight Height;
        public BodyPartDepth Depth;
        public DamageInfo(DamageDef def, float amount, float armorPenetration = 0f, float angle = -1f, Thing instigator = null, BodyPartRecord hitPart = null, ThingDef weapon = null, SourceCategory category = SourceCategory.ThingOrUnknown, Thing intendedTarget = null, bool instigatorGuilty = true, bool spawnFilth = true, QualityCategory weaponQuality = QualityCategory.Normal, bool checkForJobOverride = true, bool preventCascade = false)
        {
            defInt = def; amountInt = amount; armorPenetrationInt = armorPenetration; angleInt = angle; instigatorInt = instigator; weaponInt = weapon; hitPartInt = hitPart;
        }
        public DamageDef Def { get => defInt; set => defInt = value; }
        public float Amount => amountInt;
        public float ArmorPenetrationInt => armorPenetrationInt;
        public float Angle => angleInt;
        public Thing Instigator => instigatorInt;
        public ThingDef Weapon => weaponInt;
        public BodyPartRecord HitPart => hitPartInt;
        public void SetAmount(float amount) => amountInt = amount;
        public void SetHitPart(BodyPartRecord part) => hitPartInt = part;
        public enum SourceCategory { ThingOrUnknown, Collapse }
    }

    public enum QualityCategory : byte { Awful, Poor, Normal, Good, Excellent, Masterwork, Legendary }

    public partial class DamageWorker
    {
        public DamageDef def;

        public partial class DamageResult
        {
            public bool wounded, headshot, deflected, stunned, diminished;
            public float totalDamageDealt;
            public Thing hitThing;
            public List<Hediff> hediffs = new List<Hediff>();
        }

        /// <summary>Takes the amount off the thing's hit points; a pawn gets the def's hediff and dies when its hit points run out.</summary>
        public virtual DamageResult Apply(DamageInfo dinfo, Thing victim)
        {
            // Armor penetration plays no part here. In the game, a pawn's armor can lower or
            // deflect the hit.
            var result = new DamageResult { hitThing = victim };
            if (!def.harmsHealth || dinfo.Amount <= 0f || (!victim.def.useHitPoints && !(victim is Pawn))) return result;
            result.totalDamageDealt = dinfo.Amount;
            if (victim is Pawn pawn)
            {
                result.wounded = true;
                if (def.hediff != null)
                {
                    var h = HediffMaker.MakeHediff(def.hediff, pawn, dinfo.HitPart);
                    h.Severity = dinfo.Amount;
                    pawn.health.AddHediff(h, dinfo.HitPart, dinfo, result);
                    result.hediffs.Add(h);
                }
            }
            if (!victim.def.useHitPoints) return result;
            victim.HitPoints -= Mathf.RoundToInt(dinfo.Amount);
            if (victim.HitPoints <= 0 && !victim.Destroyed)
            {
                if (victim is Pawn p) { if (!p.Dead) p.Kill(dinfo); }
                else victim.Destroy(DestroyMode.KillFinalize);
            }
            return result;
        }

        public virtual void ExplosionStart(Explosion explosion, List<IntVec3> cellsToAffect) { }
        public virtual void ExplosionAffectCell(Explosion explosion, IntVec3 c, List<Thing> damagedThings, List<Thing> ignoredThings, bool canThrowMotes)
        {
            foreach (var t in c.GetThingList(explosion.Map).ToArray()) ExplosionDamageThing(explosion, t, damagedThings, ignoredThings, c);
        }
        protected virtual void ExplosionDamageThing(Explosion explosion, Thing t, List<Thing> damagedThings, List<Thing> ignoredThings, IntVec3 cell)
        {
            if (damagedThings.Contains(t) || (ignoredThings != null && ignoredThings.Contains(t))) return;
            damagedThings.Add(t);
            var dinfo = new DamageInfo(def, explosion.GetDamageAmountAt(cell), explosion.armorPenetration, -1f, explosion.instigator, null, explosion.weapon);
            t.TakeDamage(dinfo);
        }
        /// <summary>
        /// Every cell in the radius is hit here, with no line-of-sight check. In the game, walls
        /// shield the cells behind them.
        /// </summary>
        public virtual IEnumerable<IntVec3> ExplosionCellsToHit(Explosion explosion) => GenRadial.RadialCellsAround(explosion.Position, explosion.radius, true);
    }

    public partial class Thing
    {
        public virtual DamageWorker.DamageResult TakeDamage(DamageInfo dinfo)
        {
            if (Destroyed || dinfo.Def == null) return new DamageWorker.DamageResult();
            PreApplyDamage(ref dinfo, out var absorbed);
            if (absorbed) return new DamageWorker.DamageResult();
            var result = dinfo.Def.Worker.Apply(dinfo, this);
            PostApplyDamage(dinfo, result.totalDamageDealt);
            return result;
        }
        public virtual void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed) { absorbed = false; }
        public virtual void PostApplyDamage(DamageInfo dinfo, float totalDamageDealt) { }
    }

    /// <summary>An explosion: it affects the cells in its radius at once when it starts.</summary>
    public partial class Explosion : Thing
    {
        public float radius;
        public DamageDef damType;
        public int damAmount;
        public float armorPenetration;
        public Thing instigator, intendedTarget;
        public ThingDef weapon, projectile;
        public List<Thing> ignoredThings;
        public readonly List<Thing> damagedThings = new List<Thing>();
        /// <summary>
        /// The amount is the same in every cell here. In the game it drops with distance from the
        /// center when damage falloff is on.
        /// </summary>
        public int GetDamageAmountAt(IntVec3 c) => damAmount >= 0 ? damAmount : damType.defaultDamage;
        public virtual void StartExplosion(SoundDef explosionSound, List<Thing> ignoredThings)
        {
            this.ignoredThings = ignoredThings;
            var cells = new List<IntVec3>(damType.Worker.ExplosionCellsToHit(this));
            damType.Worker.ExplosionStart(this, cells);
            // All cells are hit at once here. In the game the blast spreads outward over several
            // ticks at its propagation speed.
            foreach (var c in cells) if (c.InBounds(Map)) damType.Worker.ExplosionAffectCell(this, c, damagedThings, ignoredThings, true);
            explosionSound?.PlayOneShotSafe(new TargetInfo(Position, Map));
            Destroy();
        }
    }

    internal static class SoundSafe
    {
        public static void PlayOneShotSafe(this SoundDef s, TargetInfo t) => Verse.Sound.SoundStarter.PlayOneShot(s, Verse.Sound.SoundInfo.InMap(t));
    }

    public static partial class GenExplosion
    {
        /// <summary>
        /// Most optional arguments are ignored here, including fire chance, spawned things, gas,
        /// damage falloff, propagation speed, direction, affected angle and override cells. The
        /// game uses them.
        /// </summary>
        public static void DoExplosion(IntVec3 center, Map map, float radius, DamageDef damType, Thing instigator, int damAmount = -1, float armorPenetration = -1f, SoundDef explosionSound = null, ThingDef weapon = null, ThingDef projectile = null, Thing intendedTarget = null, ThingDef postExplosionSpawnThingDef = null, float postExplosionSpawnChance = 0f, int postExplosionSpawnThingCount = 1, GasType? postExplosionGasType = null, float? postExplosionGasRadiusOverride = null, int postExplosionGasAmount = 255, bool applyDamageToExplosionCellsNeighbors = false, ThingDef preExplosionSpawnThingDef = null, float preExplosionSpawnChance = 0f, int preExplosionSpawnThingCount = 1, float chanceToStartFire = 0f, bool damageFalloff = false, float? direction = null, List<Thing> ignoredThings = null, FloatRange? affectedAngle = null, bool doVisualEffects = true, float propagationSpeed = 1f, float excludeRadius = 0f, bool doSoundEffects = true, ThingDef postExplosionSpawnThingDefWater = null, float screenShakeFactor = 1f, SimpleCurve flammabilityChanceCurve = null, List<IntVec3> overrideCells = null, ThingDef postExplosionSpawnSingleThingDef = null, ThingDef preExplosionSpawnSingleThingDef = null)
        {
            var explosion = (Explosion)GenSpawn.Spawn(ThingMaker.MakeThing(ThingDefOf.Explosion), center, map);
            explosion.radius = radius; explosion.damType = damType; explosion.instigator = instigator; explosion.damAmount = damAmount;
            explosion.armorPenetration = armorPenetration; explosion.weapon = weapon; explosion.projectile = projectile; explosion.intendedTarget = intendedTarget;
            explosion.StartExplosion(explosionSound ?? damType.soundExplosion, ignoredThings);
        }
    }

    public enum GasType : byte { BlindSmoke = 1, ToxGas = 2, RotStink = 4, DeadlifeDust = 8 }

    public class SimpleCurve
    {
        public List<Vector2> points = new List<Vector2>();
        public float Evaluate(float x)
        {
            if (points.Count == 0) return 0f;
            if (x <= points[0].x) return points[0].y;
            for (var i = 1; i < points.Count; i++)
                if (x <= points[i].x) return Mathf.Lerp(points[i - 1].y, points[i].y, Mathf.InverseLerp(points[i - 1].x, points[i].x, x));
            return points[points.Count - 1].y;
        }
    }
}
