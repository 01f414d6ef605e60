/*
 * Shows one thumbnail image for a control button, fading it in above the button's rect and out
 * again. Calling Show while a thumbnail is visible either toggles it off (same parent) or queues
 * the new one. Update then fades out, hides and shows the queued thumbnail. ThumbnailStruct
 * objects are kept by reference, so hiding resets the caller's object.
 */
using UnityEngine;

[System.Serializable]
public class ThumbnailStruct
{
	public Texture2D image;
	public ControlButtonStruct parent;
	/// <summary>
	/// kConstants.NULLRECT marks an unset rect; OnGUI draws nothing while it is set.
	/// </summary>
	public Rect parentRect = kConstants.NULLRECT;

	public virtual void ResetData()
	{
		image = null;
		parent = null;
		parentRect = kConstants.NULLRECT;
	}

	public virtual bool HasParent()
	{
		return (parent != null);
	}
}

[AddComponentMenu("Teltatix Assets NG/Service/GUI/Thumbnail")]
[System.Serializable]
public class kThumbnail : kGUIBase
{
	public float speed = 10f;

	private float currentAlpha = 0f;
	private GUIFadingState fadingState = GUIFadingState.None;
	private bool isSwitching = false;
	private Color tempColor;
	private ThumbnailStruct thumbnail = new ThumbnailStruct();
	/// <summary>
	/// Thumbnail queued to show once the current fade-out ends.
	/// </summary>
	private ThumbnailStruct switchToThumbnail = new ThumbnailStruct();

	public virtual void Awake()
	{
		SetEnabled(false);
	}

	public virtual void Update()
	{
		if (fadingState != GUIFadingState.None)
		{
			switch (fadingState)
			{
				case GUIFadingState.FadingIn:
					{
						// Lerp only approaches its target, so the 0.98 and 0.02 thresholds snap
						// the alpha. With speed 10 and deltaTime 0.016 each frame covers about 16%
						// of the remaining gap.
						currentAlpha = Mathf.Lerp(currentAlpha, 1f, Time.deltaTime * speed);
						if (currentAlpha > 0.98f)
						{
							fadingState = GUIFadingState.None;
							currentAlpha = 1f;
						}
						break;
					}
				case GUIFadingState.FadingOut:
					{
						currentAlpha = Mathf.Lerp(currentAlpha, 0f, Time.deltaTime * speed);
						if (currentAlpha < 0.02f)
						{
							// Copied into locals first because OnDisable clears both fields.
							bool _isSwitching = isSwitching;
							ThumbnailStruct _switchToThumbnail = switchToThumbnail;

							HideImmediate();

							if (_isSwitching)
							{
								Show(_switchToThumbnail);
							}
						}
						break;
					}
			}
		}
	}

	public virtual void Show(ThumbnailStruct _thumbnail)
	{
		if (enabled)
		{
			// A second Show for the same parent hides the thumbnail instead of reshowing it.
			if (thumbnail.parent == _thumbnail.parent)
			{
				Hide();
				return;
			}

			switchToThumbnail = _thumbnail;
			isSwitching = true;

			Hide();

			return;
		}

		// Reached only when the component is disabled: it stores the reference, starts from
		// transparent and fires the show event.
		SetThumbnail(_thumbnail);

		currentAlpha = 0f;
		fadingState = GUIFadingState.FadingIn;
		isSwitching = false;
		switchToThumbnail = null;

		SetEnabled(true);

		kService.events.DoThumbnailShow(_thumbnail);
	}

	public virtual void Hide()
	{
		if (enabled)
		{
			fadingState = GUIFadingState.FadingOut;
		}
	}

	/// <summary>
	/// Fires the hide event before ResetData, so listeners still see the data. Afterwards thumbnail
	/// is null until the next Show.
	/// </summary>
	public virtual void HideImmediate()
	{
		SetEnabled(false);

		kService.events.DoThumbnailHide(thumbnail);
		thumbnail.ResetData();
		thumbnail = null;
	}

	public virtual ThumbnailStruct GetThumbnail()
	{
		return thumbnail;
	}

	private void SetThumbnail(ThumbnailStruct _thumbnail)
	{
		thumbnail = _thumbnail;
	}

	public virtual void OnGUI()
	{
		if (thumbnail != null)
		{
			// Requires an image, a parent and a set rect before drawing.
			if (thumbnail.image && thumbnail.parent != null && thumbnail.parentRect != kConstants.NULLRECT)
			{
				GUI.skin = k.skinManager.GetCurrentGUISkin();
				GUI.depth = kConstants.GUI_DEPTH_THUMBNAIL;

				tempColor = GUI.color;
				tempColor.a = currentAlpha;
				GUI.color = tempColor;

				GUIStyle boxStyle = GUI.skin.GetStyle("Thumbnail");
				int imageWidth = Mathf.FloorToInt(kConstants.THUMBNAIL_WIDTH * kGlobals.skinSize);
				int imageHeight = Mathf.FloorToInt(kConstants.THUMBNAIL_HEIGHT * kGlobals.skinSize);

				// Centres the box on the parent horizontally. Example: parent x 100, width 60,
				// image width 80 gives x = 100 + 30 - 40 = 90. The y value puts the box's bottom
				// at parentRect.y, measured up from the screen bottom.
				Rect drawRect = new Rect(
					thumbnail.parentRect.x + (thumbnail.parentRect.width / 2) - imageWidth / 2,
					kScreen.rect.bottom - thumbnail.parentRect.y - imageHeight - boxStyle.padding.top - boxStyle.padding.bottom + (boxStyle.margin.top - boxStyle.margin.bottom),
					imageWidth + boxStyle.padding.left + boxStyle.padding.right,
					imageHeight + boxStyle.padding.top + boxStyle.padding.bottom
				);

				if (drawRect.x < 1f)
				{
					drawRect.x = 1f;
				}
				else if ((drawRect.x + drawRect.width) > kScreen.rect.right)
				{
					drawRect.x = kScreen.rect.right - drawRect.width;
				}
				// The margin offset is applied after clamping, so it can shift the box slightly
				// past the clamp.
				drawRect.x = drawRect.x + (boxStyle.margin.left - boxStyle.margin.right);

				GUI.BeginGroup(drawRect, "", boxStyle);
				GUI.DrawTexture(new Rect(boxStyle.padding.left, boxStyle.padding.top, imageWidth, imageHeight), thumbnail.image);
				GUI.EndGroup();

				// Alpha goes back to 1 so later GUI drawing is not faded.
				tempColor = GUI.color;
				tempColor.a = 1f;
				GUI.color = tempColor;
			}
		}
	}

	public virtual void OnDisable()
	{
		fadingState = GUIFadingState.None;
		currentAlpha = 0f;

		isSwitching = false;
		switchToThumbnail = null;
	}
}
