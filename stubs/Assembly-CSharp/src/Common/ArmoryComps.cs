// Stand-in for the host game (RimWorld), not the real thing: the shield, power plant, power transmitter and stun comps, which
// the parts only look for on a def.
namespace RimWorld
{
    using Verse;

    public partial class CompShield : ThingComp { }
    public partial class CompPowerPlant : CompPowerTrader { }
    public partial class CompPowerTransmitter : CompPower { }
    public partial class CompStunnable : ThingComp { }
}
