/*
 * Drives an exosuit vehicle. Each spawned tick it plays footstep sounds and voice lines for
 * health, pilot and rodeo, runs a short turret timer and an energy shield, and it swaps between
 * two turret setups on request. The shield is a small state machine built from shieldActive,
 * ticksToReset and Drafted: ToggleShield or Break sets those values, TickExosuitShield counts the
 * cooldown down and recharges energy, and PreApplyDamage and TakeDamage spend energy to absorb
 * hits. DrawShield reads the same energy and the last absorbed hit to size and pulse the bubble.
 * Tuning comes from three def mod extensions, read on each access, and upgrades come from the
 * vehicle's upgrade tree.
 */
using Verse;
using RimWorld;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using Verse.Sound;
using HarmonyLib;
using RimWorld.Planet;
using Vehicles;
namespace KurinDeluxeEditionVehicles.Exosuit
{
    /// <summary>
    /// Exosuit vehicle pawn. On top of VehiclePawn it hooks Tick, the draw phase, the damage entry
    /// points, drafting, gizmos and saving, and takes its per-def settings from mod extensions
    /// rather than from fields.
    /// </summary>
    public class VehiclePawn_KurinExosuit : VehiclePawn
    {
        #region Graphics
        /// <summary>
        /// Overlay graphics are fetched from the graphic database on every access, sized like the
        /// main graphic and tinted with the vehicle's two draw colors, so a colour change shows on
        /// the next draw.
        /// </summary>
        private Graphic graphicPowerArmorReactor => GraphicDatabase.Get<Graphic_Multi>("Kurin/Vehicle/Power_Armor/Reactor/Texture", ShaderDatabase.Cutout, Graphic.drawSize, DrawColor, DrawColorTwo);
        private Graphic graphicPowerArmorShoulderR => GraphicDatabase.Get<Graphic_Multi>("Kurin/Vehicle/Power_Armor/Shoulder_R/Texture", ShaderDatabase.Cutout, Graphic.drawSize, DrawColor, DrawColorTwo);
        private Graphic graphicPowerArmorShoulderL => GraphicDatabase.Get<Graphic_Multi>("Kurin/Vehicle/Power_Armor/Shoulder_L/Texture", ShaderDatabase.Cutout, Graphic.drawSize, DrawColor, DrawColorTwo);
        #endregion
        #region Energy Shield Properties
        /// <summary>
        /// Current shield charge. TickExosuitShield caps it at EnergyMax, and a hit can push it
        /// below zero just before Break sets it back to zero.
        /// </summary>
        public float energy;
        /// <summary>
        /// Direction of the last absorbed hit, used by AbsorbedDamage to place the impact flash.
        /// </summary>
        private Vector3 impactAngleVect;
        /// <summary>
        /// Angle of the last absorbed hit; DrawShield turns the pulse overlay to face it.
        /// </summary>
        private float lastAbsorbAngle;
        /// <summary>
        /// The player's on/off choice, flipped by ToggleShield; ShieldState combines it with
        /// ticksToReset and Drafted.
        /// </summary>
        private bool shieldActive;
        private bool primaryWeaponActive;
        /// <summary>
        /// Counts 10-tick steps after StartTurretProgress; TickExosuit ends the run once the count
        /// passes 5.
        /// </summary>
        public int turretProgress;
        private bool turretProgressActive;
        /// <summary>
        /// Shield cooldown in ticks. A value of -1 or 0 means no cooldown, and a positive value
        /// makes a drafted shield Resetting. Break sets it to cooldownTicks, switching the shield
        /// off sets it to 10, and Reset puts it back to -1.
        /// </summary>
        protected int ticksToReset = -1;
        /// <summary>
        /// Start values of -9999 put the last display and the last absorbed hit far in the past. A
        /// new exosuit therefore neither shows the shield for the keep-display window nor draws the
        /// hit pulse.
        /// </summary>
        protected int lastKeepDisplayTick = -9999;
        private int lastAbsorbDamageTick = -9999;
        public int KeepDisplayingTicks => kurinExosuitShieldModExtension.keepDisplayingTicks;
        public float EnergyMax => kurinExosuitShieldModExtension.energyMax;
        /// <summary>
        /// The extension's recharge rate is divided by 60, the game's ticks per second. For
        /// example, a rate of 0.6 gives 0.01 energy per tick.
        /// </summary>
        public float EnergyGainPerTick => kurinExosuitShieldModExtension.energyRechargeRate / 60f;
        public float Energy => energy;
        public bool ShieldActive => shieldActive;
        public bool PrimaryWeaponActive => primaryWeaponActive;
        public bool TurretProgressActive => turretProgressActive;
        #endregion
        #region Mod Extensions
        /// <summary>
        /// Each of these looks up the extension on the def every time it is read, and returns null
        /// when the def lacks that extension. The shield code reads the shield extension without a
        /// null check, so a def that unlocks the shield must carry it.
        /// </summary>
        private DefModExtension_KurinExosuitShield kurinExosuitShieldModExtension => def.GetModExtension<DefModExtension_KurinExosuitShield>();
        private DefModExtension_KurinExosuitSFX kurinExosuitSFXModExtension => def.GetModExtension<DefModExtension_KurinExosuitSFX>();
        private DefModExtension_KurinExosuit kurinExosuitMainModExtension => def.GetModExtension<DefModExtension_KurinExosuit>();
        #endregion
        #region Pawn Properties

        /// <summary>
        /// True when the upgrade tree has the node with this fixed key unlocked; CanDraft uses it
        /// to let a Titan draft without a pilot.
        /// </summary>
        public bool HasAssaultChip
        {
            get
            {
                UpgradeNode node = CompUpgradeTree.Props.def.GetNode("Titan_Assault_Chip");
                if (CompUpgradeTree.NodeUnlocked(node))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The same unlock check for the shield node. The shield's tick, draw, damage, gizmo and
        /// inspect paths are all gated on it.
        /// </summary>
        public bool HasShield
        {
            get
            {
                UpgradeNode node = CompUpgradeTree.Props.def.GetNode("Energy_Shield");
                if (CompUpgradeTree.NodeUnlocked(node))
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasSecondaryWeaponUnlocked
        {
            get
            {
                // The secondary weapon counts as unlocked only when the def allows two weapons,
                // names an upgrade key and that node is unlocked. Without the extension the result
                // is false.
                if (kurinExosuitMainModExtension != null && kurinExosuitMainModExtension.exosuitCanEquipTwoWeapons && !kurinExosuitMainModExtension.secondaryWeaponUpgradeKey.NullOrEmpty())
                {
                    UpgradeNode node = CompUpgradeTree.Props.def.GetNode(kurinExosuitMainModExtension.secondaryWeaponUpgradeKey);
                    if (CompUpgradeTree.NodeUnlocked(node))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool PilotHasLink
        {
            get
            {
                // Handlers are checked in order, and any handler whose role is not "driver" is
                // skipped, so a linked pilot in a later driver handler is still found.
                if (!handlers.NullOrEmpty())
                {
                    foreach (VehicleHandler handler in handlers)
                    {
                        // A fresh list is built for each handler and only driver pawns are
                        // collected. Any of them with the Titanlink hediff or a psylink counts as
                        // a link.
                        List<Pawn> pilots = new List<Pawn>();
                        if (handler.role.key == "driver")
                        {
                            pilots.AddRange(handler.handlers);
                        }
                        else
                        {
                            continue;
                        }
                        foreach (Pawn pilot in pilots)
                        {
                            if (pilot.health.hediffSet.HasHediff(KurinVehicleDefOf.Kurin_Titanlink) || pilot.HasPsylink)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks to see if the exosuit has an operator
        /// </summary>
        public bool HasOperator
        {
            get
            {
                foreach (VehicleHandler handler in handlers)
                {
                    // A movement handler counts only when its occupant count equals the role's
                    // SlotsToOperate exactly.
                    if (handler.role.HandlingTypes.HasFlag(HandlingTypeFlags.Movement) && handler.handlers.Count == handler.role.SlotsToOperate)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool HasPilot
        {
            get
            {
                foreach (VehicleHandler handler in handlers)
                {
                    // A pilot means a driver role holding exactly one pawn.
                    if (handler.role.key == "driver" && handler.handlers.Count == 1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool HasRodeo
        {
            get
            {
                foreach (VehicleHandler handler in handlers)
                {
                    // A rodeo means the rodeo role holds exactly one pawn.
                    if (handler.role.key == "rodeo" && handler.handlers.Count == 1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion
        #region Shield Behavior Properties
        public ShieldState ShieldState
        {
            get
            {
                if (HasShield)
                {
                    // Undrafted always reads as Disabled, even during a cooldown, so
                    // TickExosuitShield neither counts ticksToReset down nor recharges while
                    // undrafted. For example, drafted and on with ticksToReset at -1 gives Active,
                    // while drafted with ticksToReset at 300 gives Resetting whether or not the
                    // shield is on.
                    if (!Drafted || (ticksToReset <= 0 && !ShieldActive))
                    {
                        return ShieldState.Disabled;
                    }
                    else if (ticksToReset <= 0 && ShieldActive)
                    {
                        return ShieldState.Active;
                    }
                    return ShieldState.Resetting;
                }
                return ShieldState.Disabled;
            }
        }
        /// <summary>
        /// Shield can only be visible if you are drafted, or is hostile, or has been damaged within <see cref="KeepDisplayingTicks"/>.
        /// </summary>
        protected bool ShouldDisplayShield
        {
            get
            {
                if (HasShield)
                {
                    if (!Spawned)
                    {
                        return false;
                    }
                    else if (Drafted)
                    {
                        return true;
                    }
                    else if (Faction.HostileTo(Faction.OfPlayer))
                    {
                        return true;
                    }
                    else if (Find.TickManager.TicksGame < lastKeepDisplayTick + KeepDisplayingTicks)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
        #endregion
        public override void Tick()
        {
            // Exosuit logic runs after the vehicle's own tick on every game tick.
            base.Tick();
            TickExosuit();
        }
        public virtual void TickExosuit()
        {
            // TickRare is driven here every 250 ticks of the global tick count, so all exosuits
            // run it on the same tick.
            if (Find.TickManager.TicksGame % 250 == 0)
            {
                this.TickRare();    
            }
            // Everything below, including shield cooldown and recharge, pauses while the exosuit
            // is in a caravan or off a map.
            if (!this.IsCaravanMember() && this.Map != null && Spawned)
            {
                TickExosuitFootstep();
                // Every 10 ticks the voice lines advance one step and the turret timer moves on.
                // From StartTurretProgress, turretProgress goes from 0 to 6 over six 10-tick steps
                // and the seventh step calls EndTurretProgress, about 60 to 70 ticks in all.
                if(Find.TickManager.TicksGame % 10 == 0)
                {
                    TickTitanVoiceover();
                    if (turretProgressActive && turretProgress <= 5)
                    {
                        turretProgress++;
                    }
                    else if(turretProgressActive && turretProgress > 5)
                    {
                        EndTurretProgress();
                    }
                }
                if (HasShield)
                {
                    TickExosuitShield();
                }

                // Damage voice lines need a single pilot, the mod setting and voice enabled on the
                // def. By health fraction: 0.65 down to just above 0.35 plays critical damage,
                // 0.35 down to just above 0.15 plays doomed, and 0.15 or below plays very doomed
                // and the alarm, each on its own interval. Above 0.65 nothing plays.
                if (HasPilot && ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive && kurinExosuitSFXModExtension != null && kurinExosuitSFXModExtension.voiceEnabled)
                {
                    float percentageRemaining = this.statHandler.HealthPercent;

                    // IsHashIntervalTick offsets the interval by the thing's hash, so several
                    // exosuits do not all speak on the same tick.
                    if (this.IsHashIntervalTick(kurinExosuitSFXModExtension.titanCriticalDamageQuotaInterval))
                    {
                        if (percentageRemaining <= 0.65f && percentageRemaining > 0.35f)
                        {
                            SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                            kurinExosuitSFXModExtension.soundDefVoiceCriticalDamage.PlayOneShot(info);
                        }
                        else if (percentageRemaining <= 0.35f && percentageRemaining > 0.15f)
                        {
                            SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                            kurinExosuitSFXModExtension.soundDefVoiceDoomed.PlayOneShot(info);
                        }
                    }

                    if (this.IsHashIntervalTick(kurinExosuitSFXModExtension.titanVeryDoomedQuotaInterval))
                    {
                        if (percentageRemaining <= 0.15f)
                        {
                            SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                            kurinExosuitSFXModExtension.soundDefVoiceVeryDoomed.PlayOneShot(info);
                        }
                    }

                    if (this.IsHashIntervalTick(kurinExosuitSFXModExtension.titanAlarmQuotaInterval))
                    {
                        if (percentageRemaining <= 0.15f)
                        {
                            SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                            kurinExosuitSFXModExtension.soundDefTitanAlarm.PlayOneShot(info);
                        }
                    }
                }
            }
        }

        public override void DynamicDrawPhaseAt(DrawPhase phase, Vector3 drawLoc, bool flip = false)
        {
            // Extra layers are drawn only in the Draw phase, before the base vehicle draw. The
            // three power armor parts are tied to that exact def name.
            if (phase == DrawPhase.Draw)
            {
                if (HasShield)
                {
                    DrawShield();
                }

                if (this.def.defName == "Kurin_Vehicle_Power_Armor")
                {
                    DrawPowerArmorReactor();
                    DrawPowerArmorShoulderRight();
                    DrawPowerArmorShoulderLeft();
                }
            }
            base.DynamicDrawPhaseAt(phase, drawLoc, flip);
        }

        public void DrawPowerArmorReactor()
        {
            // Each part is drawn at the vehicle's position, raised by an altitude offset from
            // KurinExosuit_Utility that decides how it stacks against the body.
            Vector3 layerOffset = new Vector3(0f, KurinExosuit_Utility.GetLayerForPowerArmorReactor(this), 0f);
            graphicPowerArmorReactor.Draw(DrawPos + layerOffset, Rotation, this);
        }
        public void DrawPowerArmorShoulderRight()
        {
            Vector3 layerOffset = new Vector3(0f, KurinExosuit_Utility.GetLayerForPowerArmorShoulderR(this), 0f);
            graphicPowerArmorShoulderR.Draw(DrawPos + layerOffset, Rotation, this);
        }
        public void DrawPowerArmorShoulderLeft()
        {
            Vector3 layerOffset = new Vector3(0f, KurinExosuit_Utility.GetLayerForPowerArmorShoulderL(this), 0f);
            graphicPowerArmorShoulderL.Draw(DrawPos + layerOffset, Rotation, this);
        }
        public void DrawShield()
        {
            // Active requires Drafted, so of the ShouldDisplayShield branches only the drafted one
            // can lead to a bubble being drawn here.
            if (HasShield && ShieldState == ShieldState.Active && ShouldDisplayShield)
            {
                // Mathf.Lerp clamps its factor to the range 0 to 1, so raw energy above 1 draws
                // the maximum size. For example, a minimum of 1.5, a maximum of 2.5 and energy of
                // 0.4 give 1.9.
                float bubbleSize = Mathf.Lerp(kurinExosuitShieldModExtension.minDrawSize, kurinExosuitShieldModExtension.maxDrawSize, energy);
                Vector3 drawPos = this.Drawer.DrawPos;
                // The bubble is placed at the meta overlay altitude, above the vehicle's own
                // layers.
                drawPos.y = AltitudeLayer.MetaOverlays.AltitudeFor();
                Vector3 bubbleScale = new Vector3(bubbleSize, 1f, bubbleSize);
                Material material = KurinExosuit_ShieldUtility.BubbleMat;
                // energyMax is floored at 0.1 so the ratio stays finite. Below a quarter of the
                // maximum the low-energy material is used, for example at 0.2 out of 1.0.
                float energyPct = Energy / Mathf.Max(0.1f, kurinExosuitShieldModExtension.energyMax);

                if (energyPct < 0.25f)
                {
                    material = KurinExosuit_ShieldUtility.BubbleMatLow;
                }

                // The base bubble turns one degree per game tick and wraps every 360 ticks.
                float angle = Find.TickManager.TicksGame % 360;
                Matrix4x4 matrix;
                matrix = default(Matrix4x4);

                matrix.SetTRS(drawPos, Quaternion.AngleAxis(angle, Vector3.up), bubbleScale);
                Graphics.DrawMesh(MeshPool.plane10, matrix, material, 0);
                // For 24 ticks after an absorbed hit, a second copy turned to the hit angle fades
                // out linearly. For example, 12 ticks after the hit its alpha is 1 - 12/24 = 0.5.
                int ticksSinceAbsorb = Find.TickManager.TicksGame - lastAbsorbDamageTick;
                if (ticksSinceAbsorb < 24)
                {
                    if (energyPct < 0.25f)
                    {
                        material = KurinExosuit_ShieldUtility.BubbleMatLowPulsed;
                    }
                    else
                    {
                        material = KurinExosuit_ShieldUtility.BubbleMatPulsed;
                    }
                    Matrix4x4 matrix2;
                    matrix2 = default(Matrix4x4);
                    matrix2.SetTRS(drawPos, Quaternion.AngleAxis(lastAbsorbAngle, Vector3.up), bubbleScale);
                    float pulseAlpha = 1f - ticksSinceAbsorb / 24f;
                    Graphics.DrawMesh(MeshPool.plane10, matrix2, FadedMaterialPool.FadedVersionOf(material, pulseAlpha), 0);
                }
            }
        }
        public override IEnumerable<Gizmo> GetGizmos()
		{
			// Base vehicle gizmos come first; the exosuit gizmos are added only while the exosuit
			// is spawned.
			foreach (Gizmo gizmo in base.GetGizmos())
			{
				yield return gizmo;
			}
			if (!this.Spawned)
			{
				yield break;
			}
            if (kurinExosuitMainModExtension != null && kurinExosuitMainModExtension.exosuitCanEquipTwoWeapons)
            {
                // The icon and description show the weapon the swap will switch to. The action
                // swaps first, then plays a rifle sound at the exosuit.
                Command_Action gizmoWeaponSwap = new Command_Action()
                {
                    icon = this.PrimaryWeaponActive ? ContentFinder<Texture2D>.Get("Kurin/UI/SwapWeaponToSecondary/Texture", true) : ContentFinder<Texture2D>.Get("Kurin/UI/SwapWeaponToPrimary/Texture", true),
                    defaultLabel = "KurinVehicleSwapWeapon".Translate(),
                    defaultDesc = this.PrimaryWeaponActive ? "KurinVehicleSwapWeaponSecondaryDesc".Translate() : "KurinVehicleSwapWeaponPrimaryDesc".Translate(),
                    hotKey = KeyBindingDefOf.Designator_Cancel,
                    action = delegate ()
                    {
                        DoWeaponSwap();
                        SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                        SoundDef.Named("Interact_Rifle").PlayOneShot(info);

                    }
                };
                yield return gizmoWeaponSwap;
            }
            if (HasShield)
            {
                // The toggle appears only while drafted. It is greyed out during any cooldown,
                // including the 10 ticks after switching the shield off.
                if (HasShield && Drafted)
                {
                    Command_Toggle shieldToggle = new Command_Toggle
                    {
                        icon = this.ShieldActive ? ContentFinder<Texture2D>.Get("Kurin/UI/VehicleShieldOff/Texture", true) : ContentFinder<Texture2D>.Get("Kurin/UI/VehicleShieldOn/Texture", true),
                        defaultLabel = this.ShieldActive ? "KurinEnergyShieldDisable".Translate() : "KurinEnergyShieldEnable".Translate(),
                        defaultDesc = "KurinEnergyShieldEnableDesc".Translate(),
                        hotKey = KeyBindingDefOf.Command_ItemForbid,
                        toggleAction = delegate ()
                        {
                            ToggleShield();
                        },
                        isActive = (() => this.ShieldActive)
                    };
                    if (this.ticksToReset > 0)
                    {
                        shieldToggle.Disable("KurinEnergyShieldCooldown".Translate());
                    }
                    yield return shieldToggle;
                }
                // The status gizmo is offered whether or not the exosuit is drafted;
                // GetGizmosShield applies its own conditions.
                foreach (Gizmo gizmo in GetGizmosShield())
                {
                    yield return gizmo;
                }
                if (DebugSettings.ShowDevGizmos)
                {
                    // Breaks the shield as if it were overloaded: energy drops to zero and the
                    // full cooldown starts.
                    Command_Action breakCommand = new Command_Action();
                    breakCommand.defaultLabel = "DEV: Break";
                    breakCommand.action = delegate ()
                    {
                        this.Break();
                    };
                    yield return breakCommand;
                    if (ticksToReset > 0)
                    {
                        Command_Action clearResetCommand = new Command_Action();
                        clearResetCommand.defaultLabel = "DEV: Clear reset";
                        clearResetCommand.action = delegate ()
                        {
                            // Sets the cooldown to 0 without calling Reset. The shield therefore
                            // comes back with whatever energy it had (0 after a break) and
                            // recharges from there, with no reboot effect.
                            this.ticksToReset = 0;
                        };
                        yield return clearResetCommand;
                    }
                }
            }
            yield break;
        }

        private IEnumerable<Gizmo> GetGizmosShield()
        {
            // The status readout appears only for the player's own exosuit when it is the single
            // selected thing, so a multi-selection shows none.
            if (Faction == Faction.OfPlayer && this.HasShield && Find.Selector.SingleSelectedThing == this)
            {
                Gizmo_KurinExosuitShield gizmo_EnergyShieldStatus = new Gizmo_KurinExosuitShield();
                gizmo_EnergyShieldStatus.Vehicle = this;
                yield return gizmo_EnergyShieldStatus;
            }
        }
        public override string GetInspectString()
        {
            // When the exosuit is held by something other than a map, only the base text is shown.
            if (this.ParentHolder is Map == false && this.ParentHolder != null)
            {
                return base.GetInspectString();
            }
            StringBuilder stringBuilder = new StringBuilder(base.GetInspectString());
            stringBuilder.AppendLine();
            if (Spawned && HasShield && ticksToReset > 0)
            {
                // The cooldown is shown in seconds from ticksToReset. TrimEndNewlines removes the
                // blank line added above when nothing follows it.
                stringBuilder.AppendLine("CooldownTime".Translate() + ": " + ticksToReset.ToStringSecondsFromTicks());
            }
            return stringBuilder.ToString().TrimEndNewlines();
        }
        public override bool CanDraft(out string reason)
        {
            reason = string.Empty;
            bool debug = VehicleMod.settings.debug.debugDraftAnyVehicle;
            // Vehicle comps are asked first. With the debug draft-any setting on, a comp's refusal
            // is ignored only if that comp reports it as toggleable.
            foreach (ThingComp t in AllComps)
            {
                if (t is VehicleComp comp && !comp.CanDraft(out string compReason, out bool toggles))
                {
                    if (!debug || !toggles)
                    {
                        reason = compReason;
                        return false;
                    }
                }
            }
            // A Titan without the assault chip needs a pilot, and that pilot must have a Titanlink
            // or a psylink. With the chip, neither check applies, and the debug setting skips
            // both.
            if (kurinExosuitMainModExtension != null && kurinExosuitMainModExtension.isTitan)
            {
                if (!debug && !HasAssaultChip && !HasPilot)
                {
                    reason = "KurinTitanNoAssaultChip".Translate(this);
                    return false;
                }
                if (!debug && !HasAssaultChip && HasPilot && !PilotHasLink)
                {
                    reason = "KurinTitanNoLink".Translate(this);
                    return false;
                }
            }
            // Finally, enough operators for movement are required unless debug drafting is on.
            if (!debug && !CanMoveWithOperators)
            {
                reason = "VF_NotEnoughToOperate".Translate(this);
                return false;
            }
            return true;
        }

        public override void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed)
        {
            // absorbed starts false, so any path that returns without setting it lets the damage
            // through.
            absorbed = false;
            if (HasShield)
            {
                // When the shield is off, cooling down, undrafted or unspawned, damage takes the
                // normal path.
                if (ShieldState != ShieldState.Active || !Spawned)
                {
                    base.PreApplyDamage(ref dinfo, out absorbed);
                    return;
                }

                // EMP empties and breaks the shield and returns with absorbed still false. The EMP
                // hit is not absorbed and the shield enters its cooldown.
                if (dinfo.Def == DamageDefOf.EMP)
                {
                    energy = 0f;
                    Break();
                    return;
                }
                // While Active, positive damage is always absorbed, even the hit that breaks the
                // shield. For example, with energy 0.8 and energyLossPerDamage 0.02, a 20 damage
                // hit leaves 0.4 and flashes, while a 50 damage hit leaves -0.2 and breaks the
                // shield.
                if (dinfo.Amount > 0)
                {
                    energy -= (dinfo.Amount * kurinExosuitShieldModExtension.energyLossPerDamage);
                    if (energy < 0f)
                    {
                        Break();
                    }
                    else
                    {
                        AbsorbedDamage(dinfo);
                    }
                    absorbed = true;
                    return;
                }
            }
            else
            {
                base.PreApplyDamage(ref dinfo, out absorbed);
            }
        }

        public override DamageWorker.DamageResult TakeDamage(DamageInfo dinfo, IntVec2 cell)
        {
            // Follows the same shield rules as PreApplyDamage. EMP breaks the shield and still
            // hands the hit to the base method, and positive damage spends energy and returns an
            // empty result instead of being applied.
            if (HasShield)
            {
                if (ShieldState != ShieldState.Active || !Spawned)
                {
                    return base.TakeDamage(dinfo, cell);
                }
                
                if (dinfo.Def == DamageDefOf.EMP)
                {
                    energy = 0f;
                    Break();
                    return base.TakeDamage(dinfo, cell);
                }
                if (dinfo.Amount > 0f)
                {
                    energy -= (dinfo.Amount * kurinExosuitShieldModExtension.energyLossPerDamage);
                    if (energy < 0f)
                    {
                        Break();
                    }
                    else
                    {
                        AbsorbedDamage(dinfo);
                    }
                    return this.ApplyAbsorbed(dinfo);
                }
            }
            return base.TakeDamage(dinfo, cell);
        }

        public override void Kill(DamageInfo? dinfo, DestroyMode destroyMode = DestroyMode.KillFinalize, bool spawnWreckage = true)
        {
            // A Titan explodes on death with radius 16, using the mod's blast damage and the huge
            // blast's sound. This runs before base.Kill.
            if (kurinExosuitMainModExtension != null && kurinExosuitMainModExtension.isTitan)
            {
                GenExplosion.DoExplosion(Position, this.Map, 16f, KurinVehicleDefOf.Kurin_Damage_Blast, null, 100, 55f, KurinVehicleDefOf.Kurin_Damage_Huge_Blast.soundExplosion, null, null, null, null, 0.6f);
            }
            base.Kill(dinfo, destroyMode, spawnWreckage);
        }
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            // On spawn, and again after load, the voice counters are parked and turrets without
            // ammunition are refilled.
            base.SpawnSetup(map, respawningAfterLoad);
            this.ReloadVoicelines();
            this.RefillMelee();
        }

        protected override void PostLoad()
        {
            base.PostLoad();
            this.ReloadVoicelines();
            this.RefillMelee();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // Saved values are the shield charge, cooldown, keep-display tick, on/off choice and
            // weapon choice. A missing lastKeepDisplayTick loads as 0 rather than -9999, and a
            // missing weapon choice loads as primary. The turret timer, the last absorbed hit and
            // the voice counters are not saved; ReloadVoicelines resets the voice counters.
            Scribe_Values.Look(ref energy, "energy", 0f);
            Scribe_Values.Look(ref ticksToReset, "ticksToReset", -1);
            Scribe_Values.Look(ref lastKeepDisplayTick, "lastKeepDisplayTick", 0);
            Scribe_Values.Look(ref shieldActive, "shieldActive", false);
            Scribe_Values.Look(ref primaryWeaponActive, "primaryWeaponActive", true);
        }
        public void RefillMelee()
        {
            CompVehicleTurrets comp = CompVehicleTurrets;
            if (comp != null)
            {
                // Only turrets whose turretDef has no ammunition are reloaded, and they are given
                // a null ammo def.
                foreach (VehicleTurret vehicleTurret in comp.turrets.Where(x => x.turretDef.ammunition is null))
                {
                    vehicleTurret.ReloadCannon(null);
                }
            }
        }

        public void ReloadVoicelines()
        {
            // Counters are set to 49, just under their cap of 50. The next voice step moves them
            // to 50, and the trigger values 1, 2, 15 and 20 are not reached again until a counter
            // is reset to 0, so a pawn already aboard at spawn or load does not replay embark or
            // rodeo lines.
            rodeoProgress = 49;
            rodeoDetachProgress = 49;
            pilotProgress = 49;
            pilotDisembarkProgress = 49;
        }

        /// <summary>
        /// Voice sequencing counters, advanced every 10 ticks by TickTitanVoiceover and capped at
        /// 50.
        /// </summary>
        public int rodeoProgress;
        public int rodeoDetachProgress;
        public int pilotProgress;
        public int pilotDisembarkProgress;

        #region Energy Shield Behavior
        /// <summary>
        /// To keep the shield display up longer, call this function every time after absorbing damage.
        /// </summary>
        public void KeepDisplaying()
        {
            lastKeepDisplayTick = Find.TickManager.TicksGame;
        }
        private void AbsorbedDamage(DamageInfo dinfo)
        {
            // Plays the absorb sound, then a flash half a cell from the center on the side
            // opposite dinfo.Angle. The flash size is 2 + amount/10, capped at 10, with one dust
            // puff per whole unit of size: a 30 damage hit gives size 5 and 5 puffs, and 80 or
            // more damage gives size 10 and 10 puffs.
            if (kurinExosuitShieldModExtension.soundDefAbsorb != null)
            {
                kurinExosuitShieldModExtension.soundDefAbsorb.PlayOneShot(new TargetInfo(Position, this.Map));
            }
            impactAngleVect = Vector3Utility.HorizontalVectorFromAngle(dinfo.Angle);
            Vector3 effectPos = base.TrueCenter() + (Vector3Utility.RotatedBy(impactAngleVect, 180f) * 0.5f);
            float flashSize = Mathf.Min(10f, 2f + dinfo.Amount / 10f);
            FleckMaker.Static(effectPos, this.Map, FleckDefOf.ExplosionFlash, flashSize);
            int dustPuffCount = (int)flashSize;
            for (int i = 0; i < dustPuffCount; i++)
            {
                FleckMaker.ThrowDustPuff(effectPos, this.Map, Rand.Range(0.8f, 1.2f));
            }
            // The tick and angle feed the pulse in DrawShield, and KeepDisplaying extends how long
            // the shield counts as shown.
            lastAbsorbDamageTick = Find.TickManager.TicksGame;
            lastAbsorbAngle = dinfo.Angle;
            KeepDisplaying();
        }

        private DamageWorker.DamageResult ApplyAbsorbed(DamageInfo dinfo)
        {
            DamageWorker.DamageResult result = new DamageWorker.DamageResult();
			if (dinfo.Amount > 0)
            {
                dinfo.SetAmount(0f);
				return result;
            }
			return result;
        }
        private void Break()
        {
            // The effect size is taken before energy is zeroed. From the damage paths, energy is
            // already 0 or below here, so Lerp gives minDrawSize.
            float breakEffectSize = Mathf.Lerp(kurinExosuitShieldModExtension.minDrawSize, kurinExosuitShieldModExtension.maxDrawSize, energy);

            if (kurinExosuitShieldModExtension.breakEffecterDef != null)
            {
                kurinExosuitShieldModExtension.breakEffecterDef.SpawnAttached(this, MapHeld, breakEffectSize);
            }
            FleckMaker.Static(base.TrueCenter(), this.Map, FleckDefOf.ExplosionFlash, 12f);
            for (int i = 0; i < 6; i++)
            {
                FleckMaker.ThrowDustPuff(base.TrueCenter() + Vector3Utility.HorizontalVectorFromAngle(Rand.Range(0, 360)) * Rand.Range(0.3f, 0.6f), this.Map, Rand.Range(0.8f, 1.2f));
            }
            energy = 0f;
            // A positive cooldownTicks puts a drafted shield into Resetting, and TickExosuitShield
            // calls Reset when the count reaches zero. With cooldownTicks of 0 or less, a shield
            // that is on reads as Active again at zero energy, without Reset.
            ticksToReset = kurinExosuitShieldModExtension.cooldownTicks;
        }
        private void Reset()
        {
            // Restores the shield after a cooldown: ticksToReset goes back to -1 and energy is set
            // to energyOnReset, so a shield returning from a break starts at that value rather
            // than at zero.
            if (kurinExosuitShieldModExtension.soundDefReboot != null)
            {
                kurinExosuitShieldModExtension.soundDefReboot.PlayOneShot(new TargetInfo(Position, Map));
            }
            FleckMaker.ThrowLightningGlow(base.TrueCenter(), this.Map, 3f);
            ticksToReset = -1;
            energy = kurinExosuitShieldModExtension.energyOnReset;
        }

        /// <summary>
        /// Charges the shield's upkeep to the fuel comp; TickExosuitShield calls this every 250
        /// ticks while the shield is Active. Nothing happens without a fuel comp or the shield
        /// extension.
        /// </summary>
        public void EatPowerCellEnergy()
        {
            if (CompFueledTravel != null && kurinExosuitShieldModExtension != null)
            {
                CompFueledTravel.ConsumeFuel(kurinExosuitShieldModExtension.energySustainPrice);
            }
        }

        public void ToggleShield()
        {
            // Turning the shield on calls Reset at once, so energy jumps to energyOnReset and any
            // cooldown is cleared. Turning it off zeroes energy and starts a 10-tick cooldown;
            // while drafted, TickExosuitShield counts that down and then calls Reset, which plays
            // the reboot effect and restores energyOnReset while the shield stays off.
            shieldActive = !shieldActive;
            if (shieldActive)
            {
                Reset();
            }
            else
            {
                energy = 0f;
                ticksToReset = 10;
            }
        }

        #endregion
        #region Secondary Weapon Behavior

        /// <summary>
        /// Starts the timer that TickExosuit advances every 10 ticks and ends by itself.
        /// </summary>
        public void StartTurretProgress()
        {
            turretProgress = 0;
            turretProgressActive = true;
        }
        public void EndTurretProgress()
        {
            turretProgress = 0;
            turretProgressActive = false;
        }

        public void DoWeaponSwap()
        {
            // The flag is flipped first, so PrimaryWeaponActive below already names the weapon
            // being switched to. Nothing else happens unless both weapon keys are set.
            primaryWeaponActive = !primaryWeaponActive;
            if (!kurinExosuitMainModExtension.primaryWeaponKey.NullOrEmpty() && !kurinExosuitMainModExtension.secondaryWeaponKey.NullOrEmpty())
            {
                List<VehicleTurret> currentlyListedTurrets = CompVehicleTurrets.turrets;
                List<VehicleTurret> allTurretsInModExtension = kurinExosuitMainModExtension.turrets;
                // Current turrets are looked up by key in the comp's list, and templates in the
                // extension's list. When a key is missing, Find returns null and Contains(null) is
                // false. A missing secondary is then not removed, and a missing primary counts as
                // absent and is added.
                VehicleTurret primaryTurretCurrent = currentlyListedTurrets.Find(t => t.key == kurinExosuitMainModExtension.primaryWeaponKey);
                VehicleTurret secondaryTurretCurrent = currentlyListedTurrets.Find(t => t.key == kurinExosuitMainModExtension.secondaryWeaponKey);
                VehicleTurret primaryTurretNew = allTurretsInModExtension.Find(t => t.key == kurinExosuitMainModExtension.primaryWeaponKey);
                VehicleTurret secondaryTurretNew = allTurretsInModExtension.Find(t => t.key == kurinExosuitMainModExtension.secondaryWeaponKey);

                if (!currentlyListedTurrets.NullOrEmpty() && !allTurretsInModExtension.NullOrEmpty())
                {
                    // A real swap happens when the secondary is not locked behind an upgrade or
                    // its upgrade is unlocked. Otherwise the else branch only makes sure the
                    // primary is present, although the flag has still been flipped.
                    if ((kurinExosuitMainModExtension.secondaryWeaponLockedByUpgrade && HasSecondaryWeaponUnlocked) || kurinExosuitMainModExtension.secondaryWeaponLockedByUpgrade == false)
                    {

                        if (this.PrimaryWeaponActive)
                        {
                            try
                            {
                                // When switching to primary, the secondary is removed if it is
                                // listed. Then, if the primary is not listed, its template is
                                // added and each turret with the primary key is reloaded with the
                                // first allowed ammo def. Failures are logged rather than thrown,
                                // so the second step still runs after the first fails.
                                if (currentlyListedTurrets.Contains(secondaryTurretCurrent))
                                {
                                    CompVehicleTurrets.RemoveTurret(kurinExosuitMainModExtension.secondaryWeaponKey);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error("Unable to remove " + kurinExosuitMainModExtension.secondaryWeaponKey + " from " + this + ". Turret not found." + ex);
                            }
                            try
                            {
                                if (!currentlyListedTurrets.Contains(primaryTurretCurrent))
                                {
                                    CompVehicleTurrets.AddTurret(primaryTurretNew, null);
                                    foreach (VehicleTurret newVehicleTurret in currentlyListedTurrets)
                                    {
                                        if (newVehicleTurret.key == kurinExosuitMainModExtension.primaryWeaponKey)
                                        {
                                            ThingDef thingDefForReloading = newVehicleTurret.turretDef.ammunition.AllowedThingDefs.FirstOrDefault();
                                            newVehicleTurret.ReloadCannon(thingDefForReloading);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error("[VehicleFramework]" + " Unable to unlock " + GetType() + " to " + LabelShort + ". \nException: " + ex);
                            }
                            // Runs after both steps, even when one of them failed.
                            CompVehicleTurrets.CheckDuplicateKeys();
                        }
                        else
                        {
                            // Mirrors the primary branch with the two keys swapped.
                            try
                            {
                                if (currentlyListedTurrets.Contains(primaryTurretCurrent))
                                {
                                    CompVehicleTurrets.RemoveTurret(kurinExosuitMainModExtension.primaryWeaponKey);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error("Unable to remove " + kurinExosuitMainModExtension.primaryWeaponKey + " from " + this + ". Turret not found." + ex);
                            }
                            try
                            {
                                if (!currentlyListedTurrets.Contains(secondaryTurretCurrent))
                                {
                                    CompVehicleTurrets.AddTurret(secondaryTurretNew, null);
                                    foreach (VehicleTurret newVehicleTurret in currentlyListedTurrets)
                                    {
                                        if (newVehicleTurret.key == kurinExosuitMainModExtension.secondaryWeaponKey)
                                        {
                                            ThingDef thingDefForReloading = newVehicleTurret.turretDef.ammunition.AllowedThingDefs.FirstOrDefault();
                                            newVehicleTurret.ReloadCannon(thingDefForReloading);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error("[VehicleFramework]" + " Unable to unlock " + GetType() + " to " + LabelShort + ". \nException: " + ex);
                            }
                            CompVehicleTurrets.CheckDuplicateKeys();
                        }
                    }
                    else
                    {
                        // Locked secondary: only the primary template is added, if it is missing,
                        // and reloaded.
                        try
                        {
                            if (!currentlyListedTurrets.Contains(primaryTurretCurrent))
                            {
                                CompVehicleTurrets.AddTurret(primaryTurretNew, null);
                                foreach (VehicleTurret newVehicleTurret in currentlyListedTurrets)
                                {
                                    if (newVehicleTurret.key == kurinExosuitMainModExtension.primaryWeaponKey)
                                    {
                                        ThingDef thingDefForReloading = newVehicleTurret.turretDef.ammunition.AllowedThingDefs.FirstOrDefault();
                                        newVehicleTurret.ReloadCannon(thingDefForReloading);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("[VehicleFramework]" + " Unable to unlock " + GetType() + " to " + LabelShort + ". \nException: " + ex);
                        }
                        CompVehicleTurrets.CheckDuplicateKeys();
                    }
                }
            }
        }
        #endregion
        #region Tick and Verbs
        public virtual void TickExosuitShield()
        {
            if (HasShield)
            {
                // An unspawned exosuit loses its charge. Resetting counts the cooldown down by one
                // per tick and calls Reset at zero. Active adds EnergyGainPerTick and caps at
                // EnergyMax; for example, 0.01 per tick takes the shield from 0.5 to 1.0 in 50
                // ticks.
                if (!Spawned || this == null)
                {
                    energy = 0f;
                }
                else if (ShieldState == ShieldState.Resetting)
                {
                    ticksToReset--;
                    if (ticksToReset <= 0)
                    {
                        Reset();
                    }
                }
                else if (ShieldState == ShieldState.Active)
                {
                    energy += this.EnergyGainPerTick;
                    if (energy > EnergyMax)
                    {
                        energy = EnergyMax;
                    }
                }
                // Upkeep is charged on the same global 250-tick beat as TickRare, and only while
                // the shield is Active.
                if (Find.TickManager.TicksGame % 250 == 0 && ShieldState == ShieldState.Active)
                {
                    EatPowerCellEnergy();
                }
            }
        }
        public virtual void TickExosuitFootstep()
        {
            try
            {
                // Footsteps play only while drafted and moving. Exceptions are logged so that a
                // sound failure does not stop the tick.
                if (this.Drafted && this.vehiclePather.Moving && kurinExosuitSFXModExtension != null)
                {
                    KurinExosuit_Utility.ExecuteExosuitFootstepSound(this);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("Something went wrong during TickExosuitFootstep. Exception message: " + ex.Message);
            }

        }

        public virtual void TickTitanVoiceover()
        {
            try
            {
                // Runs every 10 ticks. Each counter climbs by one per call up to 50, and a line
                // plays when the counter hits a set value, so each line plays once per sequence;
                // the opposite condition resets the counter to 0 to rearm it. The PawnEntered and
                // PawnExited checks only test whether those event defs are registered on the
                // vehicle.
                if (ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive && kurinExosuitSFXModExtension != null && kurinExosuitSFXModExtension.voiceEnabled)
                {
                    // Rodeo
                    if (!this.HasPilot)
                    {
                        // With no pilot but a rodeo, the rodeo line plays on the second call,
                        // about 10 ticks after the first.
                        if (this.HasRodeo)
                        {
                            if (this.EventRegistry.lookup.Keys.Where((VehicleEventDef vehicleEventDef) => vehicleEventDef.defName == "PawnEntered").Count() != 0)
                            {
                                if (rodeoProgress < 50) { rodeoProgress++; }
                                if (rodeoProgress == 2)
                                {
                                    SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                    kurinExosuitSFXModExtension.soundDefTitanRodeo.PlayOneShot(info);
                                }

                            }
                        }
                        else if (!this.HasRodeo)
                        {
                            rodeoProgress = 0;
                        }
                    }
                    // Pilot Embark and Disembark
                    if (this.HasPilot)
                    {
                        // With a pilot, the disembark counter is rearmed. The embark line plays on
                        // the first call and the greeting on the twentieth, about 190 ticks later,
                        // but only if the pilot has a link.
                        pilotDisembarkProgress = 0;
                        if (this.EventRegistry.lookup.Keys.Where((VehicleEventDef vehicleEventDef) => vehicleEventDef.defName == "PawnEntered").Count() != 0)
                        {
                            if (pilotProgress < 50) { pilotProgress++; }
                            if (pilotProgress == 1)
                            {
                                SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                kurinExosuitSFXModExtension.soundDefTitanEmbark.PlayOneShot(info);
                            }
                            if (pilotProgress == 20 && PilotHasLink)
                            {
                                SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                kurinExosuitSFXModExtension.soundDefTitanPilotGreeting.PlayOneShot(info);
                            }
                        }
                        // Rodeo while piloted: the rodeo line plays at count 2 and the attach line
                        // at 15, and the detach counter is rearmed.
                        if (HasRodeo)
                        {
                            if (this.EventRegistry.lookup.Keys.Where((VehicleEventDef vehicleEventDef) => vehicleEventDef.defName == "PawnEntered").Count() != 0)
                            {
                                rodeoDetachProgress = 0;
                                if (rodeoProgress < 50) { rodeoProgress++; }
                                if (rodeoProgress == 2)
                                {
                                    SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                    kurinExosuitSFXModExtension.soundDefTitanRodeo.PlayOneShot(info);
                                }
                                if (rodeoProgress == 15)
                                {
                                    SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                    kurinExosuitSFXModExtension.soundDefTitanRodeoAttach.PlayOneShot(info);
                                }
                            }
                        }
                        if (!HasRodeo)
                        {
                            rodeoProgress = 0;
                        }
                        // No rodeo while piloted: the detach line plays when the detach counter
                        // reaches 15. Because that counter is parked at 49 on spawn and load, no
                        // detach line plays unless a rodeo was seen first.
                        if(!HasRodeo)
                        {
                            if (this.EventRegistry.lookup.Keys.Where((VehicleEventDef vehicleEventDef) => vehicleEventDef.defName == "PawnExited").Count() != 0)
                            {
                                if (rodeoDetachProgress < 50) { rodeoDetachProgress++; }
                                if (rodeoDetachProgress == 15)
                                {
                                    SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                    kurinExosuitSFXModExtension.soundDefTitanRodeoDetach.PlayOneShot(info);
                                }
                            }
                        }
                    }
                    else if (!this.HasPilot)
                    {
                        // With no pilot, the pilot counter is rearmed. The disembark line plays on
                        // the first call and the sayonara line on the twentieth.
                        if (this.EventRegistry.lookup.Keys.Where((VehicleEventDef vehicleEventDef) => vehicleEventDef.defName == "PawnExited").Count() != 0)
                        {
                            pilotProgress = 0;
                            if (pilotDisembarkProgress < 50) { pilotDisembarkProgress++; }
                            if (pilotDisembarkProgress == 1)
                            {
                                SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                kurinExosuitSFXModExtension.soundDefTitanDisembark.PlayOneShot(info);
                            }
                            if (pilotDisembarkProgress == 20)
                            {
                                SoundInfo info = SoundInfo.InMap(this, MaintenanceType.None);
                                kurinExosuitSFXModExtension.soundDefTitanPilotSayonara.PlayOneShot(info);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("Something went wrong during TickTitanVoiceover. Exception message: " + ex.Message);
            }

        }
        #endregion
    }
}
