using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Velletia/Repaint Vertex Colors")]
public class VelletiaRepaintVertexColors : MonoBehaviour {

	public Color32 newColor ;
	public bool onlyThisMesh;
	private Mesh ownSkinnedMesh;

	// Use this for initialization
	virtual public void  Start (){
		DoPaint();
	}
	
	virtual public void  DoPaint (){
        Color[] paints = null;
		// if this gameobject has a mesh filter, do its vertices
        if ((bool)gameObject.GetComponent<MeshFilter>())
        {

            // Reading .mesh gives this object its own mesh instance, so the colours do not touch
            // other users of the asset.
            paints = new Color[GetComponent<MeshFilter>().mesh.vertices.Length];
			for ( int i = 0 ; i < paints.Length ; i++ ){
				// Each vertex gets the same colour; the array length must equal the vertex count
				// or Unity rejects the assignment.
				paints [i] = newColor;
			}
            GetComponent<MeshFilter>().mesh.colors = paints;
		}
		// if the mesh is not this mesh only, we'll look for meshfilters in children
		if(!onlyThisMesh){
            // GetComponentsInChildren includes this object too, so its own mesh is painted a
            // second time when onlyThisMesh is off.
            MeshFilter[] childmeshes = GetComponentsInChildren<MeshFilter>();
            for (int i2 = 0; i2 < childmeshes.Length; i2++)
            {
                paints = new Color[childmeshes[i2].mesh.vertices.Length];
                for (int i = 0; i < paints.Length; i++)
                {
                    paints[i] = newColor;
                }
                childmeshes[i2].mesh.colors = paints;
            }
		}
		// if this gameobject has a skinned mesh renderer, do its vertices
        if ((bool)gameObject.GetComponent<SkinnedMeshRenderer>())
        {
            // sharedMesh is the asset itself, so this object is given its own copy once and the copy
            // is painted, leaving other users of the asset untouched.
            SkinnedMeshRenderer skin = GetComponent<SkinnedMeshRenderer>();
            if (skin.sharedMesh != ownSkinnedMesh) { ownSkinnedMesh = Instantiate(skin.sharedMesh); skin.sharedMesh = ownSkinnedMesh; }
            paints = new Color[GetComponent<SkinnedMeshRenderer>().sharedMesh.vertices.Length];
			for ( int i = 0 ; i < paints.Length ; i++ ){
				paints [i] = newColor;
			}
            GetComponent<SkinnedMeshRenderer>().sharedMesh.colors = paints;
		}
		
		//if the mesh is not this mesh only, we'll look for skinned mesh renderers in children
        if (!onlyThisMesh)
        {
            SkinnedMeshRenderer[] childmeshes2 = GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i2 = 0; i2 < childmeshes2.Length; i2++)
            {
                if (childmeshes2[i2].sharedMesh != ownSkinnedMesh) childmeshes2[i2].sharedMesh = Instantiate(childmeshes2[i2].sharedMesh);
                paints = new Color[childmeshes2[i2].sharedMesh.vertices.Length];
                for (int i = 0; i < paints.Length; i++)
                {
                    paints[i] = newColor;
                }
                childmeshes2[i2].sharedMesh.colors = paints;
            }
		}
	}
}
