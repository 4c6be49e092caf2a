/*
 * Replaces the base explosive's blast with a missile strike, spawned when the wick burns down or
 * when the parent is killed. CompTick runs an optional countdown into the wick, keeps the hiss
 * sustainer alive, posts timed wick messages and calls DetonateWarhead once wickTicksLeft runs
 * out. DetonateWarhead stops the sound, spawns the strike at the parent's cell and kills the
 * parent. It sets destroyedThroughDetonation first, so PostDestroy does not fire a second strike.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEditionVehicles.Dominant
{
    public class CompExplosive_KurinDictator : CompExplosive
    {
        /// <summary>
        /// Above zero, this counts down by one each tick and lights the wick when it reaches zero;
        /// -1 means no countdown is pending.
        /// </summary>
        private int countdownTicksLeft = -1;

        public override void CompTick()
        {
            if (countdownTicksLeft > 0)
            {
                countdownTicksLeft--;
                if (countdownTicksLeft == 0)
                {
                    StartWick();
                    countdownTicksLeft = -1;
                }
            }
            if (!wickStarted)
            {
                return;
            }
            // The sustainer is created on the first burning tick, which also plays the metal hit
            // once; later ticks only maintain it so the hiss keeps playing.
            if (wickSoundSustainer == null)
            {
                StartWickSustainer();
            }
            else
            {
                wickSoundSustainer.Maintain();
            }
            if (Props.wickMessages != null)
            {
                foreach (WickMessage wickMessage in Props.wickMessages)
                {
                    // Messages are matched against wickTicksLeft before this tick's decrement, so
                    // a message with ticksLeft 60 is posted on the tick where exactly 60 remain.
                    if (wickMessage.ticksLeft == wickTicksLeft && wickMessage.wickMessagekey != null)
                    {
                        Messages.Message(wickMessage.wickMessagekey.Translate(parent.GetCustomLabelNoCount(false), wickTicksLeft.ToStringSecondsFromTicks()), parent, wickMessage.messageType ?? MessageTypeDefOf.NeutralEvent, false);
                    }
                }
            }
            wickTicksLeft--;
            // The check is <= rather than ==, so a wick that starts at zero or below still
            // detonates on its first burning tick.
            if (wickTicksLeft <= 0)
            {
                DetonateWarhead(parent.MapHeld);
            }
        }

        public override void PostDestroy(DestroyMode mode, Map previousMap)
        {
            // Only a kill sets off the strike; vanish, deconstruct, other destroy modes and the kill
            // that ends a detonation leave nothing. The spawn check is skipped because the parent is
            // already off the map, and previousMap stands in for it.
            if (mode == DestroyMode.KillFinalize && !destroyedThroughDetonation) DetonateWarhead(previousMap, true);
        }

        private void StartWickSustainer()
        {
            SoundDefOf.MetalHitImportant.PlayOneShot(new TargetInfo(parent.PositionHeld, parent.MapHeld));
            SoundInfo info = SoundInfo.InMap(parent, MaintenanceType.PerTick);
            wickSoundSustainer = SoundDefOf.HissSmall.TrySpawnSustainer(info);
        }

        private void EndWickSustainer()
        {
            if (wickSoundSustainer != null)
            {
                wickSoundSustainer.End();
                wickSoundSustainer = null;
            }
        }

        private void DetonateWarhead(Map map, bool ignoreUnspawned = false)
        {
            if (!ignoreUnspawned)
            {
                if (!parent.SpawnedOrAnyParentSpawned) return;
            }
            EndWickSustainer();
            // The wick is cleared before the map check, so even a detonation that aborts on a null
            // map stops the sound and the burning.
            wickStarted = false;
            if (map == null)
            {
                Log.Warning("Tried to detonate CompExplosive_Dominator in a null map.");
                return;
            }

            // Custom missile
            var missile = ThingMaker.MakeThing
                    (ThingDef.Named("Kurin_Dictator_Missile_Strike")) as KurinDictator_Strike;
            GenSpawn.Spawn(missile, parent.Position, map);
            // The yield is fixed at 100 whatever the parent's explosive properties say.
            missile.yield = 100f;
            
            if (!parent.Destroyed)
            {
                // This is set before Kill so that the PostDestroy with KillFinalize caused by Kill
                // skips its own strike.
                destroyedThroughDetonation = true;
                parent.Kill();
            }
        }
    }
}
