/*
 * Pushes one shared set of text settings down onto every kText3D beneath a GameObject. Each
 * setting is a small serializable holder that pairs an overrideProperty flag with a value, so the
 * inspector decides which settings are forced and which are left to each text object.
 * kText3DGlobalSettings keeps one holder per setting. Its Awake walks the hierarchy once and
 * copies only the flagged values, either onto the TextMesh or onto kText3D fields. The code here
 * applies nothing afterwards, so later edits to these holders do not reach the text objects unless
 * Awake runs again.
 */
using UnityEngine;

#region Classes

/// <summary>
/// Every class in this region follows the same pattern. overrideProperty starts false, so a freshly
/// added settings component changes nothing until a flag is ticked, and the value beside the flag
/// is read only when the flag is true.
/// </summary>
[System.Serializable]
public class Text3DSettingAnchor
{
	public bool overrideProperty = false;
	public TextAnchor anchor = TextAnchor.MiddleCenter;
}

[System.Serializable]
public class Text3DSettingAlignment
{
	public bool overrideProperty = false;
	public TextAlignment alignment = TextAlignment.Center;
}

[System.Serializable]
public class Text3DSettingBackgroundColor
{
	public bool overrideProperty = false;

	/// <summary>
	/// The default is mid grey at half alpha, 0.5 on every channel, so a forced background stays
	/// see-through unless the alpha is raised.
	/// </summary>
	public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
}

[System.Serializable]
public class Text3DSettingBackgroundSettings
{
	public bool overrideProperty = false;
	public Text3DBackroundStruct backgroundSettings = new Text3DBackroundStruct();
}

[System.Serializable]
public class Text3DSettingCharacterSize
{
	public bool overrideProperty = false;
	public float characterSize = 0.5f;
}

[System.Serializable]
public class Text3DSettingDataType
{
	public bool overrideProperty = false;
	public DataType dataType;
}

[System.Serializable]
public class Text3DSettingExcludedFrom
{
	public bool overrideProperty = false;
	public TextModeExclusion excludedFrom;
}

[System.Serializable]
public class Text3DSettingFacingUpdateIn
{
	public bool overrideProperty = false;
	public UpdateIn facingUpdateIn;
}

[System.Serializable]
public class Text3DSettingFadeDistance
{
	public bool overrideProperty = false;
	public FadeDistanceStruct fadeDistance = new FadeDistanceStruct();
}

[System.Serializable]
public class Text3DSettingFontSize
{
	public bool overrideProperty = false;
	public int fontSize = 21;
}

[System.Serializable]
public class Text3DSettingFontStyle
{
	public bool overrideProperty = false;
	public FontStyle fontStyle;
}

[System.Serializable]
public class Text3DSettingHint
{
	public bool overrideProperty = false;
	/// <summary>
	/// Because the default is empty, turning this override on clears every child's hint rather than
	/// leaving it unchanged.
	/// </summary>
	public string hint = "";
}

[System.Serializable]
public class Text3DSettingHintMaxWidth
{
	public bool overrideProperty = false;
	public float hintMaxWidth = 350;
}

[System.Serializable]
public class Text3DSettingHintShowWhenAnimated
{
	public bool overrideProperty = false;
	public bool hintShowWhenAnimated = true;
}

[System.Serializable]
public class Text3DSettingJsonDataGroupId
{
	public bool overrideProperty = false;
	public string jsonDataGroupId = "";
}

[System.Serializable]
public class Text3DSettingJsonDataId
{
	public bool overrideProperty = false;
	public string jsonDataId = "";
}

[System.Serializable]
public class Text3DSettingLineSpacing
{
	public bool overrideProperty = false;
	public float lineSpacing = 0.65f;
}

[System.Serializable]
public class Text3DSettingText
{
	public bool overrideProperty = false;
	/// <summary>
	/// As with hint, the empty default means an enabled override blanks the text of every affected
	/// child.
	/// </summary>
	public string text = "";
} // Class Text3DSettingText

[System.Serializable]
public class Text3DSettingTextColor
{
	public bool overrideProperty = false;
	/// <summary>
	/// Awake applies this to kText3D.textColor, not to the TextMesh directly.
	/// </summary>
	public Color textColor = new Color(1f, 1f, 1f);
}

[System.Serializable]
public class Text3DSettingShadowColor
{
	public bool overrideProperty = false;
	public Color shadowColor = new Color(0f, 0f, 0f);
}

[System.Serializable]
public class Text3DSettingShadowOffset
{
	public bool overrideProperty = false;
	public Vector3 shadowOffset = new Vector3(0.4f, 0.4f, 0f);
}

[System.Serializable]
public class Text3DSettingTranslatable
{
	/// <summary>
	/// This field has no initializer, but a bool field defaults to false in C#, so it behaves like
	/// the other holders' flags.
	/// </summary>
	public bool overrideProperty;
	public bool translatable = true;
}

[System.Serializable]
public class Text3DSettingVisible
{
	public bool overrideProperty = false;
	public bool visible = true;
}

#endregion

/// <summary>
/// Holds one override holder per kText3D setting. Some holder types used here are declared
/// elsewhere, such as background, bendValue, facing, hintUptime and the XML indices. Awake reads
/// overrideProperty and a same-named value from each of them, so they follow the same
/// flag-and-value shape.
/// </summary>
[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Text Elements/Text3D/Text3DGlobalSettings")]
public class kText3DGlobalSettings : kAsset
{
	public Text3DSettingAnchor anchor = new Text3DSettingAnchor();
	public Text3DSettingAlignment alignment = new Text3DSettingAlignment();
	public Text3DSettingBackground background = new Text3DSettingBackground();
	public Text3DSettingBackgroundColor backgroundColor = new Text3DSettingBackgroundColor();
	public Text3DSettingBackgroundSettings backgroundSettings = new Text3DSettingBackgroundSettings();
	public Text3DSettingBendValue bendValue = new Text3DSettingBendValue();
	public Text3DSettingCharacterSize characterSize = new Text3DSettingCharacterSize();
	public Text3DSettingDataType dataType = new Text3DSettingDataType();
	public Text3DSettingExcludedFrom excludedFrom = new Text3DSettingExcludedFrom();
	public Text3DSettingFacing facing = new Text3DSettingFacing();
	public Text3DSettingFacingParented facingParented = new Text3DSettingFacingParented();
	public Text3DSettingFacingYAxisOnly facingYAxisOnly = new Text3DSettingFacingYAxisOnly();
	public Text3DSettingFacingUpdateIn facingUpdateIn = new Text3DSettingFacingUpdateIn();
	public Text3DSettingFadeDistance fadeDistance = new Text3DSettingFadeDistance();
	public Text3DSettingFontSize fontSize = new Text3DSettingFontSize();
	public Text3DSettingFontStyle fontStyle = new Text3DSettingFontStyle();
	public Text3DSettingCustomHint customHint = new Text3DSettingCustomHint();
	public Text3DSettingHint hint = new Text3DSettingHint();
	public Text3DSettingHintMaxWidth hintMaxWidth = new Text3DSettingHintMaxWidth();
	public Text3DSettingHintShowWhenAnimated hintShowWhenAnimated = new Text3DSettingHintShowWhenAnimated();
	public Text3DSettingHintUptime hintUptime = new Text3DSettingHintUptime();
	public Text3DSettingIgnoreRightToLeft ignoreRightToLeft = new Text3DSettingIgnoreRightToLeft();
	public Text3DSettingIsTrigger isTrigger = new Text3DSettingIsTrigger();
	public Text3DSettingJsonDataGroupId jsonDataGroupId = new Text3DSettingJsonDataGroupId();
	public Text3DSettingJsonDataId jsonDataId = new Text3DSettingJsonDataId();
	public Text3DSettingJsonDataIndex jsonDataIndex = new Text3DSettingJsonDataIndex();
	public Text3DSettingLineSpacing lineSpacing = new Text3DSettingLineSpacing();
	public Text3DSettingLoadFromDataFile loadFromDataFile = new Text3DSettingLoadFromDataFile();
	public Text3DSettingText text = new Text3DSettingText();
	public Text3DSettingTextColor textColor = new Text3DSettingTextColor();
	public Text3DSettingShadow shadow = new Text3DSettingShadow();
	public Text3DSettingShadowColor shadowColor = new Text3DSettingShadowColor();
	public Text3DSettingShadowOffset shadowOffset = new Text3DSettingShadowOffset();
	public Text3DSettingTranslatable translatable = new Text3DSettingTranslatable();
	public Text3DSettingVisible visible = new Text3DSettingVisible();
	public Text3DXMLParentIndex xmlParentIndex = new Text3DXMLParentIndex();
	public Text3DXMLChildIndex xmlChildIndex = new Text3DXMLChildIndex();

	#region Methods

	/// <summary>
	/// GetComponentsInChildren with includeInactive set to true also returns kText3D on disabled
	/// children and on this GameObject itself, so hidden text objects are configured too.
	/// </summary>
	public virtual void Awake()
	{
		foreach (kText3D t in gameObject.GetComponentsInChildren(typeof(kText3D), true))
		{
			// The TextMesh is looked up on the same GameObject as the kText3D. An object without
			// one skips every override except visibility.
			TextMesh textMesh = t.GetComponent<TextMesh>();

			// A kText3D with ignoreGlobalSettings set keeps its own values for everything inside
			// this block.
			if (t && textMesh && !t.ignoreGlobalSettings)
			{
				// These seven settings are written straight to the TextMesh, so they change the
				// rendered mesh without going through kText3D.
				if (anchor.overrideProperty) textMesh.anchor = anchor.anchor;
				if (alignment.overrideProperty) textMesh.alignment = alignment.alignment;
				if (characterSize.overrideProperty) textMesh.characterSize = characterSize.characterSize;
				if (fontSize.overrideProperty) textMesh.fontSize = fontSize.fontSize;
				if (fontStyle.overrideProperty) textMesh.fontStyle = fontStyle.fontStyle;
				if (lineSpacing.overrideProperty) textMesh.lineSpacing = lineSpacing.lineSpacing;
				// With the flag on, every matching child receives the same string.
				if (text.overrideProperty) textMesh.text = text.text;

				// The remaining settings are stored on kText3D fields rather than on the mesh.
				// Whether they show depends on when kText3D reads those fields.
				if (background.overrideProperty) t.background = background.background;
				if (backgroundColor.overrideProperty) t.backgroundColor = backgroundColor.backgroundColor;
				if (backgroundSettings.overrideProperty) t.backgroundSettings = backgroundSettings.backgroundSettings;
				if (bendValue.overrideProperty) t.bendValue = bendValue.bendValue;
				if (dataType.overrideProperty) t.dataType = dataType.dataType;
				if (excludedFrom.overrideProperty) t.excludedFrom = excludedFrom.excludedFrom;
				if (facing.overrideProperty) t.facing = facing.facing;
				if (facingParented.overrideProperty) t.facingParented = facingParented.facingParented;
				if (facingYAxisOnly.overrideProperty) t.facingYAxisOnly = facingYAxisOnly.facingYAxisOnly;
				if (facingUpdateIn.overrideProperty) t.facingUpdateIn = facingUpdateIn.facingUpdateIn;
				if (fadeDistance.overrideProperty) t.fadeDistance = fadeDistance.fadeDistance;
				if (customHint.overrideProperty) t.customHint = customHint.customHint;
				if (hint.overrideProperty) t.hint = hint.hint;
				if (hintMaxWidth.overrideProperty) t.hintMaxWidth = hintMaxWidth.hintMaxWidth;
				if (hintShowWhenAnimated.overrideProperty) t.hintShowWhenAnimated = hintShowWhenAnimated.hintShowWhenAnimated;
				if (hintUptime.overrideProperty) t.hintUptime = hintUptime.hintUptime;
				if (ignoreRightToLeft.overrideProperty) t.ignoreRightToLeft = ignoreRightToLeft.ignoreRightToLeft;
				if (isTrigger.overrideProperty) t.isTrigger = isTrigger.isTrigger;
			    if (jsonDataGroupId.overrideProperty) t.jsonDataGroupId = jsonDataGroupId.jsonDataGroupId;
				if (jsonDataId.overrideProperty) t.jsonDataId = jsonDataId.jsonDataId;
				if (jsonDataIndex.overrideProperty) t.jsonDataIndex = jsonDataIndex.jsonDataIndex;
				if (loadFromDataFile.overrideProperty) t.loadFromDataFile = loadFromDataFile.loadFromDataFile;
				if (textColor.overrideProperty) t.textColor = textColor.textColor;
				if (shadow.overrideProperty) t.shadow = shadow.shadow;
				if (shadowColor.overrideProperty) t.shadowColor = shadowColor.shadowColor;
				if (shadowOffset.overrideProperty) t.shadowOffset = shadowOffset.shadowOffset;
				if (translatable.overrideProperty) t.translatable = translatable.translatable;
				// xmlParentIndex and xmlChildIndex lack the Setting prefix in their type names,
				// but the same overrideProperty flag gates them.
				if (xmlParentIndex.overrideProperty) t.xmlParentIndex = xmlParentIndex.xmlParentIndex;
				if (xmlChildIndex.overrideProperty) t.xmlChildIndex = xmlChildIndex.xmlChildIndex;
			}

			// Visibility sits outside the guard above, so it is forced even on a kText3D that has
			// ignoreGlobalSettings set or has no TextMesh. For example, with
			// visible.overrideProperty true and visible.visible false, a child marked
			// ignoreGlobalSettings keeps its own font size but is still set invisible.
			if (visible.overrideProperty) t.visible = visible.visible;
		}
	}

	#endregion
}
