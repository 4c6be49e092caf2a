// Stand-in for the host game (Verse), not the real thing: a pawn's render tree. It draws nothing; drawing a pawn
// creates the nodes from the race's render tree def and records what each node's worker and subworkers answer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public partial class RaceProperties
    {
        public PawnRenderTreeDef renderTree;
    }

    public partial class PawnRenderTreeDef : Def
    {
        public PawnRenderNodeProperties root;
    }

    public partial class PawnRenderNodeTagDef : Def { }

    [DefOf]
    public static class PawnRenderNodeTagDefOf
    {
        public static PawnRenderNodeTagDef Body;
        public static PawnRenderNodeTagDef Head;
    }

    public enum RotDrawMode : byte { Fresh, Rotting, Dessicated }

    public partial class PawnRenderNodeProperties
    {
        public Type nodeClass = typeof(PawnRenderNode);
        public Type workerClass = typeof(PawnRenderNodeWorker);
        public List<Type> subworkerClasses = new List<Type>();
        public PawnRenderNodeTagDef tagDef;
        public List<PawnRenderNodeProperties> children = new List<PawnRenderNodeProperties>();
        public string texPath;
        public ShaderTypeDef shaderTypeDef;
        public DrawData drawData = new DrawData();
        public float baseLayer;
        public float colorRGBPostFactor = 1f;
        public bool useRottenColor;
        private PawnRenderNodeWorker worker;
        private List<PawnRenderSubWorker> subWorkers;
        public PawnRenderNodeWorker Worker => worker ??= (PawnRenderNodeWorker)Activator.CreateInstance(workerClass);
        public List<PawnRenderSubWorker> SubWorkers => subWorkers ??= subworkerClasses.Select(t => (PawnRenderSubWorker)Activator.CreateInstance(t)).ToList();
    }

    /// <summary>Offset, pivot, rotation and layer for one facing.</summary>
    public partial class RotationalData
    {
        public Vector3 offset;
        public Vector2 pivot = DrawData.PivotCenter;
        public float rotationOffset;
        public float? layer;
    }

    /// <summary>Where a node sits: per-facing data (the default for facings without their own) and a scale.</summary>
    public partial class DrawData
    {
        public static readonly Vector2 PivotCenter = new Vector2(0.5f, 0.5f);
        public bool scaleOffsetByBodySize;
        public float scale = 1f;
        public RotationalData defaultData = new RotationalData();
        public RotationalData dataNorth, dataEast, dataSouth, dataWest;
        private RotationalData DataFor(Rot4 rot) => (rot.AsInt switch { 0 => dataNorth, 1 => dataEast, 2 => dataSouth, _ => dataWest }) ?? defaultData;
        public Vector3 OffsetForRot(Rot4 rot) => DataFor(rot).offset;
        public Vector2 PivotForRot(Rot4 rot) => DataFor(rot).pivot;
        public float RotationOffsetForRot(Rot4 rot) => DataFor(rot).rotationOffset;
        public float LayerForRot(Rot4 rot, float defaultLayer) => DataFor(rot).layer ?? defaultLayer;
        public float ScaleFor(Pawn pawn) => scale;
    }

    public static partial class Vector2Utility
    {
        /// <summary>A flat vector on the ground plane: y becomes z.</summary>
        public static Vector3 ToVector3(this Vector2 v) => new Vector3(v.x, 0f, v.y);
    }

    public partial class PawnRenderNode
    {
        public PawnRenderNodeProperties props;
        public PawnRenderTree tree;
        public float debugLayerOffset;
        public PawnRenderNode(Pawn pawn, PawnRenderNodeProperties props, PawnRenderTree tree) { this.props = props; this.tree = tree; }
        public PawnRenderNodeProperties Props => props;
        public virtual string TexPathFor(Pawn pawn) => props.texPath;
        public virtual bool HasGraphic(Pawn pawn) => !TexPathFor(pawn).NullOrEmpty();
        public virtual Shader ShaderFor(Pawn pawn) => props.shaderTypeDef?.Shader ?? ShaderDatabase.Cutout;
        public virtual Color ColorFor(Pawn pawn) => Color.white * props.colorRGBPostFactor;
        protected virtual IEnumerable<Graphic> GraphicsFor(Pawn pawn)
        {
            if (HasGraphic(pawn)) yield return GraphicDatabase.Get<Graphic_Multi>(TexPathFor(pawn), ShaderFor(pawn), Vector2.one, ColorFor(pawn));
        }
        public Graphic PrimaryGraphic => GraphicsFor(tree.pawn).FirstOrDefault();
    }

    /// <summary>Answers for one node: whether it draws, its graphic and its transform. Subworkers adjust each answer.</summary>
    public partial class PawnRenderNodeWorker
    {
        /// <summary>
        /// Only the subworkers are asked here, and a node with none always draws; the game's worker
        /// also checks the node and the draw parameters first.
        /// </summary>
        public virtual bool CanDrawNow(PawnRenderNode node, PawnDrawParms parms) => node.Props.SubWorkers.All(s => s.CanDrawNowSub(node, parms));
        protected internal virtual Graphic GetGraphic(PawnRenderNode node, PawnDrawParms parms) => node.PrimaryGraphic;

        public virtual Vector3 OffsetFor(PawnRenderNode node, PawnDrawParms parms, out Vector3 pivot)
        {
            var offset = node.Props.drawData.OffsetForRot(parms.facing);
            pivot = PivotFor(node, parms);
            foreach (var sub in node.Props.SubWorkers) sub.TransformOffset(node, parms, ref offset, ref pivot);
            return offset;
        }

        protected virtual Vector3 PivotFor(PawnRenderNode node, PawnDrawParms parms) => -(node.Props.drawData.PivotForRot(parms.facing) - DrawData.PivotCenter).ToVector3();
        public virtual float LayerFor(PawnRenderNode node, PawnDrawParms parms) => node.Props.drawData.LayerForRot(parms.facing, node.Props.baseLayer) + node.debugLayerOffset;

        public virtual Quaternion RotationFor(PawnRenderNode node, PawnDrawParms parms)
        {
            var rotation = Quaternion.AngleAxis(node.Props.drawData.RotationOffsetForRot(parms.facing), Vector3.up);
            foreach (var sub in node.Props.SubWorkers) sub.TransformRotation(node, parms, ref rotation);
            return rotation;
        }

        public virtual Vector3 ScaleFor(PawnRenderNode node, PawnDrawParms parms)
        {
            var scale = Vector3.one * node.Props.drawData.ScaleFor(parms.pawn);
            foreach (var sub in node.Props.SubWorkers) sub.TransformScale(node, parms, ref scale);
            return scale;
        }
    }

    public partial class PawnRenderSubWorker
    {
        public virtual bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms) => true;
        public virtual void TransformOffset(PawnRenderNode node, PawnDrawParms parms, ref Vector3 offset, ref Vector3 pivot) { }
        public virtual void TransformRotation(PawnRenderNode node, PawnDrawParms parms, ref Quaternion rotation) { }
        public virtual void TransformScale(PawnRenderNode node, PawnDrawParms parms, ref Vector3 scale) { }
    }

    /// <summary>What drawing one node would use.</summary>
    public class PawnRenderNodeDrawn
    {
        public PawnRenderNode node;
        public Graphic graphic;
        public Vector3 offset, pivot, scale;
        public Quaternion rotation;
        public float layer;
    }

    public partial class PawnRenderTree
    {
        public Pawn pawn;
        public readonly List<PawnRenderNode> nodes = new List<PawnRenderNode>();
        /// <summary>The nodes the last draw would have drawn.</summary>
        public readonly List<PawnRenderNodeDrawn> drawn = new List<PawnRenderNodeDrawn>();

        public PawnRenderTree(Pawn pawn)
        {
            this.pawn = pawn;
            // Only the nodes of the race's render tree def are made, parent before children, depth
            // first; the game's tree also adds nodes for things such as apparel and hediffs. A
            // race with no render tree gets no nodes.
            if (pawn.RaceProps.renderTree?.root is PawnRenderNodeProperties root) MakeNode(root);
        }

        private void MakeNode(PawnRenderNodeProperties props)
        {
            nodes.Add((PawnRenderNode)Activator.CreateInstance(props.nodeClass, pawn, props, this));
            foreach (var child in props.children) MakeNode(child);
        }

        /// <summary>
        /// Nothing is drawn, unlike the game: each node that may draw gets one record in drawn, in
        /// node order. The list is cleared first, so it only ever holds the latest call.
        /// </summary>
        public void Draw(PawnDrawParms parms)
        {
            drawn.Clear();
            foreach (var node in nodes)
            {
                var worker = node.Props.Worker;
                if (!worker.CanDrawNow(node, parms)) continue;
                var offset = worker.OffsetFor(node, parms, out var pivot);
                drawn.Add(new PawnRenderNodeDrawn { node = node, graphic = worker.GetGraphic(node, parms), offset = offset, pivot = pivot,
                    layer = worker.LayerFor(node, parms), rotation = worker.RotationFor(node, parms), scale = worker.ScaleFor(node, parms) });
            }
        }
    }

    public partial class PawnRenderer
    {
        public Pawn pawn;
        public RotDrawMode CurRotDrawMode;
        private PawnRenderTree tree;
        public PawnRenderer(Pawn pawn) { this.pawn = pawn; }
        public PawnRenderTree renderTree => tree ??= new PawnRenderTree(pawn);

        /// <summary>The head's place over the body for a facing, from the body type's head offset (mirrored facing west).</summary>
        public Vector3 BaseHeadOffsetAt(Rot4 rotation)
        {
            var head = pawn.story?.bodyType?.headOffset ?? Vector2.zero;
            return new Vector3(rotation == Rot4.East ? head.x : rotation == Rot4.West ? -head.x : 0f, 0f, head.y);
        }

        public void RenderPawnAt(Vector3 drawLoc, Rot4? rotOverride = null) =>
            renderTree.Draw(new PawnDrawParms { pawn = pawn, facing = rotOverride ?? pawn.Rotation, matrix = Matrix4x4.TRS(drawLoc, Quaternion.identity, Vector3.one) });
    }

    public partial class Pawn_DrawTracker
    {
        private PawnRenderer rendererInt;
        public PawnRenderer renderer => rendererInt ??= new PawnRenderer(pawn);
    }

    public static class PawnRenderUtility
    {
        private static readonly Color RottenTint = new Color(0.35f, 0.38f, 0.27f);
        public static Color GetRottenColor(Color color) => color * RottenTint;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class BodyTypeDef
    {
        public Vector2 headOffset;
    }
}
