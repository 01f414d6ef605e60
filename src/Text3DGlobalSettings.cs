/*
 * Holds optional scene-wide values for Text3D components, with one field per setting. Each wrapper
 * declared here pairs an overrideProperty flag that starts false with a value whose default copies
 * Text3D's own. Because the defaults follow Text3D, hasTexture starts false here, while the DText
 * wrapper starts it true.
 */
using UnityEngine;

[System.Serializable]
public class Text3DSettingHasTexture
{
	public bool overrideProperty = false;
	public bool hasTexture = false;
}

[System.Serializable]
public class Text3DSettingLoadFromXML
{
	public bool overrideProperty = false;
	public bool loadFromXML = false;
}

[System.Serializable]
public class Text3DSettingTextureColor
{
	public bool overrideProperty = false;
	/// <summary>
	/// Half grey at half alpha, the same as Text3D.textureColor.
	/// </summary>
	public Color textureColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
}

[System.Serializable]
public class Text3DSettingTextureSettings
{
	public bool overrideProperty = false;
	/// <summary>
	/// Unlike the other wrappers in this file, the value here is a nested TextureSettings object
	/// with no initializer, so a wrapper created with new holds null until one is assigned.
	/// </summary>
	public TextureSettings textureSettings;
}

[System.Serializable]
public class Text3DSettingXMLChildren1
{
	public bool overrideProperty = false;
	public int XMLChildren1 = 0;
}

[AddComponentMenu("Accessories/Dummy/Text3DGlobalSettings")]
[System.Serializable]
public class Text3DGlobalSettings : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public Text3DSettingAnchor anchor;
	public Text3DSettingAlignment alignment;
	public Text3DSettingBendValue bendValue;
	public Text3DSettingCharacterSize characterSize;
	public Text3DSettingExcludedFrom excludedFrom;
	public Text3DSettingFadeDistance fadeDistance;
	public Text3DSettingFacing facing;
	public Text3DSettingFacingParented facingParented;
	public Text3DSettingFacingYAxisOnly facingYAxisOnly;
	public Text3DSettingFacingUpdateIn facingUpdateIn;
	public Text3DSettingFontSize fontSize;
	public Text3DSettingFontStyle fontStyle;
	public Text3DSettingHasTexture hasTexture;
	public Text3DSettingHint hint;
	public Text3DSettingHintMaxWidth hintMaxWidth;
	/// <summary>
	/// This field uses the TextSettingHintShowWhenAnimated class from TextGlobalSettings.cs rather
	/// than a Text3D-prefixed type, so changing that class changes both the DText and Text3D global
	/// settings.
	/// </summary>
	public TextSettingHintShowWhenAnimated hintShowWhenAnimated;
	public Text3DSettingHintUptime hintUptime;
	public Text3DSettingIsTrigger isTrigger;
	public Text3DSettingLineSpacing lineSpacing;
	public Text3DSettingLoadFromXML loadFromXML;
	public Text3DSettingTextColor textColor;
	public Text3DSettingTextureColor textureColor;
	public Text3DSettingTextureSettings textureSettings;
	public Text3DSettingShadow shadow;
	public Text3DSettingShadowColor shadowColor;
	public Text3DSettingShadowOffset shadowOffset;
	public Text3DSettingTranslatable translatable;
	public Text3DSettingVisible visible;
	public Text3DSettingXMLChildren1 XMLChildren1;
}
