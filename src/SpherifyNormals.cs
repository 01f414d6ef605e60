/*
 * Blends each mesh normal between its starting direction and the direction from the vertex toward
 * originOffset, and rebuilds the normals whenever value changes.
 */
using UnityEngine;

[System.Serializable ]
[AddComponentMenu("Velletia/Spherify Normals")]
public class SpherifyNormals : MonoBehaviour {

    public float value = 0.5f;
    public Vector3 originOffset;
    private Vector3[] oldNormals;
    private float oldValue;
    private MeshFilter meshFilter;

     public virtual void Awake(){
		meshFilter = GetComponent<MeshFilter>();
		if (meshFilter){
            // The starting normals are stored only once, so each rebuild blends from the originals
            // rather than from the previous result.
            oldNormals=meshFilter.mesh.normals;
		}else{
			Debug.Log("WARNING!: Nincs MeshFilter rossz GameObjecten van rajta");
		}
	}
 
 
 
 	public virtual void Update(){
		if (meshFilter){
            value=Mathf.Clamp01(value);
            // oldValue starts at 0, so if value is also 0 at start, the normals stay as they are
            // until value changes.
            if (oldValue!=value){
                DoNormals();
            }
            oldValue=value;
		}
	}
 
 
    public virtual void  DoNormals (){
        Vector3[] rawData1 = null;
        rawData1 = new Vector3[meshFilter.mesh.vertices.Length];
	    for ( int i = 0 ; i < rawData1.Length ; i++ ){
            // The blend is not renormalised. With value 0.5 and two opposite directions, the
            // result is shorter than unit length.
            rawData1[i]=Vector3.Lerp (oldNormals[i],Vector3.Normalize(originOffset-meshFilter.mesh.vertices[i]),value);
            }
	    meshFilter.mesh.normals =rawData1;        
    }
	
}
