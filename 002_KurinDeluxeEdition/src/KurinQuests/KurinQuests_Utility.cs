/*
 * Queries a map for humanlike pawns and corpses that match a race def name, a trait, an ideology
 * meme or a particular faction, and offers helpers that drop generated pawns by pod and start a
 * lord. Each count method loops over the same source and applies the same test as its matching
 * TryFind method, so the two agree for a given map state. The exception is that three of the
 * counts return 3 when the game is not in the playing state. The TryFind results are lazy LINQ
 * queries and are evaluated only when enumerated.
 */
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using Verse;
using Verse.AI.Group;

namespace KurinDeluxeEdition.KurinQuests
{
    public static class KurinQuests_Utility
    {
        /// <summary>
        /// Looked up again through the faction manager on every read, including once per pawn or
        /// thing inside the filters below.
        /// </summary>
        private static Faction factionRepublic => Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);

        private static Faction factionPlayer => Find.FactionManager.OfPlayer;

        public static int AllKurinsCount(Map map)
        {
            // Outside the playing state the map's pawn list is not consulted; an error is logged
            // and the fixed value 3 is returned instead of a count.
            if (Current.ProgramState != ProgramState.Playing)
            {
                Log.Error("ColonistCount while not playing. This should get the starting player pawn count.");
                return 3;
            }
            int count = 0;
            List<Pawn> spawnedHumanlikes = map.mapPawns.AllHumanlikeSpawned;
            for (int i = 0; i < spawnedHumanlikes.Count; i++)
            {
                // Matches on the race def name only, regardless of faction or health.
                if (spawnedHumanlikes[i].def.defName == "Kurin")
                {
                    count++;
                }
            }
            return count;
        }

        public static int AllFuriousKurinsCountWithKurinism(Map map)
        {
            if (Current.ProgramState != ProgramState.Playing)
            {
                Log.Error("ColonistCount while not playing. This should get the starting player pawn count.");
                return 3;
            }
            int count = 0;
            List<Pawn> spawnedHumanlikes = map.mapPawns.AllHumanlikeSpawned;
            for (int i = 0; i < spawnedHumanlikes.Count; i++)
            {
                // All three tests must hold: race def name, the trait, and a meme of the pawn's
                // ideology; a pawn with no ideology fails the null-conditional comparison and is
                // not counted.
                if (spawnedHumanlikes[i].def.defName == "Kurin" && spawnedHumanlikes[i].story.traits.HasTrait(KurinDefOf.Kurin_Trait_FuriousKurin) && spawnedHumanlikes[i].Ideo?.HasMeme(KurinDefOf.Kurin_Kurinism) == true)
                {
                    count++;
                }
            }
            return count;
        }

        public static int DownedRepublicKurinsCount(Map map)
        {
            if (Current.ProgramState != ProgramState.Playing)
            {
                Log.Error("ColonistCount while not playing. This should get the starting player pawn count.");
                return 3;
            }
            int count = 0;
            List<Pawn> spawnedHumanlikes = map.mapPawns.AllHumanlikeSpawned;
            for (int i = 0; i < spawnedHumanlikes.Count; i++)
            {
                // Counts spawned, living, downed humanlike pawns of any race whose faction is the
                // first faction of def Kurin_Faction_Republic.
                if (spawnedHumanlikes[i].Spawned && !spawnedHumanlikes[i].Dead && spawnedHumanlikes[i].Downed && spawnedHumanlikes[i].Faction == factionRepublic)
                {
                    count++;
                }
            }
            return count;
        }

        public static int KIARepublicKurinsCount(Map map)
        {
            int count = 0;
            List<Thing> allThings = map.listerThings.AllThings;
            for (int i = 0; i < allThings.Count; i++)
            {
                // Counts corpses of any humanlike race whose inner pawn belongs to that faction,
                // scanning every thing on the map; unlike the counts above there is no
                // playing-state check.
                if (allThings[i] is Corpse corpse && corpse.InnerPawn.RaceProps.Humanlike && corpse.InnerPawn.Faction == factionRepublic)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Deferred query: each enumeration rescans the map's current spawned humanlikes.
        /// </summary>
        public static IEnumerable<Pawn> TryFindDownedRepublicKurins(Map map)
        {
            return map.mapPawns.AllHumanlikeSpawned.Where((Pawn x) => x.Spawned && !x.Dead && x.Downed && x.Faction == factionRepublic);
        }

        public static IEnumerable<Thing> TryFindKIARepublicKurins(Map map)
        {
            return map.listerThings.AllThings.Where(delegate (Thing x)
            {
                Corpse corpse;
                return (corpse = x as Corpse) != null && corpse.InnerPawn.RaceProps.Humanlike && corpse.InnerPawn.Faction == factionRepublic;
            });
        }

        public static IEnumerable<Pawn> TryFindAllKurins(Map map)
        {
            return map.mapPawns.AllHumanlikeSpawned.Where((Pawn x) => x.def.defName == "Kurin");
        }

        public static IEnumerable<Pawn> TryFindAllFuriousKurinsWithKurinism(Map map)
        {
            return map.mapPawns.AllHumanlikeSpawned.Where((Pawn x) => x.def.defName == "Kurin" && x.story.traits.HasTrait(KurinDefOf.Kurin_Trait_FuriousKurin) && x.Ideo?.HasMeme(KurinDefOf.Kurin_Kurinism) == true);
        }

        /// <summary>
        /// Drops num generated pawns in a single pod near cell; if no drop spot is found (fogged
        /// cells and roof punching excluded, indoor cells allowed), nothing is spawned.
        /// </summary>
        public static void DropReinfonce(IntVec3 cell, Map map, int num, ThingSetMakerDef thingSetMakerDef, bool customLord, Faction faction = null)
        {
            if (DropCellFinder.TryFindDropSpotNear(cell, map, out var result, allowFogged: false, canRoofPunch: false, allowIndoors: true))
            {
                // The dictionary holds a single entry whose value is num, so the loop below runs
                // once and adds num pawns, each from its own Generate call; the key pawn is not
                // placed in the pod. With num of zero or less the pod is empty.
                Dictionary<Pawn, int> pawns = new Dictionary<Pawn, int>();
                Pawn key = thingSetMakerDef.root.Generate().FindPawn();
                pawns.Add(key, num);
                ActiveDropPodInfo activeDropPodInfo = new ActiveDropPodInfo();
                foreach (KeyValuePair<Pawn, int> selectedPawn in pawns)
                {
                    int pawnCount = selectedPawn.Value;
                    for (int i = 0; i < pawnCount; i++)
                    {
                        // Each generated set is reduced to one pawn by FindPawn before it is added
                        // with a count of 1.
                        Pawn pawn = thingSetMakerDef.root.Generate().FindPawn();
                        activeDropPodInfo.innerContainer.TryAdd(pawn, 1);
                    }
                }
                DropPodUtility.MakeDropPodAt(result, map, activeDropPodInfo);
                activeDropPodInfo.innerContainer.ToList().OfType<Pawn>().ToList();
            }
        }

        /// <summary>
        /// Creates a lord for faction on map and starts its job graph; with a null map it warns and
        /// returns null, so callers must check the result.
        /// </summary>
        public static Lord MakeNewLord(Faction faction, LordJob lordJob, Map map, Pawn pawn)
        {
            if (map == null)
            {
                Log.Warning("Tried to create a lord with null map.");
                return null;
            }
            Lord lord = new Lord();
            // The load ID is assigned before the lord is registered with the map's lord manager.
            lord.loadID = Find.UniqueIDsManager.GetNextLordID();
            lord.faction = faction;
            map.lordManager.AddLord(lord);
            // The job is set first so that lord.Graph, read on the next line for the starting
            // toil, belongs to this job.
            lord.SetJob(lordJob);
            lord.GotoToil(lord.Graph.StartingToil);
            if (pawn != null)
            {
                // At most one pawn is attached here; a null pawn leaves the lord without members.
                lord.AddPawn(pawn);
            }
            return lord;
        }
    }
}
