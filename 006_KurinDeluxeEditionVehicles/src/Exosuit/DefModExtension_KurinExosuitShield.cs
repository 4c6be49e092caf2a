using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit;

/// <summary>The exosuit's energy shield: capacity, recharge, loss per damage, cooldown, fuel price, sounds and look.</summary>
public class DefModExtension_KurinExosuitShield : DefModExtension
{
    public float energyMax;
    public float energyRechargeRate;
    public float energyLossPerDamage;
    public float energyOnReset;
    public float energySustainPrice;
    public int cooldownTicks;
    public int keepDisplayingTicks;
    public float minDrawSize;
    public float maxDrawSize;
    public SoundDef soundDefAbsorb;
    public SoundDef soundDefReboot;
    public EffecterDef breakEffecterDef;
}
