// Stand-in for the Vehicles framework, not the real thing: the turrets a vehicle carries, their magazine, aim, firing and drawing data.
using System;
using System.Collections.Generic;
using System.Linq;
using SmashTools;
using UnityEngine;
using RimWorld;
using Verse;

namespace Vehicles
{
    /// <summary>A kind of turret: its ammunition (none for a turret that needs none), magazine, projectile and graphics.</summary>
    public class VehicleTurretDef : Def
    {
        public ThingFilter ammunition;
        public int magazineCapacity = 1;
        public ThingDef projectile;
        public GraphicData graphicData;
        public List<GraphicData> graphics;
    }

    public class Turret_RecoilTracker
    {
        public float Recoil, Angle;
    }

    /// <summary>A turret on a vehicle: it keeps its magazine and aim, fires its def's projectile, and draws its cannon at its offset.</summary>
    public class VehicleTurret
    {
        public string key;
        public VehicleTurretDef turretDef;
        public Vector3 drawOffset;
        public VehiclePawn vehicle;
        public VehicleTurret attachedTo;
        public int shellCount;
        public ThingDef loadedAmmo;
        public LocalTargetInfo cannonTarget = LocalTargetInfo.Invalid;
        public Turret_RecoilTracker recoilTracker = new Turret_RecoilTracker();
        public bool TurretRestricted, ComponentDisabled;
        public bool DeploymentSatisfied = true;

        public VehicleTurret() { }
        public VehicleTurret(VehiclePawn vehicle) { this.vehicle = vehicle; }
        public VehicleTurret(VehiclePawn vehicle, VehicleTurret reference) : this(vehicle)
        {
            key = reference.key; turretDef = reference.turretDef; drawOffset = reference.drawOffset;
        }

        /// <summary>Aim in degrees, north 0 and clockwise.</summary>
        public float TurretRotation { get; set; }
        /// <summary>Manned when every role crewing turrets is full (a vehicle without such roles mans its own).</summary>
        public bool IsManned => vehicle.handlers.Where(h => h.role.HandlingTypes.HasFlag(HandlingTypeFlags.Turret)).All(h => h.handlers.Count >= h.role.SlotsToOperate);
        public virtual bool TurretDisabled => TurretRestricted || !IsManned || !DeploymentSatisfied || ComponentDisabled;
        public bool NoGraphic => turretDef.graphicData == null;
        public Graphic CannonGraphic => turretDef.graphicData?.Graphic;
        public Material CannonMaterial => CannonGraphic?.MatSingle;
        public List<TurretDrawData> TurretGraphics => turretDef.graphics?.Select(g => new TurretDrawData { graphic = g.Graphic, offset = g.drawOffset }).ToList();
        public Turret_RecoilTracker[] recoilTrackers => TurretGraphics?.Select(_ => new Turret_RecoilTracker()).ToArray();

        public Vector3 TurretDrawLocFor(Rot8 rot) => drawOffset.RotatedBy(rot.AsAngle);

        /// <summary>Fills the magazine: a turret without ammunition needs none, else only with ammunition its def allows.</summary>
        public void ReloadCannon(ThingDef ammo = null, bool ignoreTimer = false)
        {
            if (turretDef.ammunition != null && (ammo == null || !turretDef.ammunition.Allows(ammo))) return;
            loadedAmmo = ammo;
            shellCount = turretDef.magazineCapacity;
        }

        /// <summary>Aims at the target.</summary>
        public void SetTarget(LocalTargetInfo target)
        {
            cannonTarget = target;
            TurretRotation = (target.Cell - vehicle.Position).AngleFlat;
        }

        /// <summary>Launches the def's projectile at the target from a loaded, working turret.</summary>
        public void FireTurret()
        {
            if (TurretDisabled || shellCount <= 0 || !cannonTarget.IsValid) return;
            var projectile = (Projectile)GenSpawn.Spawn(turretDef.projectile, vehicle.Position, vehicle.Map);
            projectile.Launch(vehicle, cannonTarget, cannonTarget, ProjectileHitFlags.All);
            PostTurretFire();
        }

        public virtual void PostTurretFire() => shellCount--;

        public virtual void DrawAt(Vector3 drawPos, Rot8 rot) => Graphics.DrawMesh(CannonGraphic.MeshAt(rot), drawPos + TurretDrawLocFor(rot), TurretRotation.ToQuat(), CannonMaterial, 0);
        public virtual void Draw() => DrawAt(vehicle.DrawPos, vehicle.FullRotation);
        /// <summary>Shown only while the player targets with the turret: nothing here.</summary>
        public void DrawTargeter() { }
        public void DrawAimPie() { }

        /// <summary>One layered graphic of a turret, drawn at its offset from the turret.</summary>
        public class TurretDrawData
        {
            public Graphic graphic;
            public Vector3 offset;
            public Vector3 DrawOffset(Vector3 drawPos, Rot8 rot) => drawPos + offset.RotatedBy(rot.AsAngle);
        }
    }

    public class CompProperties_VehicleTurrets : CompProperties
    {
        public List<VehicleTurret> turrets = new List<VehicleTurret>();
        public CompProperties_VehicleTurrets() { compClass = typeof(CompVehicleTurrets); }
    }

    /// <summary>The vehicle's turrets, made from the def's list and changed by upgrades.</summary>
    public class CompVehicleTurrets : VehicleComp
    {
        public List<VehicleTurret> turrets = new List<VehicleTurret>();
        public CompProperties_VehicleTurrets Props => (CompProperties_VehicleTurrets)props;

        public override void Initialize(CompProperties props)
        {
            base.Initialize(props);
            foreach (var turret in Props.turrets) AddTurret(turret, null);
        }

        /// <summary>Adds the vehicle's own copy of the turret, under editKey when given.</summary>
        public void AddTurret(VehicleTurret turret, string editKey)
        {
            var copy = (VehicleTurret)Activator.CreateInstance(turret.GetType(), Vehicle, turret);
            if (editKey != null) copy.key = editKey;
            turrets.Add(copy);
        }

        public void RemoveTurret(string key) => turrets.RemoveAll(t => t.key == key);

        public void CheckDuplicateKeys()
        {
            foreach (var key in turrets.GroupBy(t => t.key).Where(g => g.Count() > 1).Select(g => g.Key))
                Log.Error($"Duplicate turret key {key} on {Vehicle}");
        }
    }
}

namespace SmashTools
{
    public partial struct Rot8
    {
        public static Rot8 North => new Rot8(0);
        /// <summary>0 to 3 are north, east, south, west; 4 to 7 the diagonals from north-east.</summary>
        public float AsAngle => AsInt < 4 ? AsInt * 90f : (AsInt - 4) * 90f + 45f;
        public static implicit operator Rot4(Rot8 rot) => new Rot4(rot.AsInt % 4);
    }

    public static class Ext_Math
    {
        public static Quaternion ToQuat(this float angle) => Quaternion.AngleAxis(angle, Vector3.up);
        /// <summary>The point at the distance from the origin in the direction of the angle (north 0, clockwise).</summary>
        public static Vector3 PointFromAngle(Vector3 origin, float distance, float angle) => origin + new Vector3(0f, 0f, distance).RotatedBy(angle);
    }
}
