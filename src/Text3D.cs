/*
 * Declares a 3D text component with settings for facing the viewer, bending, distance fading,
 * shadow, hint, trigger use and a textured background. It also declares the FadeDistance3D and
 * TextureSettings groups it nests. FadeDistance3D has the same fields and defaults as FadeDistance
 * in DText.cs but is a separate type, so values of one cannot be assigned to the other.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FadeDistance3D
{
	public float inner = 0.1f;
	public float outer = 100.0f;
}

[System.Serializable]
public class TextureSettings
{
	public Vector2 offsetXY;
	public float shaderOffsetZ = 0.0f;
	public bool autoTesselation = true;
	public int tesselation = 20;
	public bool offsetXYRelativeToTextSize = true;
	public float offsetZ = 0.02f;
	/// <summary>
	/// By default the background grows by -0.2 on each axis and the border by 0.7.
	/// </summary>
	public Vector2 growBackground = new Vector2(-0.2f, -0.2f);
	public Vector2 growBorder = new Vector2(0.7f, 0.7f);
	public bool growRelativeToTextSize = true;
}

[AddComponentMenu("Accessories/Dummy/Text3D")]
[System.Serializable]
public class Text3D : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public bool loadFromXML = false;
	public Line[] lines = new Line[0];
	public float bendValue = 0;
	public TextModeExclusion excludedFrom;
	public bool facing = false;
	public bool facingParented = false;
	public bool facingYAxisOnly = false;
	public UpdateIn facingUpdateIn;
	public FadeDistance3D fadeDistance;
	/// <summary>
	/// hasTexture defaults to false here, whereas DText defaults it to true.
	/// </summary>
	public bool hasTexture = false;
	public string hint = "";
	public float hintMaxWidth = 350;
	public float hintUptime = 0;
	public bool hintShowWhenAnimated = true;
	public bool isTrigger = false;
	public Color textColor = Color.white;
	public TextureSettings textureSettings;
	public Color textureColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public bool shadow = false;
	public Color shadowColor = Color.black;
	public Vector3 shadowOffset = new Vector3(0.4f, 0.4f, 0.0f);
	public bool translatable = true;
	public bool visible = true;
	public Text3D()
	{ // Constructor
	}
	// for internal use
	public int XMLChildren1 = 0;
	public int XMLChildren2;
	public bool ignoreGlobalSettings = false; // if set to true, will not get changed by global settings
}
