/*
 * Overwrites the vertex colours of this object's shared mesh with opaque white, on Awake and
 * whenever fix is ticked, including in edit mode.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Mesh/FixVertexColors")]
[ExecuteInEditMode]
public class FixVertexColors : MonoBehaviour {

	public bool fix;

	public virtual void Awake()
    {
        FixColors();
    }
	public virtual void Update () {

		if (fix)
        {
            fix = false;
            FixColors();
		}
	
	}

	public virtual void FixColors()
    {
		Color[] cols = null;
		Mesh me = null;
		if (gameObject.GetComponent<MeshFilter>())
        {
			// Using sharedMesh changes the mesh asset itself, so every object sharing that mesh is
			// affected.
			me = GetComponent<MeshFilter>().sharedMesh;
		}
		else if (gameObject.GetComponent<SkinnedMeshRenderer>())
        {
			me = GetComponent<SkinnedMeshRenderer>().sharedMesh;
		}
		cols = new Color[me.vertices.Length];
		for (int i = 0; i<cols.Length; i++){
			cols[i] = new Color(1,1,1,1);
		}
		me.colors = cols;
	}
	
}
