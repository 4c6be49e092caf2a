// Stand-in for the host game (Verse), not the real thing: draw phases, altitudes, motes (things that only show), roofs
// and the small vector helpers the launcher and its missile use.
using System.Linq;
using UnityEngine;

namespace Verse
{
    public enum DrawPhase { Draw }

    public partial class Thing
    {
        public virtual void DynamicDrawPhaseAt(DrawPhase phase, Vector3 drawLoc, bool flip = false)
        {
            if (phase == DrawPhase.Draw) DrawAt(drawLoc, flip);
        }
    }

    public enum AltitudeLayer : byte { Terrain, Floor, Item, Building, Pawn, Projectile, Skyfaller, MoteLow, MoteOverhead, Weather, MetaOverlays, LowPlant }

    public static class Altitudes
    {
        /// <summary>Each layer is drawn a step higher than the one before.</summary>
        public static float AltitudeFor(this AltitudeLayer alt) => (int)alt * 0.4f;
    }

    public partial class FleckDef
    {
        public AltitudeLayer altitudeLayer = AltitudeLayer.MoteOverhead;
    }

    public static class MapMaterialRenderQueues
    {
        public const int Tornado = 3200;
    }

    public partial class Graphic_Random : Graphic { }

    /// <summary>A thing that only shows: its place and scale.</summary>
    public partial class Mote : Thing
    {
        public Vector3 exactPosition;
        public Vector3 linearScale = Vector3.one;
        public float Scale { get => linearScale.x; set => linearScale = new Vector3(value, 1f, value); }
    }

    public partial class MoteThrown : Mote
    {
        public float rotationRate;
        public Vector3 velocity;
        public void SetVelocity(float angle, float speed) => velocity = new Vector3(0f, 0f, speed).RotatedBy(angle);
    }

    /// <summary>Counts the motes on a map; low-priority motes stop at the cap.</summary>
    public class MoteCounter
    {
        public const int SaturationLowPriority = 250;
        private readonly Map map;
        public MoteCounter(Map map) { this.map = map; }
        public int MoteCount => map.listerThings.AllThings.Count(t => t is Mote);
        public bool SaturatedLowPriority => MoteCount >= SaturationLowPriority;
    }

    public partial class RoofDef : Def { }

    public partial class Map
    {
        private MoteCounter moteCounterInt;
        public MoteCounter moteCounter => moteCounterInt ??= new MoteCounter(this);
    }



    public partial class TerrainAffordanceDef : Def { }

    public static partial class MaterialPool
    {
        public static Material MatFrom(string texPath, Shader shader, int renderQueue) => MatFrom(texPath, shader, Color.white);
    }
}
