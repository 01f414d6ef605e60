/*
 * Detects taps on two menu button areas at the bottom-left and bottom-right of the screen and
 * opens the popup menu from the tapped corner. LateUpdate rebuilds both rectangles each frame from
 * the current skin's Menu Button style, but only while the button, menu bar, popup menu, scene and
 * skin are all ready. A single touch that begins inside either area, with no other GUI element
 * claiming it, shows the popup anchored at that corner and hides the menu button bar. The
 * remaining methods let other controls hit-test against these areas.
 */
using UnityEngine;

[System.Serializable, AddComponentMenu("Teltatix Assets NG/Service/Camera/MenuButton")]
public class kMenuButton : kModifiedInput
{
	public float rectWidth = 45;	// width of the button

	private Rect rectLeft = kConstants.NULLRECT;
	private Rect rectRight = kConstants.NULLRECT;

	public virtual void LateUpdate()
	{
		if (kGlobals.menuButtonVisible && k.menuButtonBar.IsVisible() &&
			k.popupMenu.popupMenuEnabled && k.menuButtonBar.initialized && kGlobals.sceneStarted && k.skinManager.GetCurrentGUISkin())
		{
			GUIStyle menuButtonStyle = k.skinManager.GetCurrentGUISkin().GetStyle ("Menu Button");
			// The height includes the style's fixed height plus its top and bottom margins, for
			// example 40 + 5 + 5 = 50 px.
			float rectHeight = menuButtonStyle.fixedHeight + menuButtonStyle.margin.top + menuButtonStyle.margin.bottom;
			float mirroredY = kUtils.ReverseY(kScreen.rect.bottom);

			// The width scales with skin size (45 × 1.5 = 67.5 px), and the right rectangle starts
			// that far in from the right edge.
			rectLeft = new Rect(kScreen.rect.left, mirroredY, (this.rectWidth * kGlobals.skinSize), rectHeight);
			rectRight = new Rect(kScreen.rect.right - (this.rectWidth * kGlobals.skinSize), mirroredY, (this.rectWidth * kGlobals.skinSize), rectHeight);

			if (Input.touchCount == 1)
			{
				Touch touch = Input.GetTouch(0);

				// Just began to touch
				if ((touch.phase == TouchPhase.Began) && k.input.IsTouchFree(FreeExclude.GUIElement, FreeExclude.ContrastBar, 
					FreeExclude.ZoomBar, FreeExclude.MenuButton, FreeExclude.Text2D, FreeExclude.Text3D))
				{
					if (rectLeft.Contains(touch.position))
					{
						k.popupMenu.Show((new Vector2(kScreen.rect.left, kScreen.rect.bottom)));
						k.menuButtonBar.Hide();
					}
					else if (rectRight.Contains(touch.position))
					{
						k.popupMenu.Show((new Vector2(kScreen.rect.right, kScreen.rect.bottom)));
						k.menuButtonBar.Hide();
					}
				}
			}
		}
	}

	public virtual bool IsMouseOverButton()
	{
		return (enabled && kGlobals.menuButtonVisible && k.popupMenu.popupMenuEnabled && (rectLeft.Contains(Input.mousePosition) || rectRight.Contains(Input.mousePosition)));
	}

	public virtual bool IsTouchOverButton()
	{
		// Tests the newest touch.
		bool hover = (Input.touchCount > 0 &&	(rectLeft.Contains(Input.GetTouch(Input.touchCount - 1).position) || 
			rectRight.Contains(Input.GetTouch(Input.touchCount - 1).position)));
		return (enabled && kGlobals.menuButtonVisible && k.popupMenu.popupMenuEnabled && Input.touchCount > 0 && hover);
	}

	public virtual Rect GetLeftRect()
	{
		// Returns kConstants.NULLRECT while the menu button or popup menu is disabled, so callers
		// do not see a stale rectangle.
		if (!kGlobals.menuButtonVisible || !k.popupMenu.popupMenuEnabled)
			return kConstants.NULLRECT;

		return rectLeft;
	}

	public virtual Rect GetRightRect()
	{
		if (!kGlobals.menuButtonVisible || !k.popupMenu.popupMenuEnabled)
			return kConstants.NULLRECT;

		return rectRight;
	}
}
