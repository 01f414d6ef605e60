// Stand-in for the engine's standard-assets MeshCombineUtility: Combine merges one submesh of each
// given mesh into a single mesh, each moved by its own matrix (positions as points, normals and
// tangents as directions). Vertex colours and texture coordinates are carried over where every mesh
// has them. The triangles are always written as a list; generateStrips only asked the old engine for
// strips, which draw the same triangles.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var tangents = new List<Vector4>();
        var uv = new List<Vector2>();
        var uv2 = new List<Vector2>();
        var colors = new List<Color>();
        var triangles = new List<int>();
        bool allNormals = true, allTangents = true, allUv = true, allUv2 = true, allColors = true;

        foreach (MeshInstance combine in combines)
        {
            Mesh mesh = combine.mesh;
            if (mesh == null) continue;
            int offset = vertices.Count;
            int count = mesh.vertexCount;
            Matrix4x4 m = combine.transform;

            foreach (Vector3 v in mesh.vertices) vertices.Add(m.MultiplyPoint(v));

            Vector3[] n = mesh.normals;
            if (n.Length == count) foreach (Vector3 v in n) normals.Add(m.MultiplyVector(v).normalized);
            else allNormals = false;

            Vector4[] t = mesh.tangents;
            if (t.Length == count)
                foreach (Vector4 v in t)
                {
                    Vector3 dir = m.MultiplyVector(new Vector3(v.x, v.y, v.z)).normalized;
                    tangents.Add(new Vector4(dir.x, dir.y, dir.z, v.w));
                }
            else allTangents = false;

            Vector2[] u = mesh.uv;
            if (u.Length == count) uv.AddRange(u); else allUv = false;
            Vector2[] u2 = mesh.uv2;
            if (u2.Length == count) uv2.AddRange(u2); else allUv2 = false;
            Color[] c = mesh.colors;
            if (c.Length == count) colors.AddRange(c); else allColors = false;

            foreach (int index in mesh.GetTriangles(combine.subMeshIndex)) triangles.Add(index + offset);
        }

        var combined = new Mesh();
        combined.name = "Combined Mesh";
        combined.vertices = vertices.ToArray();
        if (allNormals) combined.normals = normals.ToArray();
        if (allTangents) combined.tangents = tangents.ToArray();
        if (allUv) combined.uv = uv.ToArray();
        if (allUv2) combined.uv2 = uv2.ToArray();
        if (allColors) combined.colors = colors.ToArray();
        combined.triangles = triangles.ToArray();
        return combined;
    }
}
