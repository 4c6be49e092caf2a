// Stand-in for the host game (Verse), not the real thing: graphics are plain holders of a path, shader, size and colours;
// textures are blank placeholders; a graphic drawn draws its mesh (recorded by the engine's Graphics.drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public static class ShaderDatabase
    {
        public static readonly Shader Cutout = Shader.Find("Cutout"), CutoutComplex = Shader.Find("CutoutComplex"), Transparent = Shader.Find("Transparent"),
            TransparentPostLight = Shader.Find("TransparentPostLight"), Mote = Shader.Find("Mote"), MoteGlow = Shader.Find("MoteGlow"),
            WorldOverlayTransparentLit = Shader.Find("WorldOverlayTransparentLit"), CutoutSkin = Shader.Find("CutoutSkin");
        public static Shader LoadShader(string name) => Shader.Find(name);
    }

    public partial class ShaderTypeDef
    {
        public string shaderPath;
        public Shader Shader => Shader.Find(shaderPath ?? defName);
    }

    /// <summary>Every texture asked for is a blank placeholder named after its path.</summary>
    public static class ContentFinder<T> where T : class
    {
        /// <summary>
        /// Any texture path, even one with no file, gives a blank 1×1 texture named after it, and
        /// any other type gives null. RimWorld returns null for a missing texture and can report
        /// it.
        /// </summary>
        public static T Get(string itemPath, bool reportFailure = true) =>
            typeof(T) == typeof(Texture2D) ? new Texture2D(1, 1) { name = itemPath } as T : null;
        public static IEnumerable<T> GetAllInFolder(string folderPath)
        {
            // This stub yields one placeholder, named after the folder plus "/1". RimWorld yields
            // every texture found in the folder.
            if (Get(folderPath + "/1") is T t) yield return t;
        }
    }

    public static partial class MaterialPool
    {
        /// <summary>
        /// A new material is made on every call. RimWorld pools its materials, so the same request
        /// gives back the same material.
        /// </summary>
        public static Material MatFrom(string texPath, Shader shader, Color color) =>
            new Material(shader) { name = texPath, color = color, mainTexture = ContentFinder<Texture2D>.Get(texPath) };
        public static Material MatFrom(string texPath, Shader shader) => MatFrom(texPath, shader, Color.white);
        public static Material MatFrom(string texPath) => MatFrom(texPath, ShaderDatabase.Cutout);
        public static Material MatFrom(MaterialRequest req) => new Material(req.shader) { name = req.mainTex?.name, color = req.color, mainTexture = req.mainTex };
    }

    public struct MaterialRequest
    {
        public Shader shader;
        public Texture2D mainTex;
        public Color color, colorTwo;
        public MaterialRequest(Texture2D tex, Shader shader, Color color) { mainTex = tex; this.shader = shader; this.color = color; colorTwo = Color.white; }
    }

    public static class SolidColorMaterials
    {
        public static Material SimpleSolidColorMaterial(Color col, bool renderQueue = false) => new Material(ShaderDatabase.Transparent) { color = col };
        public static Texture2D NewSolidColorTexture(Color color) => new Texture2D(1, 1) { name = "solid" };
    }

    public static partial class MeshPool
    {
        public static readonly Mesh plane10 = new Mesh { name = "plane10" };
        public static Mesh GridPlane(Vector2 size) => new Mesh { name = $"plane{size.x}x{size.y}" };
    }

    public partial class GraphicData
    {
        public string texPath;
        public Type graphicClass = typeof(Graphic_Single);
        public ShaderTypeDef shaderType;
        public Vector2 drawSize = Vector2.one;
        public Color color = Color.white, colorTwo = Color.white;
        public Vector3 drawOffset;
        private Graphic cachedGraphic;
        public Graphic Graphic => cachedGraphic ??= GraphicDatabase.Get(graphicClass, texPath, shaderType?.Shader ?? ShaderDatabase.Cutout, drawSize, color, colorTwo);
        public Graphic GraphicColoredFor(Thing t) => GraphicDatabase.Get(graphicClass, texPath, shaderType?.Shader ?? ShaderDatabase.Cutout, drawSize, t.DrawColor, t.DrawColorTwo);
    }

    public partial class ThingDef
    {
        public GraphicData graphicData;
    }

    public class GraphicRequest
    {
        public Type graphicClass;
        public string path;
        public Shader shader;
        public Vector2 drawSize;
        public Color color, colorTwo;
    }

    public partial class Graphic
    {
        public string path;
        public Shader shader;
        public Vector2 drawSize = Vector2.one;
        public Color color = Color.white, colorTwo = Color.white;
        public GraphicData data;
        protected Material mat;
        public virtual void Init(GraphicRequest req)
        {
            path = req.path; shader = req.shader; drawSize = req.drawSize; color = req.color; colorTwo = req.colorTwo;
            mat = MaterialPool.MatFrom(path, shader, color);
        }
        public virtual Material MatSingle => mat;
        public virtual Material MatAt(Rot4 rot, Thing thing = null) => mat;
        public virtual Material MatSouth => mat;
        public virtual Material NodeGetMat(PawnDrawParms parms) => MatAt(parms.facing, parms.pawn);
        public virtual Mesh MeshAt(Rot4 rot) => MeshPool.GridPlane(drawSize);
        public virtual Graphic GetColoredVersion(Shader newShader, Color newColor, Color newColorTwo) => GraphicDatabase.Get(GetType(), path, newShader, drawSize, newColor, newColorTwo);
        public virtual void Draw(Vector3 loc, Rot4 rot, Thing thing, float extraRotation = 0f) => Graphics.DrawMesh(MeshAt(rot), loc, Quaternion.AngleAxis(extraRotation, Vector3.up), MatAt(rot, thing), 0);
        /// <summary>
        /// An empty body in this stub, so nothing is drawn. RimWorld draws the def's graphic here.
        /// </summary>
        public virtual void DrawFromDef(Vector3 loc, Rot4 rot, ThingDef thingDef, float extraRotation = 0f) { }
        public override string ToString() => $"{GetType().Name}({path})";
    }

    public partial class Graphic_Single : Graphic { }
    public partial class Graphic_Multi : Graphic { }

    public static class GraphicDatabase
    {
        /// <summary>
        /// A new graphic is made on every call, so equal arguments never give the same instance;
        /// data is set on it, and the shader parameters and mask path go unused. RimWorld caches
        /// its graphics by request.
        /// </summary>
        public static Graphic Get(Type graphicClass, string path, Shader shader, Vector2 drawSize, Color color, Color colorTwo, GraphicData data = null, List<ShaderParameter> shaderParameters = null, string maskPath = null)
        {
            var g = (Graphic)Activator.CreateInstance(graphicClass ?? typeof(Graphic_Single));
            g.data = data;
            g.Init(new GraphicRequest { graphicClass = graphicClass, path = path, shader = shader, drawSize = drawSize, color = color, colorTwo = colorTwo });
            return g;
        }
        public static Graphic Get(Type graphicClass, string path, Shader shader, Vector2 drawSize, Color color, Color colorTwo, string maskPath) => Get(graphicClass, path, shader, drawSize, color, colorTwo, null, null, maskPath);
        public static Graphic Get<T>(string path, Shader shader, Vector2 drawSize, Color color) where T : Graphic, new() => Get(typeof(T), path, shader, drawSize, color, Color.white);
        public static Graphic Get<T>(string path, Shader shader, Vector2 drawSize, Color color, Color colorTwo) where T : Graphic, new() => Get(typeof(T), path, shader, drawSize, color, colorTwo);
        public static Graphic Get<T>(string path, Shader shader) where T : Graphic, new() => Get(typeof(T), path, shader, Vector2.one, Color.white, Color.white);
        public static Graphic Get<T>(string path) where T : Graphic, new() => Get<T>(path, ShaderDatabase.Cutout);
    }

    public class ShaderParameter { }

    public partial class Thing
    {
        public virtual Color DrawColor { get => def.graphicData?.color ?? Color.white; set { } }
        public virtual Color DrawColorTwo => def.graphicData?.colorTwo ?? Color.white;
        public virtual Graphic Graphic => def.graphicData?.Graphic;
    }

    /// <summary>What the renderer hands to render nodes: the pawn, facing and flags.</summary>
    public partial struct PawnDrawParms
    {
        public Pawn pawn;
        public Rot4 facing;
        public Matrix4x4 matrix;
    }
}
