/*
 * Captures and restores the full state of a kText2D together with its GameObject's transform. The
 * GameObject overloads check for a kText2D and pass it to the typed overloads, which call
 * base.Setup or base.Apply before copying each setting. Without that component, only the transform
 * is handled. Setup and Apply list the same fields in mirrored order, so a field added to one must
 * be added to the other, or it will be lost on a round trip.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class SerializableText2DData : SerializableTransformData
{
	/// <summary>
	/// These defaults matter only until Setup overwrites every field; applying a new snapshot that
	/// never ran Setup pushes these values onto the target.
	/// </summary>
	public TextAlignment alignment = TextAlignment.Center;
	public bool background = true;
	/// <summary>
	/// The texture fields hold references to the assets themselves; the snapshot does not copy any
	/// texture data.
	/// </summary>
	public Texture2D backgroundTexture = null;
	public Texture2D backgroundSelectedNormal = null;
	public Texture2D backgroundSelectedWrong = null;
	public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public RectSideOffset backgroundBorder = new RectSideOffset(0,0,0,0);
	
	public RectSideOffset backgroundSelectedBorder = new RectSideOffset(20,20,20,20);
	
	public DataType dataType = DataType.XML;
	public TextModeExclusion excludedFrom;
	public FadeDistanceStruct fadeDistance = new FadeDistanceStruct();
	public float fadeSpeed = 4;
	public FontStyle fontStyle = FontStyle.Normal;
	public int fontSize = 20;
	/// <summary>
	/// FormerlySerializedAs lets data saved under the key fixed load into isFixed.
	/// </summary>
	[FormerlySerializedAs("fixed")]
	public bool isFixed = false;
	public FixedAlignTo fixedAlignTo;
	public HorizontalAlign fixedHorzAlign;
	public VerticalAlign fixedVertAlign;
	public Vector2 fixedOffset = Vector2.zero;
	public bool hideOnEdges = false;
	public string hint = "";
	public kHint customHint;
	public float hintMaxWidth = 350;
	public bool hintShowWhenAnimated = true;
	public float hintUptime = 0;
	public bool ignoreRightToLeft = false;
	public string jsonDataGroupId = "";
	public string jsonDataId = "";
	public int jsonDataIndex;
	public float lineSpacing = 0.95f;
	public bool loadFromDataFile = true;
	/// <summary>
	/// Setup stores the component's own array, not a copy. Replacing an element there later also
	/// shows up here, and Apply hands that same array back.
	/// </summary>
	public kLine[] lines = new kLine[0];
	public RectSideOffset padding = new RectSideOffset(8,8,8,9);
	public bool stuck = false;
	public float stuckFadeout = 0.1f;
	public RectSideOffset stuckMargins = new RectSideOffset(20, 20, 10, 10);
	public string text = "";
	public Color textColor = new Color(1, 1, 1, 1);
	public bool translatable = true;
	/// <summary>
	/// Holds a reference to the Transform object, not its position at capture time.
	/// </summary>
	public Transform visibilityObject;
	public Vector3 visibilityPoint;
	public float visibilityOffset;
	public bool visible = true;
	public int xmlParentIndex;
	public int xmlChildIndex;
	
	public bool ignoreGlobalSettings = false;
	
	/// <summary>
	/// The transform is captured exactly once on either path, because the kText2D overload calls
	/// base.Setup itself.
	/// </summary>
	public override void Setup(GameObject objectReference)
	{
		if(objectReference.GetComponent<kText2D>())
		{
			Setup(objectReference.GetComponent<kText2D>());
			return;
		}
		else
		{
			base.Setup(objectReference);
		}
	}
	
	public override void Apply(GameObject objectReference)
	{
		if(objectReference.GetComponent<kText2D>())
		{
			Apply(objectReference.GetComponent<kText2D>());
			return;
		}
		
		base.Apply(objectReference);
	}
	
	/// <summary>
	/// The base transform fields are read first. After that, every component field is assigned one
	/// to one, with no checks or conversion.
	/// </summary>
	public virtual void Setup(kText2D text2D)
	{
		base.Setup(text2D.gameObject);
		alignment = text2D.alignment;
		background = text2D.background;
		backgroundTexture = text2D.backgroundTexture;
		backgroundSelectedNormal = text2D.backgroundSelectedNormal;
		backgroundSelectedWrong = text2D.backgroundSelectedWrong;
		backgroundColor = text2D.backgroundColor;
		backgroundBorder = text2D.backgroundBorder;
		backgroundSelectedBorder = text2D.backgroundSelectedBorder;
		dataType = text2D.dataType;
		excludedFrom = text2D.excludedFrom;
		fadeDistance = text2D.fadeDistance;
		fadeSpeed = text2D.fadeSpeed;
		fontSize = text2D.fontSize;
		fontStyle = text2D.fontStyle;
		isFixed = text2D.isFixed;
		fixedAlignTo = text2D.fixedAlignTo;
		fixedHorzAlign = text2D.fixedHorzAlign;
		fixedVertAlign = text2D.fixedVertAlign;
		fixedOffset = text2D.fixedOffset;
		hideOnEdges = text2D.hideOnEdges;
		customHint = text2D.customHint;
		hint = text2D.hint;
		hintMaxWidth = text2D.hintMaxWidth;
		hintShowWhenAnimated = text2D.hintShowWhenAnimated;
		hintUptime = text2D.hintUptime;
		ignoreRightToLeft = text2D.ignoreRightToLeft;
		jsonDataGroupId = text2D.jsonDataGroupId;
		jsonDataId = text2D.jsonDataId;
		jsonDataIndex = text2D.jsonDataIndex;
		lineSpacing = text2D.lineSpacing;
		loadFromDataFile = text2D.loadFromDataFile;
		lines = text2D.lines;
		padding = text2D.padding;
		stuck = text2D.stuck;
		stuckFadeout = text2D.stuckFadeout;
		stuckMargins = text2D.stuckMargins;
		text = text2D.text;
		textColor = text2D.textColor;
		translatable = text2D.translatable;
		visibilityObject = text2D.visibilityObject;
		visibilityPoint = text2D.visibilityPoint;
		visibilityOffset = text2D.visibilityOffset;
		visible = text2D.visible;
		xmlParentIndex = text2D.xmlParentIndex;
		xmlChildIndex = text2D.xmlChildIndex;
		ignoreGlobalSettings = text2D.ignoreGlobalSettings;
	}
	
	/// <summary>
	/// Mirrors Setup field for field, writing the transform before any of the text settings.
	/// </summary>
	public virtual void Apply(kText2D text2D)
	{
		base.Apply(text2D.gameObject);
		text2D.alignment = alignment;
		text2D.background = background;
		text2D.backgroundTexture = backgroundTexture;
		text2D.backgroundSelectedNormal = backgroundSelectedNormal;
		text2D.backgroundSelectedWrong = backgroundSelectedWrong;
		text2D.backgroundColor = backgroundColor;
		text2D.backgroundBorder = backgroundBorder;
		text2D.backgroundSelectedBorder = backgroundSelectedBorder;
		text2D.dataType = dataType;
		text2D.excludedFrom = excludedFrom;
		text2D.fadeDistance = fadeDistance;
		text2D.fadeSpeed = fadeSpeed;
		text2D.fontSize = fontSize;
		text2D.fontStyle = fontStyle;
		text2D.isFixed = isFixed;
		text2D.fixedAlignTo = fixedAlignTo;
		text2D.fixedHorzAlign = fixedHorzAlign;
		text2D.fixedVertAlign = fixedVertAlign;
		text2D.fixedOffset = fixedOffset;
		text2D.hideOnEdges = hideOnEdges;
		text2D.customHint = customHint;
		text2D.hint = hint;
		text2D.hintMaxWidth = hintMaxWidth;
		text2D.hintShowWhenAnimated = hintShowWhenAnimated;
		text2D.hintUptime = hintUptime;
		text2D.ignoreRightToLeft = ignoreRightToLeft;
		text2D.jsonDataGroupId = jsonDataGroupId;
		text2D.jsonDataId = jsonDataId;
		text2D.jsonDataIndex = jsonDataIndex;
		text2D.lineSpacing = lineSpacing;
		text2D.loadFromDataFile = loadFromDataFile;
		text2D.lines = lines;
		text2D.padding = padding;
		text2D.stuck = stuck;
		text2D.stuckFadeout = stuckFadeout;
		text2D.stuckMargins = stuckMargins;
		text2D.text = text;
		text2D.textColor = textColor;
		text2D.translatable = translatable;
		text2D.visibilityObject = visibilityObject;
		text2D.visibilityPoint = visibilityPoint;
		text2D.visibilityOffset = visibilityOffset;
		text2D.visible = visible;
		text2D.xmlParentIndex = xmlParentIndex;
		text2D.xmlChildIndex = xmlChildIndex;
		text2D.ignoreGlobalSettings = ignoreGlobalSettings;
	}
}
