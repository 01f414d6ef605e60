/*
 * Holds one editable wrapper per kText2D property, each pairing an overrideProperty switch with a
 * value, and pushes the switched-on values onto kText2D components below it. The wrapper classes
 * carry only data; kText2DGlobalSettings owns one instance of each, created by field initializers
 * so none starts out null. At Awake it walks every kText2D in its own hierarchy, inactive ones
 * included, and copies each enabled value across, skipping components that set
 * ignoreGlobalSettings. The visible setting is the exception: it is applied after that check, so
 * it reaches every component found. Properties whose switch is off are never assigned.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Every wrapper below has the same shape: overrideProperty decides whether Awake copies the paired
/// value, and it defaults to false, so a freshly added settings component changes nothing except
/// visibility. The value's initializer is only the starting figure shown for editing; it reaches a
/// kText2D only once its switch is on.
/// </summary>
[Serializable]
public class Text2DSettingAlignment
{
	public bool overrideProperty;

	/// <summary>
	/// TextAlignment is Unity's enum; Center is what gets written if the switch is turned on
	/// without touching the value.
	/// </summary>
	public TextAlignment alignment = TextAlignment.Center;
}
[Serializable]
public class Text2DSettingBackground
{
	public bool overrideProperty;

	public bool background = true;
}
[Serializable]
public class Text2DSettingBackgroundTexture
{
	public bool overrideProperty;

	/// <summary>
	/// A Texture2D reference; Awake hands the same asset reference to every matched kText2D, so
	/// they all point at one texture.
	/// </summary>
	public Texture2D backgroundTexture;
}
[Serializable]
public class Text2DSettingBackgroundSelectedNormal
{
	public bool overrideProperty;

	public Texture2D backgroundSelectedNormal;
}
[Serializable]
public class Text2DSettingBackgroundSelectedWrong
{
	public bool overrideProperty;

	public Texture2D backgroundSelectedWrong;
}
[Serializable]
public class Text2DSettingBackgroundColor
{
	public bool overrideProperty;

	/// <summary>
	/// Mid-grey at half alpha: each RGBA channel is 0.5 on Unity's 0 to 1 scale.
	/// </summary>
	public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
}
[Serializable]
public class Text2DSettingBackgroundBorder
{
	public bool overrideProperty;

	public RectSideOffset backgroundBorder = new RectSideOffset(0, 0, 0, 0);
}
[Serializable]
public class Text2DSettingBackgroundSelectedBorder
{
	public bool overrideProperty;

	/// <summary>
	/// Twenty on all four sides, unlike backgroundBorder above whose default is zero on all four.
	/// </summary>
	public RectSideOffset backgroundSelectedBorder = new RectSideOffset(20, 20, 20, 20);
}
[Serializable]
public class Text2DSettingDataType
{
	public bool overrideProperty;

	public DataType dataType = DataType.XML;
}
[Serializable]
public class Text2DSettingExcludedFrom
{
	public bool overrideProperty;

	public TextModeExclusion excludedFrom;
}
[Serializable]
public class Text2DSettingFadeDistance
{
	public bool overrideProperty;

	public FadeDistanceStruct fadeDistance = new FadeDistanceStruct();
}
[Serializable]
public class Text2DSettingFadeSpeed
{
	public bool overrideProperty;

	public float fadeSpeed = 4f;
}
[Serializable]
public class Text2DSettingFontSize
{
	public bool overrideProperty;

	public int fontSize = 20;
}
[Serializable]
public class Text2DSettingFontStyle
{
	public bool overrideProperty;

	public FontStyle fontStyle = FontStyle.Normal;
}
[Serializable]
public class Text2DSettingFixed
{
	public bool overrideProperty;

	/// <summary>
	/// FormerlySerializedAs makes Unity load data stored under the field name fixed into isFixed,
	/// so scenes and prefabs that saved that name still fill this field.
	/// </summary>
	[FormerlySerializedAs("fixed")]
	public bool isFixed;
}
[Serializable]
public class Text2DSettingFixedAlignTo
{
	public bool overrideProperty;

	public FixedAlignTo fixedAlignTo = FixedAlignTo.VirtualScreen;
}
[Serializable]
public class Text2DSettingFixedHorzAlign
{
	public bool overrideProperty;

	public HorizontalAlign fixedHorzAlign;
}
[Serializable]
public class Text2DSettingFixedVertAlign
{
	public bool overrideProperty;

	public VerticalAlign fixedVertAlign;
}
[Serializable]
public class Text2DSettingFixedOffset
{
	public bool overrideProperty;

	public Vector2 fixedOffset = Vector2.zero;
}
[Serializable]
public class Text2DSettingHideOnEdges
{
	public bool overrideProperty;

	public bool hideOnEdges;
}
[Serializable]
public class Text2DSettingCustomHint
{
	public bool overrideProperty;

	public kHint customHint;
}
[Serializable]
public class Text2DSettingHint
{
	public bool overrideProperty;

	public string hint = "";
}
[Serializable]
public class Text2DSettingHintMaxWidth
{
	public bool overrideProperty;

	public float hintMaxWidth = 350f;
}
[Serializable]
public class Text2DSettingHintShowWhenAnimated
{
	public bool overrideProperty;

	public bool hintShowWhenAnimated = true;
}
[Serializable]
public class Text2DSettingHintUptime
{
	public bool overrideProperty;

	public float hintUptime;
}
[Serializable]
public class Text2DSettingIgnoreRightToLeft
{
	public bool overrideProperty;

	public bool ignoreRightToLeft;
}
[Serializable]
public class Text2DSettingJsonDataGroupId
{
	public bool overrideProperty;

	public string jsonDataGroupId = "";
}
[Serializable]
public class Text2DSettingJsonDataId
{
	public bool overrideProperty;

	public string jsonDataId = "";
}
[Serializable]
public class Text2DSettingJsonDataIndex
{
	public bool overrideProperty;

	public int jsonDataIndex;
}
[Serializable]
public class Text2DSettingLineSpacing
{
	public bool overrideProperty;

	public float lineSpacing = 0.95f;
}
[Serializable]
public class Text2DSettingLoadFromDataFile
{
	public bool overrideProperty;

	public bool loadFromDataFile = true;
}
[Serializable]
public class Text2DSettingPadding
{
	public bool overrideProperty;

	/// <summary>
	/// Default is 8, 8, 8, 9 in RectSideOffset constructor order; the fourth side is one unit
	/// larger than the other three.
	/// </summary>
	public RectSideOffset padding = new RectSideOffset(8, 8, 8, 9);
}
[Serializable]
public class Text2DSettingStuck
{
	public bool overrideProperty;

	public bool stuck;
}
[Serializable]
public class Text2DSettingStuckFadeout
{
	public bool overrideProperty;

	public float stuckFadeout = 0.1f;
}
[Serializable]
public class Text2DSettingStuckMargins
{
	public bool overrideProperty;

	/// <summary>
	/// The first two sides default to 20 and the last two to 10, in RectSideOffset constructor
	/// order.
	/// </summary>
	public RectSideOffset stuckMargins = new RectSideOffset(20, 20, 10, 10);
}
[Serializable]
public class Text2DSettingText
{
	public bool overrideProperty;

	public string text = "";
}
[Serializable]
public class Text2DSettingTextColor
{
	public bool overrideProperty;

	public Color textColor = new Color(1f, 1f, 1f, 1f);
}
[Serializable]
public class Text2DSettingTranslatable
{
	public bool overrideProperty;

	public bool translatable = true;
}

[Serializable]
public class Text2DSettingVisibilityObject
{
	public bool overrideProperty;

	public Transform visibilityObject;
}
[Serializable]
public class Text2DSettingVisibilityPoint
{
	public bool overrideProperty;

	public Vector3 visibilityPoint = Vector3.zero;
}
[Serializable]
public class Text2DSettingVisibilityOffset
{
	public bool overrideProperty;
	public float visibilityOffset;
}
[Serializable]
public class Text2DSettingVisible
{
	/// <summary>
	/// Unlike every other wrapper, overrideProperty starts true here, so a newly added settings
	/// component sets visible to true on each kText2D it finds, including ones with
	/// ignoreGlobalSettings, unless this switch is turned off.
	/// </summary>
	public bool overrideProperty = true;

	public bool visible = true;
}
[Serializable]
public class Text2DXMLParentIndex
{
	public bool overrideProperty;

	public int xmlParentIndex;
}
[Serializable]
public class Text2DXMLChildIndex
{
	public bool overrideProperty;

	public int xmlChildIndex;
}

/// <summary>
/// A kAsset component whose public wrapper fields form the settings a designer edits. Values are
/// applied in Awake, which Unity calls once for the component, so changing a wrapper afterwards is
/// not pushed to existing kText2D components by this class.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Text Elements/Text2D/Text2DGlobalSettings")]
public class kText2DGlobalSettings : kAsset
{
	public Text2DSettingAlignment alignment = new Text2DSettingAlignment();

	public Text2DSettingBackground background = new Text2DSettingBackground();

	public Text2DSettingBackgroundTexture backgroundTexture = new Text2DSettingBackgroundTexture();

	public Text2DSettingBackgroundSelectedNormal backgroundSelectedNormal = new Text2DSettingBackgroundSelectedNormal();

	public Text2DSettingBackgroundSelectedWrong backgroundSelectedWrong = new Text2DSettingBackgroundSelectedWrong();

	public Text2DSettingBackgroundColor backgroundColor = new Text2DSettingBackgroundColor();

	public Text2DSettingBackgroundBorder backgroundBorder = new Text2DSettingBackgroundBorder();

	public Text2DSettingBackgroundSelectedBorder backgroundSelectedBorder = new Text2DSettingBackgroundSelectedBorder();

	public Text2DSettingDataType dataType = new Text2DSettingDataType();

	public Text2DSettingExcludedFrom excludedFrom = new Text2DSettingExcludedFrom();

	public Text2DSettingFadeDistance fadeDistance = new Text2DSettingFadeDistance();

	public Text2DSettingFadeSpeed fadeSpeed = new Text2DSettingFadeSpeed();

	public Text2DSettingFontSize fontSize = new Text2DSettingFontSize();

	public Text2DSettingFontStyle fontStyle = new Text2DSettingFontStyle();

	/// <summary>
	/// fixed is a C# keyword, so the identifier is isFixed while saved data under the name fixed
	/// still loads here, matching the attribute on the inner field.
	/// </summary>
	[FormerlySerializedAs("fixed")]
	public Text2DSettingFixed isFixed = new Text2DSettingFixed();

	public Text2DSettingFixedAlignTo fixedAlignTo = new Text2DSettingFixedAlignTo();

	public Text2DSettingFixedHorzAlign fixedHorzAlign = new Text2DSettingFixedHorzAlign();

	public Text2DSettingFixedVertAlign fixedVertAlign = new Text2DSettingFixedVertAlign();

	public Text2DSettingFixedOffset fixedOffset = new Text2DSettingFixedOffset();

	public Text2DSettingHideOnEdges hideOnEdges = new Text2DSettingHideOnEdges();

	public Text2DSettingCustomHint customHint = new Text2DSettingCustomHint();

	public Text2DSettingHint hint = new Text2DSettingHint();

	public Text2DSettingHintMaxWidth hintMaxWidth = new Text2DSettingHintMaxWidth();

	public Text2DSettingHintShowWhenAnimated hintShowWhenAnimated = new Text2DSettingHintShowWhenAnimated();

	public Text2DSettingHintUptime hintUptime = new Text2DSettingHintUptime();

	public Text2DSettingIgnoreRightToLeft ignoreRightToLeft = new Text2DSettingIgnoreRightToLeft();

	public Text2DSettingJsonDataGroupId jsonDataGroupId = new Text2DSettingJsonDataGroupId();

	public Text2DSettingJsonDataId jsonDataId = new Text2DSettingJsonDataId();

	public Text2DSettingJsonDataIndex jsonDataIndex = new Text2DSettingJsonDataIndex();

	public Text2DSettingLineSpacing lineSpacing = new Text2DSettingLineSpacing();

	public Text2DSettingLoadFromDataFile loadFromDataFile = new Text2DSettingLoadFromDataFile();

	public Text2DSettingPadding padding = new Text2DSettingPadding();

	public Text2DSettingStuck stuck = new Text2DSettingStuck();

	public Text2DSettingStuckFadeout stuckFadeout = new Text2DSettingStuckFadeout();

	public Text2DSettingStuckMargins stuckMargins = new Text2DSettingStuckMargins();

	public Text2DSettingText text = new Text2DSettingText();

	public Text2DSettingTextColor textColor = new Text2DSettingTextColor();

	public Text2DSettingTranslatable translatable = new Text2DSettingTranslatable();

	public Text2DSettingVisibilityObject visibilityObject = new Text2DSettingVisibilityObject();

	public Text2DSettingVisibilityPoint visibilityPoint = new Text2DSettingVisibilityPoint();

	public Text2DSettingVisibilityOffset visibilityOffset = new Text2DSettingVisibilityOffset();

	public Text2DSettingVisible visible = new Text2DSettingVisible();

	public Text2DXMLParentIndex xmlParentIndex = new Text2DXMLParentIndex();

	public Text2DXMLChildIndex xmlChildIndex = new Text2DXMLChildIndex();

	/// <summary>
	/// Virtual, so a subclass can replace or extend the pass; an override must call base.Awake()
	/// for these values to be applied. Unity does not fix the order of Awake calls across objects,
	/// so a child kText2D may run its own Awake before or after these writes.
	/// </summary>
	public virtual void Awake()
	{
		// Passing true includes inactive children; the search also covers this GameObject itself,
		// so a kText2D on the same object is configured too.
		Component[] componentsInChildren = GetComponentsInChildren(typeof(kText2D), true);
		// The foreach casts each Component to kText2D; the search was filtered by that type, so
		// every element is a kText2D or a subclass of it.
		foreach (kText2D kText2D in componentsInChildren)
		{
			// The (bool) cast uses Unity's object test, which is false for a destroyed component;
			// ignoreGlobalSettings lets a single text opt out of every override except visible.
			if ((bool)kText2D && !kText2D.ignoreGlobalSettings)
			{
				// Each block tests one switch and copies one value; a disabled switch leaves that
				// kText2D property exactly as it was.
				if (alignment.overrideProperty)
				{
					kText2D.alignment = alignment.alignment;
				}
				if (background.overrideProperty)
				{
					kText2D.background = background.background;
				}
				if (backgroundTexture.overrideProperty)
				{
					kText2D.backgroundTexture = backgroundTexture.backgroundTexture;
				}
				if (backgroundSelectedNormal.overrideProperty)
				{
					kText2D.backgroundSelectedNormal = backgroundSelectedNormal.backgroundSelectedNormal;
				}
				if (backgroundSelectedWrong.overrideProperty)
				{
					kText2D.backgroundSelectedWrong = backgroundSelectedWrong.backgroundSelectedWrong;
				}
				if (backgroundColor.overrideProperty)
				{
					kText2D.backgroundColor = backgroundColor.backgroundColor;
				}
				if (backgroundBorder.overrideProperty)
				{
					kText2D.backgroundBorder = backgroundBorder.backgroundBorder;
				}
				if (backgroundSelectedBorder.overrideProperty)
				{
					kText2D.backgroundSelectedBorder = backgroundSelectedBorder.backgroundSelectedBorder;
				}
				if (dataType.overrideProperty)
				{
					kText2D.dataType = dataType.dataType;
				}
				if (excludedFrom.overrideProperty)
				{
					kText2D.excludedFrom = excludedFrom.excludedFrom;
				}
				if (fadeDistance.overrideProperty)
				{
					kText2D.fadeDistance = fadeDistance.fadeDistance;
				}
				if (fadeSpeed.overrideProperty)
				{
					kText2D.fadeSpeed = fadeSpeed.fadeSpeed;
				}
				if (fontSize.overrideProperty)
				{
					kText2D.fontSize = fontSize.fontSize;
				}
				if (fontStyle.overrideProperty)
				{
					kText2D.fontStyle = fontStyle.fontStyle;
				}
				if (isFixed.overrideProperty)
				{
					kText2D.isFixed = isFixed.isFixed;
				}
				if (fixedAlignTo.overrideProperty)
				{
					kText2D.fixedAlignTo = fixedAlignTo.fixedAlignTo;
				}
				if (fixedHorzAlign.overrideProperty)
				{
					kText2D.fixedHorzAlign = fixedHorzAlign.fixedHorzAlign;
				}
				if (fixedVertAlign.overrideProperty)
				{
					kText2D.fixedVertAlign = fixedVertAlign.fixedVertAlign;
				}
				if (fixedOffset.overrideProperty)
				{
					kText2D.fixedOffset = fixedOffset.fixedOffset;
				}
				if (hideOnEdges.overrideProperty)
				{
					kText2D.hideOnEdges = hideOnEdges.hideOnEdges;
				}
				if (customHint.overrideProperty)
				{
					kText2D.customHint = customHint.customHint;
				}
				if (hint.overrideProperty)
				{
					// Hint goes through SetHint instead of a field write, so whatever kText2D does
					// in that method runs here during Awake, even when the configured hint is an
					// empty string.
					kText2D.SetHint(hint.hint);
				}
				if (hintMaxWidth.overrideProperty)
				{
					kText2D.hintMaxWidth = hintMaxWidth.hintMaxWidth;
				}
				if (hintShowWhenAnimated.overrideProperty)
				{
					kText2D.hintShowWhenAnimated = hintShowWhenAnimated.hintShowWhenAnimated;
				}
				if (hintUptime.overrideProperty)
				{
					kText2D.hintUptime = hintUptime.hintUptime;
				}
				if (ignoreRightToLeft.overrideProperty)
				{
					kText2D.ignoreRightToLeft = ignoreRightToLeft.ignoreRightToLeft;
				}
				if (jsonDataGroupId.overrideProperty)
				{
					kText2D.jsonDataGroupId = jsonDataGroupId.jsonDataGroupId;
				}
				if (jsonDataId.overrideProperty)
				{
					kText2D.jsonDataId = jsonDataId.jsonDataId;
				}
				if (jsonDataIndex.overrideProperty)
				{
					kText2D.jsonDataIndex = jsonDataIndex.jsonDataIndex;
				}
				if (lineSpacing.overrideProperty)
				{
					kText2D.lineSpacing = lineSpacing.lineSpacing;
				}
				if (loadFromDataFile.overrideProperty)
				{
					kText2D.loadFromDataFile = loadFromDataFile.loadFromDataFile;
				}
				if (padding.overrideProperty)
				{
					kText2D.padding = padding.padding;
				}
				if (stuck.overrideProperty)
				{
					kText2D.stuck = stuck.stuck;
				}
				if (stuckFadeout.overrideProperty)
				{
					kText2D.stuckFadeout = stuckFadeout.stuckFadeout;
				}
				if (stuckMargins.overrideProperty)
				{
					kText2D.stuckMargins = stuckMargins.stuckMargins;
				}
				if (text.overrideProperty)
				{
					// Text is likewise routed through SetText rather than assigned, so an enabled
					// empty string is still handed to that method.
					kText2D.SetText(text.text);
				}
				if (textColor.overrideProperty)
				{
					kText2D.textColor = textColor.textColor;
				}
				if (translatable.overrideProperty)
				{
					kText2D.translatable = translatable.translatable;
				}
				if (visibilityObject.overrideProperty)
				{
					// A Transform reference; every matched kText2D receives the same one, and an
					// unset reference is copied as null when the switch is on.
					kText2D.visibilityObject = visibilityObject.visibilityObject;
				}
				if (visibilityPoint.overrideProperty)
				{
					kText2D.visibilityPoint = visibilityPoint.visibilityPoint;
				}
				if (visibilityOffset.overrideProperty)
				{
					kText2D.visibilityOffset = visibilityOffset.visibilityOffset;
				}
				if (xmlParentIndex.overrideProperty)
				{
					kText2D.xmlParentIndex = xmlParentIndex.xmlParentIndex;
				}
				if (xmlChildIndex.overrideProperty)
				{
					kText2D.xmlChildIndex = xmlChildIndex.xmlChildIndex;
				}
			}
			// This sits outside the ignoreGlobalSettings test, so visible applies even to
			// components that opted out; with the defaults (override true, visible true) every
			// found kText2D has visible set to true.
			if (visible.overrideProperty)
			{
				kText2D.visible = visible.visible;
			}
		}
	}
}
