using RimWorld;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// Marks a beam strike's target; armed, it strikes its cell with the host's power beam.
/// </summary>
public class Mote_KurinSettlementBeam : Mote
{
	/// <summary>
	/// Starts the strike on the mote's cell, the beam lasting the given seconds.
	/// </summary>
	public void LaunchDemocracy(float seconds)
	{
		var powerBeam = (PowerBeam)GenSpawn.Spawn(ThingDefOf.PowerBeam, Position, Map);
		powerBeam.duration = GenTicks.SecondsToTicks(seconds);
		powerBeam.StartStrike();
	}
}
