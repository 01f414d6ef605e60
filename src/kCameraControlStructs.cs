/*
 * Plain data records for camera control: snapshots of a transform, fog and camera values that
 * kCameraControl stores and restores, plus stereo settings, flight thresholds and saved portrait
 * and landscape views. Copy constructors copy field by field and build new nested transform and
 * fog records, so a copy shares none of them with its source. CameraViewStruct.Apply writes a
 * saved view onto its camera and makes it the camera's new baseline.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Base Classes/CameraControl")]
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(GUILayer))]
public class CameraViewStruct
{
	public kCameraControl	cameraControl;
	public CameraViewStructType type;

	public float			fieldOfView;
	public float			zoomFieldOfViewMinimum;
	public float			zoomFieldOfViewMaximum;
	public float			aspectRatio;
	public float			fixAspectRatio;
	public float			aspectRatioScale;

	public TransformOriginalsStruct cameraTransform = new TransformOriginalsStruct();
	
	public CameraViewStruct()
	{
	}
	
	/// <summary>
	/// The camera control reference is shared with the source; the transform record is copied.
	/// </summary>
	public CameraViewStruct(CameraViewStruct cameraViewStruct)
	{
		cameraControl = cameraViewStruct.cameraControl;
		type = cameraViewStruct.type;
		fieldOfView = cameraViewStruct.fieldOfView;
		cameraTransform = new TransformOriginalsStruct(cameraViewStruct.cameraTransform);
		zoomFieldOfViewMinimum = cameraViewStruct.zoomFieldOfViewMinimum;
		zoomFieldOfViewMaximum = cameraViewStruct.zoomFieldOfViewMaximum;
		aspectRatio = cameraViewStruct.aspectRatio;
		fixAspectRatio = cameraViewStruct.fixAspectRatio;
		aspectRatioScale = cameraViewStruct.aspectRatioScale;
	}
	
	/// <summary>
	/// Writes only the field of view and position, plus the zoom limits when an orbit component is
	/// present. Both snapshots are refreshed before ResetCamera restores from originals, so the
	/// view survives later resets; resetting first would bring the old view back.
	/// </summary>
	public virtual void Apply()
	{
		cameraControl.GetCameraComponent().fieldOfView = fieldOfView;
		
		cameraControl.transform.position = cameraTransform.position;
		kCameraOrbit cameraOrbit = cameraControl.gameObject.GetComponent<kCameraOrbit>();
		
		if (cameraOrbit != null)
		{
			cameraOrbit.zoomFieldOfViewMinimum = zoomFieldOfViewMinimum;
			cameraOrbit.zoomFieldOfViewMaximum = zoomFieldOfViewMaximum;
		}
		
		cameraControl.UpdateCameraOriginals();
		cameraControl.UpdateCameraPermanentOriginals();
		cameraControl.ResetCamera();
	}
}

[System.Serializable]
public class AnaglyphStruct
{
	/// <summary>
	/// eyeDistance and focalPointDistance are saved and restored with the camera snapshots.
	/// </summary>
	public Transform 	focalPointTransform;
	public float 		minimumInteraxialScale = 0.0f;
	public float 		eyeDistance = 0.035f;
	public float 		focalPointDistance = 6.5f;
}

[System.Serializable]
public class FogStruct
{
	public	bool		overrideRenderSettings = false;
	public	bool		fog = false;
	public	float		linearFogStart = 0;
	public	Color		fogColor = new Color(0.5f, 0.5f, 0.5f);
	public	FogMode		fogMode = FogMode.ExponentialSquared;
	public	float		fogDensity = 0.01f;
	public	float		linearFogEnd = 300;
	
	public FogStruct()
	{
	}
	
	public FogStruct(FogStruct _fogStruct)
	{	
		overrideRenderSettings	= _fogStruct.overrideRenderSettings;
		fog 				  	= _fogStruct.fog;
		fogColor 				= _fogStruct.fogColor;
		fogMode 				= _fogStruct.fogMode;
		fogDensity 			  	= _fogStruct.fogDensity;
		linearFogStart 		  	= _fogStruct.linearFogStart;
		linearFogEnd 		  	= _fogStruct.linearFogEnd;
	}
	
	/// <summary>
	/// True only when every field matches, with floats compared exactly; false for null.
	/// kCameraControl.Update relies on this to detect fog edits.
	/// </summary>
	public virtual bool CompareTo(FogStruct _struct)
	{
		return
			_struct != null &&
				overrideRenderSettings	== _struct.overrideRenderSettings   &&
				fog 				  	== _struct.fog				   		&&
				fogColor 				== _struct.fogColor			   		&&
				fogMode 				== _struct.fogMode			   		&&
				fogDensity 			  	== _struct.fogDensity		   		&&
				linearFogStart 		  	== _struct.linearFogStart	   		&&
				linearFogEnd 		  	== _struct.linearFogEnd;
	}
	
	/// <summary>
	/// Copies every field into an existing struct, so the receiving object stays the same one.
	/// </summary>
	public virtual void CopyTo(FogStruct _struct)
	{
		if (_struct == null)
		{
			_struct = new FogStruct();
		}
		
		_struct.overrideRenderSettings	= overrideRenderSettings;
		_struct.fog 				  	= fog;				   		
		_struct.fogColor 				= fogColor;			   		
		_struct.fogMode 				= fogMode;			   		
		_struct.fogDensity 			  	= fogDensity;		   		
		_struct.linearFogStart 		  	= linearFogStart;	   		
		_struct.linearFogEnd 		  	= linearFogEnd;
	}
	
	/// <summary>
	/// Writes the global fog only when local fog is off; with local fog on, kCameraControl swaps
	/// fog in around each render instead.
	/// </summary>
	public virtual void SetRenderSettings()
	{
		if (!kGlobals.useLocalFogSettings)
		{
			RenderSettings.fog 					= fog;				
			RenderSettings.fogColor 			= fogColor;			
			RenderSettings.fogMode 				= fogMode;			
			RenderSettings.fogDensity 			= fogDensity;		
			RenderSettings.fogStartDistance 	= linearFogStart;	
			RenderSettings.fogEndDistance 		= linearFogEnd;		
		}	
	}
}

[System.Serializable]
public class FlyingThresholdStruct
{
	public float 	angle = 0.05f;	
	public float 	distance = 0.001f;
}

[System.Serializable]
public class TransformOriginalsStruct
{
	public Vector3		position = Vector3.zero;
	public Vector3		localPosition = Vector3.zero;
	public Quaternion	rotation = Quaternion.identity;
	public Quaternion	localRotation = Quaternion.identity;
	public Vector3		eulerAngles = Vector3.zero;
	public Vector3		localEulerAngles = Vector3.zero;
	/// <summary>
	/// Scale defaults to zero, so applying a record that was never filled, or was reset, gives a
	/// zero scale.
	/// </summary>
	public Vector3		localScale = Vector3.zero;
	
	public TransformOriginalsStruct()
	{
	}
	
	public TransformOriginalsStruct(TransformOriginalsStruct transformOriginalsStruct)
	{
		position 			= transformOriginalsStruct.position;
		localPosition 		= transformOriginalsStruct.localPosition;
		rotation 			= transformOriginalsStruct.rotation;
		localRotation 		= transformOriginalsStruct.localRotation;
		eulerAngles 		= transformOriginalsStruct.eulerAngles;
		localEulerAngles 	= transformOriginalsStruct.localEulerAngles;
		localScale 			= transformOriginalsStruct.localScale;
	}
	
	public virtual void ResetData()
	{
		position 			= Vector3.zero;
		localPosition 		= Vector3.zero;
		rotation 			= Quaternion.identity;
		localRotation 		= Quaternion.identity;
		eulerAngles 		= Vector3.zero;
		localEulerAngles 	= Vector3.zero;
		localScale 			= Vector3.zero;
	}
	
	/// <summary>
	/// Captures world and local values together; Apply writes all of them back.
	/// </summary>
	public virtual void SetData(Transform t)
	{
		position 			= t.position;
		localPosition 		= t.localPosition;
		rotation 			= t.rotation;
		localRotation 		= t.localRotation;
		eulerAngles 		= t.eulerAngles;
		localEulerAngles 	= t.localEulerAngles;
		localScale 			= t.localScale;
	}
	
	/// <summary>
	/// Each write overrides the one before it, so the world position and world eulerAngles decide
	/// the result. RestoreCameraOriginals uses the opposite order, where the local values win.
	/// </summary>
	public virtual void Apply(Transform t)
	{
		t.localPosition 	= localPosition;
		t.position 			= position;
		t.localRotation 	= localRotation;
		t.rotation 			= rotation;
		t.localEulerAngles	= localEulerAngles;
		t.eulerAngles 		= eulerAngles;
		t.localScale 		= localScale;
	}
}

[System.Serializable]
public class CameraOriginalsStruct
{
	/// <summary>
	/// The Set methods fill these records, and the Reset methods zero them, scale included.
	/// </summary>
	public 	TransformOriginalsStruct cameraTransform = new TransformOriginalsStruct();
	public 	TransformOriginalsStruct targetTransform = new TransformOriginalsStruct();
	public 	FogStruct		fogSettings = new FogStruct();
	
	public	float 			fieldOfView;
	public	float 			orthographicSize;
	public	int				cullingMask;
	public	float 			shadowDistance;
	public	float			eyeDistance;
	public	float			focalPointDistance;
	public	float			nearClipPlane;
	public	float			farClipPlane;
	/// <summary>
	/// Matrix4x4 is a value type, so the copy constructor's assignment copies it.
	/// </summary>
	public	Matrix4x4		projectionMatrix;
	
	public CameraOriginalsStruct()
	{
	}
	
	public CameraOriginalsStruct(CameraOriginalsStruct _originals)
	{
		cameraTransform 	= new TransformOriginalsStruct(_originals.cameraTransform);
		targetTransform	 	= new TransformOriginalsStruct(_originals.targetTransform);
		fieldOfView 		= _originals.fieldOfView;
		orthographicSize 	= _originals.orthographicSize;
		cullingMask 		= _originals.cullingMask;
		shadowDistance 		= _originals.shadowDistance;
		eyeDistance 		= _originals.eyeDistance;
		focalPointDistance 	= _originals.focalPointDistance;
		nearClipPlane		= _originals.nearClipPlane;
		farClipPlane		= _originals.farClipPlane;
		fogSettings			= new FogStruct(_originals.fogSettings);
		projectionMatrix	= _originals.projectionMatrix;
	}
	
	public virtual void ResetCameraTransform()
	{
		cameraTransform.ResetData();
	}
	
	public virtual void SetCameraTransform(Transform t)
	{
		cameraTransform.SetData(t);
	}
	
	public virtual void ResetTargetTransform()
	{
		targetTransform.ResetData();
	}
	
	public virtual void SetTargetTransform(Transform t)
	{
		targetTransform.SetData(t);
	}
}
