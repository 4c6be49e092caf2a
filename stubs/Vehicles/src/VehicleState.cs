// Stand-in for the Vehicles framework, not the real thing: a vehicle's upgrade tree, fuel, stats, events, damage, death,
// drafting, turret drawing and loading; the framework's settings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace Vehicles
{
    public class UpgradeTreeDef : Def
    {
        public List<UpgradeNode> nodes = new List<UpgradeNode>();
        public UpgradeNode GetNode(string key) => nodes.FirstOrDefault(n => n.key == key);
    }

    public class UpgradeNode
    {
        public string key;
        public List<Upgrade> upgrades = new List<Upgrade>();
    }

    /// <summary>What unlocking a node does to the vehicle, and undoes on refund.</summary>
    public abstract class Upgrade
    {
        public virtual void Unlock(VehiclePawn vehicle, bool unlockingAfterLoad) { }
        public virtual void Refund(VehiclePawn vehicle) { }
    }

    public class TurretUpgrade : Upgrade { }

    public class CompProperties_UpgradeTree : CompProperties
    {
        public UpgradeTreeDef def;
        public CompProperties_UpgradeTree() { compClass = typeof(CompUpgradeTree); }
    }

    /// <summary>The nodes of the vehicle's tree unlocked so far.</summary>
    public class CompUpgradeTree : VehicleComp
    {
        public List<string> upgrades = new List<string>();
        public CompProperties_UpgradeTree Props => (CompProperties_UpgradeTree)props;
        public bool NodeUnlocked(UpgradeNode node) => node != null && upgrades.Contains(node.key);
        public override void PostExposeData() => Scribe_Collections.Look(ref upgrades, "upgrades", LookMode.Value);

        public void FinishUnlock(UpgradeNode node)
        {
            upgrades.Add(node.key);
            foreach (var upgrade in node.upgrades) upgrade.Unlock(Vehicle, false);
        }

        public void RefundUnlock(UpgradeNode node)
        {
            upgrades.Remove(node.key);
            foreach (var upgrade in node.upgrades) upgrade.Refund(Vehicle);
        }
    }

    /// <summary>The vehicle's fuel (compClass on a plain CompProperties).</summary>
    public class CompFueledTravel : VehicleComp
    {
        public float fuel;
        public void ConsumeFuel(float amount) => fuel = Mathf.Max(0f, fuel - amount);
    }

    public class VehicleStatDef : Def
    {
        public float defaultBaseValue = 1f;
    }

    /// <summary>Loaded from &lt;VehicleStatDefName&gt;value&lt;/VehicleStatDefName&gt;.</summary>
    public class VehicleStatModifier
    {
        public VehicleStatDef statDef;
        public float value;
        public void LoadDataFromXmlCustom(System.Xml.XmlNode node)
        {
            var name = node.Name;
            value = (float)DirectXmlLoader.ParseValue(node.InnerText, typeof(float));
            DirectXmlLoader.RegisterCrossRef(() => statDef = DefDatabase<VehicleStatDef>.GetNamed(name));
        }
    }

    public partial class VehicleDef
    {
        public List<VehicleStatModifier> vehicleStats;
    }

    [DefOf]
    public static class VehicleStatDefOf
    {
        public static VehicleStatDef MoveSpeed;
    }

    /// <summary>The vehicle's stats from its def, and its health as a share of its hit points.</summary>
    public class VehicleStatHandler
    {
        public VehiclePawn vehicle;
        public VehicleStatHandler(VehiclePawn vehicle) { this.vehicle = vehicle; }
        public float HealthPercent => vehicle.HitPoints / (float)vehicle.MaxHitPoints;
        public float GetStatValue(VehicleStatDef stat) => vehicle.VehicleDef.vehicleStats?.FirstOrDefault(s => s.statDef == stat)?.value ?? stat.defaultBaseValue;
    }

    public class VehicleEventDef : Def { }

    /// <summary>The events registered, each with what runs when it fires.</summary>
    public class EventManager<T>
    {
        public readonly Dictionary<T, List<Action>> lookup = new Dictionary<T, List<Action>>();
    }

    public partial class VehiclePawn
    {
        private VehicleStatHandler statHandlerInt;
        public readonly EventManager<VehicleEventDef> EventRegistry = new EventManager<VehicleEventDef>();
        public VehicleStatHandler statHandler => statHandlerInt ??= new VehicleStatHandler(this);
        public CompVehicleTurrets CompVehicleTurrets => GetComp<CompVehicleTurrets>();
        public CompUpgradeTree CompUpgradeTree => GetComp<CompUpgradeTree>();
        public CompFueledTravel CompFueledTravel => GetComp<CompFueledTravel>();
        /// <summary>Every role that moves the vehicle has the pawns it needs.</summary>
        public bool CanMoveWithOperators => handlers.Where(h => h.role.HandlingTypes.HasFlag(HandlingTypeFlags.Movement)).All(h => h.handlers.Count >= h.role.SlotsToOperate);

        /// <summary>Spawned, the vehicle registers the events of the framework.</summary>
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            foreach (var eventDef in DefDatabase<VehicleEventDef>.AllDefs)
                if (!EventRegistry.lookup.ContainsKey(eventDef)) EventRegistry.lookup[eventDef] = new List<Action>();
        }

        /// <summary>Draftable when no comp forbids it and it can move with its operators.</summary>
        public virtual bool CanDraft(out string reason)
        {
            reason = null;
            foreach (var comp in AllComps.OfType<VehicleComp>())
                if (!comp.CanDraft(out reason, out _)) return false;
            if (!CanMoveWithOperators) reason = "VF_NotEnoughToOperate".Translate(this);
            return CanMoveWithOperators;
        }

        public override DamageWorker.DamageResult TakeDamage(DamageInfo dinfo) => TakeDamage(dinfo, IntVec2.Zero);

        /// <summary>Hit points fall by the damage not absorbed; the hit that takes them to zero kills the vehicle.</summary>
        public virtual DamageWorker.DamageResult TakeDamage(DamageInfo dinfo, IntVec2 cell)
        {
            var result = new DamageWorker.DamageResult { hitThing = this };
            if (Destroyed || dinfo.Def == null) return result;
            PreApplyDamage(ref dinfo, out var absorbed);
            if (absorbed || !dinfo.Def.harmsHealth || dinfo.Amount <= 0f) return result;
            var before = HitPoints;
            HitPoints -= Mathf.RoundToInt(dinfo.Amount);
            result.totalDamageDealt = dinfo.Amount;
            PostApplyDamage(dinfo, dinfo.Amount);
            if (before > 0 && HitPoints <= 0) Kill(dinfo, DestroyMode.KillFinalize, true);
            return result;
        }

        public override void Kill(DamageInfo? dinfo, Hediff exactCulprit = null) => Kill(dinfo, DestroyMode.KillFinalize, true);

        /// <summary>A vehicle killed is destroyed (no wreckage is modelled).</summary>
        public virtual void Kill(DamageInfo? dinfo, DestroyMode destroyMode = DestroyMode.KillFinalize, bool spawnWreckage = true) => Destroy(destroyMode);

        /// <summary>The vehicle draws its turrets over itself.</summary>
        public override void DynamicDrawPhaseAt(DrawPhase phase, Vector3 drawLoc, bool flip = false)
        {
            base.DynamicDrawPhaseAt(phase, drawLoc, flip);
            if (phase == DrawPhase.Draw && CompVehicleTurrets != null)
                foreach (var turret in CompVehicleTurrets.turrets) turret.DrawAt(drawLoc, FullRotation);
        }

        /// <summary>Runs once the vehicle has loaded.</summary>
        protected virtual void PostLoad() { }

        public override void ExposeData()
        {
            base.ExposeData();
            if (Scribe.mode == LoadSaveMode.PostLoadInit) PostLoad();
        }
    }

    public abstract partial class VehicleComp
    {
        public virtual bool CanDraft(out string reason, out bool allowDevMode)
        {
            reason = null;
            allowDevMode = false;
            return true;
        }
    }

    /// <summary>The framework's mod class: constructed at load, it reads the framework's settings.</summary>
    public class VehicleMod : Mod
    {
        public static VehiclesModSettings settings;
        public VehicleMod(ModContentPack content) : base(content) { settings = GetSettings<VehiclesModSettings>(); }
    }

    public class VehiclesModSettings : ModSettings
    {
        public VehicleDebugSettings debug = new VehicleDebugSettings();
    }

    public class VehicleDebugSettings
    {
        public bool debugDraftAnyVehicle;
    }
}
