/*
 * Turns one-finger vertical drags on two edge bars into camera zoom messages. LateUpdate runs
 * between StoreOldAxes and StoreNewAxes, and acts only when OnGUI is in use, the zoom bar is
 * initialized, the scene has started and the current camera has a zoom flag and is not flying. It
 * places the bars above the menu button height, tracks whether a drag began on an active bar, and
 * sends OnSetCameraZoomByAxes to the camera with a frame-weighted touch delta. The left and right
 * bars can each be excluded from touch hits.
 */
using UnityEngine;

[System.Serializable, AddComponentMenu("Teltatix Assets NG/Service/Camera/Zoom")]
public class kZoom : kModifiedInput
{
	public float rectWidth = 45;	// width of the bar
	public float rectRelativeHeight = 0.75f; // height of the bar relative to the screen;
	
	private Rect rectLeft = kConstants.NULLRECT;
	private Rect rectRight = kConstants.NULLRECT;

	[HideInInspector]
	public bool isTouched = false;
	
	private bool leftBarActive = true;
	private bool rightBarActive = true;

	public virtual void LateUpdate()
	{
		StoreOldAxes();

		kCameraControl cam = k.cameraManager.GetCurrentCamera();

		if (kGlobals.zoomVisible && k.service.UsingOnGUI() && k.zoomBar.initialized && kGlobals.sceneStarted && cam)
		{
			// Enable button only if current camera has nodezoom
			if (cam.HasFlag(CameraFlag.PositionZoomable)		||
				cam.HasFlag(CameraFlag.FieldOfViewZoomable)	||
				cam.HasFlag(CameraFlag.OrthographicZoomable))
			{
				// Enable button only if camera is not doing an animation
				if (!cam.IsFlying())
				{
					float rectHeight = k.menuButton.GetLeftRect().height;
					// This local shadows the field and is the bar height: screen height minus the
					// menu button rectangle's height, for example 800 − 50 = 750 px.
					float rectWidth = kScreen.rect.height * 1.0f - rectHeight;

					// Touch support
					float deltaX = 0, deltaY = 0;
					bool hit = false;
					float mirroredY = kUtils.ReverseY(kScreen.rect.bottom - rectHeight);

					rectLeft = new Rect(kScreen.rect.left, mirroredY, (this.rectWidth	* kGlobals.skinSize), rectWidth);
					rectRight = new Rect(kScreen.rect.right - (this.rectWidth * kGlobals.skinSize), mirroredY, (this.rectWidth * kGlobals.skinSize), rectWidth);

					if (Input.touchCount == 1)
					{
						Touch touch = Input.GetTouch(0);

						hit = (rectLeft.Contains(touch.position) && leftBarActive) ||
							(rectRight.Contains(touch.position) && rightBarActive);

						// A drag starts only when a touch's first phase hits an active bar with no
						// other GUI element claiming it. isTouched then stays set until the touch
						// count is no longer one or the touch stops being free.
						if ((touch.phase == TouchPhase.Began) && hit && k.input.IsTouchFree(FreeExclude.GUIElement,
							FreeExclude.ContrastBar, FreeExclude.ZoomBar, FreeExclude.MenuButton, FreeExclude.Text2D, FreeExclude.Text3D))
						{
							isTouched = hit;
						}
						else if (isTouched && k.input.IsTouchFree(FreeExclude.GUIElement,
							FreeExclude.ContrastBar, FreeExclude.ZoomBar, FreeExclude.MenuButton, FreeExclude.Text2D, FreeExclude.Text3D))
						{
							k.menuButtonBar.Show();

							// Drag
							if ((touch.phase == TouchPhase.Moved) && hit && !(k.contrast.isTouched))
							{
								Vector2 delta = GetTouchDeltaPosition(touch, true);
								deltaX = delta.x;
								deltaY = delta.y;
								
								// Send event only when value has changed
								if (deltaY != 0)
								{
									object[] parameters = { deltaX, deltaY, null };
									k.events.SendMsg(cam.gameObject, "OnSetCameraZoomByAxes", parameters );
								}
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
		}

		StoreNewAxes();

	}

	public virtual bool IsLeftBarActive()	
	{
		return leftBarActive;	
	}
	
	public virtual bool IsRightBarActive()	
	{
		return rightBarActive;	
	}
	
	public virtual void SetLeftBarActive(bool _leftBarActive)	
	{
		leftBarActive = _leftBarActive;	
	}
	
	public virtual void SetRightBarActive(bool _rightBarActive) 
	{
		rightBarActive = _rightBarActive;	
	}

	public virtual Vector2 GetTouchDeltaPosition(Touch touch, bool weightPosition)
	{
		float positionWeight = 1.0f;

		if(weightPosition)
		{
			// The ratio of frame time to touch sample time rescales the delta: a 10 px delta
			// sampled over 0.032 s in a 0.016 s frame becomes 5 px.
			positionWeight = Time.deltaTime / touch.deltaTime;

			// Compensate Unity's mistake when calculating delatPosition with 0 time
			if(positionWeight== 0 || float.IsNaN(positionWeight) || float.IsInfinity(positionWeight))
				positionWeight = 1.0f;
		}

		return touch.deltaPosition * positionWeight;
	}


	public virtual bool IsMouseOverBar()
	{
		// Mouse hover counts only during an active touch drag, since only touches set isTouched.
		return (enabled && kGlobals.zoomVisible && isTouched && (rectLeft.Contains(Input.mousePosition) || rectRight.Contains(Input.mousePosition)));
	}

	public virtual bool IsTouchOverBar()
	{
		bool hover = (Input.touchCount > 0 &&	(rectLeft.Contains(Input.GetTouch(0).position) ||
			rectRight.Contains(Input.GetTouch(0).position)));
		return (enabled && kGlobals.zoomVisible && isTouched && hover);
	}

	public virtual Rect GetLeftRect()
	{
		// Returns kConstants.NULLRECT while zoom is globally hidden, instead of the last computed
		// rectangle.
		if (!kGlobals.zoomVisible)
			return kConstants.NULLRECT;
		
		return rectLeft;
	}
	
	public virtual Rect GetRightRect()
	{
		if (!kGlobals.zoomVisible)
			return kConstants.NULLRECT;
		
		return rectRight;
	}
}
