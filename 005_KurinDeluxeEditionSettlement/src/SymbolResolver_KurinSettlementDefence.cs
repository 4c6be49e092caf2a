/*
 * Places a fixed defensive layout around the centre of the area being generated. Resolve first
 * builds a table of descriptors, and each one creates its own new thing along with an offset and a
 * rotation. It then walks that table in order and spawns each thing on the BaseGen map at the
 * centre cell plus the offset. Before spawning, each thing is given the faction from the resolve
 * parameters. The table covers doors, explosive traps, turrets, sandbags and corner pieces, and no
 * randomness is used, so every call gives the same layout relative to the centre.
 */
namespace KurinDeluxeEditionSettlement {
	using RimWorld;
	using RimWorld.BaseGen;
	using Verse;

	/// <summary>
	/// A BaseGen symbol resolver with no fields of its own: everything it places comes from the
	/// hard-coded table inside Resolve, and the only inputs it reads are the rectangle, the faction
	/// and the global map. Changing the layout means editing offsets or entries in that table.
	/// </summary>
	public class SymbolResolver_KurinSettlementDefence : SymbolResolver {
		/// <summary>
		/// Reads only rp.rect (for its centre cell) and rp.faction; it ignores the rest of rp and
		/// pushes no further symbols. The map comes from BaseGen.globalSettings.map, so this must
		/// run during a BaseGen pass after that map has been set. Every ThingDef is looked up by
		/// string name on each call, so a renamed or missing def shows up here, while the table is
		/// being built.
		/// </summary>
		public override void Resolve(ResolveParams rp) {
			// The whole table is built, and every ThingMaker.MakeThing call runs, before anything
			// is spawned. Each element holds a distinct new Thing, so no thing is spawned twice,
			// and calling Resolve again makes a fresh set. Entries come in groups by kind: uranium
			// autodoors, then high-explosive, antigrain, incendiary and EMP traps, then steel
			// mini-turrets, autocannons, snipers, cloth sandbags and corner pieces. Many offsets
			// are mirrored in x (for example -37 and 37), but some are not (for example the
			// antigrain trap at (-4, 0, 2) and the entries at x = 15), so mirroring cannot be
			// assumed when editing.
			SpawnDescriptor[] array = new SpawnDescriptor[] {
				new SpawnDescriptor {
					// Offsets are in cells relative to the centre of rp.rect, with x east-west and
					// z north-south, and y always 0. Across the table, x runs from -42 to 41 and z
					// from -51 to 50. The rectangle and the map around its centre therefore need
					// at least that much room in each direction for every spawn cell to land where
					// it is meant to. Stuffed buildings such as these doors pass a material as the
					// second MakeThing argument, while the traps, autocannons, snipers and corners
					// pass null.
					offset = new IntVec3(-12, 0, 46),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, 46),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-37, 0, 45),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(37, 0, 45),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-37, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(37, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-37, 0, -10),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(37, 0, -10),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-37, 0, -45),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(37, 0, -45),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-12, 0, -46),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, -46),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("Uranium")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-9, 0, 8),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(9, 0, 8),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-9, 0, -8),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(9, 0, -8),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-4, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(4, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, 2),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, -2),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-4, 0, 2),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(15, 0, 8),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(15, 0, 13),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-23, 0, 18),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-25, 0, 18),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-23, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-15, 0, 35),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(15, 0, 33),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-15, 0, -33),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, 23),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, 13),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-9, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_Incendiary"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(9, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_Incendiary"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-36, 0, 45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(36, 0, 45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-36, 0, -45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(36, 0, -45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-12, 0, 45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, 45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-12, 0, -45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, -45),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-34, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_EMP"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-14, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_EMP"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(34, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_EMP"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(14, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_EMP"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-25, 0, -14),
					thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_AntigrainWarhead"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-4, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-6, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(6, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-6, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(6, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-4, 0, 17),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-19, 0, 19),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-19, 0, 17),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-18, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, -17),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(0, 0, -19),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-11, 0, 10),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(11, 0, 10),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-11, 0, -10),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(11, 0, -10),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-16, 0, -33),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(16, 0, 33),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(15, 0, 14),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(15, 0, 7),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_MiniTurret"), ThingDef.Named("Steel")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-36, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-13, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(35, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-36, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-13, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(35, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-13, 0, 50),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, 50),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-13, 0, -51),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(12, 0, -51),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-42, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(41, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-42, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(41, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Autocannon"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-41, 0, 49),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(40, 0, 49),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-42, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(41, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-41, 0, -50),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(40, 0, -50),
					thing = ThingMaker.MakeThing(ThingDef.Named("Turret_Sniper"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-10, 0, -25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Sandbags"), ThingDef.Named("Cloth")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-10, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Sandbags"), ThingDef.Named("Cloth")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-10, 0, -27),
					thing = ThingMaker.MakeThing(ThingDef.Named("Sandbags"), ThingDef.Named("Cloth")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(10, 0, -25),
					thing = ThingMaker.MakeThing(ThingDef.Named("Sandbags"), ThingDef.Named("Cloth")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(10, 0, -26),
					thing = ThingMaker.MakeThing(ThingDef.Named("Sandbags"), ThingDef.Named("Cloth")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(10, 0, -27),
					thing = ThingMaker.MakeThing(ThingDef.Named("Sandbags"), ThingDef.Named("Cloth")),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-39, 0, 48),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(39, 0, 48),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(-39, 0, -48),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner"), null),
					rot = Rot4.North
				},
				new SpawnDescriptor {
					offset = new IntVec3(39, 0, -48),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Settlement_Corner"), null),
					rot = Rot4.North
				}
			};
			// The single anchor for every offset. For example, if the centre cell is (100, 0,
			// 100), the first door at (-12, 0, 46) lands at (88, 0, 146), and the sniper at (40,
			// 0, -50) lands at (140, 0, 50). Only the centre is used, so the rectangle's own size
			// or shape does not bound where things go.
			IntVec3 center = rp.rect.CenterCell;
			// Spawns in table order, so things later in the array are placed after earlier ones.
			// Some entries share a cell or sit next to each other: a trap at (-12, 0, 45) is just
			// inside the door at (-12, 0, 46), the turret at (-4, 0, 1) sits between traps at (-4,
			// 0, 0) and (-4, 0, 2), and three mini-turrets stack at z = -17, -18 and -19.
			// Reordering the table can change which of these goes in first.
			foreach (SpawnDescriptor spawnDescriptor in array) {
				// The thing was already created when the table was built, so this loop never makes
				// new things. It only sets the faction on each existing thing and spawns it.
				Thing thing = spawnDescriptor.thing;
				// The faction is set before GenSpawn.Spawn, so the thing already belongs to
				// rp.faction when it enters the map. Every entry gets the same faction, including
				// the doors, traps, sandbags and corner pieces, not just the turrets.
				thing.SetFaction(rp.faction, null);
				// The target cell is the plain sum of the centre and the offset, with no bounds or
				// terrain check in this code. The rotation comes from the descriptor, and every
				// entry in the table uses Rot4.North. Things whose footprint is larger than one
				// cell are placed according to that rotation around the target cell.
				GenSpawn.Spawn(thing, center + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
			}
		}

		/// <summary>
		/// A small mutable value type pairing an already-created thing with where and how to place
		/// it. It is private and used only by the table in Resolve.
		/// </summary>
		private struct SpawnDescriptor {
			/// <summary>
			/// Cell offset added to rp.rect.CenterCell to give the spawn position; y is 0 in every
			/// entry.
			/// </summary>
			public IntVec3 offset;
			/// <summary>
			/// The Thing to spawn, created by ThingMaker.MakeThing when the table entry is built.
			/// Each descriptor holds its own instance, and that instance is spawned at most once.
			/// </summary>
			public Thing thing;
			/// <summary>
			/// Rotation passed straight to GenSpawn.Spawn; every entry in the table sets it to
			/// Rot4.North.
			/// </summary>
			public Rot4 rot;
		}
	}
}
