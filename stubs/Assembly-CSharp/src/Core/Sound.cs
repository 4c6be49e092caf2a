// Stand-in for the host game (Verse.Sound), not the real thing: sounds play nothing; what was played is recorded for a test to read.
using System.Collections.Generic;
using System.Linq;

namespace Verse.Sound
{
    public struct SoundInfo
    {
        public TargetInfo Maker;
        public MaintenanceType Maintenance;
        public static SoundInfo OnCamera(MaintenanceType maint = MaintenanceType.None) => new SoundInfo { Maintenance = maint, Maker = TargetInfo.Invalid };
        public static SoundInfo InMap(TargetInfo maker, MaintenanceType maint = MaintenanceType.None) => new SoundInfo { Maker = maker, Maintenance = maint };
        public static implicit operator SoundInfo(TargetInfo source) => InMap(source);
        public static implicit operator SoundInfo(Thing sourceThing) => InMap(sourceThing);
    }

    public enum MaintenanceType { None, PerTick, PerTickRare, PerFrame }

    public class Sustainer
    {
        public readonly SoundDef def;
        public SoundInfo info;
        public bool Ended { get; private set; }
        public int lastMaintainTick;
        public Sustainer(SoundDef def, SoundInfo info) { this.def = def; this.info = info; Maintain(); }
        public void Maintain() => lastMaintainTick = Find.TickManager?.TicksGame ?? 0;
        public void End()
        {
            Ended = true;
            SoundStarter.sustainers.Remove(this);
        }
    }

    public static class SoundStarter
    {
        /// <summary>Every one-shot played, in order.</summary>
        public static readonly List<(SoundDef def, SoundInfo info)> played = new List<(SoundDef, SoundInfo)>();
        /// <summary>The sustainers playing now.</summary>
        public static readonly List<Sustainer> sustainers = new List<Sustainer>();

        public static void PlayOneShot(this SoundDef soundDef, SoundInfo info) { if (soundDef != null) played.Add((soundDef, info)); }
        /// <summary>
        /// The onlyThisMap argument is ignored and the sound is always recorded, while the game
        /// skips the sound when another map is shown.
        /// </summary>
        public static void PlayOneShotOnCamera(this SoundDef soundDef, Map onlyThisMap = null) { if (soundDef != null) played.Add((soundDef, SoundInfo.OnCamera())); }
        /// <summary>Run at the end of each tick: a per-tick sustainer not maintained this tick ends.</summary>
        public static void EndUnmaintainedSustainers()
        {
            foreach (var s in sustainers.ToList())
                if (s.info.Maintenance == MaintenanceType.PerTick && s.lastMaintainTick < (Find.TickManager?.TicksGame ?? 0)) s.End();
        }

        public static Sustainer TrySpawnSustainer(this SoundDef soundDef, SoundInfo info)
        {
            if (soundDef == null) return null;
            var s = new Sustainer(soundDef, info);
            sustainers.Add(s);
            return s;
        }
    }
}
