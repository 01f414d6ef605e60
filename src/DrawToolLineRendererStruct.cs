/*
 * Serializable line data arrays; keypoints, dots and sections start empty, while vertices and
 * triangles start null.
 */
using UnityEngine;

[System.Serializable]
public class DrawToolLineRendererStruct
{
	public Vector3[] vertices;
	public Vector3[] triangles;
    public Vector3[] keypoints = new Vector3[0];
    public Transform[] dots = new Transform[0];
    public Transform[] sections = new Transform[0];
}
