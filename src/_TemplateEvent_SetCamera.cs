/*
 * An event that configures cameras when run. Each non-null camera in the cameras list gets the
 * settings; if the list is empty, the camera of k.cameraManager.GetCurrentCamera() gets them
 * instead. SetCameraControl applies whichever settings are flagged, some on the Camera itself and
 * some on its kCameraControl component. The per-mode Set* methods that follow it only fetch a
 * component. A layer mask change goes through k.cameraManager when the kCameraControl is present
 * and enabled, and is written straight to cullingMask otherwise. In edit mode, Update copies a
 * chosen camera's culling mask into the settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Xml.Serialization;

[Serializable]
public class TemplateEventSetCameraCameraControl
{
	public bool setLayerMask = false;
	/// <summary>
	/// Forwarded to the k.cameraManager layer-mask calls only. It has no effect when the mask is
	/// written straight to the camera.
	/// </summary>
	public bool createLayerMaskFade = false;
	public TemplateEventSetCameraCameraControlLayerMaskMode layerMaskMode = TemplateEventSetCameraCameraControlLayerMaskMode.Set;
	/// <summary>
	/// An edit-time helper: Update copies this camera's cullingMask into layerMask and then clears
	/// this field.
	/// </summary>
	public Camera useCameraLayerMask;
	public LayerMask layerMask = new LayerMask();
	public bool setFieldOfView = false;
	public float fieldOfView;
	public bool setFreezed = false;
	public bool freezed = false;
	public bool setFog = false;
	public bool fog = false;
	public bool setClearFlags = false;
	public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
	public bool setBackgroundTexture = false;
	public Texture2D backgroundTexture = null;
}
[Serializable]
public class TemplateEventSetCameraCameraOrbit
{

}
[Serializable]
public class TemplateEventSetCameraCameraSurface
{

}
[Serializable]
public class TemplateEventSetCameraCameraFirstPerson
{

}
[Serializable]
public class TemplateEventSetCameraCameraAnimated
{

}
[Serializable]
public class TemplateEventSetCameraCameraFreeview
{

}
[Serializable]
public class TemplateEventSetCameraCameraFixed
{

}

[Serializable]
[ExecuteInEditMode]
public class TemplateEventSetCamera : TemplateEvent
{
	public Camera[] cameras = new Camera[0];
	
	public TemplateEventSetCameraCameraControl settings = new TemplateEventSetCameraCameraControl();

	public override void Awake() 
	{
        base.Awake();
        // The channels scale 100, 150 and 175 out of 255 to about 0.392, 0.588 and 0.686, with
        // alpha 0.5.
        color = new Color(100.0f / (float)byte.MaxValue, 150.0f / (float)byte.MaxValue, 175.0f / (float)byte.MaxValue, 0.5f);
    }

	public override void SetName()
	{
		base.gameObject.name = "[Set Camera] ";
		
		base.gameObject.name += " " + id;
		
		details = "";
		
		int i = 0;
		// The names of the listed cameras come first in details, each preceded by a space.
		for(i = 0; i < cameras.Length; i++)
		{
			details += " ";
			details += cameras[i].name;
		}
		
		if(settings.setFreezed)
		{
			details += "|";
			details += "  freezed <- " + (settings.freezed ? "true" : "false") + " ";
		}
		if(settings.setFog)
	    {
	    	details += "|";
	        details += "  fog <- " + (settings.fog ? "true" : "false")+ " ";
	    }
	    if(settings.setBackgroundTexture)
		{
			details += "|";
			details += "  backgroundTexture <- ";
			if(settings.backgroundTexture)
			{
				details += settings.backgroundTexture.name + " ";
			}
			else
			{
				details += "null ";
			}
		}
		if(settings.setClearFlags)
		{
			details += "|";
			details += "  clearFlags <- " + settings.clearFlags;
		}
		if(settings.setLayerMask)
		{
			string layersString = "";
			// Checks all 32 layer indices. The name of every layer whose bit is set is added. For
			// example, a mask value of 5 (bits 0 and 2) lists layers 0 and 2.
			for (i = 0; i < 32; i++)
			{
			    if (IsLayerOnLayerMask(i, settings.layerMask) != 0)
			    {
			    	layersString += LayerMask.LayerToName (i) + " ";
			    }
			}
			details += "|";
            details += "  layerMask : " + settings.layerMaskMode + " { " + layersString  + "}";
		}
		if(settings.setFieldOfView)
		{
			details += "|";
			details += "  fieldOfView : " + settings.fieldOfView;
		}
	}

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // Runs only while not playing. Clearing the reference makes the copy happen once, so later
        // edits to layerMask are kept.
        if (!Application.isPlaying)
        {
            if (settings.useCameraLayerMask)
            {
                settings.layerMask = settings.useCameraLayerMask.cullingMask;
                settings.useCameraLayerMask = null;
            }
        }
    }
	
	public virtual void SetCamera()
	{
		int i = 0;
		
		// An empty cameras list means the current camera from the camera manager is configured
		// instead.
		if(cameras.Length > 0)
		{		
			for(i = 0; i < cameras.Length; i++)
			{
				if(cameras[i])
				{
					
					SetCameraControl(cameras[i]);
					SetCameraOrbit(cameras[i]);
					SetCameraSurface(cameras[i]);
					SetCameraFirstPerson(cameras[i]);
					SetCameraAnimated(cameras[i]);
					SetCameraFreeview(cameras[i]);
					SetCameraFixed(cameras[i]);
				}
			}
		}
		else
		{
			kCameraControl cameraControl = k.cameraManager.GetCurrentCamera();
			
			SetCameraControl(cameraControl.GetComponent<Camera>());
			SetCameraOrbit(cameraControl.GetComponent<Camera>());
			SetCameraSurface(cameraControl.GetComponent<Camera>());
			SetCameraFirstPerson(cameraControl.GetComponent<Camera>());
			SetCameraAnimated(cameraControl.GetComponent<Camera>());
			SetCameraFreeview(cameraControl.GetComponent<Camera>());
			SetCameraFixed(cameraControl.GetComponent<Camera>());
		}
	}

	public virtual void SetCameraControl(Camera camera)
	{
		kCameraControl cameraControl = camera.GetComponent<kCameraControl>();

		if(settings.setFreezed)
		{
			cameraControl.freezed = settings.freezed;
		}
		if(settings.setFog)
		{
			cameraControl.fogSettings.fog = settings.fog;
        }
		if(settings.setBackgroundTexture)
		{
			// A null texture leaves the component's texture unchanged even with the flag on,
			// although SetName shows "null".
			if(settings.backgroundTexture)
			{
				cameraControl.backgroundTexture = settings.backgroundTexture;
			}
		}
		if(settings.setClearFlags)
		{
			camera.clearFlags = settings.clearFlags;
		}
		if(settings.setLayerMask)
		{
			switch(settings.layerMaskMode)
			{
				case TemplateEventSetCameraCameraControlLayerMaskMode.Set:
					
					// In Set mode the configured mask replaces the existing one, either through
					// the manager or directly.
					if(cameraControl && cameraControl.enabled)
					{
						k.cameraManager.SetCameraLayerMask(cameraControl, settings.layerMask.value, settings.createLayerMaskFade);
					}
					else
					{
						camera.cullingMask = settings.layerMask.value;
					}
				
					break;
			
				case TemplateEventSetCameraCameraControlLayerMaskMode.Add:
					
					// Add mode ORs the bits in. For example, a cullingMask of 0b0011 combined with
					// a mask of 0b0100 gives 0b0111. This computed value is used only in the
					// direct branch.
					int layerMaskValue = camera.cullingMask | settings.layerMask.value;
				
					if(cameraControl && cameraControl.enabled)
					{
						 // The coroutine is given the current culling mask and the bits to add
						 // separately, together with the fade flag.
						 StartCoroutine(k.cameraManager.AddToCameraLayerMask(cameraControl,camera.cullingMask, settings.layerMask.value, settings.createLayerMaskFade));
					}
					else
					{
						camera.cullingMask = layerMaskValue;
					}
									
					break;
			
				case TemplateEventSetCameraCameraControlLayerMaskMode.Subtract:
					
					// Subtract mode clears the configured bits. For example, 0b0111 & ~0b0100
					// gives 0b0011.
					int _layerMaskValue = camera.cullingMask & ~settings.layerMask.value;
				
					if(cameraControl && cameraControl.enabled)
					{
						 StartCoroutine(k.cameraManager.SubtractFromCameraLayerMask(cameraControl,camera.cullingMask, settings.layerMask.value, settings.createLayerMaskFade));
					}
					else
					{
						camera.cullingMask = _layerMaskValue;
					}
									
					break;
			}
			
			
			
			// Texts are reactivated after any layer-mask change, but only when kGlobals.texts is
			// true.
			if(kGlobals.texts)
			{
				ActivateTexts();
			}
		}
		if(settings.setFieldOfView)
		{
			camera.fieldOfView = settings.fieldOfView;
		}
	}
	
	/// <summary>
	/// Calls the four k.textManager activation methods in a fixed order: 2D texts, lines, 3D texts,
	/// then objects.
	/// </summary>
	public virtual void ActivateTexts()
	{
		k.textManager.ActivateText2Ds();
		k.textManager.ActivateLines();
		k.textManager.ActivateText3Ds();
		k.textManager.ActivateObjects();		
	}
	
	/// <summary>
	/// This and the methods below only look up a component and change nothing. They are virtual, so
	/// a subclass can override them.
	/// </summary>
	public virtual void SetCameraOrbit(Camera camera)
	{
		kCameraOrbit cameraOrbit = camera.GetComponent<kCameraOrbit>();
	}
	
	public virtual void SetCameraSurface(Camera camera)
	{
		kCameraSurface cameraSurface = camera.GetComponent<kCameraSurface>();
	}
	
	public virtual void SetCameraFirstPerson(Camera camera)
	{
		kCameraFirstPerson cameraFirstPerson = camera.GetComponent<kCameraFirstPerson>();
	}
	
	public virtual void SetCameraAnimated(Camera camera)
	{
		kCameraAnimated cameraAnimated = camera.GetComponent<kCameraAnimated>();
	}
	
	public virtual void SetCameraFreeview(Camera camera)
	{
		kCameraFreeview cameraFreeview = camera.GetComponent<kCameraFreeview>();
	}
	
	public virtual void SetCameraFixed(Camera camera)
	{
		kCameraFixed cameraFixed = camera.GetComponent<kCameraFixed>();
	}
	
	public override void StartEventSpecific(object[] _params)
	{
		RegisterEventStart();
		
		SetCamera();

        RegisterEventEnd();
	}
	
	/// <summary>
	/// Returns the masked bit itself, not 0 or 1. For example, layer 3 on mask value 8 returns 8,
	/// so callers compare the result with 0.
	/// </summary>
	public virtual int IsLayerOnLayerMask(int layer, LayerMask layerMask)
	{
	    return layerMask.value & (1 << layer);
	}
}
