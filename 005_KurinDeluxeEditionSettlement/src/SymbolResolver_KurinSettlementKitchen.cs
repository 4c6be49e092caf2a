/*
 * Lays out a kitchen around the centre of rp.rect: two autodoors, stoves with chairs to the north,
 * a brewery and drug labs to the south, and cabinets, a shelf and a lamp near the middle. Roof,
 * floors and edge walls are queued on BaseGen.symbolStack and run after Resolve returns. Before
 * the fixed table is spawned, the current outdoor temperature decides whether two climate items go
 * in: coolers, heaters, torches or campfires. A kitchen sink cabinet is added last, only when a
 * production furniture mod is detected.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class SymbolResolver_KurinSettlementKitchen : SymbolResolver
{
    /// <summary>
    /// Same shape as in the other resolvers: a pre-made thing, its cell offset from the rect
    /// centre, and its rotation.
    /// </summary>
    private struct SpawnDescriptor
    {
        public IntVec3 offset;

        public Thing thing;

        public Rot4 rot;
    }

    public override void Resolve(ResolveParams rp)
    {
        // The doors sit at x=±3 on the centre row. Three stoves face outward around (0,5), with a
        // row of three chairs at z=4. The brewery and two drug labs face south around (0,-5), with
        // three chairs at z=-4. The lamp, cabinets and shelf fill the middle.
        SpawnDescriptor[] array = new SpawnDescriptor[18]
        {
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("ToolCabinet")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("ToolCabinet")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricStove")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricStove")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricStove")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Brewery")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DrugLab"), ThingDef.Named("Steel")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DrugLab"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            }
        };
        // rp2 is a struct copy, and each push snapshots it. "roof" is pushed first, so it pops and
        // resolves last, after the edge walls, "floor" and "edgeFloor" in that order.
        ResolveParams rp2 = rp;
        BaseGen.symbolStack.Push("roof", rp2);
        rp2.floorDef = TerrainDef.Named("Concrete");
        BaseGen.symbolStack.Push("edgeFloor", rp2);
        // Sterile tile is pushed after the concrete, so "floor" resolves before "edgeFloor".
        rp2.floorDef = TerrainDef.Named("SterileTile");
        BaseGen.symbolStack.Push("floor", rp2);
        rp2.wallStuff = ThingDef.Named("BlocksMarble");
        BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", rp2);
        Map map = BaseGen.globalSettings.map;
        IntVec3 centerCell = rp.rect.CenterCell;
        // Two adjacent cells one row south of centre, at x=-1 and x=0, which share the climate
        // item choice below.
        IntVec3 c = new IntVec3(-1, 0, -1);
        IntVec3 c2 = new IntVec3(0, 0, -1);
        // Uses the outdoor temperature at generation time. At 25 degrees two passive coolers go
        // in. Between 3 and 22 inclusive, nothing is placed, and below 3 degrees a heat source is
        // chosen.
        if (map.mapTemperature.OutdoorTemp > 22f)
        {
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + c, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + c2, map);
        }
        else if (map.mapTemperature.OutdoorTemp < 3f)
        {
            // A null faction is treated the same as an Industrial-or-higher faction, so it gets
            // electric heaters.
            if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + c, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + c2, map);
            }
            else
            {
                // For a lower-tech faction, below -20 degrees gives a campfire and anything else
                // gives a torch lamp. At exactly -20 the comparison is false, so a torch lamp is
                // placed. The same test is repeated for the second cell.
                GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + c, map);
                GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + c2, map);
            }
        }
        // The climate items above were spawned without SetFaction or a rotation; only these table
        // entries take rp.faction.
        for (int i = 0; i < array.Length; i++)
        {
            SpawnDescriptor descriptor = array[i];
            Thing thing = descriptor.thing;
            thing.SetFaction(rp.faction);
            GenSpawn.Spawn(thing, centerCell + descriptor.offset, BaseGen.globalSettings.map, descriptor.rot);
        }
        // Either test is enough: one checks the package id and the other checks the mod's display
        // name.
        if (ModsConfig.IsActive("VanillaExpanded.VFEProduction") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded - Production"))
        {
            // The sink goes one west and one north of centre, facing South, and is spawned without
            // a faction.
            IntVec3 loc = new IntVec3(-1, 0, 1);
            Thing sink = ThingMaker.MakeThing(ThingDef.Named("VFE_KitchenSinkCabinet"));
            Rot4 rot = Rot4.South;
            GenSpawn.Spawn(sink, centerCell + loc, map, rot);
        }
    }
}
