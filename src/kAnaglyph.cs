using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Camera/Anaglyph")]

public class kAnaglyph : kAsset {
	
	public bool activated = false;
	
	public bool autoAdjust = true;
	
	public bool logSettings = true;
	public float minimumInteraxialScale = 30f;
	public bool fixInteraxialDistance = true;
	
	public bool setWithKeyboard = true;
	
	
	/// <summary>
	/// Shader material to use.
	/// </summary>
	private Material anaglyphMaterial;
	
	/// <summary>
	/// Camera to attach.
	/// </summary>
	private kCameraControl cameraToAttach;
	
	private bool lastActivated;
	
	/// <summary>
	/// Render textures for the cool effect.
	/// </summary>
	private RenderTexture leftTexture;
	private RenderTexture rightTexture;
	
	/// <summary>
	/// Left and right eye cameras.
	/// </summary>
	private GameObject leftCamera;
	private Camera leftCameraComponent;
	private GameObject rightCamera;
	private Camera rightCameraComponent;
	
	/// <summary>
	/// Render camera.
	/// </summary>
	private GameObject renderCamera;
	private Camera renderCameraComponent;
	
	/// <summary>
	/// Other camera offset data.
	/// </summary>
	AnaglyphCameraData[] cameraData = new AnaglyphCameraData[0];
	
	/// <summary>
	/// Window divisors.
	/// </summary>
	private float horizontalDivisor = 1;
	private float verticalDivisor = 1;

	/// <summary>
	/// Original camera FOV
	/// </summary>
	private float fov = 50;
	
	private kCustomWindow[] activeWindows;
	
	private kCameraControl cam;
	
	public virtual void Awake () {

		activated = false;
		// Starting equal means the first Update does not run the on/off switch logic.
		lastActivated = activated;
		
		// Create render textures
		CreateRenderTextures();
		
		// Create material
		CreateMaterial();
	}
	
	public virtual void Start () {
		AddEyeDistanceData();
	}

	/// <summary>
	/// Method that tells if the anaglyph effect is active.
	/// </summary>
	/// <returns>The activated.</returns>
	public virtual bool IsActivated () {
		return activated;
	}
	
	/// <summary>
	/// Method to set the anaglyph effect on/off
	/// </summary>
	/// <param name="_activated">If set to <c>true</c> activate effect.</param>
	public virtual void SetActivated (bool _activated) {
		activated = _activated;
	}

	/// <summary>
	/// Add all cameras to the class, so it can keep track of their 'normal' eyeDistance.
	/// </summary>
	public virtual void AddEyeDistanceData () {
		for(int a=0; a<k.cameraManager.cameras.Length; a++) {
			AddEyeDistanceData(k.cameraManager.cameras[a]);
		}
	}

	/// <summary>
	/// Add camera to the class, so it can keep track of it's 'normal' eyeDistance.
	/// </summary>
	public virtual void AddEyeDistanceData (kCameraControl camera) {
		// if already exists, abort
		for(int a=0; a<cameraData.Length; a++) {
			// The truthiness check skips entries whose camera was destroyed, and an existing
			// camera is never added twice, so its first recorded eyeDistance stays the original
			// one.
			if (cameraData[a].camera && camera == cameraData[a].camera) {
				return;
			}
		}
		
		cameraData = cameraData
			.Concat( new [] { new AnaglyphCameraData(camera) } )
			.ToArray()
		;
	}

	/// <summary>
	/// Get the 'normal' eyeDistance of a camera
	/// </summary>
	public virtual float GetOriginalEyeDistance(kCameraControl camera) {
		for(int a=0; a<cameraData.Length; a++) {
			if (cameraData[a].camera && camera == cameraData[a].camera) {
				return cameraData[a].eyeDistance;
			}
		}
		// A camera never registered falls back to its current eyeDistance, which auto adjust may
		// already have changed.
		return camera.anaglyphSettings.eyeDistance;
	}
	
	/// <summary>
	/// Forces the check on next Update.
	/// </summary>
	public virtual void DoCheck () {
		// Makes lastActivated differ from activated so the switch logic runs again right now, even
		// if nothing changed.
		lastActivated = !activated;
		Update();
	}
	
	public virtual void Update () {
		// update anaglyph material if login mode changed (on the fly case)
		UpdateAnaglyphMaterialChange();

		int i = 0;
		activeWindows = null;

		if (lastActivated != activated) {		

			// In split mode the virtual joystick is tied to a first person camera: detached while
			// the stereo view is on, reattached when it goes off.
			if (kGlobals.split) {
				if(( k.cameraManager.GetCurrentCamera() as kCameraFirstPerson ) != null ) {
					if ( activated ) {
						k.virtualJoystick.DetachFromCamera();
					} else {
						// reenable only when is 3d or new camera is first person
						k.virtualJoystick.AttachToCamera(k.cameraManager.GetCurrentCamera());
					}
				}

				if(activated) {
					// Force fullscreen switch to avoid window problems
					if(k.service.UsingOnGUI()){
						k.control.SetFullScreen(true);
					}
					
					// Hide windows
					if(k.pageManager.GetCurrentPage()){
						k.pageManager.GetCurrentPage().Hide();
					}

					activeWindows = k.windowManager.GetActiveWindows();
					
					// activeWindows is reset to null at the top of every Update, so it only holds
					// windows hidden during this one switch; nothing shows them again later.
					for(i=0; i<activeWindows.Length; i++) {
						// Player never hides
						if(activeWindows[i] as kPlayer == null){
							activeWindows[i].Hide();
						}
					}
					
					// Hide toggle buttons
					k.menuButtonBar.Hide();
				} else {				
					// reenable singleColumn toggle
					k.menuButtonBar.Show();
				}
				
			} else {
			
				// just anaglyph
				if((activated == false || (activated == true && kGlobals.anaglyph)) && (k.cameraManager.GetCurrentCamera() as kCameraFirstPerson) != null && kGlobals.vrHeadsetMode == false && !k.vr) {
					k.virtualJoystick.AttachToCamera(k.cameraManager.GetCurrentCamera());
				}
			}

			
			cam = k.cameraManager.GetCurrentCamera();
			if(cam) {
				k.events.DoSetAnaglyph(cam.gameObject, activated);
			}
			
			// Recorded only after the switch is handled, so the block above runs once per change
			// of activated.
			lastActivated = activated;

			// Sync buttons if we used keyboard
			if (kGlobals.split == false && kGlobals.anaglyph == false) {
				k.control.SetAnaglyph(false, SenderType.Value);
				k.control.SetSplit(false, SenderType.Value);

			} else if (kGlobals.anaglyph) {
				k.control.SetAnaglyph(activated, SenderType.Value);
				
			} else {
				k.control.SetSplit(activated, SenderType.Value);
			}
			
		}
		
		
		// Just sync fov
		if(activated && cameraToAttach) {
			fov = cameraToAttach.GetFieldOfView();
			renderCameraComponent.fieldOfView = fov;
			leftCameraComponent.fieldOfView = fov;
			rightCameraComponent.fieldOfView = fov;
		}
		

		
	}
	
	/// <summary>
	/// Update component pipeline.
	/// </summary>
	public virtual void LateUpdate () {
		UpdateCameras();
	}
	
	/// <summary>
	/// Updates the cameras to keep the effect alive.
	/// </summary>
	public virtual void UpdateCameras () {
		
		// Runs each LateUpdate, after camera controllers have moved cameraToAttach in Update, so
		// the eyes follow the final pose of the frame.
		if (activated && leftCamera && rightCamera) {
			
			/*
			 * If auto adjust is set and we are not in a flying transition, adjust settings to avoid too much separation
			 */
			if (autoAdjust && cameraToAttach && !cameraToAttach.IsFlying()) {
				SetFocalPointDistance (cameraToAttach);
			}
		
			/*
			 * Update position and parameters of our eye cameras
			 */
			leftCamera.transform.position = (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (-cameraToAttach.anaglyphSettings.eyeDistance, 0, 0));
			rightCamera.transform.position = (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (cameraToAttach.anaglyphSettings.eyeDistance, 0, 0));
			


			// Clip planes, mask, projection and clear settings are copied every frame so runtime
			// changes on the attached camera show in both eyes.
			leftCameraComponent.nearClipPlane = cameraToAttach.GetCameraComponent().nearClipPlane;
			rightCameraComponent.nearClipPlane = cameraToAttach.GetCameraComponent().nearClipPlane;
			leftCameraComponent.cullingMask = cameraToAttach.GetCameraComponent().cullingMask;
			rightCameraComponent.cullingMask = cameraToAttach.GetCameraComponent().cullingMask;
			leftCameraComponent.farClipPlane = cameraToAttach.GetCameraComponent().farClipPlane;
			rightCameraComponent.farClipPlane = cameraToAttach.GetCameraComponent().farClipPlane;
			leftCameraComponent.orthographicSize = cameraToAttach.GetCameraComponent().orthographicSize;
			rightCameraComponent.orthographicSize = cameraToAttach.GetCameraComponent().orthographicSize;
			leftCameraComponent.orthographic = cameraToAttach.GetCameraComponent().orthographic;
			rightCameraComponent.orthographic = cameraToAttach.GetCameraComponent().orthographic;
			
			leftCameraComponent.clearFlags = cameraToAttach.GetCameraComponent().clearFlags;
			rightCameraComponent.clearFlags = cameraToAttach.GetCameraComponent().clearFlags;
			leftCameraComponent.backgroundColor = cameraToAttach.GetCameraComponent().backgroundColor;
			rightCameraComponent.backgroundColor = cameraToAttach.GetCameraComponent().backgroundColor;

			
			/*
			 * ... and point them to the focal point distance with the same up direction of each of them
			 */
			if (cameraToAttach.GetCameraComponent ().orthographic) {
				leftCamera.transform.LookAt (leftCamera.transform.position + cameraToAttach.transform.TransformDirection (Vector3.forward) * cameraToAttach.anaglyphSettings.focalPointDistance, leftCamera.transform.up);
				rightCamera.transform.LookAt (rightCamera.transform.position + cameraToAttach.transform.TransformDirection (Vector3.forward) * cameraToAttach.anaglyphSettings.focalPointDistance, rightCamera.transform.up);
			} else {
				leftCamera.transform.LookAt (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (Vector3.forward) * cameraToAttach.anaglyphSettings.focalPointDistance, leftCamera.transform.up);
				rightCamera.transform.LookAt (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (Vector3.forward) * cameraToAttach.anaglyphSettings.focalPointDistance, rightCamera.transform.up);
			}

			/*
			 * Yeah, that's it
			 */
		}
		
	}
	
	
	/// <summary>
	/// Sets the focal point distance.
	/// Getting more and more complicated...
	/// </summary>
	/// <param name="cameraToAttach">Camera to attach.</param>
	public virtual void SetFocalPointDistance (kCameraControl cameraToAttach) {
		// Needs a target; without one the settings are left unchanged.
		if (cameraToAttach.target) {		
			float distance = Vector3.Distance (cameraToAttach.transform.position, cameraToAttach.target.position);
			
			// Pick focal point
			Transform focalPoint = null;
			if (cameraToAttach.anaglyphSettings.focalPointTransform) {
				// Use user selected focalPoint
				focalPoint = cameraToAttach.anaglyphSettings.focalPointTransform;
			} else if (cameraToAttach.target) {
				// or the target transform
				focalPoint = cameraToAttach.target;
			}
			
			// Orthographic cameras keep their settings, as the eyes do not converge in that case.
			if (cameraToAttach && focalPoint && !cameraToAttach.GetCameraComponent().orthographic) {
				// Focal point distance always equals to the distance between camera and focal point
				float focalPointDistance = Vector3.Distance (cameraToAttach.transform.position, focalPoint.position);
				
				// Minimum separation from lens
				float minSeparation = minimumInteraxialScale;
				// A positive per camera minimumInteraxialScale overrides this component's value;
				// zero or less falls back to it.
				if(cameraToAttach.anaglyphSettings.minimumInteraxialScale > 0){
					minSeparation = cameraToAttach.anaglyphSettings.minimumInteraxialScale;
				}
								
				// For some stability on eyeDistance, we can just adjust focalPoint distance to not get the cameras too close and 
				// the effect be too large! Sorta' ok?
				if (fixInteraxialDistance) {					
					// Set focal point distance as the distance of camera to target
					cameraToAttach.anaglyphSettings.focalPointDistance = focalPointDistance;
					
					// Just make sure the eye distance will be the minimum we have calculated
					cameraToAttach.anaglyphSettings.eyeDistance = focalPointDistance / minSeparation;
					
				} else {
				
					// How much eyeDistance is too much?
					float distanceFromLens = cameraToAttach.anaglyphSettings.eyeDistance * minSeparation;
					
					// Eye distance will always be the original eyeDistance of the camera
					cameraToAttach.anaglyphSettings.eyeDistance = GetOriginalEyeDistance (cameraToAttach);
					
					// Set focalPointDistance to the maximun of the distance between camera and target and the distance of the lens we calculated
					cameraToAttach.anaglyphSettings.focalPointDistance = Mathf.Max (distanceFromLens, focalPointDistance);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Attachs the effect to a camera.
	/// </summary>
	/// <param name="cam">The camera.</param>
	public virtual void AttachToCamera (kCameraControl cam) {
		AttachToCamera(cam, false);
	}

	/// <summary>
	/// Attachs the effect to a camera.
	/// </summary>
	/// <param name="cam">The camera.</param>
	public virtual void AttachToCamera (kCameraControl cam, bool reAttach) {
		// Cameras are rebuilt unless this is a reattach and every camera and texture still exists.
		if (reAttach == false || !leftCamera || !rightCamera || !renderCamera || leftTexture == null || rightTexture == null) {
			// Create the cameras
			CreateCameras (cam);
		}
		
		// Setup the cameras with the attributes of the attached camera
		SetupCameras (cam);
	}
	
	/// <summary>
	/// Create the required cameras.
	/// </summary>
	/// <param name="cam">The camera to attach.</param>
	public virtual void CreateCameras (kCameraControl cam) {
		// First we detach from the current camera to avoid some mess
		DetachFromCamera ();

		cameraToAttach = cam;
		
		if (cameraToAttach) {
			leftCamera = new GameObject ("leftCamera", new Type[]{typeof(Camera)});
			leftCameraComponent = leftCamera.GetComponent<Camera> ();
			rightCamera = new GameObject ("rightCamera", new Type[]{typeof(Camera)});
			rightCameraComponent = rightCamera.GetComponent<Camera> ();
			
			// Create the render camera
			renderCamera = new GameObject ("renderCamera", new Type[]{typeof(Camera)});
			renderCameraComponent = renderCamera.GetComponent<Camera> ();
			// The render camera copies the attached camera first; SetupCameras then strips its
			// mask and clear so it only composites.
			renderCameraComponent.CopyFrom(cameraToAttach.GetCameraComponent ());
			renderCamera.AddComponent<AnaglyphRenderCamera> ();
			
			// Provide gui layer
			renderCamera.AddComponent<GUILayer> ();
			
			// Set the material for the rendering camera
			renderCamera.GetComponent<AnaglyphRenderCamera> ().SetAnaglyphMaterial (anaglyphMaterial);
			
			// Create the left and right eye cameras
			leftCameraComponent.CopyFrom (cameraToAttach.GetCameraComponent ());
			rightCameraComponent.CopyFrom (cameraToAttach.GetCameraComponent ());
			leftCamera.AddComponent<kAnaglyphCamera> ();
			rightCamera.AddComponent<kAnaglyphCamera> ();
			
			// Provide GUI Layer, used by windows
			leftCamera.AddComponent<GUILayer> ();
			rightCamera.AddComponent<GUILayer> ();
			
			LogSettings();
		}
	}
	
	/// <summary>
	/// Setups the cameras with the attributes of the attached camera.
	/// </summary>
	/// <param name="cam">Camera to attach.</param>
	public virtual void SetupCameras (kCameraControl cam) {
		// Re-enables the previously attached camera only when the effect is off, before
		// cameraToAttach is replaced.
		RestoreAttachedCamera ();
		
		// Copy cam
		cameraToAttach = cam;
		
		if (cameraToAttach) {
			// Make sure that the attached camera's renderer is disabled and scale is (1,1,1)
			(cameraToAttach.GetCameraComponent ()).enabled = false;
			(cameraToAttach).transform.localScale = Vector3.one;
			
			// Turn off renderer culling mask and clear it's background. All rendering will be done by both sub cameras in the anaglyph game object
			renderCameraComponent.cullingMask = 0;
			// With culling mask 0 and a depth-only clear this camera draws no scene, only the
			// shader output of the two eye textures.
			renderCameraComponent.clearFlags = CameraClearFlags.Depth;
			
			// Tie main rendering camera to the attached camera
			renderCamera.transform.parent = cameraToAttach.transform;
			renderCamera.transform.position = cameraToAttach.transform.position;
			renderCamera.transform.rotation = cameraToAttach.transform.rotation;
			
			// Make sure the sub cameras render on the corresponding RenderTextures
			leftCameraComponent.targetTexture = leftTexture;
			rightCameraComponent.targetTexture = rightTexture;
			
			// Reduce the depth render priority to make sure it will be the last camera to render. Following the chain attachedCamera->leftCamera->rightCamera->render. One after the other.
			leftCameraComponent.depth = cameraToAttach.GetCameraComponent ().depth - 2;
			rightCameraComponent.depth = cameraToAttach.GetCameraComponent ().depth - 1;
			
			// Finally set the eye camera corresponding position and focal point vector and tie them to the attached camera transform
			// We do it this way to avoid the render of the sub cameras to be affected by the main render camera transformation.
			// Nice trick...
			leftCamera.transform.position = (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (-cameraToAttach.anaglyphSettings.eyeDistance, 0, 0));
			rightCamera.transform.position = (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (cameraToAttach.anaglyphSettings.eyeDistance, 0, 0));
			
			// Update camera rotation
			leftCamera.transform.rotation = cameraToAttach.transform.rotation;
			rightCamera.transform.rotation = cameraToAttach.transform.rotation;
			
			// Force a LookAt on init
			leftCamera.transform.LookAt (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (Vector3.forward) * cameraToAttach.anaglyphSettings.focalPointDistance, leftCamera.transform.up);
			rightCamera.transform.LookAt (cameraToAttach.transform.position + cameraToAttach.transform.TransformDirection (Vector3.forward) * cameraToAttach.anaglyphSettings.focalPointDistance, rightCamera.transform.up);
			
			// Make left and right cameras to be parented to the attached camera, but dumb!
			// We still want to rotate aroung the target using the cameraControl script.
			leftCamera.transform.parent = cameraToAttach.transform;
			rightCamera.transform.parent = cameraToAttach.transform;
			
			// Provide background texture
			SetBackgroundTexture(cameraToAttach.backgroundTexture);
			
			// Applies auto adjust and settings at once, so the first frame is not drawn with stale
			// values.
			UpdateCameras();
		}
	}
	
	/// <summary>
	/// Disattaches the effect from the attached camera.
	/// </summary>
	public virtual void DetachFromCamera () {
		DetachFromCamera (false);
	}

	/// <summary>
	/// Disattaches the effect from the attached camera optionally setting the camera to be attached back on.
	/// </summary>
	/// <param name="reAttach">If set to <c>true</c> re attach.</param>
	public virtual void DetachFromCamera (bool reAttach) {
		// Restore renderer on the camera
		RestoreAttachedCamera ();
		
		// With reAttach true the eye cameras, render camera and textures are kept, only the
		// renderer restore runs.
		if (cameraToAttach && !reAttach) {
			Destroy (leftCamera);
			Destroy (rightCamera);
			Destroy (renderCamera);
			// Textures are released, not destroyed, so they are still the ones bound to the
			// material on the next attach.
			leftTexture.Release ();
			rightTexture.Release ();
			leftCamera = null;
			rightCamera = null;
			renderCamera = null;
			cameraToAttach = null;
		}
	}

	/// <summary>
	/// Restores the renderer on attached camara
	/// </summary>
	public virtual void RestoreAttachedCamera () {
		// Restore renderer on the camera
		if (cameraToAttach && !activated) {
			cameraToAttach.GetCameraComponent ().enabled = true;
		}
	}
	
	/// <summary>
	/// Gets the left eye camera.
	/// </summary>
	/// <returns>The left camera.</returns>
	public virtual Camera GetLeftCamera () {
		// Parano
		if (!leftCamera) {
			return null;
		}
		return leftCameraComponent;
	}

	/// <summary>
	/// Gets the right eye camera.
	/// </summary>
	/// <returns>The right camera.</returns>
	public virtual Camera GetRightCamera () {
		// Very, very parano
		if (!rightCamera) {
			return null;
		}
		return rightCameraComponent;
	}
	
	/// <summary>
	/// Gets the render camera.
	/// </summary>
	/// <returns>The render camera.</returns>
	public virtual Camera GetRenderCamera () {
		// Quite, quite parano
		if (!renderCamera) {
			return null;
		}
		return renderCameraComponent;
	}

	/// <summary>
	/// Gets the reference camera.
	/// </summary>
	/// <returns>The reference camera.</returns>
	public virtual kCameraControl GetReferenceCamera () {
		return cameraToAttach;
	}
	
	/// <summary>
	/// Gets the material.
	/// </summary>
	/// <returns>The material.</returns>
	public virtual Material GetMaterial () {
		return anaglyphMaterial;
	}
	
	/// <summary>
	/// Sets the background texture.
	/// </summary>
	/// <param name="texture">Background texture.</param>
	public virtual void SetBackgroundTexture (Texture2D texture) {
		// Assumes the eye cameras exist; it is called from SetupCameras after they are created.
		kAnaglyphCamera leftEye = leftCamera.GetComponent<kAnaglyphCamera> ();
		kAnaglyphCamera rightEye = rightCamera.GetComponent<kAnaglyphCamera> ();
		
		if (leftEye) {
			leftEye.SetBackgroundTexture (texture);
		}
		
		if (rightEye) {
			rightEye.SetBackgroundTexture (texture);
		}
	}
	
	
	/// <summary>
	/// Creates the render textures.
	/// </summary>
	public virtual void CreateRenderTextures () {
		float w = (float)Screen.width;
		float h = (float)Screen.height;
		
		// For Mobile VR inverse width and height
		if (kGlobals.vrVisible) {
			// In headset mode the larger screen side is always used as width, so the textures stay
			// landscape whatever the device orientation.
			w = Screen.width>Screen.height ? Screen.width : Screen.height;
			h = Screen.width>Screen.height ? Screen.height : Screen.width;
		}
		
		// Create render textures to share data from two prism cameras
		leftTexture = new RenderTexture (Mathf.FloorToInt (w / horizontalDivisor), Mathf.FloorToInt (h / verticalDivisor), 24);
		rightTexture = new RenderTexture (Mathf.FloorToInt (w / horizontalDivisor), Mathf.FloorToInt (h / verticalDivisor), 24);
		
	}
	
	/// <summary>
	/// Updates the anaglyph material change.
	/// </summary>
	public void UpdateAnaglyphMaterialChange () {
		// Checks run in the same order as CreateMaterial, so a mode built there does not trigger a
		// rebuild on the next frame; a new material is only made when the mode changes.
		if (kGlobals.vrVisible && kGlobals.vr) {
			if (anaglyphMaterialMode != AnaglyphMaterialMode.SplitMobileVR) {
				CreateMaterial ();
			}
			
		} else if (kGlobals.split) {
			if (anaglyphMaterialMode != AnaglyphMaterialMode.Split3DTV) {
				CreateMaterial ();
			}
			
		} else {
			if (anaglyphMaterialMode != AnaglyphMaterialMode.Anaglyph) {
				CreateMaterial ();
			}
		}
	}
	
	private AnaglyphMaterialMode anaglyphMaterialMode;
	
	/// <summary>
	/// Creates the material.
	/// </summary>
	public virtual void CreateMaterial () {
		// The lens mask is only bound for the mobile headset shader, and only when it loads.
		Texture2D vrMask = (Texture2D)Resources.Load ("Textures/VR/vrmask", typeof(Texture2D));;
		
		// Use different shader for mobile VR
		if (kGlobals.vrVisible && kGlobals.vr) {
			anaglyphMaterial = new Material (Shader.Find ("Hidden/QUANOVEX/AnaglyphMobile"));
			if (vrMask != null) {
				anaglyphMaterial.SetTexture ("_LensMask", vrMask);
			}
			anaglyphMaterialMode = AnaglyphMaterialMode.SplitMobileVR;
			
		} else if (kGlobals.split) {
			anaglyphMaterial = new Material (Shader.Find ("Hidden/QUANOVEX/Anaglyph3DTV"));
			anaglyphMaterialMode = AnaglyphMaterialMode.Split3DTV;
			
		} else {
			anaglyphMaterial = new Material (Shader.Find ("Hidden/QUANOVEX/Anaglyph"));
			anaglyphMaterialMode = AnaglyphMaterialMode.Anaglyph;
		}
		
		// Pass render textures to the material
		anaglyphMaterial.SetTexture ("_LeftTex", leftTexture);
		anaglyphMaterial.SetTexture ("_RightTex", rightTexture);
	}

	private void LogSettings() {
		if (logSettings && cameraToAttach) {
			RenderSharp.Debug.Log ("eyeDistance : " + cameraToAttach.anaglyphSettings.eyeDistance.ToString("f3") + "  -  focalPointDistance : " + cameraToAttach.anaglyphSettings.focalPointDistance.ToString("f3"), this);
		}
	}

	/// <summary>
	/// Resizes text textures
	/// </summary>
	public virtual void ResizeTextures (int width, int height) {
		// Example: 1920 with horizontalDivisor 2 gives 960 pixels per eye.
		width = Mathf.FloorToInt(width / horizontalDivisor);
		height = Mathf.FloorToInt(height / verticalDivisor);
		
		// Released before changing size; the new size takes effect when the texture is next
		// created.
		leftTexture.Release();
		leftTexture.width = width;
		leftTexture.height = height;
		
		rightTexture.Release();
		rightTexture.width = width;
		rightTexture.height = height;
		
		// That won't create new shaders, just update the textures, so we need it
		anaglyphMaterial.SetTexture ("_LeftTex", leftTexture);
		anaglyphMaterial.SetTexture ("_RightTex", rightTexture);
		
		kCameraControl attachedCamera = cameraToAttach;
		// When active the cameras are kept and only set up again; when inactive they are destroyed
		// and rebuilt.
		DetachFromCamera(activated);
		
		// Create any new shaders required
		AttachToCamera(attachedCamera, activated);
	}
	
	
	public virtual void OnScreenResize (object[] _params) {
		// Expects width, height and a resized flag at indexes 1, 2 and 3; index 0 is not read.
		int width = Convert.ToInt32(_params[1]);
		int height = Convert.ToInt32(_params[2]);
		bool resized = Convert.ToBoolean(_params[3]);
		
		if(resized) {
			ResizeTextures(width, height);
		}
	}
	
	public virtual void OnPerformanceLevelChanged (object[] _params) {
		SetRenderTextureDivisors();
	}
	
	public virtual void OnSetAnaglyph (object[] _params) {
		SetRenderTextureDivisors();
	}
	
	public virtual void SetRenderTextureDivisors () {
	}
}
