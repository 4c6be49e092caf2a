// Stand-in for the host game (RimWorld/Verse), not the real thing: storage settings, building properties and placement checks.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace RimWorld
{
    public interface IStoreSettingsParent
    {
        bool StorageTabVisible { get; }
        StorageSettings GetStoreSettings();
        StorageSettings GetParentStoreSettings();
        void Notify_SettingsChanged();
    }

    /// <summary>What a storage lets in: a thing filter, owned by its parent.</summary>
    public class StorageSettings
    {
        public IStoreSettingsParent owner;
        public ThingFilter filter = new ThingFilter();
        public StorageSettings() { }
        public StorageSettings(IStoreSettingsParent owner) { this.owner = owner; }
        public void CopyFrom(StorageSettings other) => filter.CopyAllowancesFrom(other.filter);
    }

    public static partial class GenConstruct
    {
        /// <summary>The building a blueprint or frame def stands for, or the def itself.</summary>
        public static ThingDef BuiltDefOf(this ThingDef def) => def.entityDefToBuild as ThingDef ?? def;

        /// <summary>Whether the def may be placed there: the first refusal of its place workers, else accepted.</summary>
        public static AcceptanceReport CanPlaceBlueprintAt(BuildableDef entDef, IntVec3 center, Rot4 rot, Map map, bool godMode = false, Thing thingToIgnore = null, Thing thing = null, ThingDef stuffDef = null)
        {
            foreach (var worker in entDef.PlaceWorkers)
            {
                var report = worker.AllowsPlacing(entDef, center, rot, map, thingToIgnore, thing);
                if (!report.Accepted) return report;
            }
            return AcceptanceReport.WasAccepted;
        }
    }
}

namespace Verse
{
    public partial class ThingDef
    {
        public BuildingProperties building;
        public BuildableDef entityDefToBuild;
    }

    public class BuildingProperties
    {
        public StorageSettings defaultStorageSettings;
        public StorageSettings fixedStorageSettings;
    }
}
