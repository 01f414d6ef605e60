/*
 * Sets every vertex color of the shared mesh on this object's MeshFilter, or else its
 * SkinnedMeshRenderer, to opaque white, from Awake and from OnEnabled.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Mesh/ClearVertexColors")]
[ExecuteInEditMode]
public class ClearVertexColors : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public virtual void OnEnabled()
	{
		ClearColors();
	}

	public virtual void Awake()
	{
		ClearColors();
	}

	public virtual void ClearColors()
	{
		Color[] clearColor = null;
		Mesh m = null;

		// The MeshFilter is used when both components exist, and because the shared mesh is
		// edited, every object using that mesh shows the change.
		if(gameObject.GetComponent<MeshFilter>())
			m = GetComponent<MeshFilter>().sharedMesh;
		else if(gameObject.GetComponent<SkinnedMeshRenderer>())
			m = GetComponent<SkinnedMeshRenderer>().sharedMesh;

		// One color per vertex, since Unity requires the colors array to match the vertex count.
		clearColor = new Color[m.vertices.Length];
		for(int i = 0; i < clearColor.Length; i++)
			clearColor[i] = new Color(1, 1, 1, 1);

		m.colors = clearColor;
	}
}
