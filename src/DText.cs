/*
 * Declares a screen-text component with settings for content, font, colours, background textures,
 * fixed screen placement, hints, fading and visibility. It also declares the FadeDistance and
 * TextPadding groups it nests. Only TextPadding has logic: its constructor stores the four sides
 * and derives two hidden totals from them.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FadeDistance
{
	public float inner = 0.1f;
	public float outer = 100.0f;
}

[System.Serializable]
public class TextPadding
{
	public int left;
	public int right;
	public int top;
	public int bottom;
	[HideInInspector]
	public int horizontal;
	[HideInInspector]
	public int vertical;

	/// <summary>
	/// With the default (8, 8, 8, 9) used below, horizontal becomes 16 and vertical 17. The totals
	/// are computed only here, so code that changes a side later must recompute them to keep them
	/// equal to the sums.
	/// </summary>
	public TextPadding(int _left, int _right, int _top, int _bottom)
	{
		left = _left;
		right = _right;
		top = _top;
		bottom = _bottom;
		horizontal = left + right;
		vertical = top + bottom;
	}
}

[AddComponentMenu("Accessories/Dummy/DText")]
[System.Serializable]
public class DText : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public Line[] lines = new Line[0];
	public TextModeExclusion excludedFrom;
	public FadeDistance fadeDistance;
	public float fadeSpeed = 4.0f;
	public FontStyle fontStyle = FontStyle.Normal;
	public int fontSize = 22;
	public bool isFixed = false;
	public HorzAlign fixedHorzAlign;
	public VertAlign fixedVertAlign;
	public Vector2 fixedOffset = Vector2.zero;
	public bool hasTexture = true;
	public string hint = "";
	public float hintMaxWidth = 350;
	public float hintUptime = 0;
	public bool hintShowWhenAnimated = true;
	public float offset = 0.0f;
	public TextPadding padding = new TextPadding(8, 8, 8, 9);
	public string text = "";
	public Color textColor = new Color(1, 1, 1, 1);
	public Texture2D texture = null;
	public Texture2D textureSelectedNormal = null;
	public Texture2D textureSelectedWrong = null;
	/// <summary>
	/// Half grey at half alpha, unlike textColor, which is opaque white.
	/// </summary>
	public Color textureColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public bool translatable = true;
	public Transform visibilityObject = null;
	public Vector3 visibilityPoint = Vector3.zero;
	public bool visible = true;
	public TextAlignment alignment = TextAlignment.Center;
	public DText()
	{ // Constructor
	}
	// for internal use
	public int XMLChildren1 = 0;
	public int XMLChildren2;
	public bool ignoreGlobalSettings = false; // if set to true, will not get changed by global settings
}
