/*
 * Publishes warpTransform's local position as the global shader vector _WarpPoint with w set to 1,
 * each frame and during gizmo drawing.
 */
using UnityEngine;

[System.Serializable]
public class WarpFieldController : MonoBehaviour {

	public Transform warpTransform;

	public virtual void Update () {
		UpdateWarp();
	}
	
	public virtual void OnDrawGizmos (){
		UpdateWarp();
	}
	
	public virtual void UpdateWarp () {
		if(warpTransform){
		Vector3 pos = warpTransform.localPosition;
		Shader.SetGlobalVector("_WarpPoint", new Vector4(pos.x, pos.y, pos.z, 1.0f));
		}
	}
}
