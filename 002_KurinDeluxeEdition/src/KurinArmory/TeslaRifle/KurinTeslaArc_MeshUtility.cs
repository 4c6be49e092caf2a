using System.Collections.Generic;
using UnityEngine;

namespace KurinDeluxeEdition.KurinArmory.TeslaRifle
{
    /// <summary>
    /// Builds the arc's mesh: a flat strip one unit wide and one unit long along z, centred, that the
    /// arc's drawing matrix stretches from origin to destination. The strip is broken into segments
    /// multiGap of its length each, every one carrying the texture once along it (the last one cut
    /// short with its texture); without a gap the strip is one segment.
    /// </summary>
    public static class KurinTeslaArc_MeshUtility
    {
        public static Mesh Mesh(float gap, float multiGap)
        {
            if (!(gap > 0f) || !(multiGap > 0f) || multiGap > 1f)
            {
                multiGap = 1f;
            }
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            for (float start = 0f; start < 1f - 0.0001f; start += multiGap)
            {
                float end = Mathf.Min(1f, start + multiGap);
                float texEnd = (end - start) / multiGap;
                int first = vertices.Count;
                vertices.Add(new Vector3(-0.5f, 0f, start - 0.5f));
                vertices.Add(new Vector3(-0.5f, 0f, end - 0.5f));
                vertices.Add(new Vector3(0.5f, 0f, end - 0.5f));
                vertices.Add(new Vector3(0.5f, 0f, start - 0.5f));
                uv.Add(new Vector2(0f, 0f));
                uv.Add(new Vector2(texEnd, 0f));
                uv.Add(new Vector2(texEnd, 1f));
                uv.Add(new Vector2(0f, 1f));
                triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }
            Mesh mesh = new Mesh
            {
                name = "KurinTeslaArc",
                vertices = vertices.ToArray(),
                uv = uv.ToArray(),
                triangles = triangles.ToArray()
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
