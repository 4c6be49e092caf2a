/*
 * Shared helpers for the exosuit. They give layer offsets for body parts by facing, time and
 * choose footstep sounds by terrain, and draw turrets either aimed with recoil or in a fixed idle
 * pose. The aimed path draws the cannon and then its overlay graphics from the same base position.
 * Both paths choose mesh, layer and offsets from the vehicle's current rotation. Sound and draw
 * settings come from def mod extensions on the vehicle or turret def, and failures in the sound
 * and drawing routines are caught and logged rather than thrown.
 */
using System;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;
using Verse.Sound;
using Vehicles;
using SmashTools;

namespace KurinDeluxeEditionVehicles.Exosuit;

public static class KurinExosuit_Utility
{
    /// <summary>
    /// Returns 1 when the full rotation is 0, the value GetStaticDrawPos pairs with the north
    /// offset, and -1 for every other rotation.
    /// </summary>
    public static float GetLayerForPowerArmorReactor(VehiclePawn vehicle)
    {
        if (vehicle.FullRotation.AsInt == 0)
        {
            return 1f;
        }
        return -1f;
    }
    
    /// <summary>
    /// The right shoulder layer is -1 only at rotation 3 and 0.01 otherwise; the left shoulder
    /// below does the same at rotation 1.
    /// </summary>
    public static float GetLayerForPowerArmorShoulderR(VehiclePawn vehicle)
    {
        if (vehicle.FullRotation.AsInt == 3)
        {
            return -1f;
        }
        return 0.01f;
    }
    
    public static float GetLayerForPowerArmorShoulderL(VehiclePawn vehicle)
    {
        if (vehicle.FullRotation.AsInt == 1)
        {
            return -1f;
        }
        return 0.01f;
    }

    /// <summary>
    /// Interval in ticks = (1 / move speed) × the extension's base interval × 2 when the terrain
    /// has a traversed thought (else 1) × 1.0 for sprint, 1.5 for jog or 2.25 for any other
    /// urgency. Example: speed 4, base 60, walking on plain ground gives 0.25 × 60 × 1 × 2.25 =
    /// 33.75, truncated to 33. A null vehicle gets 250.
    /// </summary>
    public static int GetIntervalTick(VehiclePawn vehicle)
    {
        if (vehicle != null)
        {
            DefModExtension_KurinExosuitSFX kurinExosuitSFXModExtension = vehicle.def.GetModExtension<DefModExtension_KurinExosuitSFX>();
            TerrainDef terrain = vehicle.Position.GetTerrain(vehicle.Map);
            float moveSpeedFactor = vehicle.statHandler.GetStatValue(VehicleStatDefOf.MoveSpeed);
            float jobIntervalModifier = vehicle.CurJob.locomotionUrgency switch
            {
                LocomotionUrgency.Jog => 1.5f,
                LocomotionUrgency.Sprint => 1.0f,
                _ => 2.25f
            };
            float terrainIntervalModifier = ((terrain.traversedThought != null) ? 2f : 1f);
            float footstepIntervalBase = kurinExosuitSFXModExtension.footstepIntervalBase;
            return (int)((1f / moveSpeedFactor) * footstepIntervalBase * terrainIntervalModifier * jobIntervalModifier);
        }

        return 250;
    }
    
    /// <summary>
    /// Plays a default step on each qualifying tick, then optional snow and low-plant layers, then
    /// at most one terrain sound picked by the first matching rule.
    /// </summary>
    public static void ExecuteExosuitFootstepSound(VehiclePawn vehicle)
    {
        if (vehicle != null)
        {
            try
            {
                DefModExtension_KurinExosuitSFX kurinExosuitSFXModExtension =
                    vehicle.def.GetModExtension<DefModExtension_KurinExosuitSFX>();

                var map = vehicle.Map;
                TerrainDef terrain = vehicle.Position.GetTerrain(map);
                // EmptySpace terrain plays no sound at all.
                if (terrain.defName == "EmptySpace")
                {
                    return;
                }

                // Only ticks where IsHashIntervalTick matches the computed interval play anything.
                // Calling this every tick therefore gives one step per interval, offset per
                // vehicle by its hash.
                if (!vehicle.IsHashIntervalTick(GetIntervalTick(vehicle)))
                {
                    return;
                }

                var soundInfoMap = SoundInfo.InMap(vehicle, MaintenanceType.None);
                kurinExosuitSFXModExtension.soundDefFootstepDefault.PlayOneShot(soundInfoMap);

                // Snow at least 0.5 deep adds the sand sound on top of the default step.
                if (map.snowGrid.GetDepth(vehicle.Position) >= 0.5f)
                {
                    var soundInfoSnow = SoundInfo.InMap(vehicle);
                    kurinExosuitSFXModExtension.soundDefFootstepSand.PlayOneShot(soundInfoSnow);
                }

                // Only the first plant on the cell is checked. It adds the vegetation sound only
                // if its def sits on the low-plant altitude layer.
                var thingVegetation = (from t in vehicle.PositionHeld.GetThingList(map)
                    where t is Plant
                    select t).FirstOrDefault();
                if (thingVegetation != null && thingVegetation.def.altitudeLayer == AltitudeLayer.LowPlant)
                {
                    var soundInfoVegetation = SoundInfo.InMap(vehicle);
                    kurinExosuitSFXModExtension.soundDefFootstepVegetation.PlayOneShot(soundInfoVegetation);
                }

                // The water, mud and soil checks each return after playing, so only the first
                // match sounds. The category switch is reached only by terrain that none of them
                // matched.
                if (terrain.traversedThought != null && ReferenceEquals(terrain.traversedThought, ThoughtDefOf.SoakingWet))
                {
                    var soundInfoWater = SoundInfo.InMap(vehicle);
                    kurinExosuitSFXModExtension.soundDefFootstepWater.PlayOneShot(soundInfoWater);
                    return;
                }

                if (terrain.defName == "Mud")
                {
                    var soundInfoMud = SoundInfo.InMap(vehicle);
                    kurinExosuitSFXModExtension.soundDefFootstepMud.PlayOneShot(soundInfoMud);
                    return;
                }

                if (terrain.IsSoil)
                {
                    var soundInfoSoil = SoundInfo.InMap(vehicle);
                    kurinExosuitSFXModExtension.soundDefFootstepSoil.PlayOneShot(soundInfoSoil);
                    return;
                }

                switch (terrain.categoryType)
                {
                    // Misc terrain with a construct effect, other than StrawMatting, is classified
                    // by that effect's def name; any other construct effect plays nothing.
                    case TerrainDef.TerrainCategoryType.Misc
                        when terrain.constructEffect != null && terrain.defName != "StrawMatting":
                    {
                        var defString = terrain.constructEffect.defName;
                        switch (defString)
                        {
                            case "ConstructWood":
                            {
                                var soundInfoWood = SoundInfo.InMap(vehicle);
                                kurinExosuitSFXModExtension.soundDefFootstepWood.PlayOneShot(soundInfoWood);
                                break;
                            }
                            case "ConstructMetal":
                            {
                                var soundInfoMetal = SoundInfo.InMap(vehicle);
                                kurinExosuitSFXModExtension.soundDefFootstepMetal.PlayOneShot(soundInfoMetal);
                                break;
                            }
                            case "ConstructDirt":
                            {
                                // Dirt-built terrain sounds like concrete only if it is a road
                                // without the Diggable affordance, or has zero fertility and
                                // requires Stonecutting research. Otherwise no terrain sound
                                // plays.
                                if ((terrain.IsRoad && !terrain.affordances.Contains(KurinVehicleDefOf.Diggable)) || (terrain.fertility == 0f && terrain.researchPrerequisites.Contains(KurinVehicleDefOf.Stonecutting)))
                                {
                                    var soundInfoConcrete = SoundInfo.InMap(vehicle);
                                    kurinExosuitSFXModExtension.soundDefFootstepConcrete.PlayOneShot(soundInfoConcrete);
                                }
                                break;
                            }
                        }

                        break;
                    }
                    case TerrainDef.TerrainCategoryType.Sand:
                    {
                        var soundInfoSand = SoundInfo.InMap(vehicle);
                        kurinExosuitSFXModExtension.soundDefFootstepSand.PlayOneShot(soundInfoSand);
                        break;
                    }
                    case TerrainDef.TerrainCategoryType.Soil:
                    {
                        var soundInfoSoil = SoundInfo.InMap(vehicle);
                        kurinExosuitSFXModExtension.soundDefFootstepSoil.PlayOneShot(soundInfoSoil);
                        break;
                    }
                    case TerrainDef.TerrainCategoryType.Stone:
                    {
                        var soundInfoConcrete = SoundInfo.InMap(vehicle);
                        kurinExosuitSFXModExtension.soundDefFootstepConcrete.PlayOneShot(soundInfoConcrete);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Something went wrong during ExecuteExosuitFootstepSound. Exception message: " + e.Message);
            }
        }
    }
    // Turret Draw and Specifications
    
    public static void DrawExosuitTurret(VehicleTurret turret, Rot8 rot)
    {
        // Uses the vehicle's current draw position as the base.
        DrawExosuitTurret(turret, turret.vehicle.DrawPos, rot);
    }
    
    public static void DrawExosuitTurret(VehicleTurret turret, Vector3 drawPos, Rot8 rot)
    {
        try
        {
            var turretRot = turret.TurretRotation;
            var rotation = turretRot.ToQuat();
            // GetLayer lowers the turret by 3 in altitude at full rotations 0 and 3, so it draws
            // beneath parts at higher altitude.
            var layerVector = new Vector3(0f ,GetLayer(turret) , 0f);
            var drawVector = turret.TurretDrawLocFor(rot);
            // Base position = draw position + the turret's offset for this rotation + the layer
            // shift; the mesh is rotated to the turret's current angle.
            var totalPosition = drawPos + drawVector + layerVector;
            var cannonForceOffset = Vector3.zero;
            var attachedForceOffset = Vector3.zero;
            // Recoil becomes an offset of length Recoil along the tracker's angle from the origin;
            // nothing is added when there is no tracker or the recoil is zero. The parent turret's
            // recoil is added the same way, so an attached turret moves with the one it is mounted
            // on.
            if (turret.recoilTracker != null)
            {
                if (turret.recoilTracker.Recoil > 0)
                {
                    cannonForceOffset = Ext_Math.PointFromAngle(Vector3.zero, turret.recoilTracker.Recoil, turret.recoilTracker.Angle);
                }
            }

            if (turret.attachedTo?.recoilTracker != null)
            {
                if (turret.attachedTo.recoilTracker.Recoil > 0)
                {
                    attachedForceOffset = Ext_Math.PointFromAngle(Vector3.zero, turret.attachedTo.recoilTracker.Recoil, turret.attachedTo.recoilTracker.Angle);
                }
            }
            // Overlays get the base position with the parent's recoil but not this cannon's
            // recoil, because each overlay applies its own tracker.
            Graphics.DrawMesh(GetMesh(turret), totalPosition + cannonForceOffset + attachedForceOffset, rotation, turret.CannonMaterial, 0);
            // Turret Overlay Graphics
            DrawExosuitTurretOverlays(turret, totalPosition + attachedForceOffset, rot);
        }
        catch (Exception ex)
        {
            Log.Error($"Error occurred during rendering of attached thing on {turret.vehicle.Label}. Exception: {ex}");
        }
    }

    // Overlay Graphics
    public static void DrawExosuitTurretOverlays(VehicleTurret turret, Vector3 drawPos, Rot8 rot)
    {
        try
        {
            // If there are no graphics to render.
            if(turret.TurretGraphics.NullOrEmpty())
            {
                return;
            }
            // Graphic i uses recoilTrackers[i], so recoilTrackers needs at least as many entries
            // as TurretGraphics; a shorter list throws, and the error is logged. DrawOffset
            // receives the base position, so its result is used as the absolute position.
            for (int i = 0; i < turret.TurretGraphics.Count; i++)
            {
                VehicleTurret.TurretDrawData turretData = turret.TurretGraphics[i];
                Turret_RecoilTracker turretTracker = turret.recoilTrackers[i];
				
                var turretRot = turret.TurretRotation;
                var rotation = turretRot.ToQuat();
                var drawVector = turretData.DrawOffset(drawPos, rot);
                var cannonForceOffset = Vector3.zero;
                var attachedForceOffset = Vector3.zero;
                if (turretTracker != null)
                {
                    if (turretTracker.Recoil > 0)
                    {
                        cannonForceOffset = Ext_Math.PointFromAngle(Vector3.zero, turretTracker.Recoil, turretTracker.Angle);
                    }
                }

                if (turret.attachedTo != null && turret.attachedTo.recoilTracker != null)
                {
                    if (turret.attachedTo.recoilTracker.Recoil > 0)
                    {
                        attachedForceOffset = Ext_Math.PointFromAngle(Vector3.zero, turret.attachedTo.recoilTracker.Recoil, turret.attachedTo.recoilTracker.Angle);
                    }
                }
                // Each overlay uses the cannon's mesh and flip choice, its own material for the
                // north facing, and the turret's aim rotation.
                Graphics.DrawMesh(GetMesh(turret), drawVector + cannonForceOffset + attachedForceOffset, rotation, turretData.graphic.MatAt(Rot4.North), 0);
            }
        }
        catch (Exception ex)
        {
            Log.Error($"Error occurred during rendering of layered turret graphics on {turret.vehicle.Label}. Exception: {ex}");
        }
    }

    /// <summary>
    /// Uses the vehicle's current draw position as the base.
    /// </summary>
    public static void DrawStaticExosuitTurret(VehicleTurret_KurinExosuit turret, Rot8 rot)
    {
        DrawStaticExosuitTurret(turret, turret.vehicle.DrawPos, rot);
    }

    public static void DrawStaticExosuitTurret(VehicleTurret_KurinExosuit turret, Vector3 drawPos, Rot8 rot)
    {
        try
        {
            // The idle pose ignores the turret's aim. It is always rotated 180 degrees about the
            // up axis and placed by the per-facing idle offset.
            var rotation = Quaternion.AngleAxis(180f, Vector3.up);
            var drawVector = GetStaticDrawPos(turret, drawPos);
            Graphics.DrawMesh(turret.CannonGraphic.MeshAt(rot), drawVector, rotation, turret.CannonMaterial, 0);
        }
        catch (Exception ex)
        {
            Log.Error($"Error occurred during rendering of attached thing on {turret.vehicle.Label}. Exception: {ex}");
        }
    }

    /// <summary>
    /// Altitude shift for aimed turrets: -3 at full rotation 0 or 3, 0 otherwise. The int result
    /// becomes the Y of the layer vector.
    /// </summary>
    public static int GetLayer(VehicleTurret turret)
    {
        switch (turret.vehicle.FullRotation.AsInt)
        {
            case 0:
                return -3;
            case 3:
                return -3;
            default:
                return 0;
        }
    }

    /// <summary>
    /// A flipped plane is used when either flip check is true. Both meshes are sized from the
    /// cannon graphic's draw size.
    /// </summary>
    public static Mesh GetMesh(VehicleTurret turret)
    {
        if (NeedsFlippingX(turret) || NeedsFlippingZ(turret))
        {
            return MeshPool.GridPlaneFlip(turret.CannonGraphic.drawSize);
        }
        return MeshPool.GridPlane(turret.CannonGraphic.drawSize);
    }

    /// <summary>
    /// The flip checks use the four-way Rotation, while GetLayer and GetStaticDrawPos use
    /// FullRotation.
    /// </summary>
    public static bool NeedsFlippingZ(VehicleTurret turret)
    {
        if (turret.vehicle.Rotation.AsInt == 3)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Flips at rotation 0 when the turret angle is strictly between 290 and 360, and at rotation 2
    /// when it is strictly between 190 and 270. For example, rotation 0 at 300 flips, but at
    /// exactly 290 it does not.
    /// </summary>
    public static bool NeedsFlippingX(VehicleTurret turret)
    {
        switch (turret.vehicle.Rotation.AsInt)
        {
            case 0:
                if (turret.TurretRotation > 290 && turret.TurretRotation < 360)
                {
                    return true;
                }

                return false;
            case 2:
                if (turret.TurretRotation > 190 && turret.TurretRotation < 270)
                {
                    return true;
                }

                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// Adds the turret def's idle offset for full rotation 0, 1, 2 or 3 (north, east, south, west);
    /// any other value returns drawPos unchanged. For those four rotations the turret def must
    /// carry the exosuit turret extension with idleDrawOffset set.
    /// </summary>
    public static Vector3 GetStaticDrawPos(VehicleTurret_KurinExosuit turret, Vector3 drawPos)
    {
        var posOffsetPoll = turret.turretDef.GetModExtension<DefModExtension_KurinExosuitTurret>();
        Vector3 result = drawPos;
        switch (turret.vehicle.FullRotation.AsInt)
        {
            case 0:
                var posOffsetN = posOffsetPoll.idleDrawOffset.north;
                result += posOffsetN;
                break;
            case 1:
                var posOffsetE = posOffsetPoll.idleDrawOffset.east;
                result += posOffsetE;
                break;
            case 2:
                var posOffsetS = posOffsetPoll.idleDrawOffset.south;
                result += posOffsetS;
                break;
            case 3:
                var posOffsetW = posOffsetPoll.idleDrawOffset.west;
                result += posOffsetW;
                break;
        }
        return result;
    }
}
