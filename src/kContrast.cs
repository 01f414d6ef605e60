/*
 * Provides the touch-driven contrast control: an instantiated contrast material plus two bar
 * rectangles at the screen's left and right edges that a vertical one-finger drag adjusts.
 * LateUpdate runs between StoreOldAxes and StoreNewAxes; it rebuilds the rectangles, tracks
 * whether a drag began on a bar, and routes changes through SetContrast. SetContrast clamps the
 * value, writes it to the material, updates the contrast bar and k.control, and raises an event on
 * a real change. While the bar is hidden or draw mode is on, edits to the public contrast field
 * are reverted.
 */
using UnityEngine;

[System.Serializable, AddComponentMenu("Teltatix Assets NG/Service/Camera/Contrast")]
public class kContrast : kModifiedInput
{
	public float contrast = 0.5f;
	public float minimum = 0.4f;
	public float maximum = 0.6f;
	public float rectWidth = 45;	// width of the bar
	public float rectRelativeHeight = 0.25f; // height of the bar relative to the screen;

	private Rect rectLeft = kConstants.NULLRECT;
	private Rect rectRight = kConstants.NULLRECT;
	[HideInInspector]
	public bool isTouched = false;

	private Material contrastMaterial;
	/// <summary>
	/// Last value written to the material. LateUpdate compares against it to pick up inspector
	/// edits to contrast, and restores contrast from it when the bar is unavailable.
	/// </summary>
	private float lastContrast;

	public virtual void Awake()
	{
		// The material must exist first, because SetContrast does nothing while contrastMaterial
		// is null.
		CreateMaterial();
		contrastMaterial.SetFloat("_C", contrast);
		lastContrast = contrast;
	}

	public virtual void  LateUpdate()
	{
		StoreOldAxes();

		// Clamp minimum and maximum
		minimum = Mathf.Clamp(minimum, 0.0f, 1.0f);
		maximum = Mathf.Clamp(maximum, 0.0f, 1.0f);

		if (kGlobals.contrastVisible && k.contrastBar.IsVisible())
		{
			// Enable button only if DrawTool doesn't exist, or it exists but it's not in draw mode
			if(k.drawTool == null || (k.drawTool != null && !k.drawTool.GetDrawMode()))
			{
				if(lastContrast != contrast)		
					SetContrast(contrast, k.contrastBar.initialized && kGlobals.sceneStarted);

				if (k.contrastBar.initialized && kGlobals.sceneStarted)
				{
					// This local shadows the rectWidth field and is the bar height, a fraction of
					// screen height (an 800 px screen × 0.25 = 200 px); this.rectWidth scaled by
					// skinSize gives the bar width.
					float rectWidth = kScreen.rect.height * rectRelativeHeight;

					// Touch support
					float deltaX = 0;
					bool hit = false;
					float mirroredY = kUtils.ReverseY(kScreen.rect.top + rectWidth);

					rectLeft = new Rect(kScreen.rect.left, mirroredY, (this.rectWidth * kGlobals.skinSize), rectWidth);
					rectRight = new Rect(kScreen.rect.right - (this.rectWidth * kGlobals.skinSize), mirroredY, (this.rectWidth * kGlobals.skinSize), rectWidth);

					if (Input.touchCount == 1)
					{
						Touch touch = Input.GetTouch(0);
						hit = rectLeft.Contains(touch.position) || rectRight.Contains(touch.position);

						// A drag counts only if it began on a bar while no other GUI element
						// claimed the touch. isTouched then carries the drag across frames until
						// the touch count changes or another element takes the touch.
						if ((touch.phase == TouchPhase.Began) && hit &&
							k.input.IsTouchFree(FreeExclude.GUIElement, FreeExclude.ContrastBar, 
							FreeExclude.ZoomBar, FreeExclude.MenuButton, FreeExclude.Text2D, FreeExclude.Text3D))
						{
							isTouched = hit;
						}
						else if (isTouched && k.input.IsTouchFree(FreeExclude.GUIElement, FreeExclude.ContrastBar, 
							FreeExclude.ZoomBar, FreeExclude.MenuButton, FreeExclude.Text2D, FreeExclude.Text3D))
						{
							k.menuButtonBar.Show();

							// Drag
							if ((touch.phase == TouchPhase.Moved) && hit && !(k.zoom.isTouched))
							{
								deltaX = Input.touches[0].deltaPosition.y;
								// Spreads the minimum–maximum range over the bar height and scales
								// it by 1.5. For example, min 0.4, max 0.6, height 200 and a
								// vertical delta of 20 px give 20 × 0.001 × 1.5 = +0.03; the bar
								// is shown only when the delta is nonzero.
								SetContrast(contrast - (-deltaX) * ((maximum - minimum) / rectWidth) * 1.5f, deltaX != 0);
								isTouched = true;
							}
						}
						else if (isTouched)
						{
							isTouched = false;
						}
					}
					else
					{
						isTouched = false;
					}
				}
			}
			else
			{
				contrast = lastContrast;
			}
		}
		else
		{
			contrast = lastContrast;
		}

		StoreNewAxes();
	}

	public virtual void SetContrast(float value, bool showContrastBar)
	{
		if (contrastMaterial)
		{
			contrast = Mathf.Clamp(value, minimum, maximum);
		
			// Computed before lastContrast is overwritten, otherwise the comparison could never
			// detect a change.
			bool doEvent = (lastContrast != contrast);
			lastContrast = contrast;

			contrastMaterial.SetFloat("_C", contrast);

			if (showContrastBar)
				k.contrastBar.Show();

			k.contrastBar.SetValue(1 - kUtils.NormalizeMinMax(value, minimum, maximum));
			k.control.SetContrast(value, minimum, maximum, SenderType.Value);

			// Send contrast changed event if value has realy changed
			if (doEvent)
				k.events.DoContrastChanged(contrast);
		}
	}

	public virtual void SetContrast(float value)
	{
		SetContrast(value, true);
	}

	public virtual bool IsMouseOverBar()
	{
		// True only while a touch drag that began on a bar is active; the rectangles keep their
		// last positions whenever LateUpdate skips rebuilding them.
		return (enabled && kGlobals.contrastVisible && isTouched && (rectLeft.Contains(Input.mousePosition) || rectRight.Contains(Input.mousePosition)));
	}

	public virtual bool IsTouchOverBar()
	{
		// Checks the first touch against both bars.
		bool hover = (Input.touchCount > 0 && (rectLeft.Contains(Input.GetTouch(0).position) || rectRight.Contains(Input.GetTouch(0).position)));
		return (enabled && kGlobals.contrastVisible && isTouched && hover);
	}

	public virtual Material GetMaterial()
	{
		return contrastMaterial;
	}

	public virtual Rect GetLeftRect()
	{
		// Callers get kConstants.NULLRECT while contrast is globally hidden, instead of the last
		// computed rectangle.
		if (!kGlobals.contrastVisible)
			return kConstants.NULLRECT;

		return rectLeft;
	}

	public virtual Rect GetRightRect()
	{
		if (!kGlobals.contrastVisible)
			return kConstants.NULLRECT;

		return rectRight;
	}

	private void CreateMaterial()
	{
		// Instantiate the extraction material
		contrastMaterial = Instantiate((Material)Resources.Load("Materials/ExtraContrast", typeof(Material)));
	}
}
