/*
 * Tests for exosuits and titans. Spawn places one at the shared Cell for the player. Unlock
 * completes upgrade nodes by name, and Gizmo and Click find and press commands by label. Results
 * are read from recorded output: played sounds through Played, drawn meshes through Drawn,
 * triggered effecters on the map and logged errors. Each test starts a new game and map first, and
 * the one that changes the titan voice setting restores it afterwards.
 */
using System.IO;
using System.Linq;
using KurinDeluxeEditionVehicles;
using KurinDeluxeEditionVehicles.Exosuit;
using KurinDeluxeEdition.KurinArmory.Glower;
using RimWorld;
using UnityEngine;
using Vehicles;
using Verse;
using Verse.AI;
using Verse.Sound;
using Xunit;
using Event = Verse.Event;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Part 006: the exosuits and titans.</summary>
    [Collection("Game")]
    public class ExosuitTests
    {
        /// <summary>
        /// Every suit spawns on this cell, and the other pawns, targets and expected draw offsets
        /// are placed relative to it.
        /// </summary>
        private static readonly IntVec3 Cell = new IntVec3(30, 0, 30);

        private static VehiclePawn_KurinExosuit Spawn(Map map, string defName = "Kurin_Vehicle_Power_Armor", bool drafted = true)
        {
            // The cast throws unless the def makes a VehiclePawn_KurinExosuit; the titan def
            // passes here too.
            var suit = (VehiclePawn_KurinExosuit)ThingMaker.MakeThing(ThingDef.Named(defName));
            suit.SetFaction(Faction.OfPlayer);
            GenSpawn.Spawn(suit, Cell, map);
            suit.drafter.Drafted = drafted;
            return suit;
        }

        private static Pawn Pilot(bool linked)
        {
            var pawn = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed("Colonist"), Faction.OfPlayer);
            // The Titanlink hediff is what the titan voice and drafting tests treat as a linked
            // pilot.
            if (linked) pawn.health.AddHediff(KurinVehicleDefOf.Kurin_Titanlink);
            return pawn;
        }

        /// <summary>
        /// Completes the named node of the suit's own upgrade tree, as if its unlock had finished.
        /// </summary>
        private static void Unlock(VehiclePawn suit, string node) => suit.CompUpgradeTree.FinishUnlock(suit.CompUpgradeTree.Props.def.GetNode(node));

        /// <summary>
        /// Gives null when no command has the label and throws when two do. Click on a missing
        /// label therefore fails with a null reference.
        /// </summary>
        private static Command Gizmo(Thing thing, string label) => thing.GetGizmos().OfType<Command>().SingleOrDefault(c => c.defaultLabel == label);

        private static void Click(Thing thing, string label) => Gizmo(thing, label).ProcessInput(Event.current);

        private static VehicleTurret Turret(VehiclePawn suit, string key) => suit.CompVehicleTurrets.turrets.SingleOrDefault(t => t.key == key);

        /// <summary>
        /// Counts every recorded play of the def, so each count covers the whole test up to that
        /// point.
        /// </summary>
        private static int Played(string defName) => SoundStarter.played.Count(p => p.def.defName == defName);

        /// <summary>
        /// Last picks the newest draw with that material, so after several draw calls the most
        /// recent pose is checked.
        /// </summary>
        private static (Mesh mesh, Vector3 position, Quaternion rotation, Material material) Drawn(string texPath) =>
            Graphics.drawn.Last(d => d.material?.name == texPath);

        /// <summary>
        /// Passes when the two vectors differ by a distance under 0.0001.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"{expected} != {actual}");

        private static DamageInfo Hit(float amount, string damage = "Bullet") => new DamageInfo(DefDatabase<DamageDef>.GetNamed(damage), amount);

        [Fact]
        public void ShieldAbsorbsHitsBreaksResetsRechargesBurnsFuelAndToggles()
        {
            TestGame.NewGame();
            var suit = Spawn(TestGame.NewMap());
            Assert.Null(Gizmo(suit, "KurinEnergyShieldEnable"));
            // Until Energy_Shield is unlocked there is no enable command; after the unlock the
            // shield starts disabled.
            Unlock(suit, "Energy_Shield");
            Assert.Equal(ShieldState.Disabled, suit.ShieldState);

            Click(suit, "KurinEnergyShieldEnable");
            Assert.Equal(ShieldState.Active, suit.ShieldState);
            Assert.Equal(0.6f, suit.Energy, 4);
            Assert.Equal(1, Played("Kurin_Sound_Exosuit_Shield_Reboot"));

            var hp = suit.HitPoints;
            suit.TakeDamage(Hit(10));
            // Each point of damage drains 0.033 energy, so a 10-point hit leaves 0.6 - 0.33 =
            // 0.27. Hit points are untouched.
            Assert.Equal(0.6f - 10 * 0.033f, suit.Energy, 4);
            Assert.Equal(hp, suit.HitPoints);
            Assert.Equal(1, Played("Kurin_Sound_Exosuit_Shield_Absorb"));

            var energy = suit.Energy;
            TestGame.Tick(1);
            // Recharge runs at 0.6 / 60 = 0.01 energy per tick.
            Assert.Equal(energy + 0.6f / 60f, suit.Energy, 4);

            suit.CompFueledTravel.fuel = 10f;
            // Ticks up to the next multiple of 250 (from tick 1, 249 ticks), where the shield
            // burns 2 fuel: 10 down to 8.
            TestGame.Tick(250 - Find.TickManager.TicksGame % 250);
            Assert.Equal(8f, suit.CompFueledTravel.fuel);

            // A 50-point hit would need 1.65 energy, far more than is left. The shield breaks,
            // drops to 0 energy and enters Resetting, and the hit still does no hull damage.
            suit.TakeDamage(Hit(50));
            Assert.Equal(ShieldState.Resetting, suit.ShieldState);
            Assert.Equal(0f, suit.Energy);
            Assert.Equal(hp, suit.HitPoints);
            Assert.Contains(suit.Map.effectersTriggered, e => e.def.defName == "Kurin_Effecter_Exosuit_Shield_Break");
            Assert.True(Gizmo(suit, "KurinEnergyShieldDisable").disabled);
            // While resetting, hits reach the hull.
            suit.TakeDamage(Hit(10));
            Assert.Equal(hp - 10, suit.HitPoints);

            // 300 ticks complete the reset, back to Active at 0.6.
            TestGame.Tick(300);
            Assert.Equal(ShieldState.Active, suit.ShieldState);
            Assert.Equal(0.6f, suit.Energy, 4);

            // Even a 5-point EMP hit breaks the shield outright.
            suit.TakeDamage(Hit(5, "EMP"));
            Assert.Equal(ShieldState.Resetting, suit.ShieldState);
            Assert.Equal(hp - 10, suit.HitPoints);
            TestGame.Tick(300);

            // Turning the shield off empties it, and the enable command stays disabled for fewer
            // than 10 ticks.
            Click(suit, "KurinEnergyShieldDisable");
            Assert.Equal(0f, suit.Energy);
            Assert.True(Gizmo(suit, "KurinEnergyShieldEnable").disabled);
            TestGame.Tick(10);
            Assert.Equal(ShieldState.Disabled, suit.ShieldState);
            Assert.False(Gizmo(suit, "KurinEnergyShieldEnable").disabled);
            suit.TakeDamage(Hit(10));
            Assert.Equal(hp - 20, suit.HitPoints);
        }

        [Fact]
        public void ShieldGizmoShowsEnergyOfTheSingleSelectedSuit()
        {
            TestGame.NewGame();
            var suit = Spawn(TestGame.NewMap());
            Unlock(suit, "Energy_Shield");
            Click(suit, "KurinEnergyShieldEnable");
            // The energy gizmo appears only while the suit is selected.
            Assert.Empty(suit.GetGizmos().OfType<Gizmo_KurinExosuitShield>());

            Find.Selector.selected.Add(suit);
            var gizmo = suit.GetGizmos().OfType<Gizmo_KurinExosuitShield>().Single();
            Assert.Equal(-100f, gizmo.Order);
            Widgets.drawn.Clear();
            gizmo.GizmoOnGUI(Vector2.zero, 200f, new GizmoRenderParms());
            // 0.6 energy shows as 60 of a 150 maximum, and the bar fill is 60 / 150 = 0.4.
            Assert.Contains(Widgets.drawn, w => w.kind == "Label" && w.label == "60 / 150");
            Assert.Contains(Widgets.drawn, w => w.kind == "FillableBar" && w.label == "0.4");
            Assert.Contains(Widgets.drawn, w => w.label == "shield energy");
        }

        [Fact]
        public void WeaponSwapExchangesThePrimaryAndSecondaryTurretsOnlyOnceUnlocked()
        {
            TestGame.NewGame();
            var suit = Spawn(TestGame.NewMap());
            // Before Secondary_Weapon is unlocked the swap still plays the rifle sound on each
            // click but keeps the primary turret and adds no secondary.
            Click(suit, "KurinVehicleSwapWeapon");
            Click(suit, "KurinVehicleSwapWeapon");
            Assert.NotNull(Turret(suit, "primary"));
            Assert.Null(Turret(suit, "secondary"));
            Assert.Equal(2, Played("Interact_Rifle"));

            Unlock(suit, "Secondary_Weapon");
            Click(suit, "KurinVehicleSwapWeapon");
            Assert.True(suit.PrimaryWeaponActive);
            Click(suit, "KurinVehicleSwapWeapon");
            // The second swap after the unlock removes the primary turret and adds the secondary
            // launcher on this suit, with 4 Plasteel shells.
            Assert.False(suit.PrimaryWeaponActive);
            Assert.Null(Turret(suit, "primary"));
            var secondary = Turret(suit, "secondary");
            Assert.Same(suit, secondary.vehicle);
            Assert.Equal("Kurin_Turret_Exosuit_Launcher", secondary.turretDef.defName);
            Assert.Equal(4, secondary.shellCount);
            Assert.Equal(ThingDef.Named("Plasteel"), secondary.loadedAmmo);

            Click(suit, "KurinVehicleSwapWeapon");
            Assert.Null(Turret(suit, "secondary"));
            // Swapping back restores the primary with 30 shells and logs no errors.
            Assert.Equal(30, Turret(suit, "primary").shellCount);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void ExosuitTurretsAreDisabledUndraftedRefilledAndDrawnByAimOrIdleOffsets()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var made = (VehiclePawn_KurinExosuit)ThingMaker.MakeThing(ThingDef.Named("Kurin_Vehicle_Power_Armor"));
            // An unspawned suit's melee turret is empty; spawning fills it to one strike.
            Assert.Equal(0, Turret(made, "melee").shellCount);
            GenSpawn.Spawn(made, Cell, map);
            var melee = Turret(made, "melee");
            Assert.Equal(1, melee.shellCount);
            var primary = Turret(made, "primary");
            // The primary turret is disabled until the suit is drafted.
            Assert.True(primary.TurretDisabled);
            made.drafter.Drafted = true;
            Assert.False(primary.TurretDisabled);

            primary.SetTarget(Cell + new IntVec3(5, 0, 0));
            made.DynamicDrawPhaseAt(DrawPhase.Draw, made.DrawPos);
            var aimed = Drawn("Kurin/Vehicle/Exosuit/Rifle");
            // Aiming 5 cells east draws the rifle at +0.5 x and -3 y, yawed 90 degrees; the blade
            // is drawn at -0.5 x.
            Near(made.DrawPos + new Vector3(0.5f, -3f, 0f), aimed.position);
            Assert.Equal(90f, aimed.rotation.eulerAngles.y, 3);
            Near(made.DrawPos + new Vector3(-0.5f, 0f, 0f), Drawn("Kurin/Vehicle/Exosuit/Blade").position);
            made.Rotation = Rot4.South;
            made.DynamicDrawPhaseAt(DrawPhase.Draw, made.DrawPos);
            // Facing south moves the aimed rifle to -0.5 x.
            Near(made.DrawPos + new Vector3(-0.5f, 0f, 0f), Drawn("Kurin/Vehicle/Exosuit/Rifle").position);

            made.drafter.Drafted = false;
            made.Rotation = Rot4.East;
            made.DynamicDrawPhaseAt(DrawPhase.Draw, made.DrawPos);
            var idle = Drawn("Kurin/Vehicle/Exosuit/Rifle");
            // Undrafted and facing east, the rifle uses its idle offset (0.1, 0, -0.3) and a
            // 180-degree yaw.
            Near(made.DrawPos + new Vector3(0.1f, 0f, -0.3f), idle.position);
            Assert.Equal(180f, idle.rotation.eulerAngles.y, 3);

            melee.shellCount = 0;
            // After a save and load the melee turret is back to one shell, although it was emptied
            // just before.
            var loaded = TestGame.SaveAndLoad<Thing>(made);
            Assert.Equal(1, Turret((VehiclePawn)loaded, "melee").shellCount);
        }

        [Fact]
        public void MeleeStrikeLeavesAGlowerAndTheFleshEffecterAtTheHit()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var suit = Spawn(map);
            var target = TestGame.SpawnPawn("Colonist", map, Cell + new IntVec3(0, 0, 4));
            var melee = Turret(suit, "melee");
            melee.SetTarget(target);
            // Firing spends the single melee shell and starts the turret progress.
            melee.FireTurret();
            Assert.Equal(0, melee.shellCount);
            Assert.True(suit.TurretProgressActive);
            TestGame.Tick(2);

            var glower = map.listerThings.AllThings.OfType<KurinGlower>().Single();
            Assert.Equal(target.Position, glower.Position);
            // The glower sits on the target's cell, but its light is placed halfway between the
            // suit's cell centre and the target's.
            Near((Cell.ToVector3Shifted() + target.Position.ToVector3Shifted()) / 2f, glower.glowerPosition);
            Assert.Equal(new Vector3(0f, 0f, 0.3f), glower.glowerOffset);
            var hit = map.effectersTriggered.Single();
            Assert.Same(KurinVehicleDefOf.Damage_HitFlesh, hit.def);
            Assert.Equal(target.Position, hit.triggeredAt[0].Cell);
            Assert.True(hit.cleanedUp);
            // One strike leaves the colonist at 75 hit points and cleans up the flesh-hit
            // effecter.
            Assert.Equal(75, target.HitPoints);

            // Within 70 more ticks the strike's progress ends without errors.
            TestGame.Tick(70);
            Assert.False(suit.TurretProgressActive);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void MissedStrikeTriggersTheLandedEffecterAndAnEmptyTurretCannotFire()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var suit = Spawn(map);
            var melee = Turret(suit, "melee");
            var dest = Cell + new IntVec3(4, 0, 0);
            melee.SetTarget(dest);
            melee.FireTurret();
            // The second fire finds no shell, so only one landed effecter and one glower appear.
            melee.FireTurret();
            TestGame.Tick(2);
            var landed = map.effectersTriggered.Single();
            Assert.Equal("Kurin_Effecter_Exosuit_Melee_Landed", landed.def.defName);
            Assert.Equal(dest, landed.triggeredAt[0].Cell);
            Assert.Single(map.listerThings.AllThings.OfType<KurinGlower>());
        }

        [Fact]
        public void DraftedMovingExosuitPlaysItsStepAndTheTerrainsStep()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var suit = Spawn(map);
            // A jogging job with the pather marked as moving is enough to start footsteps, without
            // a real path.
            suit.jobs.curJob = new Job { locomotionUrgency = LocomotionUrgency.Jog };
            suit.vehiclePather.Moving = true;
            map.terrainGrid.SetTerrain(Cell, DefDatabase<TerrainDef>.GetNamed("Sand"));
            TestGame.Tick(45);
            // Within 45 ticks on sand, one generic step and one sand step play, and the suit is
            // their maker.
            Assert.Equal(1, Played("Kurin_Sound_Exosuit_Step"));
            Assert.Equal(1, Played("Kurin_Sound_Exosuit_Step_Sand"));
            Assert.Same(suit, SoundStarter.played[0].info.Maker.Thing);
            Assert.Empty(Log.errors);
        }

        [Fact]
        public void FootstepsFollowTheTerrainAndNeedADraftedMovingSuit()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var suit = Spawn(map, drafted: false);
            suit.jobs.curJob = new Job { locomotionUrgency = LocomotionUrgency.Jog };
            suit.vehiclePather.Moving = true;
            map.terrainGrid.SetTerrain(Cell, DefDatabase<TerrainDef>.GetNamed("WaterShallow"));
            // Undrafted, a moving suit makes no footsteps in 90 ticks.
            TestGame.Tick(90);
            Assert.Empty(SoundStarter.played);

            suit.drafter.Drafted = true;
            TestGame.Tick(90);
            Assert.Equal(1, Played("Kurin_Sound_Exosuit_Step"));
            Assert.Equal(1, Played("Kurin_Sound_Exosuit_Step_Water"));

            // On EmptySpace neither the generic step nor a terrain step plays.
            map.terrainGrid.SetTerrain(Cell, DefDatabase<TerrainDef>.GetNamed("EmptySpace"));
            SoundStarter.played.Clear();
            TestGame.Tick(90);
            Assert.Empty(SoundStarter.played);
        }

        [Fact]
        public void TitanSpeaksOnBoardingLeavingRodeoAndDamageOnlyWithTheSetting()
        {
            TestGame.NewGame();
            var titan = Spawn(TestGame.NewMap(), "Kurin_Vehicle_Titan", drafted: false);
            var pilot = Pilot(linked: true);
            // Boarding a linked pilot into the first handler right after spawning plays no line
            // within 30 ticks.
            titan.handlers[0].handlers.TryAdd(pilot);
            TestGame.Tick(30);
            Assert.Empty(SoundStarter.played);

            titan.handlers[0].handlers.Remove(pilot);
            TestGame.Tick(200);
            // Leaving plays the disembark sound and a farewell line; boarding again plays the
            // embark sound and a greeting.
            Assert.Equal(1, Played("Kurin_Sound_Titan_Disembark"));
            Assert.Equal(1, Played("Kurin_Sound_Titan_Farewell"));

            titan.handlers[0].handlers.TryAdd(pilot);
            TestGame.Tick(200);
            Assert.Equal(1, Played("Kurin_Sound_Titan_Embark"));
            Assert.Equal(1, Played("Kurin_Sound_Titan_Greeting"));

            // An unlinked pawn in the second handler plays the rodeo pair.
            titan.handlers[1].handlers.TryAdd(Pilot(linked: false));
            TestGame.Tick(150);
            Assert.Equal(1, Played("Kurin_Sound_Titan_Rodeo"));
            Assert.Equal(1, Played("Kurin_Sound_Titan_RodeoAttach"));

            // 500 hit points gives the critical-damage line and 100 gives the very-doomed line.
            // The alarm plays five times over these 1200 ticks.
            titan.HitPoints = 500;
            TestGame.Tick(600);
            Assert.Equal(1, Played("Kurin_Sound_Titan_CriticalDamage"));
            titan.HitPoints = 100;
            TestGame.Tick(600);
            Assert.Equal(1, Played("Kurin_Sound_Titan_VeryDoomed"));
            Assert.Equal(5, Played("Kurin_Sound_Titan_Alarm"));

            // With voice lines off, a pilot leaving plays nothing. The finally block turns the
            // setting back on for later tests.
            ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive = false;
            try
            {
                SoundStarter.played.Clear();
                titan.handlers[0].handlers.Remove(pilot);
                TestGame.Tick(600);
                Assert.Empty(SoundStarter.played);
            }
            finally { ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive = true; }
        }

        [Fact]
        public void VoiceSettingIsLoadedWithPartSixAndSaved()
        {
            var mod = LoadedModManager.GetMod<Mod_KurinVehicle>();
            // The mod's loaded settings object is the shared Instance, so writes through either
            // one agree.
            Assert.Same(ModSettings_KurinVehicle.Instance, mod.GetSettings<ModSettings_KurinVehicle>());
            Assert.True(ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive);
            ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive = false;
            mod.WriteSettings();
            // A new mod object reads back the false just written. True is then written again so
            // the saved file keeps its default.
            var fresh = new Mod_KurinVehicle(mod.Content);
            Assert.False(ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive);
            ModSettings_KurinVehicle.Instance.isTitanVoiceLinesActive = true;
            fresh.WriteSettings();
        }

        [Fact]
        public void TitanDraftsOnlyWithTheAssaultChipOrALinkedPilot()
        {
            TestGame.NewGame();
            var titan = Spawn(TestGame.NewMap(), "Kurin_Vehicle_Titan", drafted: false);
            // Without the assault chip and with no pilot, drafting is refused for the missing
            // chip.
            Assert.False(titan.CanDraft(out var reason));
            Assert.StartsWith("KurinTitanNoAssaultChip", reason);

            var pilot = Pilot(linked: false);
            titan.handlers[0].handlers.TryAdd(pilot);
            // An unlinked pilot is refused for lacking a link; a psychic amplifier counts as one,
            // and so does a Titanlink pilot.
            Assert.False(titan.CanDraft(out reason));
            Assert.StartsWith("KurinTitanNoLink", reason);

            pilot.health.AddHediff(DefDatabase<HediffDef>.GetNamed("PsychicAmplifier"));
            Assert.True(titan.CanDraft(out _));
            titan.handlers[0].handlers.Remove(pilot);
            titan.handlers[0].handlers.TryAdd(Pilot(linked: true));
            Assert.True(titan.CanDraft(out _));

            titan.handlers[0].handlers.Clear();
            Unlock(titan, "Titan_Assault_Chip");
            // With the chip, an empty titan lacks crew, but any pilot, linked or not, lets it
            // draft.
            Assert.False(titan.CanDraft(out reason));
            Assert.StartsWith("VF_NotEnoughToOperate", reason);
            titan.handlers[0].handlers.TryAdd(Pilot(linked: false));
            Assert.True(titan.CanDraft(out _));
        }

        [Fact]
        public void TitanDeathSetsOffTheBlastButAPowerArmorsDoesNot()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var near = TestGame.SpawnPawn("Colonist", map, Cell + new IntVec3(10, 0, 5));
            var far = TestGame.SpawnPawn("Colonist", map, Cell + new IntVec3(17, 0, 0));
            var titan = Spawn(map, "Kurin_Vehicle_Titan", drafted: false);
            // The titan's death blast kills the colonist at offset (10, 5), about 11.2 cells away,
            // spares the one 17 cells away and logs a Kurin_Damage_Blast impact.
            titan.TakeDamage(Hit(2000));
            Assert.True(titan.Destroyed);
            Assert.True(near.Dead);
            Assert.False(far.Dead);
            Assert.Contains(Find.BattleLog.Entries.OfType<BattleLogEntry_ExplosionImpact>(), e => e.recipient == near && e.damageDef == KurinVehicleDefOf.Kurin_Damage_Blast);

            var other = TestGame.SpawnPawn("Colonist", map, Cell + new IntVec3(3, 0, 0));
            var suit = Spawn(map);
            // A power armor's death leaves even a colonist 3 cells away alive.
            suit.TakeDamage(Hit(2000));
            Assert.True(suit.Destroyed);
            Assert.False(other.Dead);
        }

        [Fact]
        public void PowerArmorDrawsItsReactorAndShouldersLayeredByFacing()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var suit = Spawn(map);
            Graphics.drawn.Clear();
            suit.DynamicDrawPhaseAt(DrawPhase.Draw, suit.DrawPos);
            // At the spawn rotation the reactor is drawn 1 unit above the body and both shoulders
            // 0.01 above.
            Near(suit.DrawPos + new Vector3(0f, 1f, 0f), Drawn("Kurin/Vehicle/Power_Armor/Reactor/Texture").position);
            Near(suit.DrawPos + new Vector3(0f, 0.01f, 0f), Drawn("Kurin/Vehicle/Power_Armor/Shoulder_R/Texture").position);
            Near(suit.DrawPos + new Vector3(0f, 0.01f, 0f), Drawn("Kurin/Vehicle/Power_Armor/Shoulder_L/Texture").position);

            suit.Rotation = Rot4.East;
            suit.DynamicDrawPhaseAt(DrawPhase.Draw, suit.DrawPos);
            // Facing east, the reactor and the left shoulder drop 1 unit below the body.
            Near(suit.DrawPos + new Vector3(0f, -1f, 0f), Drawn("Kurin/Vehicle/Power_Armor/Reactor/Texture").position);
            Near(suit.DrawPos + new Vector3(0f, -1f, 0f), Drawn("Kurin/Vehicle/Power_Armor/Shoulder_L/Texture").position);

            Graphics.drawn.Clear();
            Spawn(map, "Kurin_Vehicle_Titan").DynamicDrawPhaseAt(DrawPhase.Draw, Cell.ToVector3Shifted());
            // A titan draws none of the power armor's parts.
            Assert.DoesNotContain(Graphics.drawn, d => d.material?.name?.Contains("Power_Armor") == true);
        }

        [Fact]
        public void UnlockingTheTurretUpgradeRefillsMeleeAndRefundingPlacesItsThing()
        {
            TestGame.NewGame();
            var map = TestGame.NewMap();
            var suit = Spawn(map);
            var melee = Turret(suit, "melee");
            melee.shellCount = 0;
            Turret(suit, "primary").shellCount = 0;
            // Unlocking Secondary_Weapon refills the melee turret to one strike but leaves the
            // primary empty.
            Unlock(suit, "Secondary_Weapon");
            Assert.Equal(1, melee.shellCount);
            Assert.Equal(0, Turret(suit, "primary").shellCount);
            Assert.True(suit.HasSecondaryWeaponUnlocked);

            // Refunding the node removes the weapon and drops its industrial component within 2
            // cells of the suit.
            suit.CompUpgradeTree.RefundUnlock(suit.CompUpgradeTree.Props.def.GetNode("Secondary_Weapon"));
            Assert.False(suit.HasSecondaryWeaponUnlocked);
            var refund = map.listerThings.AllThings.Single(t => t.def.defName == "ComponentIndustrial");
            Assert.True(refund.Position.DistanceTo(suit.Position) <= 2f);
        }
    }
}
