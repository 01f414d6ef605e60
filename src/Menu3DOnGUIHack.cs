/*
 * Fetches the control bar's button icon style and sets its left and right margins to padding
 * scaled by skin size. Ticking getControlButtonIconStyle in the inspector triggers one fetch, even
 * in edit mode. During play the style is fetched again every frame while a control bar exists.
 */
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class Menu3DOnGUIHack : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public GUIStyle iconStyle;
	public int padding = 5;
	public bool getControlButtonIconStyle;

	private bool updateIconStyle = true;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		if (getControlButtonIconStyle)
		{
			GetControlButtonIconStyle();
			getControlButtonIconStyle = false;
		}

		if (Application.isPlaying && k.controlBar)
		{
			if (updateIconStyle)
			{
				GetControlButtonIconStyle();
			}
		}
	}

	public virtual void GetControlButtonIconStyle()
	{
		if (k.controlBar)
		{
			iconStyle = k.controlBar.GetControlButtonIconStyle();
			if (iconStyle != null)
			{
				// Example: padding 5 with skinSize 1.5 gives 7.5, floored to 7.
				iconStyle.margin.left = Mathf.FloorToInt(padding * kGlobals.skinSize);
				iconStyle.margin.right = Mathf.FloorToInt(padding * kGlobals.skinSize);
			}
		}
	}
}
