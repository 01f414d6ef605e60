/*
 * Copies chosen line settings onto every kLine below this object when it awakes. Each setting
 * pairs a value with an overrideProperty flag, and only flagged values are written. Because Awake
 * runs before the lines' Start, each kLine builds its renderer, symbols and materials from the
 * overwritten values.
 */
using System;
using UnityEngine;

[Serializable]
public class LineSettingColor {
	public	bool		overrideProperty;
	public	Color		color		= new Color ( 0, 0, 0 );
}

[Serializable]
public class LineSettingWidth {
	public	bool		overrideProperty;
	public	float		lineWidth		= 0.02f;
}

[Serializable]
public class LineSettingSymbol {
	public	bool			overrideProperty;
	public	LineEndSymbol	symbol;
}

[Serializable]
public class LineSettingSymbolScale {
	public	bool		overrideProperty;
	public	Vector3		symbolScale	= new Vector3 ( 1, 1, 1 );
}

[Serializable]
public class LineSettingTintColor {
	public	bool		overrideProperty;
	public	Color		tintColor		= new Color ( 0.5f, 0.5f, 0.5f, 1 );
}

[Serializable]
public class LineSettingRenderQueue {
	public	bool		overrideProperty;
	public	int			renderQueue		= 3005;
}

[Serializable]
public class LineSettingVisible {
	/// <summary>
	/// Unlike the other flags, this one defaults to true, so by default every child line's visible
	/// is forced to true.
	/// </summary>
	public	bool		overrideProperty			= true;
	public	bool		visible						= true;
}

[Serializable]
[AddComponentMenu ( "Teltatix Assets NG/Text Elements/Line/LineGlobalSettings" )]
public class kLineGlobalSettings : kAsset
{
	public	LineSettingColor					baseColor					= new LineSettingColor ();
	public	LineSettingWidth					baseLineWidth				= new LineSettingWidth ();
	public	LineSettingSymbol					baseSymbol					= new LineSettingSymbol ();
	public	LineSettingSymbolScale				baseSymbolScale				= new LineSettingSymbolScale ();
	public	LineSettingColor					peakColor					= new LineSettingColor ();
	public	LineSettingWidth					peakLineWidth				= new LineSettingWidth ();
	public	LineSettingSymbol					peakSymbol					= new LineSettingSymbol ();
	public	LineSettingSymbolScale				peakSymbolScale				= new LineSettingSymbolScale ();
	public	LineSettingTintColor				tintColor					= new LineSettingTintColor ();
	public	LineSettingRenderQueue				renderQueue					= new LineSettingRenderQueue ();

	public	LineSettingVisible					visible						= new LineSettingVisible ();
	
	public virtual void Awake ()
	{
		// The true argument includes inactive children, so lines on switched-off objects are
		// overwritten too.
		foreach ( kLine temporaryLine in GetComponentsInChildren ( typeof ( kLine ), true ) )
		{
			// A line with ignoreGlobalSettings set keeps its own values for everything except
			// visibility.
			if ( ( temporaryLine ) && ( ! temporaryLine.ignoreGlobalSettings ) )
			{
				if ( baseColor.overrideProperty ) temporaryLine.lineBase.color			= baseColor.color;
				if ( baseLineWidth.overrideProperty ) temporaryLine.lineBase.lineWidth	= baseLineWidth.lineWidth;
				if ( baseSymbol.overrideProperty ) temporaryLine.lineBase.symbol		= baseSymbol.symbol;
				if ( baseSymbolScale.overrideProperty ) temporaryLine.lineBase.symbolScale	= baseSymbolScale.symbolScale;
				if ( peakColor.overrideProperty ) temporaryLine.linePeak.color			= peakColor.color;
				if ( peakLineWidth.overrideProperty ) temporaryLine.linePeak.lineWidth	= peakLineWidth.lineWidth;
				if ( peakSymbol.overrideProperty ) temporaryLine.linePeak.symbol		= peakSymbol.symbol;
				if ( peakSymbolScale.overrideProperty ) temporaryLine.linePeak.symbolScale	= peakSymbolScale.symbolScale;
				if ( tintColor.overrideProperty ) temporaryLine.tintColor				= tintColor.tintColor;
				// kLine.Start later copies this into lastRenderQueue, so its first LateUpdate sees
				// no change to apply.
				if ( renderQueue.overrideProperty ) temporaryLine.renderQueue			= renderQueue.renderQueue;
			}
			// This sits outside the ignoreGlobalSettings check, so it reaches every kLine found,
			// including those that ignore the other settings.
			if ( visible.overrideProperty ) temporaryLine.visible = visible.visible;
		}
	}
}
