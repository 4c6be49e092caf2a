/*
 * Furnishes a recreation room during RimWorld base generation, placing every item at a fixed
 * offset from the center cell of the resolve rectangle. Resolve first queues roof, floor-edge,
 * meal and wall symbols on the BaseGen symbol stack, which run only after it returns. It then
 * spawns climate devices chosen by outdoor temperature, then the core furniture set. Two further
 * sets are added only when a furniture expansion mod or the Ideology content is active. Every
 * furniture piece takes the faction from the resolve parameters and is spawned with
 * WipeMode.Vanish, which clears whatever already sits in its footprint.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// BaseGen resolver run from the symbol stack; it has no fields, so each Resolve call builds a
/// fresh set of things from scratch.
/// </summary>
public class SymbolResolver_KurinSettlementRecreation : SymbolResolver
{
    /// <summary>
    /// One planned placement: a thing already made, where it goes relative to the room center, and
    /// which way it faces.
    /// </summary>
    private struct SpawnDescriptor
    {
        /// <summary>
        /// Added to rp.rect.CenterCell with y left at 0, x running east and z north; for example
        /// (-8, 0, 3) lands eight cells west and three north of the center.
        /// </summary>
        public IntVec3 offset;

        /// <summary>
        /// Created by ThingMaker while the array is built, so every thing exists before any
        /// spawning starts; its faction is set only in the spawn loop.
        /// </summary>
        public Thing thing;

        /// <summary>
        /// Passed straight to GenSpawn.Spawn, so multi-cell things such as the 2x2 tables and the
        /// billiards table cover a footprint that depends on this rotation as well as on offset.
        /// </summary>
        public Rot4 rot;
    }

    /// <summary>
    /// rp supplies the rectangle and the owning faction. Nothing is returned: the result is the
    /// things spawned on BaseGen.globalSettings.map plus the symbols left on the stack for later
    /// resolution.
    /// </summary>
    public override void Resolve(ResolveParams rp)
    {
        // Core layout used in every case: two doors, jade tables, lamps, shelves, a television,
        // game tables and wooden dining chairs. Eight chairs ring each 2x2 table at (-8, 0, 3) and
        // (-8, 0, -4), two on each side, each rotated toward its table. The chess table gets one
        // chair north and one south, and the poker table gets two on each of those sides.
        SpawnDescriptor[] array = new SpawnDescriptor[35]
        {
            new SpawnDescriptor
            {
                // The two autodoors sit ten cells east and west of the center on its row, both
                // rotated East; the wall symbol pushed below runs only after these doors are
                // already on the map.
                offset = new IntVec3(10, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-10, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("Table2x2c"), ThingDef.Named("Jade")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Table2x2c"), ThingDef.Named("Jade")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(5, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(5, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("MegascreenTelevision")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("ChessTable"), ThingDef.Named("Jade")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("PokerTable"), ThingDef.Named("Jade")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("BilliardsTable"), ThingDef.Named("Jade")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("GameOfUrBoard"), ThingDef.Named("Jade")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-7, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-6, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-6, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-7, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-7, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-6, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-6, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-7, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            }
        };
        // ResolveParams is a struct, so parms is a copy: changes below never reach rp, and each
        // Push stores the values set up to that point. The roof therefore gets rp unchanged,
        // edgeFloor gets the concrete floor, and the last two symbols get both the floor and the
        // marble wall stuff.
        ResolveParams parms = rp;
        // The symbol stack is last in, first out, so these four run after Resolve returns in
        // reverse order: edge walls, then meals on tables, then edge floor, then roof. By then all
        // furniture spawned below, tables included, is already on the map.
        BaseGen.symbolStack.Push("roof", parms);
        parms.floorDef = TerrainDef.Named("Concrete");
        BaseGen.symbolStack.Push("edgeFloor", parms);
        parms.wallStuff = ThingDef.Named("BlocksMarble");
        BaseGen.symbolStack.Push("randomlyPlaceMealsOnTables", parms);
        BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms);
        Map map = BaseGen.globalSettings.map;
        IntVec3 centerCell = rp.rect.CenterCell;
        // Four climate cells, one cell inside each door column and one cell north or south of the
        // door row: (-9, 1), (9, 1), (-9, -1) and (9, -1) relative to the center.
        IntVec3 start = new IntVec3(-9, 0, 1);
        IntVec3 start2 = new IntVec3(9, 0, 1);
        IntVec3 start3 = new IntVec3(-9, 0, -1);
        IntVec3 start4 = new IntVec3(9, 0, -1);
        // Above 22 degrees the cells get coolers; below 3 they get heaters or fires; from 3 to 22
        // inclusive nothing is placed. These devices get no SetFaction call and use the default
        // rotation and wipe mode, unlike the furniture.
        if (map.mapTemperature.OutdoorTemp > 22f)
        {
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + start, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + start2, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + start3, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + start4, map);
        }
        else if (map.mapTemperature.OutdoorTemp < 3f)
        {
            // A null faction is treated like an Industrial or later one and gets heaters; only a
            // known faction below Industrial falls through to torches or campfires. Example: at 0
            // degrees with no faction, four heaters are placed.
            if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + start, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + start2, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + start3, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + start4, map);
            }
            else
            {
                // Below -20 degrees each of the four cells gets a campfire, otherwise a torch
                // lamp. Example: at -25 with a neolithic faction all four are campfires; at -5 all
                // four are torch lamps.
                GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + start, map);
                GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + start2, map);
                GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + start3, map);
                GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + start4, map);
            }
        }
        // Spawns the core set in array order. Because WipeMode.Vanish removes anything already in
        // the footprint, a later entry replaces an earlier thing wherever their cells meet, and
        // the same holds for any climate device placed above.
        for (int i = 0; i < array.Length; i++)
        {
            // Copying the struct copies only the reference, so the thing spawned is the one made
            // when the array was built.
            SpawnDescriptor spawnDescriptor = array[i];
            Thing thing = spawnDescriptor.thing;
            // Ownership follows rp.faction; with a null faction the furniture is left without an
            // owner.
            thing.SetFaction(rp.faction);
            // Uses globalSettings.map directly, the same map already held in the local variable
            // above.
            GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot, WipeMode.Vanish);
        }
        // The expansion is detected by either its package id or its display name. Its def names
        // are looked up only inside this branch, because the array is built only after the check
        // passes.
        if (ModsConfig.IsActive("VanillaExpanded.VFECore") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded"))
        {
            // Eleven extra recreation pieces, including a row of arcade machines at x 3 to 5, two
            // computers at (7, 5) and (9, 5), and two darts boards at x -2 and 2 on the same row.
            SpawnDescriptor[] array3 = new SpawnDescriptor[11]
            {
                new SpawnDescriptor
                {
                    // The roulette table is the only piece in this set rotated West.
                    offset = new IntVec3(7, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_RouletteTable"), ThingDef.Named("Jade")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Radio_Spacer")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-3, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Radio_Spacer")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-2, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_DartsBoard"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(2, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_DartsBoard"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_ModernComputer"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_ModernComputer"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_PunchingBag"), ThingDef.Named("Cloth")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_Arcade"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_Arcade"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Joy_Arcade"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                }
            };
            // Runs after the core loop, so with WipeMode.Vanish these pieces replace core
            // furniture wherever their footprints meet.
            for (int i = 0; i < array3.Length; i++)
            {
                SpawnDescriptor spawnDescriptor2 = array3[i];
                Thing thing2 = spawnDescriptor2.thing;
                // Same ownership rule as the core set: each piece takes rp.faction, or stays
                // unowned when it is null.
                thing2.SetFaction(rp.faction);
                GenSpawn.Spawn(thing2, centerCell + spawnDescriptor2.offset, BaseGen.globalSettings.map, spawnDescriptor2.rot, WipeMode.Vanish);
            }
        }
        // Ideology is detected by package id or by name. Without it Resolve ends here, after the
        // core set and, if present, the expansion set.
        if (!ModsConfig.IsActive("Ludeon.RimWorld.Ideology") && !ModLister.HasActiveModWithName("Ideology"))
        {
            return;
        }
        // Sixteen Ideology-dependent pieces: a LightBall at (-4, 0) and a Kurin_Party_Ball at (4,
        // 0), a jade reliquary and lectern on the center column, and two rows of six speakers.
        // Plain loudspeakers sit at z 5 and Kurin_Party_Loudspeaker things at z 4, each row
        // covering x -5 to -3 and 3 to 5.
        SpawnDescriptor[] array5 = new SpawnDescriptor[16]
        {
            new SpawnDescriptor
            {
                // Placed on the center row between the door at x -10 and the reliquary column; the
                // matching piece on the east side sits at x 4.
                offset = new IntVec3(-4, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("LightBall")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Ball")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Reliquary"), ThingDef.Named("Jade")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Lectern"), ThingDef.Named("Jade")),
                rot = Rot4.South
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(5, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(5, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Loudspeaker")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Party_Loudspeaker")),
                rot = Rot4.North
            }
        };
        // Last spawn pass, so under WipeMode.Vanish these things take precedence over both earlier
        // sets wherever footprints overlap.
        for (int i = 0; i < array5.Length; i++)
        {
            SpawnDescriptor spawnDescriptor3 = array5[i];
            Thing thing3 = spawnDescriptor3.thing;
            // These pieces also take rp.faction, so the whole room, apart from the climate
            // devices, ends up under one owner.
            thing3.SetFaction(rp.faction);
            GenSpawn.Spawn(thing3, centerCell + spawnDescriptor3.offset, BaseGen.globalSettings.map, spawnDescriptor3.rot, WipeMode.Vanish);
        }
    }
}
