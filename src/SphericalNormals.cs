/*
 * Replaces the normals of this object's mesh at Awake so that each one points straight out from
 * the mesh's local origin.
 */
using UnityEngine;

[System.Serializable ]
[AddComponentMenu("Velletia/Sperical Normals")]
public class SphericalNormals : MonoBehaviour {
	
	// Use this for initialization
	virtual public void  Awake (){
		DoNormals();
	}
	
	virtual public void  DoNormals (){
		Vector3[] rawData1=null;
		if ((bool) gameObject.GetComponent<MeshFilter>()){
			rawData1 = new Vector3[GetComponent<MeshFilter>().mesh.vertices.Length];
			for ( int i = 0 ; i < rawData1.Length ; i++ ){
				// The normal is the vertex position made unit length. A vertex at (0,2,0) gets
				// (0,1,0), and a vertex at the origin gets a zero normal.
				rawData1 [i]=Vector3.Normalize(GetComponent<MeshFilter>().mesh.vertices[i]);
			}
			GetComponent<MeshFilter>().mesh.normals = rawData1;
		}
	
	}

}
