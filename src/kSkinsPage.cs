/*
 * Serializable data holders for skin handling. One records a skin change to apply later, with a
 * hasBeenSet flag. Another pairs a language with the name of an icon texture to load later.
 * SkinStruct holds a skin's asset bundle, its left-to-right and right-to-left GUI skins, its fonts
 * and its settings data.
 */
using UnityEngine;
using System;
using LitJson;
using Debug = RenderSharp.Debug;

[Serializable]
public class PendingSkinChangeStruct
{
	public SkinStruct skinStruct = null;
	public bool hasBeenSet = false;

	public PendingSkinChangeStruct(SkinStruct _skinStruct)
	{
		skinStruct = _skinStruct;
	}
}

[Serializable]
public class PendingIconLoadStruct
{
	public LanguageStruct langStruct = null;
	public string iconTextureName = "";

	public PendingIconLoadStruct(LanguageStruct _langStruct, string _iconTextureName)
	{
		langStruct = _langStruct;
		iconTextureName = _iconTextureName;
	}
}

[Serializable]
public class SkinStruct
{
	public int order = 0;
	public string id = "";
	public string prefix = "";
	public string text = "";
	public AssetBundle assetBundle = null;
	public GUISkin skinLTR = null;
	public GUISkin skinRTL = null;
	public Font fontRegular = null;
	public Font fontBold = null;
	public JsonData settings = null;
	public bool hasLoaded = false;
	public bool isDevelopment = false;

	public virtual void Reset()
	{
		skinLTR = null;
		skinRTL = null;
		fontRegular = null;
		fontBold = null;
		if (assetBundle)
		{
			// Unload(false) releases the bundle but keeps assets already loaded from it alive.
			assetBundle.Unload(false);
		}
		assetBundle = null;
		id = "";
		// Only the loaded resources and id are cleared; order, prefix, text and settings keep
		// their values.
		hasLoaded = false;
		isDevelopment = false;
	}
}
