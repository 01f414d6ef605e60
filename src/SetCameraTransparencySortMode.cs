/*
 * Copies the chosen sort mode onto this object's Camera once at Awake, and does nothing if no
 * Camera is attached.
 */
using UnityEngine;

[System.Serializable ]
[AddComponentMenu("Velletia/Set camera transparency sort mode")]
public class SetCameraTransparencySortMode : MonoBehaviour {
	
	public TransparencySortMode sortMode;
	
	// Use this for initialization
	virtual public void Awake () {
		if (GetComponent<Camera>()!=null)
			GetComponent<Camera>().transparencySortMode = sortMode;
	}

}
