/*
 * Plain def data set from XML and read elsewhere. Any sound left out of the XML stays null, and
 * footstepIntervalBase and the quota intervals stay zero. Nothing here plays a sound or checks
 * voiceEnabled.
 */
using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit;

/// <summary>The exosuit's footsteps and the titan's voice lines.</summary>
public class DefModExtension_KurinExosuitSFX : DefModExtension
{
    public float footstepIntervalBase;
    public SoundDef soundDefFootstepDefault;
    public SoundDef soundDefFootstepSand;
    public SoundDef soundDefFootstepVegetation;
    public SoundDef soundDefFootstepWater;
    public SoundDef soundDefFootstepMud;
    public SoundDef soundDefFootstepSoil;
    public SoundDef soundDefFootstepWood;
    public SoundDef soundDefFootstepMetal;
    public SoundDef soundDefFootstepConcrete;
    public bool voiceEnabled;
    /// <summary>
    /// These three intervals are whole numbers; whatever reads them decides their unit.
    /// </summary>
    public int titanCriticalDamageQuotaInterval;
    public int titanVeryDoomedQuotaInterval;
    public int titanAlarmQuotaInterval;
    public SoundDef soundDefVoiceCriticalDamage;
    public SoundDef soundDefVoiceDoomed;
    public SoundDef soundDefVoiceVeryDoomed;
    public SoundDef soundDefTitanAlarm;
    public SoundDef soundDefTitanEmbark;
    public SoundDef soundDefTitanPilotGreeting;
    public SoundDef soundDefTitanDisembark;
    public SoundDef soundDefTitanPilotSayonara;
    public SoundDef soundDefTitanRodeo;
    public SoundDef soundDefTitanRodeoAttach;
    public SoundDef soundDefTitanRodeoDetach;
}
