// Stand-in for the host game (Verse/RimWorld), not the real thing: what the exosuits call beyond the Vehicles framework —
// shield states, gizmo drawing, key bindings, selection, flecks and effecters, terrain and snow, urgency, the psylink check.
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class Gizmo
    {
        public float Order { get => order; set => order = value; }
        /// <summary>
        /// Every gizmo here is 75 wide and draws nothing, answering Clear. In RimWorld, GetWidth
        /// and GizmoOnGUI are abstract on Gizmo.
        /// </summary>
        public virtual float GetWidth(float maxWidth) => 75f;
        public virtual GizmoResult GizmoOnGUI(Vector2 topLeft, float maxWidth, GizmoRenderParms parms) => new GizmoResult(GizmoState.Clear);
    }

    public struct GizmoResult
    {
        public GizmoState State;
        public GizmoResult(GizmoState state) { State = state; }
    }

    public struct GizmoRenderParms { }

    /// <summary>The things selected by the player.</summary>
    public class Selector
    {
        public readonly List<object> selected = new List<object>();
        public Thing SingleSelectedThing => selected.Count == 1 ? selected[0] as Thing : null;
    }

    public partial class Game
    {
        public readonly Selector selector = new Selector();
    }

    public static partial class Find
    {
        public static Selector Selector => Current.Game.selector;
    }

    public static partial class Widgets
    {
        /// <summary>
        /// Nothing is drawn in this stub. The bar is recorded with its fill as the label, so 0.5 is
        /// recorded as "0.5".
        /// </summary>
        public static void FillableBar(Rect rect, float fillPercent, Texture2D fillTex, Texture2D bgTex, bool doBorder) =>
            drawn.Add(new DrawnWidget { kind = "FillableBar", label = fillPercent.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), rect = rect });
    }

    public static partial class MeshPool
    {
        public static Mesh GridPlaneFlip(Vector2 size) => new Mesh { name = $"planeFlip{size.x}x{size.y}" };
    }

    public static partial class Vector3Utility
    {
        /// <summary>The unit vector on the ground in the direction of the angle (north 0, clockwise).</summary>
        public static Vector3 HorizontalVectorFromAngle(float angle) => Vector3.forward.RotatedBy(angle);
    }

    public static partial class FleckMaker
    {
        public static void Static(Vector3 loc, Map map, FleckDef fleckDef, float scale = 1f) => Throw(loc, map, fleckDef, scale);
        public static void ThrowDustPuff(Vector3 loc, Map map, float scale) => Throw(loc, map, RimWorld.FleckDefOf.DustPuff, scale);
        public static void ThrowLightningGlow(Vector3 loc, Map map, float size) => Throw(loc, map, RimWorld.FleckDefOf.LightningGlow, size);
    }

    public partial class EffecterDef
    {
        /// <summary>An effecter triggered on the thing.</summary>
        public Effecter SpawnAttached(Thing target, Map map, float scale = 1f)
        {
            var effecter = Spawn();
            effecter.Trigger(new TargetInfo(target.Position, map), new TargetInfo(target.Position, map));
            return effecter;
        }
    }

    public partial class Map
    {
        /// <summary>The effecters triggered on the map, in order.</summary>
        public readonly List<Effecter> effectersTriggered = new List<Effecter>();
        public readonly SnowGrid snowGrid = new SnowGrid();
    }

    /// <summary>The snow depth of each cell, 0 to 1 (none until set).</summary>
    public class SnowGrid
    {
        private readonly Dictionary<IntVec3, float> depth = new Dictionary<IntVec3, float>();
        public float GetDepth(IntVec3 c) => depth.TryGetValue(c, out var d) ? d : 0f;
        public void SetDepth(IntVec3 c, float newDepth) => depth[c] = newDepth;
    }

    public partial class TerrainDef
    {
        public enum TerrainCategoryType { Misc, Soil, Sand, Stone }
        public TerrainCategoryType categoryType;
        public ThoughtDef traversedThought;
        public EffecterDef constructEffect;
        public float fertility;
        public List<ResearchProjectDef> researchPrerequisites = new List<ResearchProjectDef>();
        public bool IsRoad;
        public bool IsSoil => categoryType == TerrainCategoryType.Soil;
    }

    public partial class ThingOwner<T> : IEnumerable<T>
    {
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => InnerListForReading.GetEnumerator();
    }

    public partial class Thing
    {
        public Vector3 TrueCenter() => GenThing.TrueCenter(this);
    }

    public static partial class GenUI
    {
        public static Rect ContractedBy(this Rect rect, float margin) => new Rect(rect.x + margin, rect.y + margin, rect.width - 2f * margin, rect.height - 2f * margin);
    }

    public partial class Pawn
    {
        public bool HasPsylink => health?.hediffSet.GetFirstHediff<Hediff_Psylink>() != null;
    }

    public partial class ProjectileProperties
    {
        public int GetDamageAmount(Thing projectile) => GetDamageAmount((projectile as Projectile)?.weaponDamageMultiplier ?? 1f);
        public float GetArmorPenetration(Thing projectile) => GetArmorPenetration((projectile as Projectile)?.weaponDamageMultiplier ?? 1f);
    }
}

namespace Verse.AI
{
    public enum LocomotionUrgency { None, Amble, Walk, Jog, Sprint }

    public partial class Job
    {
        public LocomotionUrgency locomotionUrgency = LocomotionUrgency.Jog;
    }
}

namespace RimWorld
{
    using Verse;

    public enum ShieldState { Active, Disabled, Resetting }

    [DefOf]
    public static partial class KeyBindingDefOf
    {
        public static KeyBindingDef Designator_Cancel;
        public static KeyBindingDef Command_ItemForbid;
    }

    public static partial class FleckDefOf
    {
        public static FleckDef ExplosionFlash;
        public static FleckDef DustPuff;
        public static FleckDef LightningGlow;
    }

    public static partial class ThoughtDefOf
    {
        public static ThoughtDef SoakingWet;
    }

    public static partial class StatDefOf
    {
        public static StatDef EnergyShieldEnergyMax;
    }
}
