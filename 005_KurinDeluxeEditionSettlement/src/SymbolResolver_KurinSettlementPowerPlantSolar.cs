/*
 * Builds a solar power-plant block: five solar generators are spawned at fixed offsets from the
 * rectangle's centre cell, and a paved floor step is queued on the BaseGen symbol stack, which
 * resolves after the generators are already on the map.
 */
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class SymbolResolver_KurinSettlementPowerPlantSolar : SymbolResolver
{
    /// <summary>
    /// One placement: the offset from the centre cell, the created thing, and its spawn rotation.
    /// </summary>
    private struct SpawnDescriptor
    {
        public IntVec3 offset;
        public Thing thing;
        public Rot4 rot;
    }

    public override void Resolve(ResolveParams rp)
    {
        // One row at z -1 with x at -8, -4, 0, 4 and 8, spaced 4 apart. With a centre of
        // (50,0,50), they land at x 42, 46, 50, 54 and 58, all at z 49.
        SpawnDescriptor[] array = new SpawnDescriptor[5]
        {
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("SolarGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("SolarGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("SolarGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("SolarGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(8, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("SolarGenerator")),
                rot = Rot4.North
            }
        };
        // A struct copy, so setting floorDef does not change rp.
        ResolveParams resolveParams = rp;
        resolveParams.floorDef = TerrainDef.Named("PavedTile");
        // This is the only queued step, so nothing is refuelled here. The floor resolves after
        // Resolve returns.
        BaseGen.symbolStack.Push("floor", resolveParams);
        var center = rp.rect.CenterCell;
        foreach (SpawnDescriptor descriptor in array)
        {
            var thing = descriptor.thing;
            // Faction ownership is set before each generator is spawned.
            thing.SetFaction(rp.faction);
            GenSpawn.Spawn(thing, center + descriptor.offset, BaseGen.globalSettings.map, descriptor.rot);
        }
    }
}
