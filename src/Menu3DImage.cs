/*
 * Flies a 3D menu image from a clicked preview to a point in front of the current camera, holds it
 * there, and flies it back when it drifts off centre or another preview is queued. Each frame it
 * lays out the border, runs travel (play mode only), stacks the language and icon planes, updates
 * the image, and serves the queue. Travel is a small state machine. Incoming pushes travelTime
 * from 0 past 1 and then switches to Staying. Leaving pulls it from 1 below 0, then switches to
 * None and hides the image. Queued previews start only from None.
 */
using UnityEngine;
using EasyAR;
using UnityEngine.UI;
using System.Linq;
using LitJson;

[System.Serializable]
public class Menu3DImageBorder{

	public Transform center;
	public Transform leftPivot;
	public Transform rightPivot;

	public Transform upperLeft;
	public Transform upperRight;
	public Transform bottomLeft;
	public Transform bottomRight;

	public virtual void Update(){
		if (upperRight) {
			upperRight.transform.localPosition = new Vector3 (0.25f, 0.25f, 0f);
			upperRight.transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
		}

		if (bottomRight) {
			bottomRight.transform.localPosition = new Vector3 (0.25f, -0.25f, 0f);
			bottomRight.transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
		}

		if (upperLeft) {
			upperLeft.transform.localPosition = new Vector3 (-0.25f, 0.25f, 0f);
			upperLeft.transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
		}

		if (bottomLeft) {
			bottomLeft.transform.localPosition = new Vector3 (-0.25f, -0.25f, 0f);
			bottomLeft.transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
		}

		if (center) {
			if (leftPivot) {
				// Example: a centre x scale of 2 puts the left pivot at x -1 and the right pivot
				// at +1. Both pivots take the centre's y scale, so the side pieces stretch with
				// it.
				leftPivot.transform.localPosition = new Vector3 (center.localScale.x * -0.5f, 0f, 0f);
				leftPivot.transform.localScale = new Vector3 (1f, center.localScale.y, 1f);
			}

			if (rightPivot) {
				rightPivot.transform.localPosition = new Vector3 (center.localScale.x * 0.5f, 0f, 0f);
				rightPivot.transform.localScale = new Vector3 (1f, center.localScale.y, 1f);
			}
		}
	}

}

/// <summary>
/// Runs in edit mode too, so the border and the planes are laid out while editing, but travel only
/// runs while playing.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class Menu3DImage : Menu3DImageBase{


	public GameObject startButton;

	public Transform languagePivot;
	public GameObject languageParent;
	public Renderer[] languagePlanes = new Renderer[0];

	public Transform iconPivot;
	public GameObject iconParent;
	public Renderer[] iconPlanes = new Renderer[0];

	/// <summary>
	/// Drives the flight. lastTravelState holds the state seen on the last travel frame, so the
	/// setup for a new state runs once per change.
	/// </summary>
	public Menu3DImageTravelState travelState = Menu3DImageTravelState.None;
	/// <summary>
	/// Runs 0..1 along the path; going past either end finishes the current leg.
	/// </summary>
	public float travelTime = 0f;
	public AnimationCurve travelSmoothCurve = new AnimationCurve();
	public float smoothTime = 0f;
	public float travelSpeed = 1f;

	public Transform travelStart;
	public Transform travelEnd;

	public bool initPlanes = false;
	public bool fadeInImage = false;
	/// <summary>
	/// A fraction of viewport width. The image counts as out of view when its viewport x is further
	/// than this from the centre, 0.5.
	/// </summary>
	public float centerViewThreshold = 0.25f; 

	/// <summary>
	/// Pending previews. Each entry is set to null once started, and the array is emptied when
	/// every entry is null.
	/// </summary>
	public Menu3DImagePreview[] startTravelQueue = new Menu3DImagePreview[0];

	public Menu3DImageBorder border = new Menu3DImageBorder();

	public float languageOffsetScale = 0.375f;
	public float iconOffsetScale = 0.5f;

	Menu3DImagePreview currentStartTravel;

	/// <summary>
	/// Captured in Start. UpdatePlanes scales plane spacing by the current y scale against this,
	/// and skips all planes while it is zero.
	/// </summary>
	Vector3 originalLocalScale;
	/// <summary>
	/// Restored by the Leave overloads that take no speed, undoing any speed passed to Leave(bool,
	/// float).
	/// </summary>
	float originalTravelSpeed;

	Vector3 travelStartPosition;
	Vector3 travelEndPosition;

	Quaternion travelStartRotation;
	Quaternion travelEndRotation;

	Menu3DImageTravelState lastTravelState;

	Menu3DScene scene;
	Menu3DScene lastScene;

	RenderPlayerMenuProjectData lastProjectdata;

	TransitionStruct currentTransition;

	public override void Start(){
		base.Start ();
		if (Application.isPlaying && !fadeInImage) {
			SetObjectsLayer (gameObject.layer);
		}
		originalLocalScale = transform.localScale;
		originalTravelSpeed = travelSpeed;
	}


	public virtual void SetObjectsLayer(int layer){
		Transform[] components = gameObject.GetComponentsInChildren<Transform> ();
		foreach(Transform transform in components){
			transform.gameObject.layer = gameObject.layer;
		}
	}

	public override void Update(){
		base.Update ();
		border.Update ();

		if (Application.isPlaying) {
			UpdateTravel ();
		} else {
			// initPlanes acts as an inspector button. Setting it true in edit mode builds any
			// missing planes once, then it clears itself.
			if (initPlanes) {
				InitPlanes ();
				initPlanes = false;
			}
		}

		UpdatePlanes ();

		UpdateImageLoading ();
		UpdateStartTravelQueue ();

		// Reports smoothTime every frame, edit mode included, so the camera can follow how far the
		// image scene has progressed.
		if (activeMenu3DCamera != null) {
			activeMenu3DCamera.SetImageSceneProgress (smoothTime);
		}
	}

	public virtual void UpdateImageLoading(){
		UpdateImagePlane ();
	}

	public virtual void UpdateTravel(){

		// The camera is looked up each frame because the current camera can change.
		// activeMenu3DCamera keeps its old value if the new camera has no Menu3DCamera.
		activeCamera = k.cameraManager.GetCurrentCamera ();

		if (activeCamera) {
			activeMenu3DCamera = activeCamera.GetComponent<Menu3DCamera> ();
		}

		if (travelState != Menu3DImageTravelState.None && travelState != Menu3DImageTravelState.Staying) {
			activeCamera.shadowDistance += Random.Range (-0.1f, 0.1f);
		}

		// travelEnd follows the camera's dummy, so the image arrives in front of whichever camera
		// is active.
		if (activeMenu3DCamera && activeMenu3DCamera.imageSceneTravelDummy) {
			travelEnd = activeMenu3DCamera.imageSceneTravelDummy;
		}

		if (travelStart && travelEnd) {

			// One-time setup on a state change. Incoming snapshots both poses, disables the source
			// preview and sets travelTime to 0. Leaving uses the image's current pose as the end
			// and sets travelTime to 1, so the path runs backwards to the preview.
			if (lastTravelState != travelState) {
				if (travelState == Menu3DImageTravelState.Incoming) {
					if (activeMenu3DCamera) {
						activeMenu3DCamera.ResetPointerDrag ();
					}

					Show ();

					if (travelStart) {
						travelStart.gameObject.SetActive (false);
					}

					travelStartPosition = travelStart.position;
					travelStartRotation = travelStart.rotation;

					travelEndPosition = travelEnd.position;
					travelEndRotation = travelEnd.rotation;

					travelTime = 0f;

					activeCamera.anaglyphSettings.focalPointTransform = transform;
				}

				if (travelState == Menu3DImageTravelState.Leaving) {
					travelStartPosition = travelStart.position;
					travelStartRotation = travelStart.rotation;

					travelEndPosition = transform.position;
					travelEndRotation = transform.rotation;

					travelTime = 1f;

					activeCamera.anaglyphSettings.focalPointTransform = transform;
				}

				if (travelState == Menu3DImageTravelState.None || travelState == Menu3DImageTravelState.Staying) {
					if (travelState == Menu3DImageTravelState.None) {
						activeCamera.anaglyphSettings.focalPointTransform = null;
					}
				}

				lastTravelState = travelState;
			}
				
			if (travelState == Menu3DImageTravelState.Incoming) {
				if (travelTime > 1f) {
					travelState = Menu3DImageTravelState.Staying;
				} else {
					
					// The end pose is refreshed every Incoming frame so a moving camera is
					// tracked. During Leaving, the start (preview) pose is refreshed instead.
					travelEndPosition = travelEnd.position;
					travelEndRotation = travelEnd.rotation;

					// Calculated camera control halves the speed. With travelSpeed 1 the flight
					// takes about 2 seconds instead of 1, whatever the frame rate.
					if (activeMenu3DCamera && activeMenu3DCamera.UsingCalculatedControl ()) {
						travelTime += Time.deltaTime * travelSpeed * 0.5f;
						smoothTime = SmoothTime (travelTime);
					} else {
						travelTime += Time.deltaTime * travelSpeed;
						smoothTime = SmoothTime (travelTime);
					}
				}
			}

			if (travelState == Menu3DImageTravelState.Leaving) {
				// Below zero the image is back at the preview, so it is hidden and the preview is
				// shown again.
				if (travelTime < 0f) {
					
					travelState = Menu3DImageTravelState.None;
					Hide ();

					if (travelStart) {
						travelStart.gameObject.SetActive (true);
					}
				} else {
					travelStartPosition = travelStart.position;
					travelStartRotation = travelStart.rotation;

					travelTime -= Time.deltaTime * travelSpeed;
					smoothTime = SmoothTime (travelTime);
				}
			}

			// While staying, turning the camera until the image is off centre fades it out and
			// sends it back.
			if (travelState == Menu3DImageTravelState.Staying && ImageOutOfView ()) {
				FadeOutImage ();
				travelState = Menu3DImageTravelState.Leaving;
			}


			// Position, scale and rotation all use the same smoothTime, so they arrive together.
			// Scale goes straight from the preview's scale to the dummy's.
			transform.position = Vector3.Lerp (travelStartPosition, travelEndPosition, smoothTime);
			transform.localScale = Vector3.Lerp (travelStart.localScale, travelEnd.localScale, smoothTime);
			transform.rotation = Quaternion.Lerp (travelStartRotation, travelEndRotation, smoothTime);

			currentTransition = k.cameraManager.GetCurrentTransition ();
			// During a layer-mask transition, the fader's progress is tied to the flight. It
			// equals smoothTime while incoming and 1 - smoothTime while leaving, so the fade
			// tracks the motion.
			if (currentTransition != null && currentTransition.transitionType == TransitionType.LayerMaskChange) {
				currentTransition.fader.GetTemporaryCamera ().GetComponent<Menu3DCamera> ().SetCameraUpdate (false);
				currentTransition.fader.followSourceCamera = true;
				currentTransition.fader.freeInterpolation = false;

				if (travelState == Menu3DImageTravelState.Incoming) {
					currentTransition.fader.smoothTime = smoothTime;
				}

				if (travelState == Menu3DImageTravelState.Leaving) {
					currentTransition.fader.smoothTime = 1f - smoothTime;
				}
			}

		}
	}

	/// <summary>
	/// Clamps travelTime to 0..1, but when the curve has keys it evaluates the curve at the
	/// unclamped travelTime instead. It also stores the result in the smoothTime field. Example:
	/// with no keys, 1.02 gives 1.
	/// </summary>
	public virtual float SmoothTime(float travelTime){
		smoothTime = Mathf.Clamp(travelTime,0f,1f);
		if (travelSmoothCurve.keys.Length > 0) {
			smoothTime = travelSmoothCurve.Evaluate (travelTime);
		}
		return smoothTime;
	}

	/// <summary>
	/// Handles only the first non-null entry per frame. If idle, it starts that entry and clears
	/// the slot. If staying, it calls Leave and keeps the entry, which then starts once the state
	/// reaches None. During Incoming or Leaving it waits. Nothing happens without a Menu3DCamera.
	/// </summary>
	public virtual void UpdateStartTravelQueue(){

		int i = 0;

		if (startTravelQueue.Length > 0 && activeMenu3DCamera != null) {
			bool allNull = true;
			for (i = 0; i < startTravelQueue.Length; i++) {
				if (startTravelQueue[i] != null) {
					if (travelState == Menu3DImageTravelState.None) {
						DoStartTravel(startTravelQueue[i]);

						startTravelQueue [i] = null;
					} else if (travelState == Menu3DImageTravelState.Staying) {
						Leave ();
					}

					allNull = false;
					break;
				}
			}
			if (allNull) {
				startTravelQueue = new Menu3DImagePreview[0];
			}
		}

	}

	public virtual void StartTravel(Menu3DImagePreview hitMenu3DImagePreview){
		// Only appends, so a click during a flight waits until the image is idle.
		startTravelQueue = startTravelQueue.Concat(new Menu3DImagePreview[]{hitMenu3DImagePreview}).ToArray();
	}

	public virtual void DoStartTravel(Menu3DImagePreview hitMenu3DImagePreview){
		// Takes the preview's element and data and jumps to its pose, so the flight starts exactly
		// on the preview.
		travelStart = hitMenu3DImagePreview.transform;
		element = hitMenu3DImagePreview.element;
		data = hitMenu3DImagePreview.data;

		transform.position = hitMenu3DImagePreview.transform.position;
		transform.rotation = hitMenu3DImagePreview.transform.rotation;
		transform.localScale = hitMenu3DImagePreview.transform.localScale;

		travelState = Menu3DImageTravelState.Incoming;
		if (fadeInImage) {
			FadeInImage ();
		}
	}

	public virtual void FadeInImage(){
		FadeInImage (true);
	}

	public virtual void FadeInImage(bool useFade){
		// Bit 1 is layer 0 (Default). The mask also includes the current wall's layer and the
		// start button's layer, which the fade-out mask leaves out.
		int layerMask = (1 << manager.currentWall.gameObject.layer) | 1 | (1 << startButton.layer); 
		FadeImage (layerMask, useFade);
	}

	public virtual void FadeOutImage(){
		FadeOutImage (true);
	}

	public virtual void FadeOutImage(bool useFade){
		int layerMask = (1 << manager.currentWall.gameObject.layer) | 1; 
		FadeImage (layerMask, useFade);
	}

	public virtual void FadeImage(int layerMask){
		FadeImage (layerMask, true);
	}

	/// <summary>
	/// Looks the camera up again because fades can be triggered outside UpdateTravel.
	/// </summary>
	public virtual void FadeImage(int layerMask,bool useFade){

		activeCamera = k.cameraManager.GetCurrentCamera ();

		if (activeCamera) {
			activeMenu3DCamera = activeCamera.GetComponent<Menu3DCamera> ();
		}

		if (activeMenu3DCamera) {
			k.cameraManager.SetCameraLayerMask (activeMenu3DCamera, layerMask, useFade);
		}
	}

	public virtual void Leave(){
		Leave (true);
	}

	public virtual void Leave(bool fadeOutImage){
		Leave (fadeOutImage, originalTravelSpeed);
	}

	/// <summary>
	/// Only sets the state. The pose snapshot and travelTime reset happen on the next UpdateTravel
	/// when it sees the state change.
	/// </summary>
	public virtual void Leave(bool fadeOutImage, float _travelSpeed){
		travelSpeed = _travelSpeed;
		travelState = Menu3DImageTravelState.Leaving;
		if (fadeOutImage) {
			FadeOutImage ();
		}
	}

	/// <summary>
	/// Returns false when there is no Menu3DCamera or calculated control is in use, so Staying then
	/// ends only through Leave or the queue. Example: viewport x 0.8 gives 0.3, which is more than
	/// 0.25, so the image is out of view.
	/// </summary>
	public virtual bool ImageOutOfView(){
		bool result = false;
		activeCamera = k.cameraManager.GetCurrentCamera ();

		if (activeCamera) {
			activeMenu3DCamera = activeCamera.GetComponent<Menu3DCamera> ();
		}

		if (activeMenu3DCamera && !activeMenu3DCamera.UsingCalculatedControl ()) {
			if (Mathf.Abs (activeCamera.GetComponent<Camera> ().WorldToViewportPoint (transform.position).x - 0.5f) > centerViewThreshold) {
				result = true;
			}
		}

		return result;
	}

	/// <summary>
	/// Adds a plane only for ids not already present, matched on GameObject name, so running it
	/// again adds no duplicates.
	/// </summary>
	public virtual void InitPlanes(){
		int i=0;
		if (manager) {
			for(i=0;i<manager.languages.Length;i++){
				if (GetLanguagePlane(manager.languages[i].id) == null) {
					AddLanguagePlane (manager.languages [i]);
				}
			}

			for(i=0;i<manager.icons.Length;i++){
				if (GetIconPlane(manager.icons[i].id) == null) {
					AddIconPlane (manager.icons [i]);
				}
			}
		}
	}

	/// <summary>
	/// The quad is named after the id. That name is the key used by GetLanguagePlane and by the
	/// HasLanguage visibility check.
	/// </summary>
	public virtual void AddLanguagePlane(Menu3DManagerLanguageStruct language){
		if (languageParent) {
			GameObject newLanguagePlane = GameObject.CreatePrimitive (PrimitiveType.Quad);
			newLanguagePlane.name = language.id;
			newLanguagePlane.transform.parent = languageParent.transform;

			languagePlanes = languagePlanes.Concat (new Renderer[]{ newLanguagePlane.GetComponent<Renderer> () }).ToArray ();
		}
	}

	public virtual void AddIconPlane(Menu3DManagerIconStruct icon){
		if (iconParent) {
			GameObject newIconPlane = GameObject.CreatePrimitive (PrimitiveType.Quad);
			newIconPlane.name = icon.id;
			newIconPlane.transform.parent = iconParent.transform;

			iconPlanes = iconPlanes.Concat (new Renderer[]{ newIconPlane.GetComponent<Renderer> () }).ToArray ();
		}
	}

	public override void UpdateScene(){
		UpdateImagePlane ();
		UpdatePlaneVisibility ();
	}

	public virtual void UpdatePlaneVisibility(){
		int i = 0;
		// Uses the element as a scene first, otherwise the data as project data. If neither
		// applies, every plane is shown. The title is set only when it is not empty.
		Menu3DScene tempScene = (element as Menu3DScene);
		RenderPlayerMenuProjectData tempProjectData = (data as RenderPlayerMenuProjectData);
		string title = null;
		if (tempScene != null) {

			title = tempScene.GetTitle ();

			if (text3D && !string.IsNullOrEmpty(title)) {
				text3D.SetText(title);
			}

			for (i = 0; i < languagePlanes.Length; i++) {
				languagePlanes [i].gameObject.SetActive (tempScene.HasLanguage (languagePlanes [i].name));
			}

			for (i = 0; i < iconPlanes.Length; i++) {
				iconPlanes [i].gameObject.SetActive (tempScene.HasIcon (iconPlanes [i].name));
			}
			lastScene = tempScene;
		} else if(tempProjectData != null) {
			title = tempProjectData.GetTitleText ();
			if (text3D && !string.IsNullOrEmpty(title)) {
				text3D.SetText(title);
			}
			for (i = 0; i < languagePlanes.Length; i++) {
				languagePlanes [i].gameObject.SetActive (tempProjectData.HasLanguage (languagePlanes [i].name));
			}

			for (i = 0; i < iconPlanes.Length; i++) {
				iconPlanes [i].gameObject.SetActive (tempProjectData.HasIcon (iconPlanes [i].name));
			}
			lastProjectdata = tempProjectData;
		} else {
			for (i = 0; i < languagePlanes.Length; i++) {
				languagePlanes [i].gameObject.SetActive (true);
			}

			for (i = 0; i < iconPlanes.Length; i++) {
				iconPlanes [i].gameObject.SetActive (true);
			}
		}
		UpdateText3D ();
	}

	public virtual void UpdatePlanes(){
		UpdatePlanes (languagePlanes,languagePivot,languageOffsetScale);
		UpdatePlanes (iconPlanes,iconPivot,iconOffsetScale);
	}

	/// <summary>
	/// Stacks planes along the pivot's forward axis. Each plane's offset is slot × its x scale ×
	/// offsetScale × the current-to-original y scale ratio. Example: width 1, offsetScale 0.5, slot
	/// 2 and ratio 1 put it 1 unit from the pivot. Only active planes advance the slot.
	/// </summary>
	public virtual void UpdatePlanes(Renderer[] planes, Transform pivot,float offsetScale){
		int i=0;
		int activePlanes = 0; 
		for(i=0;i<planes.Length;i++){
			if (planes [i] && originalLocalScale != Vector3.zero) {
				planes[i].transform.position = pivot.transform.position + pivot.forward * planes[i].transform.localScale.x * offsetScale * activePlanes * transform.localScale.y/originalLocalScale.y;
				planes [i].transform.rotation = languageParent.transform.rotation;
				if (planes [i].GetComponent<Renderer> () && planes [i].gameObject.activeSelf) {
					activePlanes++;
				}
			}
		}
	}

	/// <summary>
	/// Linear search by GameObject name; the first match wins, and it returns null when none
	/// matches.
	/// </summary>
	public virtual Renderer GetIconPlane(string id){
		int i = 0;
		for (i = 0; i < iconPlanes.Length; i++) {
			if (iconPlanes [i].name == id) {
				return iconPlanes [i];
			}
		}
		return null;
	}

	public virtual Renderer GetLanguagePlane(string id){
		int i = 0;
		for (i = 0; i < languagePlanes.Length; i++) {
			if (languagePlanes [i].name == id) {
				return languagePlanes [i];
			}
		}
		return null;
	}

	public override void SetManager(Menu3DManager _manager){
		manager = _manager;
	}
}
