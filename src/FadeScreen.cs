using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Screen fade component.
/// </summary>
[AddComponentMenu("Accessories/Misc/FadeScreen")]
[System.Serializable]
[RequireComponent(typeof(GUITexture))]
public class FadeScreen : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public	string						additionalProperties;
	/// <summary>
	/// The color of the fade screen.
	/// </summary>
	public	Color						color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	/// <summary>
	/// The depth of the GUITexture.
	/// </summary>
	public	int							depth = 1000;
	/// <summary>
	/// Option to disable screen fading.
	/// </summary>
	public	bool						fadingEnabled = true;
	/// <summary>
	/// The speed of the fading.
	/// </summary>
	public	float						speed = 1.0f;
	/// <summary>
	/// Option to to do a view-fading. Available only when <c>method</c> is set to camera view.
	/// </summary>
	public	bool						viewFade = false;
	/// <summary>
	/// The reference to the fading method.
	/// </summary>
	public	ScreenFadingMethod			method;
	/// <summary>
	/// The attached camera reference. Only the attached camera's view will be faded.
	/// </summary>
	public	Camera						attachToCamera;

	/// <summary>
	/// The color of the last frame. This property helps for detecting the color change via inspector.
	/// </summary>
	private	Color						lastColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	/// <summary>
	/// The type of the fading.
	/// </summary>
	private	ScreenFadingType			fadingType;
	/// <summary>
	/// The initial alpha value of fading.
	/// </summary>
	private	float						fromAlpha;
	/// <summary>
	/// The target alpha value of fading.
	/// </summary>
	private	float						toAlpha;
	/// <summary>
	/// The fading process in progress.
	/// </summary>
	private	bool						isFading;
	/// <summary>
	/// The time which the fading function takes to reach the next value.
	/// </summary>
	private	float						smoothTime;
	/// <summary>
	/// The maximum alpha value which can be assigned to the fading color by default.
	/// </summary>
	private	float						MAX_ALPHA = 0.5f;
	/// <summary>
	/// The view fading in progress.
	/// </summary>
	private	bool						isViewFading = false;

	/// <summary>
	/// The temporary color.
	/// </summary>
	private	Color						tempColor;
	/// <summary>
	/// The temporary vector3.
	/// </summary>
	private	Vector3						tempVec3;
	/// <summary>
	/// The temporary rect.
	/// </summary>
	private	Rect						tempRect;
	/// <summary>
	/// The texture holding the last captured camera view.
	/// </summary>
	private	Texture2D					viewTexture;

	/// <summary>
	/// In Awake() the component will send itself to event receivers, sets its alpha to given color' value
	/// and updates position and size.
	/// </summary>
	public virtual void Awake () {
		// Registers this object as an event receiver. The On... handlers below take the object[]
		// payloads of those events.
		kService.events.AddToReceivers(gameObject, MessageSendingMethod.Send, false);
		GetComponent<GUITexture>().enabled = enabled;
		// SetAlpha also syncs lastColor, so the first LateUpdate does not treat the serialized
		// color as a fresh change.
		SetAlpha(color.a);
		SetTexturePosition();
		AlignToScreen();
	}

	/// <summary>
	/// Update after camera render.
	/// </summary>
	public virtual void LateUpdate () {
		// Capture starts only once per change. It needs CameraView mode, enabled fading, a visible
		// alpha and a color that differs from last frame. isViewFading then blocks further
		// captures.
		if (viewFade) {
			if (!isViewFading) {
				if (method == ScreenFadingMethod.CameraView) {
					if (fadingEnabled) {
						if (color.a > 0.0f) {
							if (lastColor != color) {
								isViewFading = true;
								StartCoroutine(GetCameraView());
							}
						}
					}
				}
			}
		}
		// isViewFading is released only after the color has settled at alpha 0, so the next fade
		// can capture a new view.
		if (lastColor == color) {
			if (color.a == 0.0f) {
				isViewFading = false;
			}
		}
		SetTexturePosition();
		// Color edits made outside SetAlpha, such as in the inspector, are applied here. They are
		// clamped to MAX_ALPHA.
		if (method == ScreenFadingMethod.CameraView) {
			if (lastColor != color) {
				SetAlpha(color.a);
			}
		}
		if (method == ScreenFadingMethod.Scriptable) {
			if ((bool)GetComponent<GUITexture>()) {
				if (isFading) {
					// With speed 1 a fade lasts about one second, and SmoothStep holds at 1 after
					// that. Fading from 0 to 0.5, smoothTime 0.5 gives alpha 0.25.
					smoothTime += Time.deltaTime * speed;
					tempColor = GetComponent<GUITexture>().color;
					tempColor.a = (Mathf.Lerp(fromAlpha, toAlpha, Mathf.SmoothStep(0.0f, 1.0f, smoothTime)));
					GetComponent<GUITexture>().color = tempColor;
					// Snaps to the exact target within 0.001 and ends the fade.
					if (Mathf.Abs(GetComponent<GUITexture>().color.a - toAlpha) < 0.001f) {
						tempColor = GetComponent<GUITexture>().color;
						tempColor.a = toAlpha;
						GetComponent<GUITexture>().color = tempColor;
						isFading = false;
						fadingType = ScreenFadingType.None;
					}
				}
			}
		}
		// The overlay is shown only while alpha is at least 0.001 and this layer is in the current
		// camera's culling mask. With attachToCamera set, it also needs that camera to be current,
		// and the early return skips the hide check this frame.
		kCameraControl currentCam = kService.cameraManager.GetCurrentCamera();
		if ((bool)currentCam) {
			bool equalLayers = kUtils.IsLayerInLayerMask(gameObject.layer, currentCam.GetComponent<Camera>().cullingMask);
			if (GetComponent<GUITexture>().color.a >= 0.001f && equalLayers && !GetComponent<GUITexture>().enabled) {
				if (attachToCamera) {
					GetComponent<GUITexture>().enabled = attachToCamera == currentCam.GetComponent<Camera>();
					return;
				}
				else {
					GetComponent<GUITexture>().enabled = true;
				}
			}
			if (GetComponent<GUITexture>().color.a < 0.001f || (!equalLayers)) {
				if (GetComponent<GUITexture>().enabled) {
					GetComponent<GUITexture>().enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Fading out from current opacity to max.
	/// </summary>
	public virtual void FadeOut () {
		fromAlpha = GetComponent<GUITexture>().color.a;
		// The fade-out target is MAX_ALPHA (0.5), not full opacity.
		toAlpha = MAX_ALPHA;
		smoothTime = 0;
		fadingType = ScreenFadingType.FadeOut;
		isFading = true;
	}

	/// <summary>
	/// Fading in from current opacity to 0.
	/// </summary>
	public virtual void FadeIn () {
		fromAlpha = GetComponent<GUITexture>().color.a;
		toAlpha = 0;
		smoothTime = 0;
		fadingType = ScreenFadingType.FadeIn;
		isFading = true;
	}

	/// <summary>
	/// Resets the fade screen alpha.
	/// </summary>
	public virtual void ResetFading () {
		SetAlpha(0);
	}

	/// <summary>
	/// Sets the fade screen alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public virtual void SetAlpha (float alpha) {
		// Alpha always stays within 0..MAX_ALPHA. Setting it cancels any running scriptable fade.
		alpha = Mathf.Clamp(alpha, 0.0f, MAX_ALPHA);
		color = new Color(color.r, color.g, color.b, alpha);
		lastColor = color;
		GetComponent<GUITexture>().color = color;
		smoothTime = 0;
		fadingType = ScreenFadingType.None;
		isFading = false;
	}

	/// <summary>
	/// Sets the GUITexture position.
	/// </summary>
	private void SetTexturePosition () {
		tempVec3 = GetComponent<GUITexture>().transform.position;
		// GUITexture positions are in viewport units, so 0.5, 0.5 centers it. Local z orders it
		// against other GUI elements.
		tempVec3.x = 0.5f;
		tempVec3.y = 0.5f;
		GetComponent<GUITexture>().transform.position = tempVec3;
		tempVec3 = GetComponent<GUITexture>().transform.localPosition;
		tempVec3.z = depth;
		GetComponent<GUITexture>().transform.localPosition = tempVec3;
	}

	/// <summary>
	/// Aligns the GUITexture to the current screen.
	/// </summary>
	private void AlignToScreen () {
		tempRect = GetComponent<GUITexture>().pixelInset;
		// The inset is centered on the position and covers the whole screen. At 1920x1080 that is
		// x -960, y -540.
		tempRect.x = -Screen.width / 2.0f;
		tempRect.y = -Screen.height / 2.0f;
		tempRect.width = Screen.width;
		tempRect.height = Screen.height;
		GetComponent<GUITexture>().pixelInset = tempRect;
	}

	/// <summary>
	/// Called when object became enabled.
	/// </summary>
	public virtual void OnEnable () {
		GetComponent<GUITexture>().enabled = true;
		AlignToScreen();
	}

	/// <summary>
	/// Called when object became disabled.
	/// </summary>
	public virtual void OnDisable () {
		GetComponent<GUITexture>().enabled = false;
	}

	/// <summary>
	/// Called on screen resize.
	/// </summary>
	/// <param name="_params">The parameters passed on event: 0 - current screen width; 1 - current screen height; 2 - last screen width; 3 - last screen height.</param>
	public virtual void OnScreenResize (object[] _params) {
		// Index 3 is the last screen height. Convert.ToBoolean is true for any nonzero number, so
		// a zero last height skips realignment.
		if (Convert.ToBoolean(_params[3])) {
			AlignToScreen();
		}
	}

	/// <summary>
	/// Called before the camera change.
	/// </summary>
	/// <param name="_params">The parameters passed on event: 0 - current camera name; 1 - camera reference); 2 - initialize flag.</param>
	public virtual void OnBeforeCameraChange (object[] _params) {
		kCameraControl currentCam = _params[1] as kCameraControl;
		if ((bool)currentCam) {
			// Realigns only for a camera that renders this object's layer.
			bool equalLayers = kUtils.IsLayerInLayerMask(gameObject.layer, currentCam.GetComponent<Camera>().cullingMask);
			if (equalLayers) {
				AlignToScreen();
			}
		}
	}

	/// <summary>
	/// Gets the camera view.
	/// </summary>
	public virtual IEnumerator GetCameraView () {
		// ReadPixels needs the finished frame, hence the end-of-frame wait. RGB24 keeps no alpha
		// channel, and a new texture is made on each call.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		gameObject.GetComponent<GUITexture>().texture = tex;
		if (viewTexture != null) {
			Destroy(viewTexture);
		}
		viewTexture = tex;
	}

}
