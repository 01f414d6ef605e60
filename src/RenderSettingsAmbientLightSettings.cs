/*
 * Serializable single ambient colour entry, selected by index in
 * RenderSettingsAmbientLightSwitcher.
 */
using UnityEngine;

[System.Serializable()]
public class RenderSettingsAmbientLightSettings
{
	public Color color;
}
