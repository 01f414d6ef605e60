using UnityEngine;

/// <summary>
/// Morphs the mesh of this object's MeshFilter through m_Meshes: a morph time t between i and i+1
/// blends the vertices and normals of m_Meshes[i] and m_Meshes[i+1]. All meshes need the same
/// vertex count.
/// </summary>
[System.Serializable()]
[RequireComponent(typeof(MeshFilter))]
public class Morph : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public Mesh[] m_Meshes = new Mesh[0];

	protected Mesh morphedMesh;

	public virtual void Awake()
	{
		if (m_Meshes.Length > 0)
		{
			morphedMesh = Instantiate(m_Meshes[0]);
			GetComponent<MeshFilter>().mesh = morphedMesh;
		}
	}

	/// <summary>
	/// t is clamped to 0 .. m_Meshes.Length - 1; e.g. 2.25 with 5 meshes is a quarter of the way
	/// from mesh 2 to mesh 3.
	/// </summary>
	public virtual void SetMorph(float t)
	{
		if (morphedMesh == null)
		{
			return;
		}

		t = Mathf.Clamp(t, 0f, m_Meshes.Length - 1);
		int from = Mathf.FloorToInt(t);
		int to = Mathf.Min(from + 1, m_Meshes.Length - 1);
		float blend = t - from;

		Vector3[] fromVertices = m_Meshes[from].vertices;
		Vector3[] toVertices = m_Meshes[to].vertices;
		Vector3[] vertices = new Vector3[fromVertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			vertices[i] = Vector3.Lerp(fromVertices[i], toVertices[i], blend);
		}

		Vector3[] fromNormals = m_Meshes[from].normals;
		Vector3[] toNormals = m_Meshes[to].normals;
		Vector3[] normals = new Vector3[fromNormals.Length];
		for (int i = 0; i < normals.Length; i++)
		{
			normals[i] = Vector3.Lerp(fromNormals[i], toNormals[i], blend).normalized;
		}

		morphedMesh.vertices = vertices;
		morphedMesh.normals = normals;
		morphedMesh.RecalculateBounds();
	}
}
