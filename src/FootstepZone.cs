/*
 * Marks a footstep zone: FootstepHandler's raycasts hit its FootstepCollider children, zoneTypeID
 * indexes the handler's footstepTypes, and layer chooses the sound (0) or speed (1) slot.
 * SetVisible toggles those children's renderers.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class FootstepZone : MonoBehaviour
{
    [HideInInspector]
    public string zoneName = "zone";
    [HideInInspector]
    public string additionalProperties;
    
	public bool		triggering;
	[HideInInspector]
	public FootstepHandler  handler;
	public int		zoneTypeID;
	public Material zoneMaterial;
	public int		layer = 0;
     
    public virtual void  SetVisible ( bool _visible  ){
        FootstepCollider[] colliders = GetComponentsInChildren<FootstepCollider>();
        for (int i = 0; i < colliders.Length; i++) {
            if (colliders[i] && colliders[i].gameObject.GetComponent<Renderer>()) {
                colliders[i].gameObject.GetComponent<Renderer>().enabled = _visible;
            }
        }
    }
    
    public virtual void  SetTriggering ( bool _triggering  ){
		triggering = _triggering;
    }
}
