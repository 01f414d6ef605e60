/*
 * Sizes and places a GUITexture from normalized settings. The landscape structure is used when the
 * screen width is at least the height, and portainStructure otherwise. UpdateGuiTexture runs on
 * Awake, and every frame when updateRealTime is set. It either stretches the texture to maxSizeN
 * or scales it keeping its aspect ratio to fit inside that box, then positions it by positionN and
 * pivotN. OnGUI can draw a test box over the same area, and mouse-up clicks are forwarded by
 * SendMessage to a target's OnGuiTextureEvent.
 */
using UnityEngine;
using System;

/// <summary>
/// positionN and maxSizeN are multiplied by the screen size, while pivotN is multiplied by the
/// texture rect's own size.
/// </summary>
[Serializable]
public class GuiTexturePositionerStructure
{
	public Texture2D texture;

	public Vector2 pivotN = new Vector2(0.5f, 0.5f);
	public Vector2 positionN = new Vector2(0.5f, 0.5f);
	public Vector2 maxSizeN = new Vector2(1.0f, 1.0f);
}

[Serializable]
public class GuiTexturePositionerHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Empty by default. A target reached from GuiTexturePositioner gets an array holding the event
	/// value and the sending positioner.
	/// </summary>
	public virtual void OnGuiTextureEvent(object[] _params)
	{
	}
}

[Serializable]
public class GuiTexturePositioner : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public static string version = "1.1.5";

	public GuiTexturePositionerStructure landscapeStructure = new GuiTexturePositionerStructure();
	public GuiTexturePositionerStructure portainStructure = new GuiTexturePositionerStructure();

	public GameObject callOnGuiTextureEventTarget = null;

	public bool strecthTexture = false;
	public bool updateRealTime = false;

	public bool testBoxShow = false;

	/// <summary>
	/// Set by UpdateGuiTexture; OnGUI reads it, so it depends on Awake having run first.
	/// </summary>
	private GuiTexturePositionerStructure actual;
	private Rect tempRect;

	public virtual void Awake()
	{
		UpdateGuiTexture();
	}

	public virtual void OnGUI()
	{
		if (testBoxShow == true)
		{
			Vector2 testSize = actual.maxSizeN;
			testSize.x *= Screen.width;
			testSize.y *= Screen.height;

			// GUI rects measure y downward from the top, so y is flipped here to match the
			// bottom-up pixelInset placement used below.
			GUI.Box(new Rect(Screen.width * actual.positionN.x - (actual.pivotN.x * testSize.x), Screen.height - testSize.y - ((Screen.height * actual.positionN.y) - (actual.pivotN.y * testSize.y)), testSize.x, testSize.y), "Test Rect: " + (Screen.width >= Screen.height ? "Landscape" : "Portain"));
		}
	}

	public virtual void UpdateGuiTexture()
	{
		float newSizeWidth = 0;
		float newSizeHeight = 0;
		float newMultiplier = 0;

		if (Screen.width >= Screen.height)
		{
			actual = landscapeStructure;
		}
		else
		{
			actual = portainStructure;
		}

		this.GetComponent<GUITexture>().texture = actual.texture;

		if (strecthTexture == true)
		{
			tempRect = GetComponent<GUITexture>().pixelInset;

			tempRect.width = actual.maxSizeN.x * Screen.width;
			tempRect.height = actual.maxSizeN.y * Screen.height;

			GetComponent<GUITexture>().pixelInset = tempRect;
		}
		else
		{
			// For example, with a 1000x500 screen, maxSizeN (0.5,0.5) and a 200x150 texture: the
			// width-first pass gives 500x375. Since 375 exceeds 250, the height pass gives 250
			// with a multiplier of 250/150, so the width becomes about 333.
			if (GetComponent<GUITexture>().texture.width >= GetComponent<GUITexture>().texture.height)
			{
				newSizeWidth = Screen.width * actual.maxSizeN.x;
				newMultiplier = newSizeWidth / GetComponent<GUITexture>().texture.width;

				tempRect = GetComponent<GUITexture>().pixelInset;

				tempRect.width = newSizeWidth;
				tempRect.height = GetComponent<GUITexture>().texture.height * newMultiplier;

				GetComponent<GUITexture>().pixelInset = tempRect;

				if (GetComponent<GUITexture>().pixelInset.height > actual.maxSizeN.y * Screen.height)
				{
					newSizeHeight = Screen.height * actual.maxSizeN.y;
					newMultiplier = newSizeHeight / GetComponent<GUITexture>().texture.height;

					tempRect = GetComponent<GUITexture>().pixelInset;

					tempRect.height = newSizeHeight;
					tempRect.width = GetComponent<GUITexture>().texture.width * newMultiplier;

					GetComponent<GUITexture>().pixelInset = tempRect;
				}
			}
			else
			{
				newSizeHeight = Screen.height * actual.maxSizeN.y;
				newMultiplier = newSizeHeight / GetComponent<GUITexture>().texture.height;

				tempRect = GetComponent<GUITexture>().pixelInset;

				tempRect.height = newSizeHeight;
				tempRect.width = GetComponent<GUITexture>().texture.width * newMultiplier;

				GetComponent<GUITexture>().pixelInset = tempRect;

				if (GetComponent<GUITexture>().pixelInset.width > actual.maxSizeN.x * Screen.width)
				{
					newSizeWidth = Screen.width * actual.maxSizeN.x;
					newMultiplier = newSizeWidth / GetComponent<GUITexture>().texture.width;

					tempRect = GetComponent<GUITexture>().pixelInset;

					tempRect.width = newSizeWidth;
					tempRect.height = GetComponent<GUITexture>().texture.height * newMultiplier;

					GetComponent<GUITexture>().pixelInset = tempRect;
				}
			}
		}

		tempRect = GetComponent<GUITexture>().pixelInset;

		// For example, with screen width 1000, positionN.x 0.5, pivotN.x 0.5 and inset width 500,
		// x = 500 - 250 = 250.
		tempRect.x = Screen.width * actual.positionN.x - (actual.pivotN.x * GetComponent<GUITexture>().pixelInset.width);
		tempRect.y = Screen.height * actual.positionN.y - (actual.pivotN.y * GetComponent<GUITexture>().pixelInset.height);

		GetComponent<GUITexture>().pixelInset = tempRect;
	}

	public virtual void Update()
	{
		if (updateRealTime == true)
		{
			UpdateGuiTexture();
		}
	}

	public virtual void OnMouseUpAsButton()
	{
		if (callOnGuiTextureEventTarget)
		{
			// DontRequireReceiver means a target without an OnGuiTextureEvent method raises no
			// error.
			callOnGuiTextureEventTarget.SendMessage("OnGuiTextureEvent", new object[] { GuiTextureEvent.OnMouseUpAsButton, this }, SendMessageOptions.DontRequireReceiver);
		}
	}
}

[Serializable]
public class GuiTexturePositionerUrlHandlerStruct
{
	public RuntimePlatform runTarget;
	public string urlToOpen;
}
