// Stand-in for the game engine's Mesh (vertex data, sub-mesh triangles, bounds) and MeshFilter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { name = ""; }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_Uv2.Clone(); set => m_Uv2 = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            // Indices are not checked against the vertex count here, and bounds are not
            // recalculated. The engine rejects out-of-range indices with an error and recalculates
            // bounds when triangles are assigned; in this stub the bounds follow the vertices
            // setter instead.
            set { m_SubMeshes = new List<int[]> { (int[])value.Clone() }; }
        }
        public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();

        public void Clear() { Clear(true); }
        /// <summary>
        /// keepVertexLayout is ignored, since this stub keeps no vertex attribute layout; both
        /// overloads empty every array and reset the bounds.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0];
            m_Colors = new Color[0]; m_SubMeshes = new List<int[]> { new int[0] }; bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(m_Vertices[s[i + 1]] - m_Vertices[s[i]], m_Vertices[s[i + 2]] - m_Vertices[s[i]]);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        // the meshes of the engine's primitives (for GameObject.CreatePrimitive): unit-sized, front faces outward
        internal static Mesh CreatePrimitive(PrimitiveType type)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            void Quad(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 normal)
            {
                int i = v.Count;
                v.AddRange(new[] { p0, p1, p2, p3 }); n.AddRange(new[] { normal, normal, normal, normal });
                uv.AddRange(new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) });
                bool flip = Vector3.Dot(Vector3.Cross(p2 - p0, p1 - p0) + Vector3.Cross(p3 - p2, p1 - p2), normal) < 0f;
                t.AddRange(flip ? new[] { i, i + 1, i + 2, i + 2, i + 1, i + 3 } : new[] { i, i + 2, i + 1, i + 2, i + 3, i + 1 });
            }
            switch (type)
            {
                case PrimitiveType.Quad:
                    Quad(new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), Vector3.back);
                    break;
                // The plane here is 100 separate quads with 400 vertices, not the engine's shared
                // 11 by 11 grid of 121 vertices. Its 200 triangles and its 10 by 10 extent match.
                case PrimitiveType.Plane:
                    for (int z = 0; z < 10; z++)
                        for (int x = 0; x < 10; x++)
                            Quad(new Vector3(x - 5f, 0f, z - 5f), new Vector3(x - 4f, 0f, z - 5f), new Vector3(x - 5f, 0f, z - 4f), new Vector3(x - 4f, 0f, z - 4f), Vector3.up);
                    break;
                case PrimitiveType.Cube:
                    foreach (var f in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
                    {
                        Vector3 a = Math.Abs(f.y) > 0f ? Vector3.right : Vector3.up, b = Vector3.Cross(f, a), c = f * 0.5f;
                        a *= 0.5f; b *= 0.5f;
                        Quad(c - a - b, c + a - b, c - a + b, c + a + b, f);
                    }
                    break;
                case PrimitiveType.Sphere:
                    const int rings = 12, segments = 24;
                    Vector3 P(int r, int s) { float th = Mathf.PI * r / rings, ph = 2f * Mathf.PI * s / segments; return new Vector3(Mathf.Sin(th) * (float)Math.Cos(ph), (float)Math.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph)) * 0.5f; }
                    for (int r = 0; r < rings; r++)
                        for (int s = 0; s < segments; s++)
                            Quad(P(r, s), P(r, s + 1), P(r + 1, s), P(r + 1, s + 1), (P(r, s) + P(r + 1, s + 1)).normalized);
                    break;
            }
            var m = new Mesh { name = type.ToString() };
            m.vertices = v.ToArray(); m.normals = n.ToArray(); m.uv = uv.ToArray(); m.triangles = t.ToArray();
            return m;
        }

        internal void CopyFrom(Mesh m)
        {
            m_Vertices = m.vertices; m_Normals = m.normals; m_Tangents = m.tangents; m_Uv = m.uv; m_Uv2 = m.uv2; m_Colors = m.colors;
            m_SubMeshes = m.m_SubMeshes.ConvertAll(s => (int[])s.Clone()); bounds = m.bounds;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Owned = false; } }
        // reading mesh gives this filter its own copy, as the engine does
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Owned) { var copy = new Mesh { name = m_Mesh.name + " Instance" }; copy.CopyFrom(m_Mesh); m_Mesh = copy; }
                else if (m_Mesh == null) m_Mesh = new Mesh();
                m_Owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }
}
