/*
 * Builds a power-plant block of a settlement around the centre of the rectangle it is given. It
 * places chemfuel generators directly on the map and queues floor and refuel steps on the BaseGen
 * symbol stack. When Dubs Bad Hygiene is active, it also places water and sewage buildings and
 * queues a water-fill step. Queued symbols only resolve after Resolve returns, and they run in
 * reverse order of pushing.
 */
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class SymbolResolver_KurinSettlementPowerPlantMisc : SymbolResolver
{
    /// <summary>
    /// One placement: a cell offset from the rectangle's centre cell, a thing already created and
    /// waiting to be spawned, and the rotation to spawn it with.
    /// </summary>
    private struct SpawnDescriptor
    {
        public IntVec3 offset;
        public Thing thing;
        public Rot4 rot;
    }

    public override void Resolve(ResolveParams rp)
    {
        // Ten generators in two rows, at z 0 and z -2, with x stepping by 2 from -10 to -2. With a
        // centre of (50,0,50), the first lands at (40,0,50) and the last at (48,0,48). Every thing
        // is created here, before any of them is spawned.
        SpawnDescriptor[] array =
        [
            new SpawnDescriptor
            {
                offset = new IntVec3(-10, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-10, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-6, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-6, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChemfuelPoweredGenerator")),
                rot = Rot4.North
            }
        ];
        // ResolveParams is a struct, so this is a copy, and setting floorDef on it leaves rp
        // unchanged for the placements below.
        ResolveParams resolveParams = rp;
        resolveParams.floorDef = TerrainDef.Named("PavedTile");
        BaseGen.symbolStack.Push("floor", resolveParams);
        // The stack is last-in first-out, so refuel resolves before floor. Both resolve after this
        // method returns, which means the generators spawned below already exist when refuel runs.
        BaseGen.symbolStack.Push("refuel", resolveParams);

        // Every offset in both tables is added to this cell, so the whole layout moves with the
        // rectangle's centre.
        var center = rp.rect.CenterCell;
        foreach (SpawnDescriptor descriptor in array)
        {
            var thing = descriptor.thing;
            // The faction is assigned before spawning, so each building enters the map already
            // owned by rp.faction.
            thing.SetFaction(rp.faction);
            GenSpawn.Spawn(thing, center + descriptor.offset, BaseGen.globalSettings.map, descriptor.rot);
        }

        // The mod counts as active if it matches either the package id or the display name.
        if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
        {
            // Water and sewage layout east of centre: seven electric pumps form an L, with a
            // column at x 3 from z 1 down to z -2 and a row at z -2 for x 0 to 2. Treatment
            // buildings sit at x 4 and x 8, and the tower sits at (1,0).
            SpawnDescriptor[] array2 =
            [
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SewageTreatment")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("PumpingStation")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WaterTreatment")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(2, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ElectricPump")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WaterTowerL")),
                    rot = Rot4.North
                }
            ];
            // Pushed last, so it resolves first, then refuel, then floor. Pushing it before the
            // spawn loop changes nothing, because no queued symbol resolves until Resolve returns.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementFillWater", resolveParams);
            for (int i = 0; i < array2.Length; i++)
            {
                var spawnDescriptor = array2[i];
                var thing = spawnDescriptor.thing;
                // Like the generators, each water building takes rp.faction before it is spawned.
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, center + spawnDescriptor.offset, BaseGen.globalSettings.map,
                    spawnDescriptor.rot);
            }
        }
    }
}
