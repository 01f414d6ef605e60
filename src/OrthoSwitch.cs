/*
 * Animates each camera listed by the scene's kCameraManager between perspective and orthographic
 * projection by blending the two projection matrices element by element over switchDuration. Awake
 * builds one OrthoSwitchData per camera and sets up the easing curves. Each play-mode Update
 * advances any running transitions. It starts a new switch when the public ortho flag differs from
 * lastOrtho and no camera is mid-switch, and it resets cameras when the screen size changes. A
 * finished switch hands the projection back to Unity, updates the orbit zoom mode and fires
 * eventOn or eventOff, while an optional oppositeCamera mirrors the current camera with the other
 * projection while it is at rest.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode()]
public class OrthoSwitch : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public float switchDuration = 1.0f; // Time for the orthographic switch
	public OrthoSwitchData[] orthoSwitchData = new OrthoSwitchData[0]; // Stores variables for each connected camera

	public Camera oppositeCamera;

	public static string version = "1.0.2";

	/// <summary>
	/// Requested projection; Update compares it with lastOrtho, so setting it through any
	/// SetOrthographic overload is what starts a switch.
	/// </summary>
	public bool ortho = false;
	public TemplateEvent eventOn;
	public TemplateEvent eventOff;

	/// <summary>
	/// Keys (0,0) with tangent 2 and (1,1) with tangent 0 start fast and ease into the end; the
	/// perspective curve mirrors this, starting flat and ending steep.
	/// </summary>
	AnimationCurve transitionCurveOrtho = new AnimationCurve(); // Easing curve used for Ortho switch
	AnimationCurve transitionCurvePerspective = new AnimationCurve(); // Easing curve used for Perspective switch
	
	bool singleOrthoSwitch = false;
	/// <summary>
	/// Last ortho value acted on; it is set equal to ortho once a switch starts, so the same
	/// request is not triggered twice.
	/// </summary>
	bool lastOrtho = false;
	/// <summary>
	/// Screen size seen on the previous frame; starting at 0 makes the first playing frame differ
	/// and call ResetCameras.
	/// </summary>
	int lastScreenWidth = 0;
	int lastScreenHeight = 0;
	OrthoSwitchData currentOrthoSwitchData;

	// Initialization
	public virtual void Awake()
	{
		GetOrthoSwitchData();
		GetCurves();
	}

	// Safely generates animation curves
	public virtual void GetCurves()
	{
		// Initialize animation curve
		transitionCurveOrtho = new AnimationCurve();
		transitionCurveOrtho.AddKey(new Keyframe(0.0f, 0.0f, 2.0f, 2.0f));
		transitionCurveOrtho.AddKey(new Keyframe(1.0f, 1.0f, 0.0f, 0.0f));

		// Initialize animation curve
		transitionCurvePerspective = new AnimationCurve();
		transitionCurvePerspective.AddKey(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f));
		transitionCurvePerspective.AddKey(new Keyframe(1.0f, 1.0f, 2.0f, 2.0f));
	}

	public virtual void Update()
	{
		// ExecuteInEditMode also runs Update in the editor, but switching, resizing and mirroring
		// only happen in play mode.
		if(Application.isPlaying)
		{
			// Constantly update switch to ensure it happens on all cameras
			UpdateOrthographicSwitch();

			// Check for change and start the orthographic switching process
			if(ortho != lastOrtho && !Switching())
			{				
				// A change is acted on only when no camera is mid-transition; otherwise it waits
				// and is picked up on a later frame.
				DoSetOrthographic(switchDuration);
				lastOrtho = ortho;
			}
			
			// Any change of width or height rebuilds every camera's data and matrices before the
			// mirror step below reads them.
			if(lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
			{
				ResetCameras();
				lastScreenWidth = Screen.width;
				lastScreenHeight = Screen.height;
			}
			
			currentOrthoSwitchData = GetCurrentOrthoSwitchData();
			// The mirror runs only when a current camera entry exists and is resting in Ortho or
			// Perspective, never during a transition.
			if(currentOrthoSwitchData != null && oppositeCamera != null)
			{
				if(currentOrthoSwitchData.state == OrthoSwitchState.Ortho || currentOrthoSwitchData.state == OrthoSwitchState.Perspective)
				{
					currentOrthoSwitchData.cameraPosition = currentOrthoSwitchData.camera.transform.position;
					currentOrthoSwitchData.CreateProjectionMatrix(false);
					
					oppositeCamera.transform.position = currentOrthoSwitchData.cameraPosition;
					oppositeCamera.transform.rotation = currentOrthoSwitchData.camera.transform.rotation;
					// The opposite camera gets whichever projection the current camera is not
					// using, at the same position and rotation.
					if(currentOrthoSwitchData.camera.orthographic)
					{
						oppositeCamera.projectionMatrix = currentOrthoSwitchData.projectionMatrixPerspective;
						oppositeCamera.orthographic = false;
					}
					else
					{
						oppositeCamera.projectionMatrix = currentOrthoSwitchData.projectionMatrixOrtho;
						oppositeCamera.orthographic = true;
					}
					
					oppositeCamera.fieldOfView = currentOrthoSwitchData.fieldOfView;
					oppositeCamera.orthographicSize = currentOrthoSwitchData.orthographicSize;
				}
			}
		}
	}

	/// <summary>
	/// Returns true as soon as any entry is in OrthoToPerspective or PerspectiveToOrtho; an empty
	/// array gives false.
	/// </summary>
	public virtual bool Switching()
	{
		int i = 0;
		for(i = 0 ; i < orthoSwitchData.Length ; i++)
		{
			if(orthoSwitchData[i].state == OrthoSwitchState.OrthoToPerspective || orthoSwitchData[i].state == OrthoSwitchState.PerspectiveToOrtho)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Matches an entry's camera against the Camera on the kCameraControl the manager reports as
	/// current; it returns null when singleOrthoSwitch is false, when there is no current camera or
	/// when no entry matches.
	/// </summary>
	public virtual OrthoSwitchData GetCurrentOrthoSwitchData()
	{
		int i = 0;
		
		kCameraControl camControl = k.cameraManager.GetCurrentCamera();
		if(camControl && singleOrthoSwitch)
		{
			for(i = 0 ; i < orthoSwitchData.Length ; i++)
			{
				if(orthoSwitchData[i].camera == camControl.GetComponent<Camera>())
				{
					return orthoSwitchData[i];
				}
			}
		}
		
		return null;
	}

	public virtual void GetOrthoSwitchData()
	{
		int i = 0;

		// Clear array
		orthoSwitchData = new OrthoSwitchData[0];

		// Locate camera manager
		kCameraManager cameraManager = FindObjectOfType<kCameraManager>();
		// Without a kCameraManager in the scene the array stays empty and every loop over it does
		// nothing.
		if(cameraManager)
		{
			// Iterate through all camera groups
			for(i = 0 ; i < cameraManager.cameras.Length ; i++)
			{
				// Null slots in the manager's list are skipped, so entry indices need not line up
				// with the manager's indices.
				if(cameraManager.cameras[i])
				{
					// Create new OrthoSwitchData
					OrthoSwitchData thisOrthoSwitchData = new OrthoSwitchData(cameraManager.cameras[i].GetComponent<Camera>());
					thisOrthoSwitchData.CalculateOrthographicSize(true);

					// Add this OrthoSwitchData to the overall array
					orthoSwitchData = orthoSwitchData.Concat(new OrthoSwitchData[]{thisOrthoSwitchData}).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// ResetCamera is called before CreateProjectionMatrix on each entry, so the matrices are
	/// rebuilt after the camera is reset.
	/// </summary>
	public virtual void ResetCameras()
	{
		int i = 0;

		// Iterate through available cameras
		for(i = 0 ; i < orthoSwitchData.Length ; i++)
		{			
			orthoSwitchData[i].ResetCamera();
			orthoSwitchData[i].CreateProjectionMatrix();
		}
	}

	public virtual void SetOrthographic(object[] _params)
	{
		// An empty array toggles ortho; otherwise the first element goes through
		// Convert.ToBoolean, so both a bool and a string such as "true" work.
		if(_params.Length > 0)
		{
			bool to = Convert.ToBoolean(_params[0]);
			ortho = to;
		}
		else
		{
			ortho = !ortho;
		}
	}
	
	public virtual void SetOrthographic()
	{
		ortho = !ortho;
	}

	public virtual void SetOrthographic(bool to)
	{
		ortho = to;
	}

	public virtual void DoSetOrthographic()
	{
		DoSetOrthographic(switchDuration);
	}

	public virtual void DoSetOrthographic(float duration)
	{
		int i = 0;

		// Update all cameras before switching
		ResetCameras();
		
		OrthoSwitchData osd = GetCurrentOrthoSwitchData();
		if(osd != null && osd.camera)
		{
			// Swap ortho variable to ensure we don't force the same result as current cam state
			if(osd.camera.orthographic)
			{
				// The target comes from the camera itself, not from ortho: an orthographic camera
				// heads to perspective and vice versa, and lastOrtho is matched so Update does not
				// start a second switch.
				ortho = false;
				lastOrtho = false;
			}
			else
			{
				ortho = true;
				lastOrtho = true;
			}
			osd.SetOrthographic();
		}
		else
		{
			// Set all to opposite state
			for(i = 0 ; i < orthoSwitchData.Length ; i++)
			{
				// With no single current camera, SetOrthographic is called on every entry instead.
				orthoSwitchData[i].SetOrthographic();
			}
		}
	}

	// Called in Update() loop
	public virtual void UpdateOrthographicSwitch()
	{
		int i = 0;
		int j = 0;

		Matrix4x4 mFrom = new Matrix4x4();
		Matrix4x4 mTo = new Matrix4x4();

		// Iterate through available cameras
		for(i = 0 ; i < orthoSwitchData.Length ; i++)
		{
			// Only entries mid-transition are touched; resting entries keep their projection.
			if(orthoSwitchData[i].state == OrthoSwitchState.OrthoToPerspective || orthoSwitchData[i].state == OrthoSwitchState.PerspectiveToOrtho)
			{
				if(orthoSwitchData[i].state == OrthoSwitchState.OrthoToPerspective)
				{
					mFrom = orthoSwitchData[i].projectionMatrixOrtho;
					mTo = orthoSwitchData[i].projectionMatrixPerspective;
				}
				else if(orthoSwitchData[i].state == OrthoSwitchState.PerspectiveToOrtho)
				{
					mFrom = orthoSwitchData[i].projectionMatrixPerspective;
					mTo = orthoSwitchData[i].projectionMatrixOrtho;
				}

				// Calculate percentage
				float percent = ((Time.time - orthoSwitchData[i].switchStartTime) / switchDuration);

				// Apply transition curves if available
				if(orthoSwitchData[i].state == OrthoSwitchState.PerspectiveToOrtho)
				{
					// Raw progress is (Time.time - switchStartTime) / switchDuration: a switch
					// started at 3.0 s, read at 3.5 s with a duration of 1 s, gives 0.5, which the
					// curve then reshapes; a curve with fewer than two keys leaves it linear.
					if(transitionCurveOrtho.length >= 2)
					{
						percent = transitionCurveOrtho.Evaluate(percent);
					}
				}
				else
				{
					if(transitionCurvePerspective.length >= 2)
					{
						percent = transitionCurvePerspective.Evaluate(percent);
					}
				}

				// Lerp matrices
				Matrix4x4 mResult = new Matrix4x4();
				// Each of the 16 matrix entries is interpolated on its own, so in-between frames
				// use a blended matrix that is neither a pure perspective nor a pure orthographic
				// projection.
				for(j = 0 ; j < 16 ; j++)
				{
					mResult[j] = Mathf.Lerp(mFrom[j], mTo[j], percent);
				}
				orthoSwitchData[i].camera.projectionMatrix = mResult;

				// Finalize
				if(percent >= 1.0f)
				{
					// The completion test uses the curve-mapped value, so the transition ends when
					// the curve output reaches 1.
					if(orthoSwitchData[i].state == OrthoSwitchState.OrthoToPerspective)
					{
						orthoSwitchData[i].state = OrthoSwitchState.Perspective;
						orthoSwitchData[i].camera.orthographic = false;
						orthoSwitchData[i].camera.projectionMatrix = orthoSwitchData[i].projectionMatrixPerspective;
					}
					else if(orthoSwitchData[i].state == OrthoSwitchState.PerspectiveToOrtho)
					{
						orthoSwitchData[i].state = OrthoSwitchState.Ortho;
						orthoSwitchData[i].camera.orthographic = true;
						orthoSwitchData[i].camera.projectionMatrix = orthoSwitchData[i].projectionMatrixOrtho;
					}

					// Update camera settings
					orthoSwitchData[i].UpdateCameraData(true);
					orthoSwitchData[i].camera.orthographicSize = orthoSwitchData[i].orthographicSize;
					orthoSwitchData[i].camera.fieldOfView = orthoSwitchData[i].fieldOfView;
					// Clearing the custom matrix makes Unity compute the projection again from the
					// orthographic flag, orthographicSize and fieldOfView set just above, so the
					// matrix assigned earlier lasts only until this call.
					orthoSwitchData[i].camera.ResetProjectionMatrix();

					// Switch to orthographic zoom behaviour if orthographic
					kCameraOrbit co = orthoSwitchData[i].camera.GetComponent<kCameraOrbit>();
					// The orbit controller gets the orthographic zoom method while orthographic,
					// and the entry's stored zoomMethod otherwise.
					if(co)
					{
						co.zoom = true;
						if(orthoSwitchData[i].camera.orthographic)
						{
							co.zoomMethod = ZoomMethod.Orthographic;
						}
						else
						{
							co.zoomMethod = orthoSwitchData[i].zoomMethod;
						}
					}

					// Handle event;
					if(ortho)
					{						
						// The event is chosen by the ortho flag rather than by the camera's final
						// state, and it fires once for each camera that finishes.
						if(eventOn)
						{
							eventOn.StartEvent();
						}
					}
					else
					{						
						if(eventOff)
						{
							eventOff.StartEvent();
						}
					}
				}
				else
				{
					// Use the orthographic flag so that the position and rotation is properly updated
					orthoSwitchData[i].camera.orthographic = true;
				}
			}
		}
	}	
}
