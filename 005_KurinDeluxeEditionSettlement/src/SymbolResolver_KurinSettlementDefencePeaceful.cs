/*
 * Spawns a fixed defensive layout of 30 faction-owned structures, each placed by offset from the
 * center cell of rp.rect: twelve uranium autodoors, eight autocannon turrets, six sniper turrets
 * and four settlement corner pieces. Resolve first builds every thing into a descriptor table. It
 * then walks the table in order, sets each thing's faction to rp.faction and spawns it on
 * BaseGen.globalSettings.map at the center plus its offset. Offsets run from -42 to 41 on x and
 * from -51 to 50 on z, so the layout covers an 84 by 102 cell area whatever the size of rp.rect.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// The resolver keeps no state between calls, so each call to Resolve makes and spawns a fresh set
/// of 30 things.
/// </summary>
public class SymbolResolver_KurinSettlementDefencePeaceful : SymbolResolver
{
    /// <summary>
    /// One placement entry: where a thing goes relative to the center, the thing itself, and how it
    /// is turned.
    /// </summary>
    private struct SpawnDescriptor
    {
        /// <summary>
        /// Added to rp.rect.CenterCell; y is 0 in every entry, so only x and z move the thing.
        /// </summary>
        public IntVec3 offset;

        /// <summary>
        /// Made when the table is built, so all 30 things exist before the first one is spawned.
        /// </summary>
        public Thing thing;

        /// <summary>
        /// Every entry uses Rot4.North, so the rotation passed to Spawn never varies.
        /// </summary>
        public Rot4 rot;
    }

    public override void Resolve(ResolveParams rp)
    {
        // Entries are grouped by kind: doors first, then autocannons, snipers and corners, and
        // spawning follows this order. The second argument to MakeThing is the stuff, and only the
        // doors are given one.
        var spawnDescriptor = new SpawnDescriptor[30]
        {
            new SpawnDescriptor
            {
                // Door pairs are exact mirrors (same z, x negated), but turret pairs differ by one
                // cell on the negative side, such as -13 and 12, -42 and 41, or -41 and 40.
                // Negating one turret's x does not give its partner's position.
                offset = new IntVec3(-12, 0, 46),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(12, 0, 46),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-37, 0, 45),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(37, 0, 45),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-37, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(37, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-37, 0, -10),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(37, 0, -10),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-37, 0, -45),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(37, 0, -45),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-12, 0, -46),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(12, 0, -46),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-13, 0, 50),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(12, 0, 50),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-13, 0, -51),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(12, 0, -51),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-42, 0, 25),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(41, 0, 25),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-42, 0, -26),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(41, 0, -26),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-41, 0, 49),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(40, 0, 49),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-42, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(41, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-41, 0, -50),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(40, 0, -50),
                thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-39, 0, 48),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(39, 0, 48),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-39, 0, -48),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(39, 0, -48),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner")),
                rot = Rot4.North
            }
        };
        // Every offset is measured from this one cell; for a center of (100, 0, 100) the first
        // door lands at (88, 0, 146).
        var centerCell = rp.rect.CenterCell;
        // Copies only the array reference, so the loop reads the same table.
        SpawnDescriptor[] array = spawnDescriptor;
        for (int i = 0; i < array.Length; i++)
        {
            // The struct is copied, but thing is a reference, so the faction and spawn calls act
            // on the object built in the table.
            SpawnDescriptor spawnDescriptor3 = array[i];
            var thing = spawnDescriptor3.thing;
            // Done before spawning, so the thing is already owned by rp.faction when it enters the
            // map.
            thing.SetFaction(rp.faction);
            // The map comes from BaseGen's global settings rather than from rp, so it must be set
            // before this resolver runs.
            GenSpawn.Spawn(thing, centerCell + spawnDescriptor3.offset, BaseGen.globalSettings.map, spawnDescriptor3.rot);
        }
    }
}
