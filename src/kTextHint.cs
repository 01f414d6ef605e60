/*
 * Measures a hint's text, places a box for it next to its parent text element (2D or 3D) or at a
 * fixed position, keeps the box on screen and draws it inside a scroll view. Content runs in each
 * GUI pass: it calls CalcRect, then stores viewRect and scrollSize for later use. Update reads
 * those values to turn one-finger drags into smoothed scrolling, and a quick sideways swipe hides
 * the hint. Content sets canScroll from the current event, so a drag the GUI has already consumed
 * overrides the touch scrolling.
 */
using UnityEngine;

[AddComponentMenu("Teltatix Assets NG/Service/GUI/TextHint")]
[System.Serializable]
public class kTextHint : kHint
{
	/// <summary>
	/// Update eases currentScrollY toward desiredScrollY. Content sets both to scrollPosition.y
	/// when the GUI consumes an event.
	/// </summary>
	protected float currentScrollY = 0f;
	protected float desiredScrollY = 0f;
	/// <summary>
	/// scrollThreshold is the gap below which isScrolling clears. scrollDamping is the lerp rate,
	/// and a value of zero or less makes the scroll jump straight to the target.
	/// </summary>
	public float scrollThreshold = 5f;
	public float scrollDamping = 5f;
	public float scrollSpeed = 1f;
	protected Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// Visible box written by Content after CalcRect returns, so CalcRect's 3D branch reads the
	/// height from the previous GUI pass.
	/// </summary>
	protected Rect viewRect = new Rect(0f, 0f, 0f, 0f);
	protected bool canScroll = true;
	protected bool scrollable = true;
	protected bool isTouched = false;
	protected bool canGesture = false;
	protected bool isScrolling = false;
	/// <summary>
	/// Largest scroll offset, drawRect height minus viewRect height; it is zero when the text fits.
	/// </summary>
	protected float scrollSize = 0f;
	protected GUIStyle scrollbarStyle;

	protected override Rect CalcRect(Vector2 size, bool isRTL)
	{
		Rect parentRect = new Rect();
		Rect tempRect = new Rect(0f, 0f, size.x, (k.textHint.maxHeight < size.y) ? k.textHint.maxHeight : size.y);

		if (hint.parent)
		{
			if (hint.IsParentText2D())
			{
				// With a 2D parent the hint starts on the parent's near corner (the right edge for
				// RTL), shifted by a pixel correction that depends on whether the parent shows a
				// background.
				parentRect = kUtils.ReverseY((hint.parent as kText2D).GetScreenRect());

				if ((hint.parent as kText2D).IsBackgroundVisible())
				{
					if (isRTL)
					{
						tempRect.x = parentRect.x + parentRect.width - size.x - pixelCorrection.bgText2D.x;
					}
					else
					{
						tempRect.x = parentRect.x + pixelCorrection.bgText2D.x;
					}
					tempRect.y = parentRect.y + pixelCorrection.bgText2D.y;
				}
				else
				{
					if (isRTL)
					{
						tempRect.x = parentRect.x + parentRect.width - size.x - pixelCorrection.text2D.x;
					}
					else
					{
						tempRect.x = parentRect.x + pixelCorrection.text2D.x;
					}
					tempRect.y = parentRect.y + pixelCorrection.text2D.y;
				}
			}
			else if (hint.IsParentText3D())
			{
				parentRect = kUtils.ReverseY((hint.parent as kText3D).GetScreenRect());
				(hint.parent as kText3D).IsBackgroundVisible();

				// Converts the hint object's viewport point to screen pixels with the y axis
				// flipped, so it can be compared with the parent's centre.
				Vector3 pointer = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().WorldToViewportPoint((hint.parent as kText3D).GetHintObject().transform.position);
				pointer.x = pointer.x * Screen.width;
				pointer.y = kUtils.ReverseY(pointer.y * Screen.height);

				Vector2 center = new Vector2(parentRect.x + parentRect.width * 0.5f, parentRect.y + parentRect.height * 0.5f);

				// The quadrant of the pointer relative to the parent's centre chooses the side. A
				// non-facing parent with the pointer below centre puts the hint under the parent;
				// otherwise it goes beside or above it.
				if (pointer.x > center.x)
				{
					if (!(hint.parent as kText3D).facing && pointer.y > center.y)
					{
						if (isRTL)
						{
							tempRect.x = parentRect.x + parentRect.width - tempRect.width;
							tempRect.y = parentRect.y + parentRect.height;

							if (tempRect.x < kScreen.rect.left)
							{
								tempRect.y = parentRect.y + parentRect.height;

								if ((tempRect.y + tempRect.height) > kScreen.rect.bottom)
								{
									tempRect.y = parentRect.y - viewRect.height;
								}
							}
						}
						else
						{
							tempRect.x = parentRect.x + parentRect.width;
							tempRect.y = parentRect.y + parentRect.height;

							if ((tempRect.x + tempRect.width) > kScreen.rect.right)
							{
								tempRect.y = parentRect.y + parentRect.height;

								if ((tempRect.y + tempRect.height) > kScreen.rect.bottom)
								{
									tempRect.y = parentRect.y - viewRect.height;
								}
							}
						}
					}
					else
					{
						if (isRTL)
						{
							tempRect.x = parentRect.x + parentRect.width - tempRect.width;
							tempRect.y = parentRect.y - viewRect.height;

							if (tempRect.x < kScreen.rect.left)
							{
								tempRect.y = parentRect.y - viewRect.height;

								if (tempRect.y < kScreen.rect.top)
								{
									tempRect.y = parentRect.y + parentRect.height;
								}
							}
						}
						else
						{
							tempRect.x = parentRect.x + parentRect.width;
							tempRect.y = parentRect.y;

							if ((tempRect.x + tempRect.width) > kScreen.rect.right)
							{
								tempRect.y = parentRect.y - viewRect.height;

								if (tempRect.y < kScreen.rect.top)
								{
									tempRect.y = parentRect.y + parentRect.height;
								}
							}
						}
					}
				}
				else
				{
					if (!(hint.parent as kText3D).facing && pointer.y > center.y)
					{
						if (isRTL)
						{
							tempRect.x = parentRect.x - viewRect.width;
							tempRect.y = parentRect.y + parentRect.height;

							if (tempRect.x < kScreen.rect.left)
							{
								tempRect.y = parentRect.y + parentRect.height;

								if ((tempRect.y + tempRect.height) > kScreen.rect.bottom)
								{
									tempRect.y = parentRect.y - viewRect.height;
								}
							}
						}
						else
						{
							tempRect.x = parentRect.x;
							tempRect.y = parentRect.y + parentRect.height;

							if ((tempRect.x + tempRect.width) > kScreen.rect.right)
							{
								tempRect.y = parentRect.y + parentRect.height;

								if ((tempRect.y + tempRect.height) > kScreen.rect.bottom)
								{
									tempRect.y = parentRect.y - viewRect.height;
								}
							}
						}
					}
					else
					{
						if (isRTL)
						{
							tempRect.x = parentRect.x - tempRect.width;
							tempRect.y = parentRect.y;

							if (tempRect.x < kScreen.rect.left)
							{
								tempRect.y = parentRect.y - viewRect.height;

								if (tempRect.y < kScreen.rect.top)
								{
									tempRect.y = parentRect.y + parentRect.height;
								}
							}
						}
						else
						{
							tempRect.x = parentRect.x;
							tempRect.y = parentRect.y - viewRect.height;

							if ((tempRect.x + tempRect.width) > kScreen.rect.right)
							{
								tempRect.y = parentRect.y - viewRect.height;

								if (tempRect.y < kScreen.rect.top)
								{
									tempRect.y = parentRect.y + parentRect.height;
								}
							}
						}
					}
				}
			}

			// Horizontal clamp. Example: screen right 800, 2D parent at x 700 with width 80, hint
			// width 200. The hint overflows, but 780 fits, so x = 700 + 80 - 200 = 580,
			// right-aligning the hint with the parent.
			if (tempRect.x < kScreen.rect.left)
			{
				tempRect.x = kScreen.rect.left;
			}
			else if (hint.IsParentText2D() && (tempRect.x + tempRect.width) > kScreen.rect.right && ((tempRect.x + parentRect.width) < kScreen.rect.right))
			{
				tempRect.x = tempRect.x + parentRect.width - tempRect.width;
			}
			else if ((tempRect.x + tempRect.width) > kScreen.rect.right)
			{
				tempRect.x = kScreen.rect.right - tempRect.width;
			}

			// Checked again because a hint wider than the screen can be pushed past the left edge
			// by the right clamp.
			if (tempRect.x < kScreen.rect.left)
			{
				tempRect.x = kScreen.rect.left;
			}

			if (hint.IsParentText2D())
			{
				// Space above the parent's top edge and below parentRect.y, floored to whole
				// pixels.
				int upperSpace = Mathf.FloorToInt(parentRect.y - parentRect.height - kScreen.rect.top);
				int lowerSpace = Mathf.FloorToInt(kScreen.rect.bottom - parentRect.y);

				// Below is preferred if the hint fits there, then above. Otherwise the larger side
				// is used and maxHeight shrinks to it. Example: lower 120, upper 300, height 200
				// gives UpperNormal.
				if (fadingState != GUIFadingState.FadingOut)
				{
					if (lowerSpace > tempRect.height)
					{
						hintSizeType = HintSizeType.LowerNormal;

						tempRect.y = parentRect.y;
					}
					else if (upperSpace > tempRect.height)
					{
						hintSizeType = HintSizeType.UpperNormal;

						tempRect.y = parentRect.y - tempRect.height - parentRect.height;
					}
					else if (lowerSpace > upperSpace)
					{
						hintSizeType = HintSizeType.LowerMinimized;
						maxHeight = lowerSpace;

						tempRect.y = parentRect.y;
					}
					else
					{
						hintSizeType = HintSizeType.UpperMinimized;
						tempRect.y = kScreen.rect.top;
						maxHeight = Mathf.FloorToInt(parentRect.y - parentRect.height - kScreen.rect.top);
					}
				}
				else
				{
					// While fading out, the stored size type is reused so the hint does not jump
					// to another side while it disappears.
					if (hintSizeType == HintSizeType.LowerNormal)
					{
						tempRect.y = parentRect.y;
					}
					else  if (hintSizeType == HintSizeType.UpperNormal)
					{
						tempRect.y = parentRect.y - tempRect.height - parentRect.height;
					}
					else  if (hintSizeType == HintSizeType.LowerMinimized)
					{
						maxHeight = lowerSpace;

						tempRect.y = parentRect.y;
					}
					else
					{
						tempRect.y = kScreen.rect.top;
						maxHeight = Mathf.FloorToInt(parentRect.y - parentRect.height - kScreen.rect.top);
					}
				}
			}
			else if (hint.IsParentText3D())
			{
				// A 3D hint that spills vertically is pinned to the screen edge if it sits fully
				// beside the parent. Otherwise it is moved below or above the parent with a
				// one-pixel gap.
				if (tempRect.y < kScreen.rect.top)
				{
					if (tempRect.x >= parentRect.x + parentRect.width || tempRect.x <= parentRect.x - tempRect.width)
					{
						tempRect.y = kScreen.rect.top;
					}
					else
					{
						tempRect.y = parentRect.y + parentRect.height + 1f;
					}
				}
				else if (tempRect.y + tempRect.height > kScreen.rect.bottom)
				{
					if (tempRect.x >= parentRect.x + parentRect.width || tempRect.x <= parentRect.x - tempRect.width)
					{
						tempRect.y = kScreen.rect.bottom - tempRect.height - 1f;
					}
					else
					{
						tempRect.y = tempRect.y - parentRect.height - tempRect.height - 1f;
					}
				}
			}
		}
		else
		{
			// Without a parent, hint.position is used as an offset from the screen's top-left
			// corner. A hint that overflows the bottom flips up by its own height.
			tempRect.x = hint.position.x;
			tempRect.y = kScreen.rect.top + hint.position.y;

			if (tempRect.x < kScreen.rect.left)
			{
				tempRect.x = kScreen.rect.left;
			}
			else if (tempRect.x + tempRect.width > kScreen.rect.right)
			{
				tempRect.x = kScreen.rect.right - tempRect.width;
			}
			if (tempRect.y < kScreen.rect.top)
			{
				tempRect.y = kScreen.rect.top;
			}
			else if (tempRect.y + tempRect.height > kScreen.rect.bottom)
			{
				tempRect.y = tempRect.y - tempRect.height;
			}
		}

		tempRect.height = size.y;
		return tempRect;
	}

	public override void Update()
	{
		base.Update();

		if (enabled)
		{
			StoreOldAxes();

			bool isRTL = k.data.IsRightToLeft();

			if (Input.touchCount == 1)
			{
				if (IsPositionOverScroll(Input.GetTouch(0).position))
				{
					Touch touch;

					touch = Input.touches[0];

					if (touch.phase == TouchPhase.Began)
					{
						isTouched = true;
					}
					else if (touch.phase == TouchPhase.Moved && isTouched)
					{
						// Scales the drag to this frame's length. A zero touch.deltaTime gives
						// Infinity or NaN, so the ratio falls back to 1.
						float timeStep = Time.deltaTime / touch.deltaTime;

						if (timeStep == 0 || float.IsNaN(timeStep) || float.IsInfinity(timeStep))
						{
							timeStep = 1f;
						}

						Vector2 moveVector = touch.deltaPosition * timeStep;
						// A swipe counts only when the vertical movement is under 10 and the
						// horizontal movement passes 50 in the reading direction.
						if (canGesture && Mathf.Abs(moveVector.y) < 10f)
						{
							if ((isRTL && moveVector.x < -50f) || (!isRTL && moveVector.x > 50f))
							{
								Hide();
							}
						}
						// Drag distance accumulates into the target. Any vertical motion marks
						// scrolling and closes an open submenu.
						if (canScroll && scrollable)
						{
							desiredScrollY = desiredScrollY + moveVector.y;

							if (moveVector.y != 0f)
							{
								isScrolling = true;

								if (kService.submenu.enabled)
								{
									kService.submenu.Hide();
								}
							}
						}
					}
					else if (touch.phase == TouchPhase.Ended)
					{
						isTouched = false;
					}
				}
				else
				{
					isTouched = false;
				}
			}
			else
			{
				isTouched = false;
			}

			// Scrolling is frozen while fading, so the content does not shift during the
			// transition.
			if (canScroll && fadingState != GUIFadingState.FadingIn && fadingState != GUIFadingState.FadingOut)
			{
				// Within one unit the scroll snaps to the ceiling of the target. Note that the
				// clamp to [0, scrollSize] is applied only on the else path.
				if (Mathf.Abs(currentScrollY - desiredScrollY) < 1f)
				{
					currentScrollY = Mathf.Ceil(desiredScrollY);
				}
				else
				{
					// Example: current 0, target 100, damping 5, deltaTime 0.02 gives a lerp
					// factor of 0.1, so current becomes 10.
					desiredScrollY = Mathf.Clamp(desiredScrollY, 0f, scrollSize);

					if (scrollDamping > 0f)
					{
						currentScrollY = Mathf.Lerp(currentScrollY, desiredScrollY, Time.deltaTime * scrollDamping);
					}
					else
					{
						currentScrollY = desiredScrollY;
					}
				}

				scrollPosition.y = currentScrollY;

				// isScrolling stays true until the eased value comes within scrollThreshold of the
				// target.
				if (isScrolling && Mathf.Abs(currentScrollY - desiredScrollY) < scrollThreshold)
				{
					isScrolling = false;
				}
			}

			StoreNewAxes();
		}
	}

	/// <summary>
	/// Hit-tests the text area of viewRect only, leaving out a strip as wide as the scrollbar at
	/// its right.
	/// </summary>
	protected virtual bool IsPositionOverScroll(Vector2 _position)
	{
		if (scrollbarStyle == null)
		{
			// The style is created here as well because Update can call this before Content has
			// ever run.
			scrollbarStyle = new GUIStyle("Page Light Scrollbar");
		}

		Rect realRect = new Rect(
			viewRect.x, 
			viewRect.y, 
			viewRect.width - scrollbarStyle.fixedWidth, 
			viewRect.height
		);

		return(realRect.Contains(kUtils.ReverseY(_position)));
	}

	/// <summary>
	/// Measures the text, then lays out and draws the hint box, its scrollbar and the text.
	/// </summary>
	protected override void Content(bool isRTL)
	{
		base.Content(isRTL);

		GUIStyle hintStyle = new GUIStyle("Hint");
		GUIStyle hintTextStyle = new GUIStyle("Hint");
		scrollbarStyle = new GUIStyle("Page Light Scrollbar");

		string hintValue = hint.textNowrap;
		bool oldWordWrap = hintStyle.wordWrap;

		hintTextStyle.wordWrap = false;
		hintStyle.wordWrap = false;
		// Measured unwrapped first. If the width exceeds hint.maxWidth, the pre-wrapped text is
		// used at hint.wrappedMaxWidth and its height is measured again.
		Vector2 size = hintStyle.CalcSize(new GUIContent(hintValue));

		if (hint.maxWidth > 0f && size.x > hint.maxWidth)
		{
			hintValue = hint.textWrapped;
			size.x = hint.wrappedMaxWidth;
			size.y = hintStyle.CalcHeight(new GUIContent(hintValue), hint.wrappedMaxWidth);
		}

		Rect drawRect = CalcRect(size, isRTL);

		// If the text is taller than maxHeight, the box widens by the scrollbar width and its
		// height is capped at maxHeight.
		viewRect = new Rect(
			drawRect.xMin,
			drawRect.yMin,
			(maxHeight < drawRect.height) ? drawRect.width + scrollbarStyle.fixedWidth : drawRect.width,
			(maxHeight < drawRect.height) ? maxHeight : drawRect.height
		);

		GUI.Box(viewRect, "", hintStyle);

		// When scrolling, the vertical padding moves out of the scrolled text and into the fixed
		// box, so the padding does not scroll away with the content.
		if (drawRect.height > viewRect.height)
		{
			viewRect.y = viewRect.y + hintStyle.padding.top;
			viewRect.height = viewRect.height - (hintStyle.padding.top + hintStyle.padding.bottom);

			drawRect.height = drawRect.height - (hintStyle.padding.top + hintStyle.padding.bottom);

			hintStyle.padding.top = 0;
			hintStyle.padding.bottom = 0;
			hintTextStyle.padding.top = 0;
			hintTextStyle.padding.bottom = 0;
		}

		// Zero-width content rect, used by the RTL path to run a scroll view that only shows a
		// vertical scrollbar.
		Rect scrollViewRect = new Rect(
			drawRect.x,
			drawRect.y,
			0f,
			drawRect.height
		);

		Rect scrollbarRect = new Rect(
			viewRect.x,
			viewRect.y,
			scrollbarStyle.fixedWidth,
			viewRect.height
		);

		scrollSize = drawRect.height - viewRect.height;

		// For RTL the scrollbar is drawn alone at the box's left edge. The text is then drawn in a
		// second view that is shifted right by the scrollbar width when scrolling, and both views
		// share scrollPosition.
		if (k.data.IsRightToLeft())
		{
			Rect modifiedViewRect = new Rect(viewRect);

			if (scrollViewRect.height > scrollbarRect.height)
			{
				modifiedViewRect.x = modifiedViewRect.x + scrollbarStyle.fixedWidth;
			}

			scrollPosition = GUI.BeginScrollView(scrollbarRect, scrollPosition, scrollViewRect, GUIStyle.none, scrollbarStyle);
			GUI.EndScrollView();
			GUI.BeginScrollView(modifiedViewRect, scrollPosition, drawRect, GUIStyle.none, GUIStyle.none);
		}
		else
		{
			scrollPosition = GUI.BeginScrollView(viewRect, scrollPosition, drawRect, GUIStyle.none, scrollbarStyle);
		}

		hintTextStyle.normal.background = null;
		GUI.Box(drawRect, hintValue, hintTextStyle);

		GUI.EndScrollView();

		hintTextStyle.wordWrap = oldWordWrap;
		hintStyle.wordWrap = oldWordWrap;

		// If a non-layout, non-repaint event was consumed (for example by the scrollbar), touch
		// scrolling pauses and both scroll values take the GUI position, so Update does not pull
		// it back.
		if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint)
		{
			canScroll = (Event.current.type != EventType.Used);

			if (Event.current.type == EventType.Used)
			{
				currentScrollY = scrollPosition.y;
				desiredScrollY = scrollPosition.y;
			}
		}
	}

	/// <summary>
	/// An input interface, when set, takes precedence. Otherwise the mouse position is flipped with
	/// kUtils.ReverseY into viewRect's space.
	/// </summary>
	public virtual bool IsMouseOverTextHint()
	{
		if (inputInterface != null)
		{
			return inputInterface.mouseOverHint;
		}
		return enabled && viewRect.Contains(kUtils.ReverseY(Input.mousePosition));
	}

	public virtual bool IsTouchOverTextHint()
	{
		if (inputInterface != null)
		{
			return inputInterface.touchOverHint;
		}
		if (enabled && Input.touchCount > 0)
		{
			// Only the most recent touch is tested.
			return viewRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position));
		}
		return false;
	}

	/// <summary>
	/// Resets the scroll so the next time the hint shows it starts at the top.
	/// </summary>
	public override void OnDisable()
	{
		base.OnDisable();

		scrollPosition = new Vector2(0f, 0f);
		currentScrollY = 0f;
		desiredScrollY = 0f;
	}
}
