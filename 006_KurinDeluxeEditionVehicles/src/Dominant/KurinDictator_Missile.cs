/*
 * Map-side flight of the Dictator missile, drawn at an exact float position and rotation instead
 * of its cell. LaunchDICKtator must be called to set the target, the yield and the flight curve,
 * and SpawnSetup builds the materials that DrawAt uses. Each tick, Tick moves the missile by a
 * step vector that bends and shrinks, and throws flecks every fourth tick. Once the missile leaves
 * the map or passes its timeout, the flight is handed to a world object aimed at the target's tile
 * and cell, and the map thing destroys itself.
 */
using System;
using RimWorld.Planet;
using Verse;
using Verse.Sound;
using RimWorld;
using UnityEngine;
using Vehicles;

namespace KurinDeluxeEditionVehicles.Dominant
{
    public class KurinDictator_Missile : ThingWithComps
    {
        private DefModExtension_KurinDictator modExtension => def.GetModExtension<DefModExtension_KurinDictator>();

        public virtual ThingDef missileDef => ThingDef.Named("Kurin_Dictator_Missile");

        public virtual WorldObjectDef worldObjDef => KurinVehicleDefOf.DictatorMissile_WorldObject;

        /// <summary>
        /// Seven seconds, which is 420 ticks at 60 ticks per second; after that the missile hands
        /// off even if it is still inside the map.
        /// </summary>
        private int timeoutTicks = GenTicks.SecondsToTicks(7);
        
        public float missileYield;

        /// <summary>
        /// Despite the name, this is a per-tick displacement: it is added to missilePosition each
        /// tick and is then rotated and shrunk.
        /// </summary>
        public Vector3 missileAcceleration;

        public int missileTick;

        public int destinationTile;

        public float missileStartingRot;

        public float missileFlightRot;

        public Quaternion missileRotation;

        public LaunchStage launchStage;

        public Material missileMat;

        public Material nozzleFlameMat;

        public GlobalTargetInfo target;

        public Rot4 extraRot;

        public Vector3 missilePosition = Vector3.zero;

        /// <summary>
        /// The drawn plane is scaled to 10 by 10 cells.
        /// </summary>
        public Vector3 missileSize = new Vector3(10, 0, 10);

        /// <summary>
        /// The draw position follows the float position, so neither rendering nor flecks snap to
        /// cell centres.
        /// </summary>
        public override Vector3 DrawPos => missilePosition;

        public enum LaunchStage
        {
            Countdown,
            Flying,
            Finished
        }

        public void LaunchDICKtator(GlobalTargetInfo launchTarget, Vector3 pos, float yield, int destTile, Rot4 launchRotation) 
        {
            target = launchTarget;
            destinationTile = destTile;
            // Altitude is forced to the MetaOverlays layer for drawing.
            pos.y = AltitudeLayer.MetaOverlays.AltitudeFor();
            missilePosition = pos;
            launchStage = LaunchStage.Countdown;
            missileYield = yield;
            // The default path goes straight along +z at 0.3 cells per tick, with both rotations
            // left at zero.
            missileAcceleration = new Vector3(0f, 0f, 0.3f);

            // East and West launches add a sideways drift of 0.17 cells per tick and a turn of
            // -0.05 or 0.05 degrees per tick; any other launch rotation keeps the straight
            // default.
            if (launchRotation == Rot4.East)
            {
                missileStartingRot = -0.00037f;
                missileFlightRot = -0.05f;
                missileAcceleration = new Vector3(0.17f, 0, 0.3f);
                extraRot = Rot4.East;
            }
            else if (launchRotation == Rot4.West)
            {
                missileStartingRot = 0.00037f;
                missileFlightRot = 0.05f;
                missileAcceleration = new Vector3(-0.17f, 0, 0.3f);
                extraRot = Rot4.West;
            }
        }
        
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Each missile gets its own copies of the shared materials.
            missileMat = new Material(KurinDominant_Utility.missile);
            nozzleFlameMat = new Material(KurinDominant_Utility.nozzleFlame);
        }
        
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_TargetInfo.Look(ref target, "target");
            Scribe_Values.Look(ref destinationTile, "destinationTile", 0);
            Scribe_Values.Look(ref missileTick, "missileTick");
            Scribe_Values.Look(ref missileYield, "missileYield");
            Scribe_Values.Look(ref missileStartingRot, "missileStartingRot");
            Scribe_Values.Look(ref missileFlightRot, "missileFlightRot");
            Scribe_Values.Look(ref missileAcceleration, "missileAcceleration", Vector3.one);
            Scribe_Values.Look(ref missilePosition, "missilePosition", Vector3.one);
            // A save that lacks the stage loads as Finished, so that missile never flies.
            Scribe_Values.Look(ref launchStage, "launchStage", LaunchStage.Finished);
        }

        //rendering
        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            Matrix4x4 matrix = default(Matrix4x4);
            matrix.SetTRS(missilePosition, missileRotation, missileSize);
            Graphics.DrawMesh(MeshPool.plane10, matrix, missileMat, 0);
            Graphics.DrawMesh(MeshPool.plane10, matrix, nozzleFlameMat, 0);
        }

        public override void Tick()
        {
            // The countdown lasts a single tick: the first Tick switches straight to Flying.
            if (launchStage == LaunchStage.Countdown)
            {
                launchStage = LaunchStage.Flying;
            }
            if (launchStage == LaunchStage.Flying)
            {
                // A reference point is made by turning the current position by a tiny angle
                // (missileStartingRot / 1.0003); the model then faces from that point toward the
                // new position.
                float toRotRS = missileStartingRot / 1.0003f;
                float toRotMR = missileFlightRot;
                Vector3 missileVectorA = missilePosition.RotatedBy(toRotRS);
                    
                missilePosition += missileAcceleration;
                
                // Each tick the step turns by missileFlightRot degrees and is divided by 1.0003;
                // after 420 ticks its length has shrunk by about 1.0003^420 ≈ 1.13.
                missileAcceleration = missileAcceleration.RotatedBy(toRotMR);
                missileAcceleration /= 1.0003f;
                missileRotation = Quaternion.LookRotation(missilePosition - missileVectorA);
                
                missileTick++;
                
                // Flecks are thrown only on every fourth game tick and only while the missile's
                // cell is on the map.
                if (Find.TickManager.TicksGame % 4 == 0 && GenGrid.InBounds(Position, Map))
                {
                    foreach (var fleck in modExtension.fleckOneShots)
                    {
                        ThrowFleck(fleck);
                    }
                }
                
                // Hand-off happens once the float position leaves the map or the missile has flown
                // more than timeoutTicks ticks. The world object starts on this map's tile and
                // carries the target's tile and cell.
                if (!GenGrid.InBounds(missilePosition.ToIntVec3(), Map) || missileTick > timeoutTicks)
                {
                    var worldMissile = (WorldObject_KurinMissileBase)WorldObjectMaker.MakeWorldObject(worldObjDef);
                    worldMissile.Tile = Map.Tile;
                    worldMissile.missileDef = missileDef;
                    worldMissile.destinationTile = target.Tile;
                    worldMissile.destinationCell = target.Cell;
                    Find.WorldObjects.Add(worldMissile);
                    
                    launchStage = LaunchStage.Finished;
                    Destroy();
                }
            }
            // The cell position follows the float position every tick, so the bounds and fleck
            // checks use the current cell.
            Position = missilePosition.ToIntVec3();
        }

        public void ThrowFleck(FleckOneShot fleckOneShot)
        {
            // An unset size range falls back to 1, while unset air time, speed and rotation rate
            // stay null and are passed on as null.
            float scale = fleckOneShot.size?.RandomInRange ?? 1f;
            float? airTime = fleckOneShot.airTime?.RandomInRange;
            float? speed = fleckOneShot.speed?.RandomInRange;
            float? rotationRate = fleckOneShot.rotationRate?.RandomInRange;

            float angle = fleckOneShot.angle.RandomInRange;
            
            Vector3 spawnPos = missilePosition;
            if (!fleckOneShot.lockFleckX) spawnPos.x = DrawPos.x;
            if (!fleckOneShot.lockFleckZ) spawnPos.z = DrawPos.z;

            spawnPos += fleckOneShot.originOffset;
            // Each axis of the offset is randomised only when its bounds differ; for example,
            // (0,0,-1) to (0,0,1) varies z alone.
            if (fleckOneShot.originOffsetRange != null)
            {
                Vector3 from = fleckOneShot.originOffsetRange.from;
                Vector3 to = fleckOneShot.originOffsetRange.to;
                float x = from.x;
                if (from.x != to.x)
                {
                    x = Rand.Range(from.x, to.x);
                }
                float y = from.y;
                if (from.y != to.y)
                {
                    y = Rand.Range(from.y, to.y);
                }
                float z = from.z;
                if (from.z != to.z)
                {
                    z = Rand.Range(from.z, to.z);
                }
                spawnPos += new Vector3(x, y, z);
            }
            
            // For an East or West launch, flecks are shifted 0.75 cells against the sideways
            // drift: left for East, right for West.
            if (extraRot == Rot4.East)
            {
                spawnPos += new Vector3(-0.75f, 0, 0);
            }
            else if (extraRot == Rot4.West)
            {
                spawnPos += new Vector3(0.75f, 0, 0);
            }
            
            // Height is set after all the offsets, so any y offset from originOffset or the range
            // is replaced by the fleck's altitude layer.
            spawnPos.y = fleckOneShot.def.altitudeLayer.AltitudeFor();
            
            LaunchProtocol.ThrowFleck(fleckOneShot.def, spawnPos, Map, scale, airTime, angle, speed, rotationRate);
        }
    }
}
