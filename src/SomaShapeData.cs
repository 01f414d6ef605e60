/*
 * Describes one shape made of cubes. Each frame, in edit mode too, it takes its mesh from its
 * MeshFilter if none is set. As a gizmo it draws one wire cube per cube entry at the shape's
 * animated pose.
 */
using System;
using UnityEngine;
[Serializable]
[ExecuteInEditMode]
public class SomaShapeData : MonoBehaviour
{
	public SomaShapeCubeData[] cubeData = new SomaShapeCubeData[0];
	public float cubeSize = 1.0f;

	[HideInInspector]
	public string additionalProperties;

	public Mesh mesh;
	public Vector3 animatedPosition;
	public Quaternion animatedRotation;
	public Color color = Color.white;
	#region Process

	// Update is called once per frame
	public virtual void Update ()
	{
		UpdateReferences ();
	}

	public virtual void OnDrawGizmos ()
	{
		int i = 0;
		Gizmos.color = color;
		for (i = 0; i < cubeData.Length; i++) {
			// Needs a parent transform. For example, parent at the origin, identity rotation,
			// offset (1,0,0) and animatedPosition (0,2,0) give a cube centred at (1,2,0).
			Gizmos.DrawWireCube (transform.parent.position + animatedRotation * cubeData [i].relativePosition + animatedPosition, Vector3.one * cubeSize);
		}
	}

	#endregion Process

	#region Methods
	public virtual void UpdateReferences ()
	{
		if (mesh == null) {
			MeshFilter meshFilter = GetComponent<MeshFilter> ();
			if (meshFilter != null) {
				mesh = meshFilter.sharedMesh;
			}
		}
	}
	#endregion Methods  
}
