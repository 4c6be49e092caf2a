// Stand-in for the game engine (UnityEngine), not the real thing: assets are plain holders and drawing draws nothing;
// the meshes drawn are recorded for a test to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        /// <summary>
        /// Only a null reference converts to false. In Unity a destroyed object converts to false
        /// as well.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
    }

    public class Texture : Object
    {
        public int width = 1, height = 1;
    }

    /// <summary>A blank texture: missing art is a blank placeholder.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static Texture2D whiteTexture => new Texture2D(1, 1) { name = "white" };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
        public void SetColor(string prop, Color c) { if (prop == "_Color") color = c; }
        public void SetTexture(string prop, Texture t) { if (prop == "_MainTex") mainTexture = t; }
    }

    /// <summary>A plain vertex/uv/triangle holder.</summary>
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MaterialPropertyBlock
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color c) => colors[name] = c;
        public void Clear() => colors.Clear();
    }

    public static class Graphics
    {
        /// <summary>Every mesh drawn, in order: where, turned how, with what material.</summary>
        public static readonly List<(Mesh mesh, Vector3 position, Quaternion rotation, Material material)> drawn = new List<(Mesh, Vector3, Quaternion, Material)>();
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) => drawn.Add((mesh, position, rotation, material));
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) => drawn.Add((mesh, matrix.position, matrix.rotation, material));
        /// <summary>
        /// The camera, submesh and property block are dropped, unlike Unity, so colors set in the
        /// block never reach the record.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submesh, MaterialPropertyBlock props) => DrawMesh(mesh, matrix, material, layer);
    }

    public class Camera : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class GUI
    {
        public static Color color = Color.white;
        /// <summary>Every texture drawn, in order, for a test to read.</summary>
        public static readonly List<(Rect position, Texture image)> drawnTextures = new List<(Rect, Texture)>();
        public static void DrawTexture(Rect position, Texture image) => drawnTextures.Add((position, image));
    }

    public static class Time
    {
        public static float deltaTime = 1f / 60f;
        /// <summary>
        /// Counts from the Stopwatch's own zero, not from game start as in Unity, so only
        /// differences between readings mean anything.
        /// </summary>
        public static float realtimeSinceStartup => (float)System.Diagnostics.Stopwatch.GetTimestamp() / System.Diagnostics.Stopwatch.Frequency;
    }
}
