/*
 * A polygon with room for 9 vertices, each with a position, normal and tangent, plus a clip
 * against a plane. The clip keeps the part where dot(v, n) + w >= 0. It returns null when no part
 * is kept and the same object when every vertex is kept. Otherwise it builds a new polygon,
 * inserting interpolated vertices where edges cross the plane. A convex polygon gains at most one
 * vertex per clip, so callers must keep the total within 9.
 */
using UnityEngine;

public class DecalPolygon
{
    public DecalPolygon()
    {
        verticeCount = 0;
        vertice = new Vector3[9];
        normal = new Vector3[9];
        tangent = new Vector4[9];
    }

    public static DecalPolygon ClipPolygonAgainstPlane(DecalPolygon polygon, Vector4 plane)
    {
        // Marks vertices on the negative side, which are the ones removed.
        bool[] include = new bool[9 + 1];
        int includedCount = 0;
        Vector3 n = new Vector3(plane.x, plane.y, plane.z);
        for (int i = 0; i < polygon.verticeCount; i++)
        {
            include[i] = Vector3.Dot(polygon.vertice[i], n) + plane.w < 0.0f;
            if (include[i])
                ++includedCount;
        }
        // Every vertex is removed, so callers must handle null.
        if (includedCount == polygon.verticeCount)
            return null;
        // Returns the same instance, not a copy.
        if (includedCount == 0)
            return polygon;

        // Clip polygon
        DecalPolygon clippedPolygon = new DecalPolygon();
        clippedPolygon.verticeCount = 0;
        for (int iCurr = 0; iCurr < polygon.verticeCount; iCurr++)
        {
            // Wraps around, so vertex 0's previous vertex is the last one.
            int iPrev = (iCurr == 0) ? (polygon.verticeCount - 1) : (iCurr - 1);

            if (include[iCurr])
            {
                if (!include[iPrev])
                {
                    Vector3 v0 = polygon.vertice[iCurr];
                    Vector3 v1 = polygon.vertice[iPrev];
                    Vector3 dir = (v1 - v0).normalized;
                    // Solves dot(n, v0 + dir*t) + w = 0 for t. Here v0 is always the removed
                    // vertex. For example, n = (0, 1, 0), w = 0, v0 = (0, -1, 0) and v1 = (0, 1,
                    // 0) give t = 1, the point (0, 0, 0), and a lerp factor of 1/2.
                    float dist = -(Vector3.Dot(n, v0) + plane.w) / Vector3.Dot(n, dir);
                    clippedPolygon.tangent[clippedPolygon.verticeCount] = Vector4.Lerp(polygon.tangent[iCurr], polygon.tangent[iPrev], dist / (v1 - v0).magnitude);
                    clippedPolygon.vertice[clippedPolygon.verticeCount] = v0 + (v1 - v0).normalized * dist;
                    clippedPolygon.normal[clippedPolygon.verticeCount] = Vector3.Lerp(polygon.normal[iCurr], polygon.normal[iPrev], dist / (v1 - v0).magnitude);
                    clippedPolygon.verticeCount++;
                }
            }
            else
            {
                if (include[iPrev])
                {
                    Vector3 v0 = polygon.vertice[iPrev];
                    Vector3 v1 = polygon.vertice[iCurr];
                    Vector3 dir = (v1 - v0).normalized;
                    // Same intersection as above, with v0 again the removed vertex and v1 the kept
                    // one.
                    float dist = -(Vector3.Dot(n, v0) + plane.w) / Vector3.Dot(n, dir);
                    clippedPolygon.tangent[clippedPolygon.verticeCount] = Vector4.Lerp(polygon.tangent[iPrev], polygon.tangent[iCurr], dist / (v1 - v0).magnitude);
                    clippedPolygon.vertice[clippedPolygon.verticeCount] = v0 + (v1 - v0).normalized * dist;
                    clippedPolygon.normal[clippedPolygon.verticeCount] = Vector3.Lerp(polygon.normal[iPrev], polygon.normal[iCurr], dist / (v1 - v0).magnitude);
                    clippedPolygon.verticeCount++;
                }

                // The kept vertex is copied after any intersection point, which preserves the
                // winding order.
                clippedPolygon.tangent[clippedPolygon.verticeCount] = polygon.tangent[iCurr];
                clippedPolygon.vertice[clippedPolygon.verticeCount] = polygon.vertice[iCurr];
                clippedPolygon.normal[clippedPolygon.verticeCount] = polygon.normal[iCurr];
                clippedPolygon.verticeCount++;
            }
        }
        return clippedPolygon;
    }

    public int verticeCount;
    public Vector3[] normal;
    public Vector3[] vertice;
    public Vector4[] tangent;
}
