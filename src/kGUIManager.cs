using System;
using UnityEngine;

/// <summary>
/// This manager class operates Lite GUI (new GUI) related stuff
/// <summary>

[AddComponentMenu("Teltatix Assets NG/Service/GUI/GUIManager")]
[Serializable]
public class kGUIManager : kAsset
{
	public float scale = 1;
	/// <summary>
	/// Lets Update detect a direct change to the public scale field, for example from the
	/// Inspector, and broadcast it once.
	/// </summary>
	private float lastScale = 1;

	public virtual void Awake()
	{
		lastScale = scale;
	}

	public virtual void Update()
	{
		if (lastScale != scale)
		{
			SetScale(scale);
		}
	}

	public override void Initialize()
	{
		base.Initialize();
		EndInitialization();
	}



	/// <summary>	/// Returns a boolean indicating whether mouse is over a GUI object 	/// </summary>
	public virtual bool IsMouseOverAnyGUI()
	{
		if (k.controlBar.IsMouseOverBar()) { return true; }
		if (k.popupMenu.IsMouseOverMenu()) { return true; }
		if (k.submenu.IsMouseOverMenu()) { return true; }
		if (k.watermark.IsMouseOverWatermark()) { return true; }
		if (k.toolBar.IsMouseOverBar()) { return true; }
		if (k.textHint.IsMouseOverTextHint()) { return true; }
		return false;
	}

	/// <summary>	/// Returns a boolean indicating whether touch is over a GUI object 	/// </summary>
	public virtual bool IsTouchOverAnyGUI()
	{
		if (k.controlBar.IsTouchOverBar()) { return true; }
		if (k.popupMenu.IsTouchOverMenu()) { return true; }
		if (k.submenu.IsTouchOverMenu()) { return true; }
		if (k.watermark.IsTouchOverWatermark()) { return true; }
		if (k.toolBar.IsTouchOverBar()) { return true; }
		if (k.textHint.IsTouchOverTextHint()) { return true; }
		return false;
	}

	/// <summary>	/// Sets all GUI objects scale property to "scale" value	/// </summary>
	public virtual void SetScale(float _scale)
	{
		// Zero or negative scales are clamped to 0.01 so GUI sizes never vanish or flip.
		if (_scale <= 0) { _scale = 0.01f; }
		scale = _scale;
		lastScale = _scale;
		kService.events.DoGUIScale(_scale);
	}

	public virtual void OnSkinChanged(object[] _params)
	{
		// Each service is refreshed only once it is initialized. The submenu rects are refreshed
		// under the popup menu's check.
		if (initialized)
		{
			if (kService.controlButtons.initialized)
			{
				kService.controlButtons.UpdateIcons();
			}

			if (kService.controlIcons.initialized)
			{
				kService.controlIcons.UpdateIcons();
			}

			if (kService.toolButtons.initialized)
			{
				kService.toolButtons.UpdateIcons();
			}

			if (kService.popupMenu.initialized)
			{
				kService.popupMenu.UpdateIcons();
				kService.popupMenu.UpdateRects();
				kService.submenu.UpdateRects();
			}

			if (kService.settingsPage.initialized)
			{
				kService.settingsPage.UpdateIcons();
			}

			if (kService.helpPage.initialized)
			{
				kService.helpPage.UpdateImages();
			}

			if (kService.textGameWindow.initialized)
			{
				kService.textGameWindow.UpdateHeight();
			}
		}
	}


}
