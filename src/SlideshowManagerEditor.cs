/*
 * Outside play mode, each frame passes a texture put in addImage to this object's SlideshowManager
 * and clears the field so it is added once.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class SlideshowManagerEditor: MonoBehaviour {
	public Texture2D addImage = null;

	private SlideshowManager slideshowManager = null;

	[HideInInspector]
	public string additionalProperties = null;

	public virtual void Awake () {
		bool applicationIsPlaying = Application.isPlaying;
	}

	public virtual void Start () {
		bool applicationIsPlaying = Application.isPlaying;
	}

	public virtual void Update () {
		if (!Application.isPlaying) {
			if (slideshowManager != null) {
				if (addImage != null) {
					slideshowManager.AddImage(addImage);
					addImage = null;
				}
			} else {
				// Only caches the component; any pending image is added next frame.
				slideshowManager = gameObject.GetComponent<SlideshowManager>();
			}
		}
	}


}
