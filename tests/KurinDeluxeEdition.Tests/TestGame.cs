using RimWorld;
using RimWorld.Planet;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Sets up a game in the stand-in the way the host would, for one test.</summary>
    public static class TestGame
    {
        /// <summary>A new game (its game and world components created by the game), with the recorded messages, letters, sounds and windows cleared.</summary>
        public static Game NewGame()
        {
            Messages.received.Clear();
            Find.LetterStack.LettersListForReading.Clear();
            SoundStarter.played.Clear();
            SoundStarter.sustainers.Clear();
            while (Find.WindowStack.Count > 0) Find.WindowStack.TryRemove(Find.WindowStack.Windows[0]);
            Log.errors.Clear();
            return Game.StartNew();
        }

        /// <summary>A map whose parent settlement belongs to the given faction (the player's by default).</summary>
        public static Map NewMap(int size = 60, Faction owner = null)
        {
            var parent = (MapParent)WorldObjectMaker.MakeWorldObject(DefDatabase<WorldObjectDef>.GetNamed("Settlement"));
            parent.Tile = Find.WorldObjects.AllWorldObjects.Count + 1;
            parent.SetFaction(owner ?? Faction.OfPlayer);
            Find.WorldObjects.Add(parent);
            return Current.Game.AddMap(new IntVec3(size, 1, size), parent);
        }

        public static Faction FactionOf(string factionDefName) => Find.FactionManager.FirstFactionOfDef(DefDatabase<FactionDef>.GetNamed(factionDefName));

        public static Pawn SpawnPawn(string kindDefName, Map map, IntVec3 cell, Faction faction = null)
        {
            var pawn = PawnGenerator.GeneratePawn(DefDatabase<PawnKindDef>.GetNamed(kindDefName), faction ?? Faction.OfPlayer);
            return (Pawn)GenSpawn.Spawn(pawn, cell, map);
        }

        public static Thing Spawn(string thingDefName, Map map, IntVec3 cell, Faction faction = null, int stackCount = 1)
        {
            var thing = ThingMaker.MakeThing(ThingDef.Named(thingDefName));
            thing.stackCount = stackCount;
            if (faction != null) thing.SetFaction(faction);
            return GenSpawn.Spawn(thing, cell, map);
        }

        public static void Tick(int ticks) => Find.TickManager.DoTicks(ticks);

        /// <summary>A work giver as the host reaches it: through the work type its def names.</summary>
        public static WorkGiver_Scanner WorkGiver(string workType, string workGiver) =>
            (WorkGiver_Scanner)DefDatabase<WorkTypeDef>.GetNamed(workType).workGiversByPriority.Find(g => g.defName == workGiver).Worker;

        /// <summary>Saves the object to an XML file with Scribe and loads a new copy of it back, as a save and a load of the game do;
        /// the objects given are the ones its references may point at.</summary>
        public static T SaveAndLoad<T>(T saved, params ILoadReferenceable[] referenceables) where T : IExposable
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kurin-save-" + System.Guid.NewGuid().ToString("N") + ".xml");
            Scribe.saver.InitSaving(path, "savegame");
            Scribe_Deep.Look(ref saved, "saved");
            Scribe.saver.FinalizeSaving();
            var loaded = default(T);
            Scribe.loader.InitLoading(path);
            foreach (var r in referenceables) Scribe.loader.RegisterReferenceable(r);
            Scribe_Deep.Look(ref loaded, "saved");
            Scribe.loader.FinalizeLoading();
            System.IO.File.Delete(path);
            return loaded;
        }
    }
}
