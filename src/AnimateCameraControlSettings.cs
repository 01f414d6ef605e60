/*
 * Pushes animatable fields into a kCameraControl and the Camera each frame, in play mode or when
 * editMode is set. Each value is compared with a cached last value and written only when it
 * changes, unless updateFogSettings or updateCullingMaskValue forces a rewrite. Several float
 * fields act as array indices, rounded or floored, so an animation curve can step through
 * background textures, clear flags, layer masks and fog presets. DoUpdate runs the same logic on
 * demand.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable()]
public class AnimateCameraControlSettings : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;
	

	/// <summary>
	/// Lets Awake, DoUpdate and Update act outside play mode; without it they do nothing in the
	/// editor despite ExecuteInEditMode.
	/// </summary>
	public bool editMode = false;

	public kCameraControl cameraControl;
	
	public float eyeDistance = 0;
	public float focalPointDistance = 0;
	
	public bool fog = false;
	public Color fogColor = Color.white;
	public float fogDensity = 0.01f;
	public float linearFogStart = 0;
	public float linearFogEnd = 300;

	/// <summary>
	/// Animated index into backgroundTextureStates, rounded before use, so 1.6 selects entry 2.
	/// </summary>
	public float backgroundTexture = 0;
	public AnimateCameraControlSettingsBackgroundTextureState[] backgroundTextureStates = new AnimateCameraControlSettingsBackgroundTextureState[0];

	public float clearFlags = 0;
	public AnimateCameraControlSettingsClearFlagsState[] clearFlagsStates = new AnimateCameraControlSettingsClearFlagsState[0];

	public bool updateCullingMaskValue = false;
	/// <summary>
	/// Raw culling mask stored as a float so it can be animated; it is floored before it is
	/// assigned.
	/// </summary>
	public float cullingMaskValue = 0;
	public LayerMask[] layerMasks = new LayerMask[0];
	public float layerMaskIndex = -1;
	
	
	public bool updateFogSettings = false;
	public AnimateCameraControlSettingsFogSettingState[] fogSettings = new AnimateCameraControlSettingsFogSettingState[0];
	public float fogSettingIndex = -1;
	
	/// <summary>
	/// Cache of the values last pushed; eyeDistance and focalPointDistance start equal to it, so
	/// they are not written until they change, while fogDensity (0.01 against 0) is pushed on the
	/// first Update.
	/// </summary>
	private float lastEyeDistance = 0;
	private float lastFocalPointDistance = 0;
	
	private bool lastFog = false;
	private Color lastFogColor = Color.white;
	private float lastFogDensity = 0;
	private float lastLinearFogStart = 0;
	private float lastLinearFogEnd = 0;
	private float lastBackgroundTexture = 0;
	private float lastClearFlags = 0;
	private float lastCullingMaskValue = 0;
	private float lastLayerMaskIndex = 0;

	private float lastFogSettingIndex = 0;

    // Use this for initialization
    public virtual void Awake()
    {
		// If cameraControl is null, it is looked up on this GameObject, but only when the
		// component is active in play mode or editMode.
		if((Application.isPlaying || editMode) == true)
		{
			if(cameraControl == false)
			{
				cameraControl = gameObject.GetComponent<kCameraControl>();
			}
		}
    }
	
	public virtual void DoUpdate()
	{
		if((Application.isPlaying || editMode) == true)
		{
			Update();
		}
	}
	
    // Update is called once per frame
	public virtual void Update()
	{
		if((Application.isPlaying || editMode) == true)
		{
			if(cameraControl != false)
			{
				//var
				if(eyeDistance != lastEyeDistance)
				{
					cameraControl.anaglyphSettings.eyeDistance = eyeDistance;
					lastEyeDistance = eyeDistance;
				}
				if(focalPointDistance != lastFocalPointDistance)
				{
					cameraControl.anaglyphSettings.focalPointDistance = focalPointDistance;
					lastFocalPointDistance = focalPointDistance;
				}
			
				//custom
				if(fog != lastFog || updateFogSettings == true)
				{
					// Reached when fog changed or updateFogSettings is set; while that flag stays
					// true all five fog values are rewritten every frame.
					cameraControl.fogSettings.fog = fog;
					lastFog = fog;
				}
				if(fogColor != lastFogColor || updateFogSettings == true)
				{
					cameraControl.fogSettings.fogColor = fogColor;
					lastFogColor = fogColor;
				}
				if(fogDensity != lastFogDensity || updateFogSettings == true)
				{
					cameraControl.fogSettings.fogDensity = fogDensity;
					lastFogDensity = fogDensity;
				}
				if(linearFogStart != lastLinearFogStart || updateFogSettings == true)
				{
					cameraControl.fogSettings.linearFogStart = linearFogStart;
					lastLinearFogStart = linearFogStart;
				}
				if(linearFogEnd != lastLinearFogEnd || updateFogSettings == true)
				{
					cameraControl.fogSettings.linearFogEnd = linearFogEnd;
					lastLinearFogEnd = linearFogEnd;
				}

				
				// The raw mask is written first; if layerMaskIndex also changed this frame, its
				// entry overwrites it below, so the index wins.
				if(cullingMaskValue != lastCullingMaskValue || updateCullingMaskValue == true)
				{
					if(GetComponent<Camera>() != false)
					{
						GetComponent<Camera>().cullingMask = Mathf.FloorToInt(cullingMaskValue);
					}
					lastCullingMaskValue = cullingMaskValue;
				}
				if(layerMaskIndex != lastLayerMaskIndex || updateCullingMaskValue == true)
				{
					// Uses the floored index only inside layerMasks, e.g. 1.9 selects entry 1,
					// while -1 leaves the mask alone; the index is cached either way.
					if(GetComponent<Camera>() != false && Mathf.Floor(layerMaskIndex) >= 0 && Mathf.FloorToInt(layerMaskIndex) < layerMasks.Length)
					{
						GetComponent<Camera>().cullingMask = layerMasks[Mathf.FloorToInt(layerMaskIndex)].value;
					}
					lastLayerMaskIndex = layerMaskIndex;
				}
				
				if(fogSettingIndex != lastFogSettingIndex || updateFogSettings == true)
				{
					// A Camera is required on this GameObject here. The selected preset is copied
					// into the fog fields, which reach cameraControl.fogSettings through the
					// blocks above on the next Update, because those blocks already ran this
					// frame.
					if(GetComponent<Camera>() != false && Mathf.Floor(fogSettingIndex) >= 0 && Mathf.FloorToInt(fogSettingIndex) >= 0 && Mathf.FloorToInt(fogSettingIndex) < fogSettings.Length)
					{
						UseFogSettings(fogSettings[Mathf.FloorToInt(fogSettingIndex)]);
					}
					lastFogSettingIndex = fogSettingIndex;
				}
				
				UpdateBackgroundTexture();
				UpdateClearFlags();
				
			}
		}
	}
	
	/// <summary>
	/// Copies a preset into the animatable fog fields, then asks cameraControl to apply fog if it
	/// or its Camera is enabled.
	/// </summary>
	public virtual void UseFogSettings(AnimateCameraControlSettingsFogSettingState fogSetting)
	{
		fog = fogSetting.fog;
		fogColor = fogSetting.fogColor;
		fogDensity = fogSetting.fogDensity;
		linearFogStart = fogSetting.linearFogStart;
		linearFogEnd = fogSetting.linearFogEnd;
		
		if(cameraControl != null)
		{
			if(cameraControl.enabled == true || cameraControl.GetComponent<Camera>().enabled == true)
			{
				cameraControl.UseFogSettings();
			}
		}
	}
	
	/// <summary>
	/// Rounds, so 0.4 gives 0 and 0.6 gives 1; since the rounded value is cached, changes inside
	/// one step do nothing, and an index past the array is cached without effect.
	/// </summary>
	public virtual void UpdateBackgroundTexture()
	{
		var roundedValue = Mathf.Round(backgroundTexture);
		if(roundedValue != lastBackgroundTexture)
		{
			if(cameraControl != false && roundedValue < backgroundTextureStates.Length)
			{
				cameraControl.backgroundTexture = backgroundTextureStates[Mathf.FloorToInt(roundedValue)].backgroundTexture;
			}
			lastBackgroundTexture = roundedValue;
		}
	}
	
	/// <summary>
	/// Same rounding and caching as the background texture, writing to the Camera on
	/// cameraControl's GameObject.
	/// </summary>
	public virtual void UpdateClearFlags()
	{
		var roundedValue = Mathf.Round(clearFlags);
		if(roundedValue != lastClearFlags)
		{
			if(cameraControl != false && roundedValue < clearFlagsStates.Length)
			{
				cameraControl.GetComponent<Camera>().clearFlags = clearFlagsStates[Mathf.FloorToInt(roundedValue)].clearFlags;
			}
			lastClearFlags = roundedValue;
		}
	}
	
	//return the entered camera mask value index
	public virtual int GetLayerMaskIndex(int _cullingMaskValue)
	{
		// Linear search for an equal mask value; an unknown value is appended and its new index
		// returned, e.g. with two masks it becomes index 2.
		int i = 0;
		for(i = 0; i < layerMasks.Length; i++)
		{
			if(layerMasks[i].value == _cullingMaskValue)
			{
				return i;
			}
		}
		
		//if not found add it
		layerMasks = layerMasks.Concat<LayerMask>(new LayerMask[]{_cullingMaskValue}).ToArray();
		return (layerMasks.Length - 1);
	}

}
