// Stand-in for the host game (RimWorld/Verse), not the real thing: eating — the ingest job and its last toil, meal thoughts, rooms.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public partial class IngestibleProperties
    {
        public int baseIngestTicks;
        public float chairSearchRadius;
        public bool tableDesired;
    }

    public enum SurfaceType : byte { None, Item, Eat }

    public partial class ThingDef
    {
        public SurfaceType surfaceType;
    }

    public partial class Thing
    {
        /// <summary>Eats whole units, enough for the nutrition wanted (at least one, at most the stack); returns the nutrition they held.</summary>
        public float Ingested(Pawn ingester, float nutritionWanted)
        {
            var perUnit = this.GetStatValue(StatDefOf.Nutrition);
            var count = Mathf.Clamp(Mathf.CeilToInt(nutritionWanted / perUnit), 1, stackCount);
            if (count >= stackCount) Destroy();
            else stackCount -= count;
            return count * perUnit;
        }
    }

    public static partial class GenGrid
    {
        public static bool HasEatSurface(this IntVec3 c, Map map) => c.GetThingList(map).Any(t => t.def.surfaceType == SurfaceType.Eat);
    }

    /// <summary>A room: its cells and its stats' values.</summary>
    public partial class Room
    {
        public List<IntVec3> cells = new List<IntVec3>();
        public Dictionary<RoomStatDef, float> stats = new Dictionary<RoomStatDef, float>();
        /// <summary>
        /// Values are read from the stats dictionary, or 0 when absent. RimWorld computes room
        /// stats from the room's contents.
        /// </summary>
        public float GetStat(RoomStatDef roomStat) => stats.TryGetValue(roomStat, out var v) ? v : 0f;
    }

    public partial class Map
    {
        public readonly List<Room> rooms = new List<Room>();
    }

    public enum PawnPosture : byte { Standing, LayingOnGroundFaceUp, LayingOnGroundNormal, LayingInBed }

}

namespace Verse.AI
{
    public partial class Job
    {
        public bool ingestTotalCount;
        public bool overeat;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Need_Food
    {
        public float NutritionWanted => MaxLevel - CurLevel;
    }

    public partial class ThoughtDef
    {
        public List<ThoughtStage> stages = new List<ThoughtStage>();
    }

    public class ThoughtStage
    {
        public string label;
    }

    public partial class Thought_Memory
    {
        public int forcedStage;
    }

    public static partial class ThoughtMaker
    {
        public static Thought_Memory MakeThought(ThoughtDef def, int forcedStage)
        {
            var t = MakeThought(def);
            t.forcedStage = forcedStage;
            return t;
        }
    }

    public partial class RoomStatDef : Def
    {
        public List<RoomStatScoreStage> scoreStages = new List<RoomStatScoreStage>();
        /// <summary>The last stage whose minimum the score reaches.</summary>
        public int GetScoreStageIndex(float score)
        {
            for (var i = scoreStages.Count - 1; i > 0; i--)
                if (score >= scoreStages[i].minScore) return i;
            return 0;
        }
    }

    public class RoomStatScoreStage
    {
        public float minScore;
        public string label;
    }

    public static class WildManUtility
    {
        public static bool IsWildMan(this Pawn p) => p.kindDef == PawnKindDefOf.WildMan;
    }

    /// <summary>Goes to the food, chews it for its ingest ticks, then eats it.</summary>
    public class JobDriver_Ingest : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job, errorOnFailed: errorOnFailed);

        /// <summary>
        /// Only three toils here. RimWorld's ingest job also reserves, picks up and carries the
        /// food, and may look for a table or chair.
        /// </summary>
        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
            yield return Toils_General.Wait(TargetThingA.def.ingestible.baseIngestTicks);
            yield return Toils_Ingest.FinalizeIngest(pawn, TargetIndex.A);
        }
    }

    public static class Toils_Ingest
    {
        /// <summary>Eats the nutrition the ingester wants (the whole stack with ingestTotalCount); the food need and the eaten record rise by what was eaten.</summary>
        public static Toil FinalizeIngest(Pawn ingester, TargetIndex ingestibleInd)
        {
            var toil = ToilMaker.MakeToil("FinalizeIngest");
            toil.initAction = () =>
            {
                var job = toil.actor.jobs.curJob;
                var thing = job.GetTarget(ingestibleInd).Thing;
                var wanted = job.ingestTotalCount || ingester.needs?.food == null
                    ? thing.GetStatValue(StatDefOf.Nutrition) * thing.stackCount
                    : ingester.needs.food.NutritionWanted;
                var eaten = thing.Ingested(ingester, wanted);
                if (!ingester.Dead && ingester.needs?.food != null)
                {
                    ingester.needs.food.CurLevel += eaten;
                    ingester.records.AddTo(RecordDefOf.NutritionEaten, eaten);
                }
            };
            toil.defaultCompleteMode = ToilCompleteMode.Instant;
            return toil;
        }
    }

    public static partial class StatDefOf
    {
        public static StatDef Nutrition;
    }

    [DefOf]
    public static partial class JobDefOf
    {
        public static JobDef Ingest;
    }

    [DefOf]
    public static partial class RecordDefOf
    {
        public static RecordDef NutritionEaten;
        public static RecordDef PlantsSown;
    }

    [DefOf]
    public static partial class ThoughtDefOf
    {
        public static ThoughtDef AteWithoutTable;
        public static ThoughtDef AteInImpressiveDiningRoom;
    }

    [DefOf]
    public static partial class RoomStatDefOf
    {
        public static RoomStatDef Impressiveness;
    }

    [DefOf]
    public static partial class PawnKindDefOf
    {
        public static PawnKindDef WildMan;
    }
}
