/*
 * Furnishes a workshop room during RimWorld base generation. It builds a fixed list of furniture
 * and workbenches, each placed by an offset from the center of rp.rect, and queues the roof,
 * floors, meal placement and an edge-walls symbol on BaseGen.symbolStack. It spawns climate
 * devices at once, chosen by the map's outdoor temperature and the faction's tech level, then
 * spawns every listed thing with its rotation and faction. The queued symbols resolve only after
 * Resolve returns, so everything spawned here is already on the map when walls, floors and roof
 * are generated. A styling station is added last when Ideology is active.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// A base-generation resolver run through the symbol stack. It keeps no state of its own, so all
/// input comes from the ResolveParams and BaseGen.globalSettings.map.
/// </summary>
public class SymbolResolver_KurinSettlementWorkshopMain : SymbolResolver
{
    /// <summary>
    /// One planned placement: an already-made thing, where it goes relative to the rect's center
    /// cell, and which way it faces.
    /// </summary>
    private struct SpawnDescriptor
    {
        /// <summary>
        /// Added to rp.rect.CenterCell. x runs east to west, z runs north to south, and y is always
        /// 0 here. For example, (-5,0,-2) with a center at (50,0,40) lands at (45,0,38).
        /// </summary>
        public IntVec3 offset;

        /// <summary>
        /// Created when the array is built, so each entry holds its own unspawned instance. The
        /// loop below may flick it, then gives it a faction and spawns it once.
        /// </summary>
        public Thing thing;

        /// <summary>
        /// Passed to GenSpawn.Spawn, where it also sets how a multi-cell footprint such as a bench
        /// or table is laid out.
        /// </summary>
        public Rot4 rot;
    }

    /// <summary>
    /// Does its own spawning at once and defers structure (walls, floors, roof, meals) to symbols
    /// pushed on the stack, which run after this method returns. Offsets span x from -9 to 9 and z
    /// from -6 to 6 around the center, whatever the size of rp.rect.
    /// </summary>
    public override void Resolve(ResolveParams rp)
    {
        // The layout table. All things are made and their defs looked up here, before any symbol
        // is pushed or anything is spawned. Entries with a second ThingDef get that material as
        // stuff, and the rest use the one-argument MakeThing. Array order is spawn order. That
        // matters because each spawn uses WipeMode.Vanish and can clear a thing an earlier entry
        // already placed in its footprint.
        var array = new SpawnDescriptor[]
        {
            new()
            {
                // The two autodoors sit on the center column at z +6 and z -6, the northernmost
                // and southernmost rows the layout uses, and both are rotated East.
                offset = new IntVec3(0, 0, 6),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(0, 0, -6),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(-5, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Table1x2c"), ThingDef.Named("Steel")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-5, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(5, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(0, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-7, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ToolCabinet")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-4, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ToolCabinet")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(3, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ToolCabinet")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(6, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("ToolCabinet")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-6, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-5, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-4, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-6, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-5, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-7, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-3, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-2, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(3, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(5, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(7, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(5, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(9, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-6, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-8, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("FabricationBench")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-5, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("FabricationBench")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-9, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableMachining")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-9, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableMachining")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-7, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricSmithy")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-4, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricSmithy")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-2, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableButcher"), ThingDef.Named("Steel")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-2, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableSculpting"), ThingDef.Named("Steel")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(2, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Electric_Tailoring_Bench"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(2, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Electric_Tailoring_Bench"), ThingDef.Named("Steel")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(4, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Electric_Tailoring_Bench"), ThingDef.Named("Steel")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(6, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Electric_Tailoring_Bench"), ThingDef.Named("Steel")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(4, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Electric_Tailoring_Bench"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(6, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Electric_Tailoring_Bench"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(8, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricTailoringBench"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(9, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricTailoringBench"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(9, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableStonecutter"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(9, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableStonecutter"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(7, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("TableSculpting"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(6, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricSmelter")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(3, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricSmelter")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(2, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("ElectricSmelter")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-7, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-5, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-8, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-8, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-7, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-4, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(-1, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(-1, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(1, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(2, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(4, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(6, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(4, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(6, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(8, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(8, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(8, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(8, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(7, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new()
            {
                offset = new IntVec3(6, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(3, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(3, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            }
        };
        // ResolveParams is a struct, so localrp is a copy. Edits below never reach rp, and each
        // Push stores the values as they are at that moment.
        var localrp = rp;

        // Pushed first, so it resolves last, after the walls, meals and floors. It receives rp's
        // values unchanged.
        BaseGen.symbolStack.Push("roof", localrp);

        localrp.floorDef = TerrainDef.Named("Concrete");

        // The edgeFloor symbol receives Concrete as its floorDef.
        BaseGen.symbolStack.Push("edgeFloor", localrp);

        // Overwriting floorDef after the previous push leaves edgeFloor's stored copy on Concrete,
        // while the floor symbol gets MetalTile.
        localrp.floorDef = TerrainDef.Named("MetalTile");

        BaseGen.symbolStack.Push("floor", localrp);

        // wallStuff is set only now, so the roof and both floor symbols keep the original
        // rp.wallStuff, while the last two symbols get BlocksMarble.
        localrp.wallStuff = ThingDef.Named("BlocksMarble");

        // Pushed before the walls, so it runs after them but before the floors. Tables spawned in
        // the loop below are already on the map when it runs.
        BaseGen.symbolStack.Push("randomlyPlaceMealsOnTables", localrp);

        // Pushed last, so the stack pops it first once Resolve returns. It receives MetalTile as
        // floorDef and BlocksMarble as wallStuff.
        BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", localrp);

        // Everything spawned below goes straight onto this map instead of through the symbol
        // stack.
        var map = BaseGen.globalSettings.map;

        // Anchor for every offset in this method, including the climate devices and the styling
        // station.
        var cell = rp.rect.CenterCell;

        // These four cells are shared by whichever climate device is chosen. The same offsets
        // serve coolers, torch lamps, campfires and heaters.
        var westOffset = new IntVec3(-8, 0, 0);

        var centerOffset = new IntVec3(2, 0, 0);

        var eastOffset = new IntVec3(8, 0, -2);

        var innerOffset = new IntVec3(-3, 0, -1);

        // Three bands: above 22 gets coolers, below 3 gets heating, and anything from 3 to 22
        // inclusive spawns no climate device. All of these spawn before the layout loop, with no
        // faction set and default rotation.
        if (map.mapTemperature.OutdoorTemp > 22f)
        {
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), cell + westOffset, map);

            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), cell + centerOffset, map);

            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), cell + eastOffset, map);

            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), cell + innerOffset, map);
        }
        else if (map.mapTemperature.OutdoorTemp < 3f)
        {
            // Heaters are the default here. A null faction, or one at Industrial tech or above,
            // falls to the else branch. Only a non-null faction below Industrial gets fuel-based
            // light and heat.
            if (rp.faction != null && rp.faction.def.techLevel < TechLevel.Industrial)
            {
                // Below -20 a pre-Industrial faction gets campfires, otherwise torch lamps. For
                // example, -25 gives Campfire and -10 gives TorchLamp. Exactly -20 gives
                // TorchLamp, since the test is strict.
                var thingDef = ((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingDef.Named("TorchLamp") : ThingDef.Named("Campfire"));
                GenSpawn.Spawn(ThingMaker.MakeThing(thingDef), cell + westOffset, map);

                GenSpawn.Spawn(ThingMaker.MakeThing(thingDef), cell + centerOffset, map);

                GenSpawn.Spawn(ThingMaker.MakeThing(thingDef), cell + eastOffset, map);

                GenSpawn.Spawn(ThingMaker.MakeThing(thingDef), cell + innerOffset, map);
            }
            else
            {
                // For example, an outdoor temperature of 0 with a null faction reaches this branch
                // and places four heaters.
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), cell + westOffset, map);

                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), cell + centerOffset, map);

                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), cell + eastOffset, map);

                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), cell + innerOffset, map);
            }
        }

        // Spawns the layout in array order after the climate devices. A listed thing whose
        // footprint overlaps one of them can displace it under WipeMode.Vanish.
        foreach (var spawnDescriptor in array)
        {
            var thing = spawnDescriptor.thing;

            // Only ElectricSmelter and Kurin_Electric_Tailoring_Bench things that have a
            // CompFlickable are flicked; no other def gets through the test. DoFlick toggles the
            // switch while the thing is still unspawned, so these come out in the opposite state
            // to their default.
            if (thing.HasComp<CompFlickable>() && thing.def.defName != "Heater" && thing.def.defName != "StandingLamp" &&
                (thing.def.defName == "ElectricSmelter" || thing.def.defName == "Kurin_Electric_Tailoring_Bench"))
                thing.TryGetComp<CompFlickable>().DoFlick();

            // Set before spawning so the thing is placed already owned. A null rp.faction leaves
            // it without one.
            thing.SetFaction(rp.faction);

            // Uses the map from globalSettings, the same one held in map above. WipeMode.Vanish
            // clears things blocking the footprint instead of refusing the spawn.
            GenSpawn.Spawn(thing, cell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot,
                WipeMode.Vanish, false, false);
        }

        // Either check enables the styling station: the official package id being active, or any
        // active mod named Ideology.
        if (ModsConfig.IsActive("Ludeon.RimWorld.Ideology") || ModLister.HasActiveModWithName("Ideology"))
        {
            // Spawned last, made of Steel, with default rotation and no faction set, three cells
            // west and two north of the center.
            var stylingOffset = new IntVec3(-3, 0, 2);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("StylingStation"), ThingDef.Named("Steel")), cell + stylingOffset,
                map);
        }
    }
}
