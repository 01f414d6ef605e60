/*
 * Keeps a single light attached to whichever camera is active, and hands it over during camera
 * transitions. The camera change callbacks record the source, target and transition structures and
 * either move the light at once or set a flag; Update then finishes the handover when the current
 * transition reaches a set point. For view fades, a clone made in Start fades out on the old
 * camera while the real light fades in on the new one.
 */
using UnityEngine;

[AddComponentMenu("Accessories/Misc/CameraLightSwitcher")]
[System.Serializable]
public class CameraLightSwitcher : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	/// <summary>
	/// Cameras that carry the light; when this array is empty every change is treated as a
	/// transition between listed cameras.
	/// </summary>
	public Camera[]		cameras = new Camera[0];
	
	public Light		cameraLight;
	/// <summary>
	/// Copy of cameraLight, made in Start at zero intensity, that stays on the outgoing camera
	/// during view fades.
	/// </summary>
	private Light		tempCameraLight;
	private float		cameraLightIntensity;
	/// <summary>
	/// Set when Update should finish the handover, and cleared once it has.
	/// </summary>
	private bool		cameraInTransition;

	private TransitionStruct currentTransition;
	
	private kCameraControl cameraFrom;
	private kCameraControl cameraTo;
	private CameraChangeMethod changeMethod;
	private FlyingStruct flyingStruct;
	private FadingStruct fadingStruct;
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: on start
	/////////////////////////////////////////////////////////////////////////////
	
	public virtual void Start()
	{
		// Stores the original intensity, which is both the fade target and the value restored at
		// the end.
		if( cameraLight )
		{
			tempCameraLight = GameObject.Instantiate( cameraLight ) as Light;
			tempCameraLight.transform.parent = cameraLight.transform.parent;
			tempCameraLight.intensity = 0f;
			cameraLightIntensity = cameraLight.intensity;
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: camera is camera in array?
	/////////////////////////////////////////////////////////////////////////////
	
	public virtual bool IsCameraInArray( Camera camera, Camera[] array )
	{
		// Matches by equality and returns on the first equal element.
		int i = 0;
		for( i=0; i<array.Length; i++ )
		{
			if( camera == array[i] )
			{
				return true;
			}
		}
		return false;
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: on before camera change
	/////////////////////////////////////////////////////////////////////////////

	public virtual void OnBeforeCameraChange( object[] _params )
	{
		// Expects the parameters in a fixed order: source camera, target camera, change method,
		// flying data, fading data.
		cameraFrom = _params[0] as kCameraControl;
		cameraTo = _params[1] as kCameraControl;
		changeMethod = (CameraChangeMethod)_params[2];
		flyingStruct = _params[3] as FlyingStruct;
		fadingStruct = _params[4] as FadingStruct;
		
		// When both cameras are listed, or the list is empty, the handover is left to Update;
		// otherwise the light moves at once to whichever side is listed.
		if( ( IsCameraInArray( cameraFrom.GetComponent<Camera>(), cameras ) && IsCameraInArray( cameraTo.GetComponent<Camera>(), cameras ) ) || cameras.Length == 0 )
		{
			cameraInTransition = true;
			return;
		}
		else
		{
			if( IsCameraInArray( cameraFrom.GetComponent<Camera>(), cameras ) )
			{
				SetLightParent( cameraFrom, cameraLight );
			}
			if( IsCameraInArray( cameraTo.GetComponent<Camera>(), cameras ) )
			{
				SetLightParent( cameraTo, cameraLight );
			}
		}
	}
	
	/// <summary>
	/// When the transition was a flight without fading, the light moves to the target on
	/// completion; otherwise it moves only if the target camera is listed.
	/// </summary>
	public virtual void OnCameraChanged( object[] _params )
	{
		if( cameraInTransition && currentTransition != null && currentTransition.flyingStruct != null && currentTransition.fadingStruct == null )
		{
			SetLightParent( cameraTo, cameraLight );
		}
		else if( IsCameraInArray( cameraTo.GetComponent<Camera>(), cameras ) )
		{
			SetLightParent( cameraTo, cameraLight );
		}
		cameraInTransition = false;
	}

	/////////////////////////////////////////////////////////////////////////////
	// NOTE: update
	/////////////////////////////////////////////////////////////////////////////
	
	public virtual void Update()
	{
		// Fetched every frame so that the progress and kind of the transition stay current.
		currentTransition = k.cameraManager.GetCurrentTransition();
		if( cameraInTransition )
		{
			if( currentTransition != null )
			{
				if( currentTransition.fadingStruct != null )
				{
					// Solid colour and texture fades move the light once smoothTime reaches 0.5.
					if( currentTransition.fadingStruct.method == FadingMethod.SolidColor ||
					    currentTransition.fadingStruct.method == FadingMethod.Texture )
					{
						if( currentTransition.smoothTime >= 0.5f )
						{
							SetLightParent( cameraTo, cameraLight );
							cameraInTransition = false;
							return;
						}
					}
					else if( currentTransition.fadingStruct.method == FadingMethod.CameraView )
					{
						if( tempCameraLight != null )
						{
							// Cross-fade: with an intensity of 2 and a smoothTime of 0.25, the
							// clone on the old camera is at 1.5 and the real light on the new one
							// at 0.5.
							tempCameraLight.intensity = Mathf.Lerp( cameraLightIntensity, 0f, currentTransition.smoothTime );
							SetLightParent( cameraFrom, tempCameraLight );
						}
						if( cameraLight != null )
						{
							cameraLight.intensity = Mathf.Lerp( 0f, cameraLightIntensity, currentTransition.smoothTime );
							SetLightParent( cameraTo, cameraLight );
							return;
						}
					}
				}
				else if( currentTransition.flyingStruct != null )
				{
					// Flights hand over the light at 0.99.
					if( currentTransition.smoothTime >= 0.99f )
					{
						SetLightParent( cameraTo, cameraLight );
						cameraInTransition = false;
						return;
					}
				}
			}
			else
			{
				// When no transition is running, the light is moved and both intensities are
				// reset.
				SetLightParent( cameraTo, cameraLight );
				if( tempCameraLight != null )
				{
					tempCameraLight.intensity = 0f;
				}
				if( cameraLight != null )
				{
					cameraLight.intensity = cameraLightIntensity;
				}
				cameraInTransition = false;
			}
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// NOTE: set light parent
	/////////////////////////////////////////////////////////////////////////////
	
	private void SetLightParent( kCameraControl camera, Light light )
	{
		// A null camera leaves the light where it is.
		if( camera )
		{
			SetLightParent( camera.transform, light );
		}
	}
	
	private void SetLightParent( Transform parent, Light light )
	{
		// Parents the light to the camera with zero local offset and rotation, so it sits on the
		// camera and faces the same way; a transform named "Loader Camera" is skipped.
		if( light && parent && !kUtils.StringsEqual( parent.name, "Loader Camera" ) )
		{
			light.transform.parent = parent;
			light.transform.localPosition = Vector3.zero;
			light.transform.localRotation = Quaternion.identity;
		}
	}
}
