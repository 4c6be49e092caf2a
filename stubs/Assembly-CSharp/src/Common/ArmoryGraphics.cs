// Stand-in for the host game (Verse), not the real thing: graphics that pick among a folder's textures, faded materials and plane meshes.
using UnityEngine;

namespace Verse
{
    public partial class Graphic_Random : Graphic { }
    public partial class Graphic_Flicker : Graphic { }

    public partial class Graphic_Single
    {
        public const string MaskSuffix = "_m";
    }

    public static class FadedMaterialPool
    {
        /// <summary>A copy of the material whose colour has the given alpha.</summary>
        public static Material FadedVersionOf(Material sourceMat, float alpha)
        {
            var mat = new Material(sourceMat);
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alpha);
            return mat;
        }
    }

    public static class MeshMakerPlanes
    {
        /// <summary>A flat square of the given size, centred, on the ground plane.</summary>
        public static Mesh NewPlaneMesh(float size)
        {
            var h = size / 2f;
            return new Mesh
            {
                name = "NewPlaneMesh()",
                vertices = new[] { new Vector3(-h, 0f, -h), new Vector3(-h, 0f, h), new Vector3(h, 0f, h), new Vector3(h, 0f, -h) },
                uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
        }
    }
}
