// Stand-in for the host game (Verse/RimWorld), not the real thing: flecks and effecters are recorded on the map,
// fire is a thing of a given size (it neither spreads nor burns), gas is a plain thing, terrain a plain grid, the battle log a list.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public struct FleckCreationData
    {
        public FleckDef def;
        public Vector3 spawnPosition;
        public float scale, rotationRate, velocityAngle, velocitySpeed;
        public int ageTicksOverride;
    }

    /// <summary>The flecks made on the map, in order.</summary>
    public class FleckManager
    {
        public readonly List<FleckCreationData> created = new List<FleckCreationData>();
        public void CreateFleck(FleckCreationData fleckData) => created.Add(fleckData);
    }

    public static partial class FleckMaker
    {
        public static bool ShouldSpawnMotesAt(this Vector3 loc, Map map, bool drawOffscreen = true) => map != null && loc.InBounds(map);
        public static void ThrowSmoke(Vector3 loc, Map map, float size) => Throw(loc, map, FleckDefOf.Smoke, size);
        public static void ThrowMicroSparks(Vector3 loc, Map map) => Throw(loc, map, FleckDefOf.MicroSparks, 1f);
        private static void Throw(Vector3 loc, Map map, FleckDef def, float scale)
        {
            if (loc.ShouldSpawnMotesAt(map)) map.flecks.CreateFleck(new FleckCreationData { def = def, spawnPosition = loc, scale = scale, ageTicksOverride = -1 });
        }
    }

    /// <summary>An effect: it records where it was triggered and whether it was cleaned up.</summary>
    public class Effecter
    {
        public readonly EffecterDef def;
        public readonly List<TargetInfo> triggeredAt = new List<TargetInfo>();
        public bool cleanedUp;
        public Effecter(EffecterDef def) { this.def = def; }
        public void Trigger(TargetInfo A, TargetInfo B, int overrideSpawnTick = -1) { triggeredAt.Add(A); A.Map?.effectersTriggered.Add(this); }
        public void Cleanup() => cleanedUp = true;
    }

    public partial class EffecterDef
    {
        public Effecter Spawn() => new Effecter(this);
    }

    /// <summary>Effecters the map keeps for a number of ticks.</summary>
    public class EffecterMaintainer
    {
        public readonly List<(Effecter effecter, IntVec3 cell, int ticks)> maintained = new List<(Effecter, IntVec3, int)>();
        public void AddEffecterToMaintain(Effecter eff, IntVec3 pos, int ticks) => maintained.Add((eff, pos, ticks));
    }

    public partial class TerrainDef
    {
        public bool burnable;
    }

    public partial class Map
    {
        public readonly FleckManager flecks = new FleckManager();
        public readonly EffecterMaintainer effecterMaintainer = new EffecterMaintainer();
    }

    public static partial class GridsUtility
    {
        public static TerrainDef GetTerrain(this IntVec3 c, Map map) => map.terrainGrid.TerrainAt(c);
        public static List<Thing> GetThingList(IntVec3 c, Map map) => map.thingGrid.ThingsListAt(c);
    }

    public class Gas : Thing { }

    /// <summary>A thing attached to another (a fire on a pawn).</summary>
    public class AttachableThing : Thing
    {
        public Thing parent;
        public virtual void AttachTo(Thing parent) => this.parent = parent;
    }

    public static class AttachmentUtility
    {
        public static Thing GetAttachment(this Thing t, ThingDef def) => t.Map?.listerThings.AllThings.OfType<AttachableThing>().FirstOrDefault(a => a.parent == t && a.def == def);
    }

    public class LogEntry_DamageResult : LogEntry { public DamageWorker.DamageResult result; }

    public class BattleLog
    {
        public readonly List<LogEntry> Entries = new List<LogEntry>();
        public void Add(LogEntry entry) => Entries.Add(entry);
    }

    public partial class Game
    {
        public readonly BattleLog battleLog = new BattleLog();
    }

    public static partial class Find
    {
        public static BattleLog BattleLog => Current.Game.battleLog;
    }
}

namespace RimWorld
{
    using Verse;

    public class BattleLogEntry_DamageTaken : LogEntry_DamageResult
    {
        public Pawn recipientPawn;
        public RulePackDef ruleDef;
        public BattleLogEntry_DamageTaken(Pawn recipient, RulePackDef ruleDef) { recipientPawn = recipient; this.ruleDef = ruleDef; }
    }

    public partial class Plant : ThingWithComps { }

    public class Fire : AttachableThing
    {
        public float fireSize = 0.1f;
    }

    public static class FireUtility
    {
        /// <summary>A thing burns while a fire stands in its cell.</summary>
        public static bool IsBurning(this Thing t) => t.Spawned && t.Position.GetThingList(t.Map).Any(x => x is Fire);

        public static bool Flammable(TerrainDef terrain) => terrain != null && terrain.burnable;

        /// <summary>A fire of the size in the cell, unless one burns there already.</summary>
        public static bool TryStartFireIn(IntVec3 c, Map map, float fireSize, Thing instigator)
        {
            if (c.GetFirstThing<Fire>(map) != null) return false;
            var fire = (Fire)ThingMaker.MakeThing(ThingDefOf.Fire);
            fire.fireSize = fireSize;
            GenSpawn.Spawn(fire, c, map);
            return true;
        }

        /// <summary>A fire of the size attached to the thing, unless one is attached already.</summary>
        public static void TryAttachFire(Thing t, float fireSize, Thing instigator)
        {
            if (t.GetAttachment(ThingDefOf.Fire) != null) return;
            var fire = (Fire)ThingMaker.MakeThing(ThingDefOf.Fire);
            fire.fireSize = fireSize;
            fire.AttachTo(t);
            GenSpawn.Spawn(fire, t.Position, t.Map);
        }
    }

    [DefOf]
    public static partial class FleckDefOf
    {
        public static FleckDef Smoke;
        public static FleckDef MicroSparks;
    }

    public static partial class ThingDefOf
    {
        public static ThingDef Fire;
    }
}
