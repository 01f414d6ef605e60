/*
 * Switches fog and ambient sounds by whether the active camera is above or below the waterLevel
 * transform's height. Each frame the camera from the camera manager is looked up in
 * includedCameras. For a match, going under applies the water fog and swaps both the global sound
 * lists and that camera's own lists from above to under. Going up restores the fog captured in
 * Awake and swaps back. The playing flags make each swap happen once per crossing, and a camera
 * change clears them so the new camera's sounds start. Sounds of other listed cameras are stopped,
 * and with no match the fog reverts and global sounds stop.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[System.Serializable]
public class UnderwaterManager : MonoBehaviour {

	/// <summary>
	/// Pairs a camera with the sound objects that should play only while it is active.
	/// </summary>
	[System.Serializable]
	public class listenerCam{
		public Camera camera;
		public GameObject[] soundAbove;
		public GameObject[] soundUnder;
	}



	public Transform waterLevel;

	public bool waterFogEnabled;
	public Color waterFogColor;
	public float waterFogDensity;

	private Color naturalFogColor;
	private float naturalFogDensity;
	private bool naturalFogEnabled;

	public listenerCam [] includedCameras;

	public GameObject[] globalSoundAbove;
	public GameObject[] globalSoundUnder;
	bool isAbove;
	bool isAbovePlaying;
	bool isUnderPlaying;
	Camera oldCam;
	int currentCam;
	Camera cam;
	GameObject checkSound;

	// Use this for initialization
	public virtual void Awake () {
		Debug.Log ("FZOcean version: 0.9.4titanic");
		// Captures the scene's own fog so it can be restored whenever the camera is above water or
		// unlisted.
		naturalFogColor = RenderSettings.fogColor;
		naturalFogDensity = RenderSettings.fogDensity;
		naturalFogEnabled = RenderSettings.fog;
	}

	// Update is called once per frame
	public virtual void Update () {
		cam = k.cameraManager.GetCurrentCamera ().GetComponent <Camera> ();
		bool camFound=false;

		for (int t = 0; t < includedCameras.Length; t++) {
			// If a camera is listed twice the last entry wins; with no match, currentCam keeps its
			// earlier value, 0 at first.
			if(cam==includedCameras[t].camera){
				currentCam=t;
				camFound=true;
			}
		}
		for (int c = 0; c < includedCameras.Length; c++) {
			if (c==currentCam && camFound) {
				if (cam.transform.position.y < waterLevel.position.y) {
					isAbove = false;
					// A newly active camera clears the flag so the sound switch runs again for its
					// own lists.
					if (cam != oldCam) {
						isUnderPlaying = false;
					}
					if (globalSoundAbove != null && globalSoundUnder != null && !isUnderPlaying && !isAbove) {
						isUnderPlaying = true;
						isAbovePlaying = false;
						for (int a = 0; a < globalSoundAbove.Length; a++) {
							globalSoundAbove [a].GetComponent<AudioSource> ().Stop ();
						}
						for (int r = 0; r < globalSoundUnder.Length; r++) {
							globalSoundUnder [r].GetComponent<AudioSource> ().Play ();
						}
						for (int t = 0; t < includedCameras[c].soundAbove.Length; t++) {
							includedCameras[c].soundAbove[t].GetComponent<AudioSource>().Stop ();
						}
						for (int t = 0; t < includedCameras[c].soundUnder.Length; t++) {
							includedCameras[c].soundUnder[t].GetComponent<AudioSource>().Play ();
						}
					}
					RenderSettings.fogColor = waterFogColor;
					RenderSettings.fogDensity = waterFogDensity;
					RenderSettings.fog = waterFogEnabled;
				} else {
					isAbove = true;
					if (cam != oldCam) {
						isAbovePlaying = false;
					}
					if (globalSoundAbove != null && globalSoundUnder != null && isAbove && !isAbovePlaying) {
						isAbovePlaying = true;
						isUnderPlaying = false;
						for (int a = 0; a < globalSoundAbove.Length; a++) {
							globalSoundAbove [a].GetComponent<AudioSource> ().Play ();
						}
						for (int r = 0; r < globalSoundUnder.Length; r++) {
							globalSoundUnder [r].GetComponent<AudioSource> ().Stop ();
						}
						for (int t = 0; t < includedCameras[c].soundAbove.Length; t++) {
							includedCameras[c].soundAbove[t].GetComponent<AudioSource>().Play ();
						}
						for (int t = 0; t < includedCameras[c].soundUnder.Length; t++) {
							includedCameras[c].soundUnder[t].GetComponent<AudioSource>().Stop ();
						}
					}
					RenderSettings.fogColor = naturalFogColor;
					RenderSettings.fogDensity = naturalFogDensity;
					RenderSettings.fog = naturalFogEnabled;

				}
			
			}
			else{
				// A sound keeps playing only if the current camera lists the same object at the
				// same index; for example, lists [A, B] against [A, C] stop only B.
				for (int t = 0; t < includedCameras[c].soundAbove.Length; t++) {
					checkSound=includedCameras[c].soundAbove[t];
					if(includedCameras[currentCam].soundAbove.Length<=t || checkSound!=includedCameras[currentCam].soundAbove[t]){ 
						includedCameras[c].soundAbove[t].GetComponent<AudioSource>().Stop ();

					}
					if(includedCameras[currentCam].soundAbove.Length==0){
						includedCameras[c].soundAbove[t].GetComponent<AudioSource>().Stop ();
					}
					// With no matched camera every listed camera takes this branch, so all their
					// sounds stop.
					if(!camFound){
						includedCameras[c].soundAbove[t].GetComponent<AudioSource>().Stop ();
					}
				}
				for (int t = 0; t < includedCameras[c].soundUnder.Length; t++) {
					checkSound=includedCameras[c].soundUnder[t];
					if(includedCameras[currentCam].soundUnder.Length<=t || checkSound!=includedCameras[currentCam].soundUnder[t]){ 
						includedCameras[c].soundUnder[t].GetComponent<AudioSource>().Stop ();
					}
					if(includedCameras[currentCam].soundUnder.Length==0){
						includedCameras[c].soundUnder[t].GetComponent<AudioSource>().Stop ();
					}
					if(!camFound){
						includedCameras[c].soundUnder[t].GetComponent<AudioSource>().Stop ();
					}
				}
							}

		}
		if (!camFound) {
			RenderSettings.fogColor = naturalFogColor;
			RenderSettings.fogDensity = naturalFogDensity;
			RenderSettings.fog = naturalFogEnabled;
			for (int a = 0; a < globalSoundAbove.Length; a++) {
				globalSoundAbove [a].GetComponent<AudioSource> ().Stop ();
			}
			for (int r = 0; r < globalSoundUnder.Length; r++) {
				globalSoundUnder [r].GetComponent<AudioSource> ().Stop ();
			}
		}

		// Kept for the next frame's camera-change check.
		oldCam = cam;
	}


}
