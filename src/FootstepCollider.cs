/*
 * In the editor, a child of a FootstepZone takes that zone's material and is renamed "collider_"
 * plus the zone name. In play mode its renderer is hidden, so only its collider remains for
 * FootstepHandler's downward raycasts.
 */
using UnityEngine;
[System.Serializable]
[ExecuteInEditMode]
public class FootstepCollider : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    
	public virtual void  Awake (){
		if (!Application.isPlaying) {
			if (GetComponent<Renderer>() && transform.parent && transform.parent.gameObject.GetComponent<FootstepZone>()) {
				GetComponent<Renderer>().sharedMaterial = transform.parent.gameObject.GetComponent<FootstepZone>().zoneMaterial;
				gameObject.name = "collider_" + transform.parent.gameObject.GetComponent<FootstepZone>().zoneName;
			}
		}
		else {
			if (GetComponent<Renderer>()) {
				GetComponent<Renderer>().enabled = false;
			}
		}
	}
}
