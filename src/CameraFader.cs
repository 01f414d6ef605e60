/*
 * Fades the screen with a full-screen overlay, using a UI RawImage when a CameraFadeImageManager
 * exists and a GUITexture otherwise. A caller first runs one of the Setup overloads, which store
 * the cameras, pick the start and end alpha, and pick color and texture; DoFading then starts the
 * fade, and Update advances it each frame. For camera-view fades, the overlay shows a
 * RenderTexture drawn by a cloned, frozen copy of the source camera. A fade-out reverses into a
 * fade-in when it reaches its target, and EndFading hides the overlay and destroys the clone.
 * Boolean fields such as doFading let the inspector or other scripts trigger these calls for one
 * frame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CameraFader : MonoBehaviour {
	public float speed = 1.0f;
	public bool freeInterpolation = true;
	[HideInInspector] public string additionalProperties;
	/// <summary>
	/// Only used to build the temporary camera's name.
	/// </summary>
	public int index;
	public float fromAlpha;
	public float toAlpha;
	public kCameraControl sourceCamera;
	public kCameraControl targetCamera;
	public FadingMethod method;
	public FadingState state;
	public bool followSourceCamera;
	public bool followTargetCamera;
	public bool useAnaglyph;
	public bool doFading;
	public bool endFading;
	public bool setup;
	/// <summary>
	/// Fade progress, from 0 to 1, fed through SmoothStep; Update stops interpolating once it
	/// passes 1.
	/// </summary>
	public float smoothTime = 0.0f;
	private bool fading = false;
	private float currentAlpha;
	private Texture2D solidFaderTexture;
	private kCameraControl temporaryCamera;
	private kCameraManager cameraManager;
	/// <summary>
	/// Snapshot of the temporary camera's last known pose and settings, compared by
	/// IsTemporaryCameraStill.
	/// </summary>
	private CameraOriginalsStruct temporaryCameraOriginals = new CameraOriginalsStruct();
	private TransitionStruct transition;
	private CameraFaderRenderMode renderMode;
	// Added to support UI-based fading
	private UnityEngine.UI.RawImage faderImage;
	private CameraFadeImageManager cameraFadeImageManager;
	private Color tempColor;

	/// <summary>
	/// Loads the solid-color texture and makes sure a hidden GUITexture exists. When a
	/// CameraFadeImageManager is found, every later method uses its image instead of the
	/// GUITexture.
	/// </summary>
	public virtual void  Awake (){
		solidFaderTexture = (Texture2D)Resources.Load("Textures/Camera Fader/Camera Fader Texture", typeof(Texture2D));
		cameraManager = FindObjectOfType<kCameraManager>();
		if(GetComponent<GUITexture>() == null){
			gameObject.AddComponent<GUITexture>();
		}
		GetComponent<GUITexture>().enabled = false;
		AlignToScreen();
		// Controller for UI fade
		cameraFadeImageManager = FindObjectOfType<CameraFadeImageManager>();
		if (cameraFadeImageManager != null) {
			faderImage = cameraFadeImageManager.GetFaderImage();
		}
	}

	/// <summary>
	/// The one-shot flags are consumed in a fixed order (DoFading, EndFading, Setup), each reset
	/// after its call, so setting all three in one frame ends with a freshly set up but inactive
	/// fade.
	/// </summary>
	public virtual void  Update (){
		if(doFading){
			DoFading();
			doFading = false;
		}
		if(endFading){
			EndFading();
			endFading = false;
		}
		if(setup){
			Setup();
			setup = false;
		}
		// With freeInterpolation off, smoothTime is not advanced here and must be driven from
		// outside through the public field.
		if(fading && speed > 0.0f && smoothTime <= 1.0f){
			if(freeInterpolation){
				smoothTime += Time.deltaTime * speed;
			}
			// Eased progress: smoothTime 0.25 gives SmoothStep 0.15625, so alpha is about 16% of
			// the way from fromAlpha to toAlpha; at 0.5 it is exactly halfway.
			currentAlpha = Mathf.Lerp(fromAlpha, toAlpha, Mathf.SmoothStep(0.0f, 1.0f, smoothTime));
			if (faderImage != null) {
				tempColor = faderImage.color;
				// The UI image holds twice the logical alpha; DoFadingIn halves it back.
				tempColor.a = currentAlpha*2.0f;
				faderImage.color = tempColor;
			}

			// Because SmoothStep reaches 1 at smoothTime 1, alpha does land on toAlpha, so this
			// test triggers before the smoothTime guard stops the loop.
			if(Mathf.Abs(currentAlpha - toAlpha) < 0.001f)
			{
				if(state == FadingState.FadingOut){
					DoFadingIn();
				}else if(state == FadingState.FadingIn){
					EndFading();
				}				
			}
			if(followSourceCamera || followTargetCamera)
				StartCoroutine(UpdateTemporaryCamera());
			UpdateTransition();
		}
		
		// Runs every frame, fading or not, so the image is drawn only while its alpha is above
		// zero.
		if (faderImage) {
			if (faderImage.color.a > 0) {
				faderImage.enabled = true;
			} else {
				faderImage.enabled = false;
			}
		}
	}

	/// <summary>
	/// Turns a finished fade-out into a fade-in from the current coverage down to 0 and restarts
	/// progress. The manager is told the screen is fully covered.
	/// </summary>
	public virtual void DoFadingIn() {
		state = FadingState.FadingIn;
		if (faderImage != null) {
			// The fade-in starts from the image's current alpha, which is doubled, so it is halved
			// back into the 0 to 0.5 range.
			fromAlpha = faderImage.color.a*0.5f;	
		} 
		toAlpha = 0;
		smoothTime = 0.0f;
		if(!cameraManager.IsNull())
			cameraManager.OnFadedOut(this);
	}

	/// <summary>
	/// Starts the fade that a Setup overload prepared; fromAlpha and toAlpha must already be set.
	/// </summary>
	public virtual void DoFading()	{
		if (faderImage != null) {
			faderImage.enabled = true;
		} else if (GetComponent<GUITexture>() != null) {
			GetComponent<GUITexture>().enabled = true;
		}
		smoothTime = 0.0f;
		currentAlpha = fromAlpha;
		fading = true;
	}

	public virtual void SetRenderMode(CameraFaderRenderMode _renderMode){
		renderMode = _renderMode;
	}

	public virtual void SetFading(bool enabled) {
		fading = enabled;
	}
	
	/// <summary>
	/// Stops the fade, clears and hides the overlay, and tells the manager. It then stops the
	/// temporary camera at once and destroys it at the end of the frame.
	/// </summary>
	public virtual void EndFading() {
		state = FadingState.None;
		fading = false;
		if (faderImage != null) {
			tempColor = faderImage.color;
			tempColor.a = 0;
			faderImage.color = tempColor;
			faderImage.enabled = false;
		} else {
			if (GetComponent<GUITexture>() != null) {
				tempColor = GetComponent<GUITexture>().color;
				tempColor.a = 0;
				GetComponent<GUITexture>().color = tempColor;
				GetComponent<GUITexture>().enabled = false;
			}
		}	  
		if(!cameraManager.IsNull())
			cameraManager.OnFadedIn(this);
		if(!temporaryCamera.IsNull()){
			followSourceCamera = false;
			followTargetCamera = false;
			temporaryCamera.enabled = false;
			temporaryCamera.GetComponent<Camera>().enabled = false;
		}
		StartCoroutine(DestroyTemporaryCamera());
	}

	/// <summary>
	/// Uses the inspector fields; nothing happens without a target camera, and a missing source
	/// camera makes the target serve as both.
	/// </summary>
	public virtual void Setup () {
		if(!targetCamera.IsNull()){
			if(!sourceCamera.IsNull())
				Setup(sourceCamera, targetCamera, method, speed, state);
			else
				Setup(targetCamera, method, speed, state);
		}
	}
	
	public virtual void Setup (kCameraControl targetCamera, FadingMethod method) {
		Setup(targetCamera, targetCamera, method);
	}
	
	public virtual void Setup (kCameraControl sourceCamera, kCameraControl targetCamera, FadingMethod method) {
		Setup(sourceCamera, targetCamera, method, targetCamera.fadingSpeed);
	}

	public virtual void Setup (kCameraControl targetCamera, FadingMethod method, float speed) {
		Setup(targetCamera, targetCamera, method, speed);
	}

	/// <summary>
	/// The state comes from the method: SolidColor and Texture start by fading out, CameraView
	/// starts by fading in.
	/// </summary>
	public virtual void Setup (kCameraControl sourceCamera, kCameraControl targetCamera, FadingMethod method, float speed) {
		SetState(method);
		Setup(sourceCamera, targetCamera, method, speed, state);
	}

	public virtual void Setup (kCameraControl targetCamera, FadingMethod method, float speed, FadingState state) {
		Setup(targetCamera, targetCamera, method, speed, state);
	}

	/// <summary>
	/// Every overload ends here. The displayed alpha is reset to 0 after SetColor so the overlay
	/// stays invisible until DoFading. SetTexture runs before SetupAnaglyph because for CameraView
	/// it creates the temporary camera that SetupAnaglyph needs. The object is activated last.
	/// </summary>
	public virtual void Setup (kCameraControl sourceCamera, kCameraControl targetCamera, FadingMethod method, float speed, FadingState state) {
		this.sourceCamera = sourceCamera;
		this.targetCamera = targetCamera;
		this.method = method;
		this.state = state;
		SetSpeed(speed);
		SetAlpha(state);
		SetColor(method, sourceCamera);
		if (faderImage != null) {
			tempColor = faderImage.color;
			tempColor.a = 0;
			faderImage.color = tempColor;
		} else if (GetComponent<GUITexture>() != null) {
			tempColor = GetComponent<GUITexture>().color;
			tempColor.a = 0;
			GetComponent<GUITexture>().color = tempColor;
		}

		SetTexture(method, sourceCamera);
		SetLayer(k.cameraManager.GetFirstUnrenderedLayer());
		AlignToScreen();
		SetupAnaglyph();
		SetActive(true);
	}

	/// <summary>
	/// Does anything only when anaglyph is globally on, a temporary camera exists, and useAnaglyph
	/// is set.
	/// </summary>
	public virtual void SetupAnaglyph () {
		if(k.anaglyph.activated && !temporaryCamera.IsNull() && useAnaglyph){
			kAnaglyph anaglyph = GetComponent<kAnaglyph>();
			if(anaglyph == null)
				anaglyph = gameObject.AddComponent<kAnaglyph>();
			anaglyph.activated = true;
			anaglyph.AttachToCamera(temporaryCamera, true);
			anaglyph.ResizeTextures(Screen.width, Screen.height);
		}
	}
	
	/// <summary>
	/// Only the target camera, method and speed are used, so the source camera is the target camera
	/// itself.
	/// </summary>
	public virtual void Setup (FadingStruct _fadingStruct){
		Setup(_fadingStruct.toCamera, _fadingStruct.method, _fadingStruct.speed);
	}

	public virtual void SetTransition (TransitionStruct _transition) {
		transition = _transition;
	}

	/// <summary>
	/// Maps fade progress onto the transition's own 0-to-1 timeline. For SolidColor and Texture,
	/// the fade-out fills the first half and the fade-in the second: smoothTime 0.4 gives 0.2 while
	/// fading out and 0.7 while fading in. CameraView passes progress through unchanged.
	/// </summary>
	public virtual void UpdateTransition () {
		float _smoothTime = 0.0f;
		if(!transition.IsNull() && freeInterpolation){
			if(method == FadingMethod.CameraView){
				transition.smoothTime = smoothTime;
			}
			if(method == FadingMethod.SolidColor || method == FadingMethod.Texture){
				if(state == FadingState.FadingOut){
					_smoothTime = smoothTime*0.5f;
				}else if(state == FadingState.FadingIn){
					_smoothTime = 0.5f+smoothTime*0.5f;
				}
				transition.smoothTime = _smoothTime;
			}	
		}
		// Copies the source camera's fog settings to the clone every time this runs, whether or
		// not a transition is set.
		if (temporaryCamera != null && sourceCamera != null) {
			temporaryCamera.fogSettings = sourceCamera.fogSettings;
		}
	}

	public virtual void SetState (FadingMethod method) {
		if(method == FadingMethod.SolidColor || method == FadingMethod.Texture){
			state = FadingState.FadingOut;
			return;
		}
		if(method == FadingMethod.CameraView){
			state = FadingState.FadingIn;
		}
	}

	public virtual void SetActive (bool _active) {
		gameObject.SetActive(_active);
	}
	
	public virtual void SetLayer (int layer) {
		if(layer > -1)
			gameObject.layer = layer;
	}
	
	/// <summary>
	/// Changes only RGB and keeps the current alpha, so recoloring does not jump an ongoing fade.
	/// </summary>
	public virtual void SetColor (Color color) {
		if (faderImage != null) {
			tempColor = faderImage.color;
			tempColor.r = color.r;
			tempColor.g = color.g;
			tempColor.b = color.b;
			faderImage.color = tempColor;	
		} else {
			if (GetComponent<GUITexture>() != null) {
				tempColor = GetComponent<GUITexture>().color;
				tempColor.r = color.r;
				tempColor.g = color.g;
				tempColor.b = color.b;
				GetComponent<GUITexture>().color = tempColor;
			}
		}
	}

	public virtual void SetColor (FadingMethod method) {
		SetColor(method, null);
	}

	/// <summary>
	/// Neutral tint is full white for the UI image but 0.5 gray for the GUITexture, the same factor
	/// of two used for alpha. SolidColor takes the source camera's fadingColor, or black without a
	/// camera.
	/// </summary>
	public virtual void SetColor (FadingMethod method, kCameraControl sourceCamera) {
		if(method == FadingMethod.Texture){
			if(faderImage != null){
				SetColor(new Color(1.0f, 1.0f, 1.0f));
			}else{
				SetColor(new Color(0.5f, 0.5f, 0.5f));
			}
		}else if(method == FadingMethod.SolidColor){
			if(!sourceCamera.IsNull())
				SetColor(sourceCamera.fadingColor);
			else
				SetColor(Color.black);
		}else if(method == FadingMethod.CameraView){
			if(faderImage != null){
				SetColor(new Color(1.0f, 1.0f, 1.0f));
			}else{
				SetColor(new Color(0.5f, 0.5f, 0.5f));
			}
		}
	}

	public virtual void SetSpeed (float _speed) {
		speed = _speed;
	}

	/// <summary>
	/// The UI image receives double the clamped value and the GUITexture the clamped value itself;
	/// for example, 0.3 (if within the clamp) becomes 0.6 on the image.
	/// </summary>
	public virtual void SetAlpha (float alpha) {
		if (faderImage != null) {
			alpha = ClampAlpha(alpha);
			tempColor = faderImage.color;
			tempColor.a = alpha*2.0f;
			faderImage.color = tempColor;
		} else {
			if (GetComponent<GUITexture>() != null) {
				alpha = ClampAlpha(alpha);
				tempColor = GetComponent<GUITexture>().color;
				tempColor.a = alpha;
				GetComponent<GUITexture>().color = tempColor;
			}
		}
	}

	public virtual float ClampAlpha (float alpha) {
		return Mathf.Clamp(alpha, 0.0f, kConstants.CAMERA_FADER_MAX_ALPHA);
	}
	
	/// <summary>
	/// Fading in starts fully covered and fading out starts clear; any other state leaves fromAlpha
	/// and toAlpha unchanged.
	/// </summary>
	public virtual void SetAlpha (FadingState state) {
		if(state == FadingState.FadingIn)
			SetAlpha(state, 1.0f);
		else if(state == FadingState.FadingOut)
			SetAlpha(state, 0.0f);
	}

	public virtual void SetAlpha (FadingState state, float alpha) {
		if(state == FadingState.FadingIn){
			fromAlpha = ClampAlpha(alpha);
			toAlpha = 0;
		}else if(state == FadingState.FadingOut){
			fromAlpha = ClampAlpha(alpha);
			// The target is 1 limited to the clamp maximum.
			toAlpha = ClampAlpha(1.0f);
		}
	}

	/// <summary>
	/// A null texture is ignored, so the previous texture stays.
	/// </summary>
	public virtual void SetTexture (Texture texture) {
		if (faderImage != null) {
			if(GetComponent<GUITexture>() && texture){
				faderImage.texture = texture;
			}
		}else{
			if(GetComponent<GUITexture>() != null && texture != null){
				GetComponent<GUITexture>().texture = texture;
			}
		}
	}
	
	public virtual void SetTexture (FadingMethod method) {
		SetTexture(method, null);
	}
	
	/// <summary>
	/// For Texture, the order of preference is the camera's fadingTexture, then its
	/// backgroundTexture, then a solid color. With no source camera, CameraView sets no texture.
	/// </summary>
	public virtual void SetTexture (FadingMethod method, kCameraControl sourceCamera) {
		if(method == FadingMethod.SolidColor){
			if(faderImage != null){
				SetTexture(solidFaderTexture);
				SetColor(!sourceCamera.IsNull() ? sourceCamera.fadingColor : Color.black);
			}else{
				SetTexture(solidFaderTexture);
			}
		}else if(method == FadingMethod.Texture){
			if(!sourceCamera.IsNull() && !sourceCamera.fadingTexture.IsNull()){
				SetTexture(sourceCamera.fadingTexture);
				return;
			}
			if(!sourceCamera.IsNull() && !sourceCamera.backgroundTexture.IsNull()){
				SetTexture(sourceCamera.backgroundTexture);
				return;
			}
			SetColor(FadingMethod.SolidColor, sourceCamera);
			SetTexture(FadingMethod.SolidColor, sourceCamera);
		}else if(method == FadingMethod.CameraView){
			if(!sourceCamera.IsNull())
				SetTexture(GetRenderTexture(sourceCamera));
		}
	}

	public virtual void OnDestroy () {}
	public virtual bool IsFading () {
		return fading;
	}

	/// <summary>
	/// The current camera is captured before the first yield, so a camera assigned afterwards, as
	/// GetRenderTexture does right after starting this, is not the one destroyed. Waiting for end
	/// of frame lets the old camera finish its last frame first.
	/// </summary>
	public virtual IEnumerator DestroyTemporaryCamera () {
		kCameraControl oldCamera = temporaryCamera;
		if(!oldCamera.IsNull()){
			yield return new WaitForEndOfFrame();
			oldCamera.GetComponent<Camera>().enabled = false;
			oldCamera.enabled = false;
			followSourceCamera = false;
			followTargetCamera = false;
			k.cameraManager.DestroyTargetTexture(oldCamera);
			oldCamera.gameObject.SetActive(false);
			Destroy(oldCamera.gameObject);
		}
	}
	
	/// <summary>
	/// Clones the source camera with its children stripped and look-at behaviour turned off, places
	/// it at the source's pose under the temporary object, and renders it into a new screen-sized
	/// RenderTexture. That texture becomes the overlay image.
	/// </summary>
	public virtual RenderTexture GetRenderTexture (kCameraControl sourceCamera) {
		StartCoroutine(DestroyTemporaryCamera());
		// A camera with this exact name puts the fader in Passive mode, where the clone counts as
		// still.
		if(sourceCamera.name == "Loader Camera"){
			SetRenderMode(CameraFaderRenderMode.Passive);
		}
		temporaryCamera = Instantiate(sourceCamera);
		temporaryCamera.ResetCameraAngleOffset();
		Transform[] transforms = temporaryCamera.GetComponentsInChildren<Transform>();
		foreach (Transform childTransform in transforms) {
			if (childTransform != temporaryCamera.transform) {
				Destroy(childTransform.gameObject);
			}
		}
		if(temporaryCamera.gameObject.GetComponent<kCameraAnimated>())
			temporaryCamera.gameObject.GetComponent<kCameraAnimated>().looksAtTargetInPlayMode = false;
		if(temporaryCamera.gameObject.GetComponent<kCameraFixed>())
			temporaryCamera.gameObject.GetComponent<kCameraFixed>().looksAtTargetInPlayMode = false;
		temporaryCamera.looksAtTargetInEditorMode = false;
		temporaryCamera.name = "_Fader Camera #"+index+" ("+sourceCamera.name+")";
		UpdateTemporaryCameraOriginals();
		temporaryCamera.transform.parent = k.temporary.GetObject().transform;
		temporaryCamera.transform.position = sourceCamera.transform.position;
		temporaryCamera.transform.rotation = sourceCamera.transform.rotation;
		temporaryCamera.freezed = true;
		temporaryCamera.enabled = true;
		temporaryCamera.GetComponent<Camera>().enabled = true;
		temporaryCamera.GetComponent<Camera>().depth = 0;
		temporaryCamera.SetFading(true);
		temporaryCamera.SetClearAlpha(true);
		RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);
		// QualitySettings reports 0 when anti-aliasing is off, while a RenderTexture needs at
		// least 1.
		renderTexture.antiAliasing = Mathf.Max(1, QualitySettings.antiAliasing);
		if(renderTexture){
			temporaryCamera.GetComponent<Camera>().targetTexture = renderTexture;				
			return renderTexture;
		}
		return null;
	}

	/// <summary>
	/// Undefined mode compares the clone with the snapshot from the last update, so "still" means
	/// unchanged since then. Active always reports moving and Passive always reports still.
	/// </summary>
	public virtual bool IsTemporaryCameraStill () {
		bool returnValue = false;
		switch(renderMode){
		case CameraFaderRenderMode.Undefined:
			if(temporaryCamera.transform.position != temporaryCameraOriginals.cameraTransform.position){
				returnValue = false;
			}else if(temporaryCamera.transform.rotation != temporaryCameraOriginals.cameraTransform.rotation){
				returnValue = false;
			}else if(temporaryCamera.GetComponent<Camera>().fieldOfView != temporaryCameraOriginals.fieldOfView){
				returnValue = false;
			}else if(temporaryCamera.GetComponent<Camera>().orthographicSize != temporaryCameraOriginals.orthographicSize){
				returnValue = false;	
			}else if(temporaryCamera.GetComponent<Camera>().cullingMask != temporaryCameraOriginals.cullingMask){
				returnValue = false;	
			}else if(temporaryCamera.shadowDistance != temporaryCameraOriginals.shadowDistance){
				returnValue = false;	
			}else if(temporaryCamera.anaglyphSettings.eyeDistance != temporaryCameraOriginals.eyeDistance){
				returnValue = false;	
			}else if(temporaryCamera.anaglyphSettings.focalPointDistance != temporaryCameraOriginals.focalPointDistance){
				returnValue = false;	
			}else{
				returnValue = true;
			}		
			break;
		case CameraFaderRenderMode.Active:
			returnValue = false;
			break;
		case CameraFaderRenderMode.Passive:
			returnValue = true;
			break;
		}
		return returnValue;
	}	

	public virtual void UpdateTemporaryCameraOriginals () {
		temporaryCameraOriginals.SetCameraTransform(temporaryCamera.transform);
		if(!temporaryCamera.target.IsNull())
			temporaryCameraOriginals.SetTargetTransform(temporaryCamera.target.transform);
		temporaryCameraOriginals.fieldOfView = temporaryCamera.GetComponent<Camera>().fieldOfView;
		temporaryCameraOriginals.orthographicSize = temporaryCamera.GetComponent<Camera>().orthographicSize;
		temporaryCameraOriginals.cullingMask = temporaryCamera.GetComponent<Camera>().cullingMask;
		temporaryCameraOriginals.shadowDistance = temporaryCamera.shadowDistance;
		temporaryCameraOriginals.eyeDistance = temporaryCamera.anaglyphSettings.eyeDistance;
		temporaryCameraOriginals.focalPointDistance = temporaryCamera.anaglyphSettings.focalPointDistance;
	}

	/// <summary>
	/// Following the source camera takes priority over following the target. When the clone is
	/// still and the manager asks for the FPS tweak, rendering stops after this frame and the
	/// RenderTexture keeps its last image. Rendering resumes as soon as the clone differs from the
	/// snapshot, and the snapshot is refreshed at the end.
	/// </summary>
	public virtual IEnumerator UpdateTemporaryCamera () {
		kCameraControl sourceCamera = null;
		if(followSourceCamera){
			sourceCamera = this.sourceCamera;
		}else if(followTargetCamera){
			sourceCamera = this.targetCamera;
		}
		if(!temporaryCamera.IsNull() && !sourceCamera.IsNull()){
			temporaryCamera.transform.position = sourceCamera.transform.position;
			temporaryCamera.transform.rotation = sourceCamera.transform.rotation;
			temporaryCamera.GetComponent<Camera>().fieldOfView = sourceCamera.GetComponent<Camera>().fieldOfView;
			temporaryCamera.GetComponent<Camera>().orthographicSize = sourceCamera.GetComponent<Camera>().orthographicSize;
			temporaryCamera.GetComponent<Camera>().nearClipPlane = sourceCamera.GetComponent<Camera>().nearClipPlane;
			temporaryCamera.GetComponent<Camera>().farClipPlane = sourceCamera.GetComponent<Camera>().farClipPlane;
			if(temporaryCamera.enabled && IsTemporaryCameraStill() && k.cameraManager.IsFPSTweakNeeded()){
				yield return new WaitForEndOfFrame();
				temporaryCamera.enabled = false;
				temporaryCamera.GetComponent<Camera>().enabled = false;
			}else if(!temporaryCamera.enabled && !IsTemporaryCameraStill()){
				temporaryCamera.enabled = true;
				temporaryCamera.GetComponent<Camera>().enabled = true;
			}
			UpdateTemporaryCameraOriginals();
		}
	}
	
	public virtual kCameraControl GetTemporaryCamera () {
		return temporaryCamera;
	}

	/// <summary>
	/// Stretches the GUITexture's pixel inset over the whole screen, centered on viewport point
	/// (0.5, 0.5); z is 100 plus the offset. The UI image path is left alone.
	/// </summary>
	public virtual void AlignToScreen (float zOffset) {
		if (faderImage != null) {
			// no rotation / alignment
		} else {
			if (GetComponent<GUITexture>() != null) {
				Rect newPixelInset = GetComponent<GUITexture>().pixelInset;
				newPixelInset.x = -Screen.width/2.0f;
				newPixelInset.y = -Screen.height/2.0f;
				newPixelInset.width = Screen.width;
				newPixelInset.height = Screen.height;
				GetComponent<GUITexture>().pixelInset = newPixelInset;
				Vector3 newPosition = GetComponent<GUITexture>().transform.position;
				newPosition.x = 0.5f;
				newPosition.y = 0.5f;
				newPosition.z = 100.0f+zOffset;
				GetComponent<GUITexture>().transform.position = newPosition;
			}
		}
	}

	public virtual void AlignToScreen () {
		AlignToScreen(0);
	}

	public virtual void OnScreenResize (object[] _params) {
		// Passing z minus 100 keeps the current depth: z 103 gives offset 3, which is set back to
		// 103.
		AlignToScreen(GetComponent<GUITexture>().transform.localPosition.z-100.0f);
	}
	
	public virtual void OnReady () {
		AlignToScreen(GetComponent<GUITexture>().transform.localPosition.z-100.0f);
	}
}
