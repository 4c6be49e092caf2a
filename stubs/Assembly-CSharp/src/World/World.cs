// Stand-in for the host game (RimWorld.Planet), not the real thing: a plain world of tiles, world objects and factions.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld.Planet
{
    public partial class World : IExposable
    {
        public WorldGrid grid = new WorldGrid();
        public FactionManager factionManager = new FactionManager();
        public WorldObjectsHolder worldObjects = new WorldObjectsHolder();
        public readonly List<WorldComponent> components = new List<WorldComponent>();

        /// <summary>A new world: one faction per FactionDef loaded (the player's first), and the world components the parts define.</summary>
        public static World MakeNew()
        {
            var world = new World();
            Current.Game.world = world;
            // The game generates the factions together with their settlements on the tiles. Here
            // only the factions are made and no settlement is placed.
            foreach (var def in DefDatabase<FactionDef>.AllDefs.OrderByDescending(d => d.isPlayer))
                world.factionManager.Add(FactionGenerator.NewGeneratedFaction(def));
            foreach (var type in typeof(WorldComponent).AllSubclassesNonAbstract())
                world.components.Add((WorldComponent)Activator.CreateInstance(type, world));
            return world;
        }

        public T GetComponent<T>() where T : WorldComponent => components.OfType<T>().FirstOrDefault();

        public void WorldTick()
        {
            foreach (var o in worldObjects.AllWorldObjects.ToList()) o.Tick();
            foreach (var c in components.ToList()) c.WorldComponentTick();
        }

        public virtual void ExposeData() { foreach (var c in components) c.ExposeData(); }
    }

    public abstract class WorldComponent : IExposable
    {
        public World world;
        public WorldComponent(World world) { this.world = world; }
        public virtual void WorldComponentTick() { }
        public virtual void FinalizeInit() { }
        public virtual void ExposeData() { }
    }

    /// <summary>A square grid of tiles; the distance between tiles is the grid distance.</summary>
    public partial class WorldGrid
    {
        public int width = 100;
        public int TilesCount => width * width;
        public int TraversalDistanceBetween(int a, int b) => Math.Abs(a % width - b % width) + Math.Abs(a / width - b / width);
        /// <summary>
        /// The game estimates this as a straight-line distance over the sphere. Here it is the same
        /// grid distance as TraversalDistanceBetween, so tiles 0 and 101 on the 100-wide grid give
        /// 1 + 1 = 2.
        /// </summary>
        public float ApproxDistanceInTiles(int a, int b) => TraversalDistanceBetween(a, b);
        public bool InBounds(int tile) => tile >= 0 && tile < TilesCount;
        public IEnumerable<int> TilesWithin(int center, int min, int max) => Enumerable.Range(0, TilesCount).Where(t => { var d = TraversalDistanceBetween(center, t); return d >= min && d <= max; });
    }

    public partial class WorldObjectsHolder
    {
        private readonly List<WorldObject> worldObjects = new List<WorldObject>();
        public List<WorldObject> AllWorldObjects => worldObjects;
        public IEnumerable<MapParent> MapParents => worldObjects.OfType<MapParent>();
        public List<Settlement> Settlements => worldObjects.OfType<Settlement>().ToList();
        public List<Settlement> SettlementBases => Settlements;
        public IEnumerable<Site> Sites => worldObjects.OfType<Site>();
        public void Add(WorldObject o)
        {
            worldObjects.Add(o);
            o.SpawnSetup();
        }
        public void Remove(WorldObject o) { worldObjects.Remove(o); o.PostRemove(); }
        public bool Contains(WorldObject o) => worldObjects.Contains(o);
        public bool AnyWorldObjectAt(int tile) => worldObjects.Any(o => o.Tile == tile);
        public T WorldObjectAt<T>(int tile) where T : WorldObject => worldObjects.OfType<T>().FirstOrDefault(o => o.Tile == tile);
        public WorldObject WorldObjectAt(int tile, WorldObjectDef def) => worldObjects.FirstOrDefault(o => o.Tile == tile && o.def == def);
        public Settlement SettlementAt(int tile) => WorldObjectAt<Settlement>(tile);
        public MapParent MapParentAt(int tile) => WorldObjectAt<MapParent>(tile);
        public bool AnySettlementAt(int tile) => SettlementAt(tile) != null;
    }

    public partial class WorldObject : IExposable, ILoadReferenceable, IThingHolder, ISelectable
    {
        private static int nextId = 1;
        public WorldObjectDef def;
        public int ID = -1;
        private int tileInt = -1;
        private Faction factionInt;
        public int creationGameTicks;
        public bool destroyed;

        public virtual int Tile { get => tileInt; set => tileInt = value; }
        public Faction Faction => factionInt;
        public virtual string Label => def?.label ?? def?.defName;
        public string LabelCap => Label.CapitalizeFirst();
        public bool Destroyed => destroyed;
        public bool Spawned => Find.WorldObjects.Contains(this);

        public virtual void SetFaction(Faction newFaction) => factionInt = newFaction;
        /// <summary>
        /// ID comes from a static counter that is neither saved nor reset, unlike the game's
        /// unique-ID manager.
        /// </summary>
        public virtual void PostMake() { if (ID < 0) ID = nextId++; creationGameTicks = Find.TickManager?.TicksGame ?? 0; InitializeComps(); }
        public virtual void SpawnSetup() { }
        public virtual void PostRemove() { }
        public virtual void Tick() { foreach (var c in comps.ToList()) c.CompTick(); }
        public virtual void Destroy()
        {
            if (Spawned) Find.WorldObjects.Remove(this);
            destroyed = true;
        }
        public virtual void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref ID, "ID", -1);
            Scribe_Values.Look(ref tileInt, "tile", -1);
            Scribe_References.Look(ref factionInt, "faction");
            if (Scribe.mode == LoadSaveMode.LoadingVars) InitializeComps();
            foreach (var c in comps) c.PostExposeData();
        }
        public virtual string GetInspectString() => "";
        public virtual string GetDescription() => def?.description;
        public string GetUniqueLoadID() => "WorldObject_" + ID;
        public IThingHolder ParentHolder => null;
        public virtual ThingOwner GetDirectlyHeldThings() => null;
        public virtual void GetChildHolders(List<IThingHolder> outChildren) { }
        public override string ToString() => GetType().Name + " " + ID;
    }

    public partial class MapParent : WorldObject
    {
        public bool HasMap => Map != null;
        public Map Map => Find.Maps?.FirstOrDefault(m => m.info_parent == this);
    }

    public partial class Settlement : MapParent
    {
        public string Name;
        public override string Label => Name ?? base.Label;
    }

    public partial class Site : MapParent { }

    public static class WorldObjectMaker
    {
        public static WorldObject MakeWorldObject(WorldObjectDef def)
        {
            var o = (WorldObject)Activator.CreateInstance(def.worldObjectClass ?? typeof(WorldObject));
            o.def = def;
            o.PostMake();
            return o;
        }
    }
}

namespace RimWorld
{
    using RimWorld.Planet;

    public partial class WorldObjectDef
    {
        public Type worldObjectClass = typeof(WorldObject);
    }
}
