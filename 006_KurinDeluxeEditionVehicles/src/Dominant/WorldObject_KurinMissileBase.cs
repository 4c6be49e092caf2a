/*
 * Flying missile on the world map. SpawnSetup fixes the start tile, and each tick raises
 * traveledPct by a share of the distance. At 1, Arrived runs, which here only destroys the object;
 * subclasses may override it. missileDef and destinationCell are saved but not read here.
 */
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionVehicles.Dominant
{
    /// <summary>
    /// A missile over the world: it travels from the tile it was placed on to destinationTile and calls
    /// Arrived there.
    /// </summary>
    public class WorldObject_KurinMissileBase : WorldObject
    {
        /// <summary>Tiles flown per tick.</summary>
        public const float TilesPerTick = 0.05f;

        public ThingDef missileDef;
        public int destinationTile = -1;
        public IntVec3 destinationCell = IntVec3.Invalid;
        public int initialTile = -1;
        public float traveledPct;

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            // Only the first spawn sets it; a loaded save keeps its saved start.
            if (initialTile < 0)
            {
                initialTile = Tile;
            }
        }

        public override void Tick()
        {
            base.Tick();
            int distance = Find.WorldGrid.TraversalDistanceBetween(initialTile, destinationTile);
            // Progress per tick is TilesPerTick over the path length. For 20 tiles that is 0.0025
            // per tick, so it arrives after 400 ticks. A zero distance arrives on the first tick.
            traveledPct = distance == 0 ? 1f : Mathf.Min(1f, traveledPct + TilesPerTick / distance);
            if (traveledPct >= 1f)
            {
                Arrived();
            }
        }

        public virtual void Arrived()
        {
            Destroy();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Defs.Look(ref missileDef, "missileDef");
            Scribe_Values.Look(ref destinationTile, "destinationTile", -1);
            Scribe_Values.Look(ref destinationCell, "destinationCell", IntVec3.Invalid);
            Scribe_Values.Look(ref initialTile, "initialTile", -1);
            Scribe_Values.Look(ref traveledPct, "traveledPct");
        }
    }
}
