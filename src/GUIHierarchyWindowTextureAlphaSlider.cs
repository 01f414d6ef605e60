/*
 * Drives a texture alpha slider inside a GUI hierarchy window that is tied to a player. The slider
 * value is mapped in reverse onto the player's time, and after each time change the alpha is
 * reapplied through the TextureAlphaSlider found on the player's object. Initialization runs once,
 * fixes the timeline length at 4, and rewinds the player when the hierarchy is set up or the
 * window is shown. Most of the other overrides just defer to the base window.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWindowTextureAlphaSlider : GUIHierarchyWindowPlayer
{
	/// <summary>
	/// One-shot request: when set (for example from the Inspector), the next Update rewinds the
	/// player and clears the flag.
	/// </summary>
	public bool rewind;
	public TextureAlphaSlider textureAlphaSlider;

	public override void Awake ()
	{
		base.Awake();
	}
	
	public override void Start ()
	{
		base.Start();
	}
	
	public override void Update ()
	{
		base.Update();		
		if(rewind == true)
		{
			rewind = false;
			player.Rewind();
		}
		
		if(player != null)
		{
			// The component is looked up lazily and only while still unset, so after the first
			// successful lookup it is cached and later frames skip GetComponent.
			if(textureAlphaSlider == null)
			{
				textureAlphaSlider = player.gameObject.GetComponent<TextureAlphaSlider>();
			}
		}
	}

	public override void UpdateSettings(float transformedValue)
	{
		if(slider != null)
		{
			if(slider.slider != null)
			{
				if(!float.IsNaN(transformedValue))
				{
					slider.sliderValue = transformedValue;
					// The mapping is reversed: with length 4 and startTime 0, a slider value of
					// 0.25 gives time (1-0.25)*4+0 = 3, and a value of 1 gives time 0.
					player.SetTime(((1f-transformedValue) * length) + startTime);
					if(textureAlphaSlider != null)
					{
						textureAlphaSlider.SetAlpha();
					}
				}
			}
		}
	}
	
	public override void Show ()
	{
		base.Show();
		player.Rewind();
	}
	
	public override void SetTime(float _time)
	{
		// Mirrors the reversed slider mapping: with length 4, an incoming time of 1 is stored as
		// 3.
		time = length-_time;
	}
	
	#region Initialization

	public override bool InitializationRequirementsMet()
	{
		// Initialization is possible only while initialized is false, so it happens once per
		// instance.
		return !initialized;
	}
	public override bool ReadyToInitialize()
	{	
		return (InitializationAllowed() && InitializationRequirementsMet());
	}
	public override void Initialize()
	{
		player.showButton = true;
		player.showLabel = false;

		// These values are set before base.Initialize runs, giving a timeline from 0 to 4.
		length = 4f;
		endTime = length;
		
		base.Initialize();
	}
	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
	}
	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy();
		player.Rewind();
	}
	
	#endregion
	
	#region Sprites
	
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	#endregion
	
	#region Transform Calculation	
	
	public override void SetManager (GUIHierarchyManager _manager)
	{		
		manager = _manager;
		SetManager();
	}

	public override void SetManager ()
	{		
		base.SetManager();
	}
	
	#endregion
	
	#region Auto Layout

	public override void SetupAutoLayout()
	{	
		base.SetupAutoLayout();
	}
	
	public override void UpdateAutoLayout()
	{	
		base.UpdateAutoLayout();
	}
	
	public override void LateUpdateAutoLayout()
	{	
		base.LateUpdateAutoLayout();
	}
	
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}
	
	public override void UpdateLayoutOrientation()
	{	
		base.UpdateLayoutOrientation();
	}
	
	#endregion
	
	#region Content Changes
	
	public override void StartContentChange()
	{	
		base.StartContentChange();
	}
	
	public override void DoContentChange()
	{	
		base.DoContentChange();
	}
	
	public override void EndContentChange()
	{	
		base.EndContentChange();
	}
	#endregion
}
