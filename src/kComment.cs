/*
 * A Scene-view note: stores free text and draws the "Gizmo Comment" icon at its position.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Misc/Comment")]
public class kComment : kAsset {

	public string text = "Type your comment here...";

	//-------------------------------

 	public virtual void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "Gizmo Comment");
	}
}
