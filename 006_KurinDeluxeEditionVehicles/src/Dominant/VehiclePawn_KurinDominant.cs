/*
 * Runs a missile-launching vehicle. It tracks a partial load of missile items and a count of ready
 * missiles, and turns a completed load into a ready missile on rare ticks. Player gizmos start
 * targeting, either on the vehicle's own map or on the world map, and the chosen target ends in
 * LaunchMissile, which stores Target and enters the Deploying stage. TickDominant then steps
 * through Deploying, Countdown and Finished on a shared launchTick counter, spawning smoke,
 * sounds, a flash mote and finally the missile thing. Drawing, the inspect string and
 * deconstruction all read the same missile counters.
 */
using System.Text;
using KurinDeluxeEdition;
using Vehicles;
using UnityEngine;
using Verse;
using Verse.AI;
using RimWorld;
using System.Linq;
using Verse.Sound;
using RimWorld.Planet;
using System.Collections.Generic;

namespace KurinDeluxeEditionVehicles.Dominant;
[StaticConstructorOnStartup]
public class VehiclePawn_KurinDominant : VehiclePawn {
    /// <summary>
    /// Ready-to-fire missiles. TickRare increments this when a load completes, and the Countdown
    /// stage decrements it when a missile is launched.
    /// </summary>
    public int missilesAmount;
    /// <summary>
    /// Missile items loaded toward the next ready missile. TakeMissile adds to it, and TickRare
    /// resets it to zero once it reaches missilesCap.
    /// </summary>
    public int missile;
    /// <summary>
    /// Serves both as the number of loaded items that make one ready missile and as the most ready
    /// missiles held. ExposeData does not store it, so after a load it takes this initializer's
    /// value.
    /// </summary>
    public int missilesCap = 1;
    /// <summary>
    /// Any stage other than Idle makes TickRare stop the pather and hides the launch gizmos.
    /// </summary>
    public LaunchStage launchStage;
    /// <summary>
    /// Shared by every launch stage. Each stage counts it down by one per tick and acts when it
    /// hits exact values.
    /// </summary>
    public int launchTick;
    public VehicleMovementStatus vehicleMovementStatus;

    /// <summary>
    /// Random jitter of up to a quarter cell on x and z, used to scatter smoke puffs.
    /// </summary>
    public Vector3 ScatterVec => new Vector3(Rand.Range(-0.25f, 0.25f), 0, Rand.Range(-0.25f, 0.25f));
    public GlobalTargetInfo Target { get; private set; }
    /// <summary>
    /// Measured in world tiles. Values under 200 turn on both the radius ring and the range check
    /// in targeting, and values of 200 or more turn both off.
    /// </summary>
    public virtual int MaxLaunchDistance => 180;
    
    /// <summary>
    /// Carried missile drawn while not deployed. It is looked up on every access, using the
    /// vehicle's own draw size.
    /// </summary>
    public Graphic graphicDominantMissile
    {
        get
        {
            return GraphicDatabase.Get<Graphic_Multi>("Kurin/Vehicle/Dominant/Missile/Texture",
                ShaderDatabase.Cutout, Graphic.drawSize, Color.white);
        }
    }

    public Graphic graphicDominantMissileDeployed
    {
        get
        {
            return GraphicDatabase.Get<Graphic_Multi>("Kurin/Vehicle/Dominant/Missile_Deployed/Texture",
                ShaderDatabase.Cutout, Graphic.drawSize, Color.white);
        }
    }

    public bool IsUnderRoof => PositionHeld.Roofed(Map);

    public CompKurinDeployment CompDominantDeployment => GetCachedComp<CompKurinDeployment>();
    
    /// <summary>
    /// True only while the current job is the deployment job, which keeps the launch gizmos hidden
    /// during the transition.
    /// </summary>
    public bool DeployingNow
    {
        get
        {
            if (jobs.curJob?.def == KurinVehicleDefOf.KurinVehicleDeployment)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Start point of the missile's flight and anchor of the flash, four cells opposite the facing:
    /// north gives z -4 and east gives x -4. Any other rotation value gives zero.
    /// </summary>
    public Vector3 MissileOffset
    {
        get
        {
            switch (FullRotation.AsInt)
            {
                case 0:
                    return new Vector3(0, 0, -4);
                case 1:
                    return new Vector3(-4, 0, 0);
                case 2:
                    return new Vector3(0, 0, 4); 
                case 3:
                    return new Vector3(4, 0, 0);
                default:
                    return Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Added on top of MissileOffset for the flash mote's exact position. East and west use
    /// mirrored x values.
    /// </summary>
    public Vector3 FlashOffset
    {
        get
        {
            switch (FullRotation.AsInt)
            {
                case 0:
                    return new Vector3(0, 0, -4);
                case 1:
                    return new Vector3(-2.85f, 0, -3.15f);
                case 2:
                    return new Vector3(0, -3, -4);
                case 3:
                    return new Vector3(2.85f, 0, -3.15f);
                default:
                    return Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Cell where the flash and the missile spawn and around which smoke is thrown. For north, east
    /// and west it matches MissileOffset as a cell offset from Position.
    /// </summary>
    public IntVec3 HardpointOffset
    {
        get
        {
            switch (FullRotation.AsInt)
            {
                case 0:
                    return Position + new IntVec3(0, 0, -4);
                case 1:
                    return Position + new IntVec3(-4, 0, 0);
                case 2:
                    return Position + new IntVec3(0, -3, 4); 
                case 3:
                    return Position + new IntVec3(4, 0, 0);
                default:
                    return Position + IntVec3.Zero;
            }
        }
    }
    public bool IsLoaded
    {
        get
        {
            if (missilesAmount > 0)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// True if any handler whose role includes movement has every operating slot filled, for
    /// example a role needing one pawn that holds one.
    /// </summary>
    public bool HasOperator
    {
        get 
        {
            foreach (VehicleHandler handler in handlers)
            {
                if (handler.role.HandlingTypes.HasFlag(HandlingTypeFlags.Movement) && handler.handlers.Count == handler.role.SlotsToOperate)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// False when the deployment comp is missing.
    /// </summary>
    public bool Deployed
    {
        get
        {
            if (CompDominantDeployment != null && CompDominantDeployment.Deployed)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Stores both missile counters plus the launch stage and tick.
    /// </summary>
    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Values.Look(ref missile, "missile");
        Scribe_Values.Look(ref missilesAmount, "missilesAmount");
        Scribe_Values.Look(ref launchStage, "launchStage");
        Scribe_Values.Look(ref launchTick, "launchTick");
    }
    public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
    {
        // Map is read before base.DeSpawn, because a despawned thing no longer has a map, and the
        // dropped items need one.
        Map map = Map;
        base.DeSpawn(mode);
        // Only deconstruction returns ammunition: one stack of missilesCap items per ready
        // missile, plus one stack for any partial load. With cap 1, one ready missile and no
        // partial load, a single item is dropped.
        if (mode == DestroyMode.Deconstruct)
        {
            for (int i = 0; i < missilesAmount; i++)
            {
                Thing readyMissileItems = ThingMaker.MakeThing(ThingDef.Named("Kurin_Dictator_Missile"));
                readyMissileItems.stackCount = missilesCap;
                GenPlace.TryPlaceThing(readyMissileItems, Position, map, ThingPlaceMode.Near);
            }
            if (missile > 0)
            {
                Thing partialMissileItems = ThingMaker.MakeThing(ThingDef.Named("Kurin_Dictator_Missile"));
                partialMissileItems.stackCount = missile;
                GenPlace.TryPlaceThing(partialMissileItems, Position, map, ThingPlaceMode.Near);
            }
        }
    }
    public override string GetInspectString()
    {
        // A vehicle held by something other than a map shows only the base text.
        if (ParentHolder != null && ParentHolder is not Verse.Map)
        {
            return base.GetInspectString();
        }
        StringBuilder stringBuilder = new StringBuilder(base.GetInspectString());
        stringBuilder.AppendLine();
        if (IsLoaded)
        {
            stringBuilder.Append("KurinDominantReady".Translate());
        }
        // Trimming removes the added line break again when the vehicle has no ready missile.
        return stringBuilder.ToString().TrimEndNewlines();
    }
    
    public override void Tick()
    {
        base.Tick();
        TickDominant();
    }
    public override void TickRare()
    {
        base.TickRare();
        // MissileDef returns null only once the partial load has reached missilesCap, so this
        // turns a finished load into a ready missile. With cap 1, missile 1 and missilesAmount 0,
        // the result is missilesAmount 1 and missile 0.
        ThingDef missileDefToLoad = MissileDef(out _);
        if (missilesAmount < missilesCap && missileDefToLoad == null)
        {
            missilesAmount++;
            missile = 0;
            Messages.Message("KurinDominantReady".Translate(), this, MessageTypeDefOf.TaskCompletion);
        }
        // Holds the vehicle still for the whole launch sequence.
        if (launchStage != LaunchStage.Idle)
        {
            vehiclePather.StopDead();
        }
    }
    /// <summary>
    /// Called every tick from Tick. Deploying lasts 120 ticks, Countdown 240 and Finished 60, then
    /// the stage returns to Idle. The stages are checked in order within one tick, so a stage that
    /// just started also runs its block on the same tick.
    /// </summary>
    public virtual void TickDominant()
    {
        // TickRare runs from here every 250 game ticks, which sets the pace of load completion and
        // of stopping the pather.
        if (Find.TickManager.TicksGame % 250 == 0)
        {
            TickRare();
        }
        if (launchStage == LaunchStage.Deploying)
        {
            launchTick--;
            // When deploying ends, smoke is thrown on the cells within 2.3 of the hardpoint, and
            // the four-second countdown (240 ticks) begins.
            if (launchTick == 0)
            {
                // PushState and PopState keep these random draws from shifting the shared Rand
                // sequence.
                Rand.PushState();
                foreach (IntVec3 smokeCell in GenRadial.RadialCellsAround(HardpointOffset, 2.3f, false))
                {
                    ThrowSmoke(smokeCell.ToVector3Shifted() + ScatterVec, Map, 1f);
                }
                Rand.PopState();
                launchTick = GenTicks.SecondsToTicks(4f);
                launchStage = LaunchStage.Countdown;
            }
        }
        if (launchStage == LaunchStage.Countdown)
        {
            // This check comes before the decrement, so with 240 starting ticks the alarm and
            // smoke fire at 240, 180, 120 and 60. That makes four times, the first on the tick the
            // countdown starts.
            if (launchTick % 60 == 0)
            {
                Rand.PushState();
                foreach (IntVec3 smokeCell in GenRadial.RadialCellsAround(HardpointOffset, 2.3f, false))
                {
                    ThrowSmoke(smokeCell.ToVector3Shifted() + ScatterVec, Map, 1f);
                }
                Rand.PopState();
                SoundDef.Named("Kurin_Sound_Dominant_Alarm").PlayOneShot(new TargetInfo(Position, Map, false));
            }
            launchTick--;
            // Four ticks before launch the launch sound plays and a flash mote spawns, chosen by
            // facing: east and west have their own defs.
            if (launchTick == 4)
            {
                SoundInfo info = SoundInfo.InMap(this);
                SoundDef.Named("Kurin_Sound_Dictator_Launch").PlayOneShot(info);
                Rand.PushState();
                switch (FullRotation.AsInt)
                {
                    case 1:
                        MoteThrown eastFlash = (MoteThrown)ThingMaker.MakeThing(ThingDef.Named("Kurin_Mote_Dictator_Flash_East"), null);
                        eastFlash.linearScale = new Vector3(12,1, 8);
                        eastFlash.exactPosition = DrawPos + MissileOffset + FlashOffset;
                        GenSpawn.Spawn(eastFlash, HardpointOffset, Map, WipeMode.Vanish);
                        break; 
                    
                    case 3:
                        MoteThrown westFlash = (MoteThrown)ThingMaker.MakeThing(ThingDef.Named("Kurin_Mote_Dictator_Flash_West"), null);
                        westFlash.linearScale = new Vector3(12, 1, 8);
                        westFlash.exactPosition = DrawPos + MissileOffset + FlashOffset;
                        GenSpawn.Spawn(westFlash, HardpointOffset, Map, WipeMode.Vanish);
                        break;
                    
                    default:
                        MoteThrown flash = (MoteThrown)ThingMaker.MakeThing(ThingDef.Named("Kurin_Mote_Dictator_Flash"), null);
                        flash.linearScale = new Vector3(12, 1, 8);
                        flash.exactPosition = DrawPos + MissileOffset + FlashOffset;
                        GenSpawn.Spawn(flash, HardpointOffset, Map, WipeMode.Vanish);
                        break;
                }
                Rand.PopState();
            }
            // At zero one ready missile is spent and the missile thing is spawned at the
            // hardpoint. It is given Target, its start position, the value 100, the target tile
            // and the rotation. If the spawned thing is not a KurinDictator_Missile, the counter
            // is still decremented.
            if (launchTick == 0)
            {
                missilesAmount--;
                // Finished is set to 60 ticks, and its block below already decrements once on this
                // same tick.
                launchTick = GenTicks.SecondsToTicks(1f);
                Rand.PushState();
                KurinDictator_Missile kurinDictatorMissile = GenSpawn.Spawn(ThingDef.Named("Kurin_Dictator_Missile_Launch"), HardpointOffset, Map, WipeMode.Vanish) as KurinDictator_Missile;
                Rand.PopState();
                if (kurinDictatorMissile != null)
                {
                    kurinDictatorMissile.LaunchDICKtator(Target, DrawPos + MissileOffset, 100f, Target.Tile, base.Rotation);
                }
                launchStage = LaunchStage.Finished;
            }
        }
        if (launchStage == LaunchStage.Finished)
        {
            launchTick--;
            if (launchTick == 0)
            {
                launchStage = LaunchStage.Idle;
            }
        }
    }
    public override void DynamicDrawPhaseAt(DrawPhase phase, Vector3 drawLoc, bool flip = false)
    {
        // The missile is drawn in the Draw phase only, before base draws the vehicle.
        if (phase == DrawPhase.Draw)
        {
            DrawDominant();
        }
        base.DynamicDrawPhaseAt(phase, drawLoc, flip);
    }
    /// <summary>
    /// Runs on every draw call. The vehicle's retexture follows its deployment state, and a ready
    /// missile is drawn on top of the vehicle. Undeployed, it sits one altitude unit above DrawPos,
    /// shifted (-0.2, 1.35) for east and (0.2, 1.35) for west. Deployed, its layer comes from
    /// KurinDominant_Utility, with a z shift of 2.1 for east and west. Nothing is drawn without a
    /// ready missile.
    /// </summary>
    public void DrawDominant()
    {
        if (Spawned)
        {
            if (IsLoaded && !Deployed)
            {
                Vector3 missileDrawOffset = new Vector3(0, 1, 0);
                switch (FullRotation.AsInt)
                {
                    case 1:
                        missileDrawOffset = new Vector3(-0.2f, 1, 1.35f);
                        break;
                    
                    case 3:
                        missileDrawOffset = new Vector3(0.2f, 1, 1.35f);
                        break;
                }
                graphicDominantMissile.Draw(DrawPos + missileDrawOffset, Rotation, this);
            }
            else if (IsLoaded && Deployed)
            {
                Vector3 deployedMissileDrawOffset = new Vector3(0, KurinDominant_Utility.GetLayerForDeployedMissile(this), 0);
                switch (FullRotation.AsInt)
                {
                    case 1:
                        deployedMissileDrawOffset = new Vector3(0, KurinDominant_Utility.GetLayerForDeployedMissile(this), 2.1f);
                        break;
                    
                    case 3:
                        deployedMissileDrawOffset = new Vector3(0, KurinDominant_Utility.GetLayerForDeployedMissile(this), 2.1f);
                        break;
                }
                graphicDominantMissileDeployed.Draw(DrawPos + deployedMissileDrawOffset, Rotation, this);
            }
            if (Deployed)
            {
                SetRetexture(KurinVehicleDefOf.Kurin_Retexture_DominantDeployed);
            }
            else
            {
                SetRetexture(null);
            }
        }
    }
    /// <summary>
    /// Non-player vehicles get only the base and dev gizmos. The player also gets an abort button
    /// during any launch stage. The two launch buttons appear only when an operator is aboard and
    /// the vehicle is deployed, idle and not mid-deployment.
    /// </summary>
    public override IEnumerable<Gizmo> GetGizmos()
    {
        foreach (Gizmo gizmo in base.GetGizmos())
        {
            yield return gizmo;
        }
        if (DebugSettings.ShowDevGizmos && Spawned)
        {
            yield return new Command_Action
            {
                defaultLabel = "DEBUG: Refill",
                action = delegate
                {
                    // Sets one ready missile directly and leaves the partial load as it is.
                    missilesAmount = 1;
                }
            };
        }
        if (Faction != Faction.OfPlayer)
        {
            yield break;
        }
        if (launchStage != LaunchStage.Idle)
        {
            yield return new Command_Action
            {
                defaultLabel = "KurinDominantStop".Translate(),
                defaultDesc = "KurinDominantStopDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("Kurin/UI/LaunchMissile/Texture_Abort"),
                action = delegate
                {
                    // Nothing is refunded here. A missile is only spent at the end of Countdown,
                    // so aborting earlier keeps it.
                    launchStage = LaunchStage.Idle;
                    launchTick = 0;
                    Messages.Message("KurinDominantСanceled".Translate(), MessageTypeDefOf.RejectInput, true);
                }
            };
        }
        if (HasOperator && Deployed && !DeployingNow && launchStage == LaunchStage.Idle)
        {
            yield return new Command_Action
            {
                defaultLabel = "KurinDominantLocalLaunch".Translate(),
                defaultDesc = "KurinDominantLocalLaunchDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("Kurin/UI/LaunchMissile/Texture_Tactical"),
                action = delegate
                {
                    // The conditions are checked again on click, because state can change between
                    // building the gizmo and clicking it.
                    if (IsUnderRoof)
                    {
                        Messages.Message("KurinDominantNotUnderRoof".Translate(), MessageTypeDefOf.RejectInput, true);
                        return;
                    }
                    if (!IsLoaded)
                    {
                        Messages.Message("KurinDominantNoMissile".Translate(), MessageTypeDefOf.RejectInput, true);
                        return;
                    }
                    if (launchStage != LaunchStage.Idle)
                    {
                        Messages.Message("KurinDominantAlreadyLaunching".Translate(), MessageTypeDefOf.RejectInput, true);
                        return;
                    }
                    ChooseTargetShort();
                }
            };
            yield return new Command_Action
            {
                defaultLabel = "KurinDominantWorldLaunch".Translate(),
                defaultDesc = "KurinDominantWorldLaunchDesc".Translate(),
                icon = ContentFinder<Texture2D>.Get("Kurin/UI/LaunchMissile/Texture_Strategic"),
                action = delegate
                {
                    if (IsUnderRoof)
                    {
                        Messages.Message("KurinDominantNotUnderRoof".Translate(), MessageTypeDefOf.RejectInput, true);
                        return;
                    }
                    if (!IsLoaded)
                    {
                        Messages.Message("KurinDominantNoMissile".Translate(), MessageTypeDefOf.RejectInput, true);
                        return;
                    }
                    if (launchStage != LaunchStage.Idle)
                    {
                        Messages.Message("KurinDominantAlreadyLaunching".Translate(), MessageTypeDefOf.RejectInput, true);
                        return;
                    }
                    ChooseTarget();
                }
            };
        }
    }
    /// <summary>
    /// Passes the vehicle's own map parent, which has a map, so ChooseWorldTarget goes straight to
    /// cell targeting on this map. The range check there sees a distance of zero.
    /// </summary>
    public void ChooseTargetShort()
    {
        ChooseWorldTarget(new GlobalTargetInfo(base.Map.Parent));
    }
    /// <summary>
    /// Moves the camera to the world map and starts world targeting, with ChooseWorldTarget
    /// handling the click. The ring and the mouse-label callback repeat its checks so the player
    /// sees the result before clicking. Both measure from the tile captured when targeting begins.
    /// </summary>
    public void ChooseTarget()
    {
        CameraJumper.TryJump(CameraJumper.GetWorldTarget(this));
        Find.WorldSelector.ClearSelection();
        int tile = base.Map.Tile;
        Find.WorldTargeter.BeginTargeting(ChooseWorldTarget, true, ContentFinder<Texture2D>.Get("Kurin/UI/NukeSign/Texture"), true, delegate {
            if (MaxLaunchDistance < 200)
            {
                GenDraw.DrawWorldRadiusRing(tile, MaxLaunchDistance);
            }
        }, delegate (GlobalTargetInfo target)
        {
            if (!target.IsValid)
            {
                return "KurinDominantTargetInvalid".Translate();
            }
            // Counts tiles traversed on the world grid. With MaxLaunchDistance 180, a target 181
            // tiles away is rejected.
            int distance = Find.WorldGrid.TraversalDistanceBetween(tile, target.Tile, true, int.MaxValue);
            if (MaxLaunchDistance < 200 && distance > MaxLaunchDistance)
            {
                return "KurinDominantTargetTooFar".Translate();
            }
            return null;
        }, null);
    }
    /// <summary>
    /// Returning true accepts the world click and ends world targeting, while false keeps it open
    /// after showing the reason. A target with a loaded map leads to cell targeting there, and the
    /// launch waits until a cell is chosen. Any other tile launches at once.
    /// </summary>
    public bool ChooseWorldTarget(GlobalTargetInfo target)
    {
        if (!target.IsValid)
        {
            Messages.Message("KurinDominantTargetInvalid".Translate(), MessageTypeDefOf.RejectInput, true);
            return false;
        }
        int distance = Find.WorldGrid.TraversalDistanceBetween(base.Map.Tile, target.Tile, true, int.MaxValue);
        if (MaxLaunchDistance < 200 && distance > MaxLaunchDistance)
        {
            Messages.Message("KurinDominantTargetTooFar".Translate(), MessageTypeDefOf.RejectInput, true);
            return false;
        }
        if (target.WorldObject is MapParent { HasMap: true } mapParent)
        {
            Map targetMap = mapParent.Map;
            // The current map switches so the player can pick a cell. The finishing action
            // switches back only if the vehicle's map still exists.
            Current.Game.CurrentMap = targetMap;
            Find.Targeter.BeginTargeting(TargetingParameters.ForDropPodsDestination(), delegate(LocalTargetInfo x)
            {
                LaunchMissile(target.Tile, x, targetMap.uniqueID);
            }, null, delegate
            {
                if (Find.Maps.Contains(base.Map))
                {
                    Current.Game.CurrentMap = base.Map;
                }
            }, ContentFinder<Texture2D>.Get("Kurin/UI/NukeSign/Texture"));
            return true;
        }
        // With no cell, the target is invalid, so LaunchMissile aims at the whole tile and the -1
        // map id is never looked up.
        LaunchMissile(target.Tile, null, -1);
        return true;
    }
    /// <summary>
    /// Makes a valid cell target global on the map with the given uniqueID, or targets the tile
    /// otherwise, then starts Deploying with 120 ticks. The missile count and stage are not checked
    /// here; the gizmo actions check them before targeting.
    /// </summary>
    public void LaunchMissile(int tile, LocalTargetInfo target, int mapId)
    {
        Target = target.IsValid ? target.ToGlobalTargetInfo(Find.Maps.FirstOrDefault(x => x.uniqueID == mapId)) : new GlobalTargetInfo(tile);
        launchStage = LaunchStage.Deploying;
        launchTick = GenTicks.SecondsToTicks(2f);
    }
    /// <summary>
    /// Spawns one smoke mote, unless the spot cannot take motes or the low-priority mote budget is
    /// full. Scale is 1.5 to 2.5 times size and spin is up to 30 either way. Velocity angle is 30
    /// to 40 with speed 0.5 to 0.7.
    /// </summary>
    public static void ThrowSmoke(Vector3 loc, Map map, float size)
    {
        if (loc.ShouldSpawnMotesAt(map) && !map.moteCounter.SaturatedLowPriority)
        {
            Rand.PushState();
            MoteThrown moteThrown = (MoteThrown)ThingMaker.MakeThing(ThingDef.Named("Kurin_Mote_Dictator_Smoke"), null);
            moteThrown.Scale = Rand.Range(1.5f, 2.5f) * size;
            moteThrown.rotationRate = Rand.Range(-30f, 30f);
            moteThrown.exactPosition = loc;
            moteThrown.SetVelocity(Rand.Range(30, 40), Rand.Range(0.5f, 0.7f));
            GenSpawn.Spawn(moteThrown, loc.ToIntVec3(), map, WipeMode.Vanish);
            Rand.PopState();
        }
    }
    /// <summary>
    /// Only the missile item def counts, and anything else is ignored. TickRare then turns any
    /// count at or above missilesCap into one ready missile and resets the count to zero.
    /// </summary>
    public void TakeMissile(Thing thing, int amount)
    {
        if (thing.def == ThingDef.Named("Kurin_Dictator_Missile"))
        {
            missile += amount;
        }
    }
    /// <summary>
    /// Reports what the partial load still needs. With cap 1 and missile 0 it returns the missile
    /// def and amount 1. Once missile reaches the cap it returns null and amount 0, which TickRare
    /// and the work giver read as a complete load.
    /// </summary>
    public ThingDef MissileDef(out int amount)
    {
        if (missile < missilesCap)
        {
            amount = missilesCap - missile;
            return ThingDef.Named("Kurin_Dictator_Missile");
        }
        amount = 0;
        return null;
    }
}
