/*
 * Declares the scene-wide override values for DText components, with one small wrapper class per
 * DText setting and the TextGlobalSettings component holding one of each. Each wrapper has an
 * overrideProperty flag that starts false and a value field named and defaulted like the DText
 * field it mirrors. The two defaults are separate literals, so they must be kept in step by hand.
 * For example, both fontSize defaults are 22, and both padding defaults are built as
 * TextPadding(8, 8, 8, 9).
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class TextSettingAlignment
{
	public bool overrideProperty = false;
	/// <summary>
	/// Center matches DText.alignment.
	/// </summary>
	public TextAlignment alignment = TextAlignment.Center;
}

[System.Serializable]
public class TextSettingExcludedFrom
{
	public bool overrideProperty = false;
	public TextModeExclusion excludedFrom;
}

[System.Serializable]
public class TextSettingFadeDistance
{
	public bool overrideProperty = false;
	/// <summary>
	/// FadeDistance is a class, so with no initializer a wrapper made with new holds null here.
	/// </summary>
	public FadeDistance fadeDistance;
}

[System.Serializable]
public class TextSettingFadeSpeed
{
	public bool overrideProperty = false;
	public float fadeSpeed = 4.0f;
}

[System.Serializable]
public class TextSettingFontSize
{
	public bool overrideProperty = false;
	public int fontSize = 22;
}

[System.Serializable]
public class TextSettingFontStyle
{
	public bool overrideProperty = false;
	public FontStyle fontStyle = FontStyle.Normal;
}

[System.Serializable]
public class TextSettingFixed
{
	public bool overrideProperty = false;
	public bool isFixed = false;
}

[System.Serializable]
public class TextSettingFixedHorzAlign
{
	public bool overrideProperty = false;
	public HorzAlign fixedHorzAlign;
}

[System.Serializable]
public class TextSettingFixedVertAlign
{
	public bool overrideProperty = false;
	public VertAlign fixedVertAlign;
}

[System.Serializable]
public class TextSettingFixedOffset
{
	public bool overrideProperty = false;
	public Vector2 fixedOffset = Vector2.zero;
}

[System.Serializable]
public class TextSettingHint
{
	public bool overrideProperty = false;
	public string hint = "";
}

[System.Serializable]
public class TextSettingHintMaxWidth
{
	public bool overrideProperty = false;
	/// <summary>
	/// 350, the same as DText.hintMaxWidth.
	/// </summary>
	public float hintMaxWidth = 350;
}

/// <summary>
/// This class is also the type of Text3DGlobalSettings.hintShowWhenAnimated, so changes here reach
/// both settings components.
/// </summary>
[System.Serializable]
public class TextSettingHintShowWhenAnimated
{
	public bool overrideProperty = false;
	public bool hintShowWhenAnimated = true;
}

[System.Serializable]
public class TextSettingHintUptime
{
	public bool overrideProperty = false;
	public float hintUptime = 0;
}

[System.Serializable]
public class TextSettingHasTexture
{
	public bool overrideProperty = false;
	/// <summary>
	/// True here, whereas Text3DSettingHasTexture defaults to false; each follows its own
	/// component's default.
	/// </summary>
	public bool hasTexture = true;
}

[System.Serializable]
public class TextSettingOffset
{
	public bool overrideProperty = false;
	public float offset = 0.0f;
}

[System.Serializable]
public class TextSettingPadding
{
	public bool overrideProperty = false;
	/// <summary>
	/// Each wrapper gets its own TextPadding instance, so its hidden totals start at 16 and 17,
	/// just as in DText's default.
	/// </summary>
	public TextPadding padding = new TextPadding(8, 8, 8, 9);
}

[System.Serializable]
public class TextSettingTextColor
{
	public bool overrideProperty = false;
	/// <summary>
	/// Opaque white, matching DText.textColor.
	/// </summary>
	public Color textColor = new Color(1, 1, 1, 1);
}

[System.Serializable]
public class TextSettingTexture
{
	public bool overrideProperty = false;
	/// <summary>
	/// The three texture wrappers default to null, as DText's texture fields do.
	/// </summary>
	public Texture2D texture = null;
}

[System.Serializable]
public class TextSettingTextureSelectedNormal
{
	public bool overrideProperty = false;
	public Texture2D textureSelectedNormal = null;
}

[System.Serializable]
public class TextSettingTextureSelectedWrong
{
	public bool overrideProperty = false;
	public Texture2D textureSelectedWrong = null;
}

[System.Serializable]
public class TextSettingTextureColor
{
	public bool overrideProperty = false;
	/// <summary>
	/// Half grey at half alpha, as DText.textureColor.
	/// </summary>
	public Color textureColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
}

[System.Serializable]
public class TextSettingTranslatable
{
	public bool overrideProperty = false;
	public bool translatable = true;
}

[System.Serializable]
public class TextSettingVisibilityObject
{
	public bool overrideProperty = false;
	/// <summary>
	/// visibilityObject defaults to null and visibilityPoint to Vector3.zero, the same as on DText.
	/// </summary>
	public Transform visibilityObject = null;
}

[System.Serializable]
public class TextSettingVisibilityPoint
{
	public bool overrideProperty = false;
	public Vector3 visibilityPoint = Vector3.zero;
}

[System.Serializable]
public class TextSettingVisible
{
	public bool overrideProperty = false;
	public bool visible = true;
}

[System.Serializable]
public class TextSettingXMLChildren1
{
	public bool overrideProperty = false;
	/// <summary>
	/// Default 0, matching DText.XMLChildren1.
	/// </summary>
	public int XMLChildren1 = 0;
}

[AddComponentMenu("Accessories/Dummy/TextGlobalSettings")]
[System.Serializable]
public class TextGlobalSettings : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public TextSettingAlignment alignment;
	public TextSettingExcludedFrom excludedFrom;
	public TextSettingFadeDistance fadeDistance;
	public TextSettingFadeSpeed fadeSpeed;
	public TextSettingFontSize fontSize;
	public TextSettingFontStyle fontStyle;
	/// <summary>
	/// FormerlySerializedAs makes Unity load data stored under the key fixed into isFixed; removing
	/// it drops such values.
	/// </summary>
	[FormerlySerializedAs("fixed")]
	public TextSettingFixed isFixed;
	public TextSettingFixedHorzAlign fixedHorzAlign;
	public TextSettingFixedVertAlign fixedVertAlign;
	public TextSettingFixedOffset fixedOffset;
	public TextSettingHasTexture hasTexture;
	public TextSettingHint hint;
	public TextSettingHintMaxWidth hintMaxWidth;
	public TextSettingHintShowWhenAnimated hintShowWhenAnimated;
	public TextSettingHintUptime hintUptime;
	public TextSettingOffset offset;
	public TextSettingPadding padding;
	public TextSettingTextColor textColor;
	public TextSettingTexture texture;
	public TextSettingTextureSelectedNormal textureSelectedNormal;
	public TextSettingTextureSelectedWrong textureSelectedWrong;
	public TextSettingTextureColor textureColor;
	public TextSettingTranslatable translatable;
	public TextSettingVisibilityObject visibilityObject;
	public TextSettingVisibilityPoint visibilityPoint;
	public TextSettingVisible visible;
	public TextSettingXMLChildren1 XMLChildren1;
}
