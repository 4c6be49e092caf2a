// Stand-in for the host game (RimWorld), not the real thing: an explosive's wick, and killing a thing.
using System.Collections.Generic;
using System.Globalization;
using Verse;
using Verse.Sound;

namespace RimWorld
{
    public class WickMessage
    {
        public int ticksLeft;
        public string wickMessagekey;
        public MessageTypeDef messageType;
    }

    public partial class CompProperties_Explosive : CompProperties
    {
        public IntRange wickTicks = new IntRange(140, 150);
        public List<WickMessage> wickMessages;
        public CompProperties_Explosive() { compClass = typeof(CompExplosive); }
    }

    /// <summary>A wick that, once started, burns for the props' wick ticks.</summary>
    public partial class CompExplosive : ThingComp
    {
        public bool wickStarted;
        public int wickTicksLeft;
        public Sustainer wickSoundSustainer;
        public bool destroyedThroughDetonation;
        public CompProperties_Explosive Props => (CompProperties_Explosive)props;

        public virtual void StartWick(Thing instigator = null)
        {
            if (wickStarted) return;
            wickStarted = true;
            // The wick here only starts its countdown, with the instigator ignored. RimWorld's
            // StartWick also starts the hiss sustainer.
            wickTicksLeft = Props.wickTicks.RandomInRange;
        }
    }

    [DefOf]
    public static partial class SoundDefOf
    {
        public static SoundDef MetalHitImportant, HissSmall;
    }
}

namespace Verse
{
    public partial class Thing
    {
        public bool SpawnedOrAnyParentSpawned => ThingOwnerUtility.SpawnedParentOrMe(this) != null;
        public string GetCustomLabelNoCount(bool includeHp = true) => LabelNoCount;

        /// <summary>Destroyed as killed.</summary>
        public virtual void Kill(DamageInfo? dinfo = null, Hediff exactCulprit = null) => Destroy(DestroyMode.KillFinalize);
    }

    public static partial class GenText
    {
        public static string ToStringSecondsFromTicks(this int numTicks) => (numTicks / 60f).ToString("F1", CultureInfo.InvariantCulture) + "s";
    }
}
