// Stand-in for the host game (Verse), not the real thing: the game, its tick manager and the Find shortcuts.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;

namespace Verse
{
    public partial class Game : IExposable
    {
        public readonly List<Map> maps = new List<Map>();
        public readonly List<GameComponent> components = new List<GameComponent>();
        public TickManager tickManager = new TickManager();
        public World world;
        private Map currentMap;

        public Game()
        {
            Current.Game = this;
        }

        public List<Map> Maps => maps;
        public Map CurrentMap { get => currentMap ?? maps.FirstOrDefault(); set => currentMap = value; }
        public World World => world;
        public T GetComponent<T>() where T : GameComponent => components.OfType<T>().FirstOrDefault();

        /// <summary>A new game: the game components the parts define, a world with the factions of the loaded defs.</summary>
        public static Game StartNew()
        {
            var game = new Game();
            foreach (var type in typeof(GameComponent).AllSubclassesNonAbstract())
                game.components.Add((GameComponent)Activator.CreateInstance(type, game));
            game.world = World.MakeNew();
            foreach (var c in game.components) c.StartedNewGame();
            return game;
        }

        /// <summary>A new map of the given size, its map components created by the game.</summary>
        public Map AddMap(IntVec3 size, MapParent parent = null)
        {
            var map = new Map(size) { uniqueID = maps.Count, info_parent = parent, generationTick = tickManager.TicksGame };
            maps.Add(map);
            foreach (var type in typeof(MapComponent).AllSubclassesNonAbstract())
                map.components.Add((MapComponent)Activator.CreateInstance(type, map));
            foreach (var c in map.components) c.FinalizeInit();
            return map;
        }

        /// <summary>Takes the map out of the game, as when the player leaves it; its parent hears of it.</summary>
        public void DeinitAndRemoveMap(Map map, bool notifyPlayer)
        {
            maps.Remove(map);
            if (currentMap == map) currentMap = null;
            map.Parent?.Notify_MyMapRemoved(map);
        }

        public virtual void ExposeData()
        {
            Scribe_Deep.Look(ref history, "history");
            foreach (var c in components) c.ExposeData();
        }
    }

    public abstract class GameComponent : IExposable
    {
        public GameComponent() { }
        public GameComponent(Game game) { }
        public virtual void GameComponentTick() { }
        public virtual void StartedNewGame() { }
        public virtual void LoadedGame() { }
        public virtual void FinalizeInit() { }
        public virtual void ExposeData() { }
    }

    public static class Current
    {
        public static Game Game;
        /// <summary>
        /// This stub never reports MapInitializing and reports Playing whenever a game exists. The
        /// game sets the state as it loads and starts.
        /// </summary>
        public static ProgramState ProgramState => Game == null ? ProgramState.Entry : ProgramState.Playing;
    }

    public enum ProgramState { Entry, MapInitializing, Playing }

    public partial class TickManager
    {
        private int ticksGameInt;
        public int gameStartAbsTick;
        public int TicksGame => ticksGameInt;
        public int TicksAbs => ticksGameInt + gameStartAbsTick;
        /// <summary>
        /// Never paused here, whereas the game reports paused while time is stopped.
        /// </summary>
        public bool Paused => false;

        /// <summary>Ticks spawned things by their ticker type, then map, world and game components and game conditions.</summary>
        public void DoSingleTick()
        {
            ticksGameInt++;
            var game = Current.Game;
            foreach (var map in game.maps.ToList())
            {
                foreach (var t in map.listerThings.AllThings.ToList())
                {
                    if (!t.Spawned) continue;
                    switch (t.def.tickerType)
                    {
                        case TickerType.Normal: t.Tick(); break;
                        // Every rare or long ticker ticks on the same multiples of 250 or 2000
                        // here. The game spreads them over the interval so they do not all tick
                        // together.
                        case TickerType.Rare: if (ticksGameInt % 250 == 0) t.TickRare(); break;
                        case TickerType.Long: if (ticksGameInt % 2000 == 0) t.TickLong(); break;
                    }
                }
                foreach (var c in map.components.ToList()) c.MapComponentTick();
                map.lordManager.LordManagerTick();
                map.GameConditionManager.GameConditionManagerTick();
            }
            game.world?.WorldTick();
            game.questManager.QuestManagerTick();
            foreach (var c in game.components.ToList()) c.GameComponentTick();
            Verse.Sound.SoundStarter.EndUnmaintainedSustainers();
        }

        public void DoTicks(int n) { for (var i = 0; i < n; i++) DoSingleTick(); }
        public void DebugSetTicksGame(int ticks) => ticksGameInt = ticks;
    }

    public static partial class Find
    {
        public static Game Game => Current.Game;
        public static TickManager TickManager => Current.Game?.tickManager;
        public static Map CurrentMap => Current.Game?.CurrentMap;
        public static List<Map> Maps => Current.Game?.maps;
        public static World World => Current.Game?.world;
        public static WorldObjectsHolder WorldObjects => World?.worldObjects;
        public static FactionManager FactionManager => World?.factionManager;
        public static WorldGrid WorldGrid => World?.grid;
    }

    public static class GenTicks
    {
        public const int TicksPerRealSecond = 60;
        public static int TicksGame => Find.TickManager.TicksGame;
        public static int TicksAbs => Find.TickManager.TicksAbs;
        public static int SecondsToTicks(float s) => (int)(s * 60f);
    }

    public static class GenDate
    {
        public const int TicksPerHour = 2500;
        public const int TicksPerDay = 60000;
        public const int DaysPerQuadrum = 15;
        public const int TicksPerQuadrum = 900000;
        public const int TicksPerYear = 3600000;
        public static int DaysPassed => Find.TickManager.TicksGame / TicksPerDay;
        /// <summary>
        /// Gives only English days or hours here and ignores the flags. The game's version is
        /// translated and can show years, quadrums and seconds.
        /// </summary>
        public static string ToStringTicksToPeriod(this int numTicks, bool allowSeconds = true, bool shortForm = false, bool canUseDecimals = true, bool allowYears = true, bool canUseDecimalsShortForm = false) =>
            numTicks >= TicksPerDay ? (numTicks / (float)TicksPerDay).ToString("0.#") + " days" : (numTicks / (float)TicksPerHour).ToString("0.#") + " hours";
        public static float TicksToDays(this int numTicks) => numTicks / (float)TicksPerDay;
    }
}
