/*
 * Builds an on-screen touch joystick from a prefab and pins it to a screen edge or centre. It
 * turns single-finger drags of the stick into turn values sent through kService.events for the
 * attached camera. Create must run first to instantiate and measure the stick and background.
 * AttachToCamera then sets the layer, aligns the joystick and shows it, and DetachFromCamera hides
 * it and restores the original layer. Update polls the inspector fields against cached copies so
 * runtime edits re-align it, tracks the drag, and eases the stick back home after release. The
 * originals struct keeps the unscaled sizes, and SetScale, AlignToScreen and OnSkinChanged all
 * derive the current layout from it.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Objects/VirtualJoystick")]
public class kVirtualJoystick : kAsset {

	#region FIELDS

	/// <summary>
	/// Set only after the prefab was instantiated. From then on Create does nothing, and
	/// OnSkinChanged only reloads textures while this is true.
	/// </summary>
	[HideInInspector]
	public bool hasCreated = false;
	/// <summary>
	/// Update compares this and the next three fields against the last* copies each frame, so
	/// changing them at runtime re-runs the matching setter.
	/// </summary>
	public JoystickHorizontalAlign alignHorizontal = JoystickHorizontalAlign.Center;
	public JoystickVerticalAlign alignVertical = JoystickVerticalAlign.Bottom;
	/// <summary>
	/// Distance in pixels from the chosen screen edge. Center alignment ignores it on both axes.
	/// </summary>
	public Vector2 alignOffset = new Vector2(70, 70);
	/// <summary>
	/// Largest distance in pixels the stick may be dragged from its origin. It is also the divisor
	/// that maps the drag to a turn in the range -1 to 1, and a finger more than four radii away on
	/// either axis ends the drag.
	/// </summary>
	public float pixelRadius = 20;
	public float scale = 1.0f;

	private kCameraControl cameraToAttach = null;

	private GameObject objectReference = null;
	private GUITexture stick = null;
	private GUITexture background = null;
	/// <summary>
	/// Baseline captured by StoreOriginals. SetScale always multiplies these stored values, so
	/// repeated scaling never compounds.
	/// </summary>
	private JoystickOriginalsStruct originals = new JoystickOriginalsStruct();

	private bool isTouched = false;
	/// <summary>
	/// Screen pixel centre of the joystick, written by AlignToScreen and used as the drag origin.
	/// </summary>
	private Vector2 pxOrigPosition = Vector2.zero;
	/// <summary>
	/// Gap between the stick centre and the grabbing finger, so grabbing the stick off-centre does
	/// not make it jump.
	/// </summary>
	private Vector2 pxOffset = Vector2.zero;
	/// <summary>
	/// Stays set after release while the stick eases back, and is cleared only when the stick snaps
	/// home.
	/// </summary>
	private GUIElement touchedElement = null;

	private float origAlignOffsetX = 0.0f;
	private float origAlignOffsetY = 0.0f;
	private float origPixelRadius = 0.0f;

	private JoystickHorizontalAlign lastAlignHorizontal = JoystickHorizontalAlign.Center;
	private JoystickVerticalAlign lastAlignVertical = JoystickVerticalAlign.Bottom;
	private Vector2 lastAlignOffset = Vector2.zero;
	private float lastScale = 1.0f;

	/// <summary>
	/// Scratch values, needed because localPosition, pixelInset and color return copies: a copy
	/// must be changed and then assigned back.
	/// </summary>
	private Vector3 tempVec3;
	private Rect tempRect;
	private Color tempColor;

	#endregion
	#region FUNCTIONS

	/*===============================
	=            GLOBAL             =
	===============================*/

	public virtual void Awake () {
		// Snapshot taken before the first Update. Without it, lastAlignOffset would be zero
		// against the default (70, 70), and the first frame would call SetAlignOffset needlessly.
		origAlignOffsetX = alignOffset.x;
		origAlignOffsetY = alignOffset.y;
		origPixelRadius = pixelRadius;

		lastAlignHorizontal = alignHorizontal;
		lastAlignVertical = alignVertical;
		lastAlignOffset = alignOffset;
		lastScale = scale;
	}

	public virtual void Update () {
		// Each setter also updates its last* copy, so one inspector change triggers exactly one
		// call.
		if(lastAlignHorizontal != alignHorizontal) {
			SetHorizontalAlign(alignHorizontal);
		}

		if(lastAlignVertical != alignVertical) {
			SetVerticalAlign(alignVertical);
		}

		if(lastAlignOffset != alignOffset) {
			SetAlignOffset(alignOffset);
		}

		if(lastScale != scale) {
			SetScale(scale);
		}

		// joystick stuff...
		if(cameraToAttach && stick && background && k.service.UsingOnGUI()) {
			// Only a single touch is tracked. With two or more fingers the drag state is frozen,
			// but the ease-back below still runs.
			if(Input.touchCount == 1) {
				var touch = Input.GetTouch(0);
				// A new touch is accepted only if no other GUI element, joystick or text has
				// claimed it.
				if(touch.phase == TouchPhase.Began && kService.input.IsTouchFree(FreeExclude.GUIElement, FreeExclude.Joystick, FreeExclude.Text2D, FreeExclude.Text3D)) {
					if(stick.HitTest(touch.position)) {
						touchedElement = stick;
						// Worked example: origin (100, 100) and touch at (105, 98) give an offset
						// of (-5, 2), so the first Moved keeps the stick centred instead of
						// jumping.
						pxOffset = pxOrigPosition - touch.position;
						isTouched = true;
					}
					else if(background.HitTest(touch.position)) {
						// A touch on the background still drags the stick. With a zero offset, the
						// stick jumps under the finger on the next move.
						touchedElement = stick;
						pxOffset = Vector2.zero;
						isTouched = true;
					}
				}
				else {
					// still touching
					if(isTouched && touchedElement) {
						// Moving more than four radii from the origin on either axis ends the
						// drag, as does a cancel or a lift. With radius 20 that is 80 px. A zero turn is
						// sent so the camera stops.
						if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended || Mathf.Abs(touch.position.x - pxOrigPosition.x) > pixelRadius * 4 || Mathf.Abs(touch.position.y - pxOrigPosition.y) > pixelRadius * 4) {
							pxOffset = Vector2.zero;
							isTouched = false;
							kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, 0, 0);
						}
					}

					// move control point
					if(touch.phase == TouchPhase.Moved && isTouched) {
						// The finger position plus the offset is clamped to the radius around the
						// origin. The result is converted to viewport coordinates, which
						// GUITexture positions use. Example: origin (100, 100), radius 20 and
						// target (130, 100) give (120, 100).
						stick.transform.position = cameraToAttach.GetCameraComponent().ScreenToViewportPoint(ClampPositionToCircle(touch.position + pxOffset, pxOrigPosition, pixelRadius));
						tempVec3 = stick.transform.localPosition;
						// The viewport conversion overwrites z, so the stick's fixed depth is
						// restored.
						tempVec3.z = kConstants.JOYSTICK_STICK_DEPTH;
						stick.transform.localPosition = tempVec3;
						
						// turn...
						Vector2 turn = ((Vector2)cameraToAttach.GetCameraComponent().ViewportToScreenPoint(stick.transform.position) - pxOrigPosition) / pixelRadius;
						kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, turn.y, turn.x); // note: because we rotate the camera, the forward/backward and left/right must also rotate
					}
				}
			}

			// After release, the stick moves part of the remaining way home each frame. At 60 fps
			// the factor is about 0.58; below roughly 35 fps the factor reaches 1 and it lands in
			// one step.
			if(!isTouched && touchedElement != null) {
				stick.transform.position = Vector3.Lerp(stick.transform.position, originals.position, Time.deltaTime * 35);
				tempVec3 = stick.transform.localPosition;
				tempVec3.z = kConstants.JOYSTICK_STICK_DEPTH;
				stick.transform.localPosition = tempVec3;
				
				// Within 0.01 viewport units the stick snaps exactly home, easing stops, and a
				// final zero turn is sent.
				if(Vector3.Distance(stick.transform.position, originals.position) < 0.01f) {
					stick.transform.position = originals.position;
					touchedElement = null;
					kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, 0, 0);
				}
			}
		}
	}

	/*=====  End of GLOBAL  ======*/

	/*=============================
	=            LOGIC            =
	=============================*/

	public virtual void Create () {
		// Repeat calls are ignored, so the prefab is instantiated at most once per component.
		if(!hasCreated) {
			// instantiate...
			objectReference = Object.Instantiate((GameObject)Resources.Load("Prefabs/Virtual Joystick/Virtual Joystick", typeof(GameObject))) as GameObject;
			if(objectReference) {
				objectReference.name = "Virtual Joystick (" + gameObject.name + ")";

				// attach to temporary...
				kService.temporary.Attach(objectReference);

				// Children must be named "Stick" and "Background". If one is missing, its
				// reference stays null, and the methods that need both parts skip their work.
				Transform stickTransform = objectReference.transform.Find("Stick");
				if(stickTransform) {
					tempVec3 = stickTransform.localPosition;
					tempVec3.z = kConstants.JOYSTICK_STICK_DEPTH;
					stickTransform.localPosition = tempVec3;

					stick = stickTransform.GetComponent<GUITexture>();
				}

				Transform backgroundTransform = objectReference.transform.Find("Background");
				if(backgroundTransform) {
					tempVec3 = backgroundTransform.localPosition;
					tempVec3.z = kConstants.JOYSTICK_BG_DEPTH;
					backgroundTransform.localPosition = tempVec3;

					background = backgroundTransform.GetComponent<GUITexture>();
				}
				
				// store originals...
				StoreOriginals();

				// deactivate, until we attach...
				SetActive(false);
				hasCreated = true;
			}
			else {
				RenderSharp.Debug.LogError(kLogMessages.ERR_JOYSTICK_CREATE_FAILED, this);
			}
		}
	}

	/// <summary>
	/// Clears drag state. pxOrigPosition stays zero until the next AlignToScreen.
	/// </summary>
	public virtual void ResetJoystick () {
		// reset vars...
		isTouched = false;
		touchedElement = null;
		pxOrigPosition = Vector2.zero;
		pxOffset = Vector2.zero;
	}

	public virtual void AttachToCamera (kCameraControl cam) {
		// Detaching first restores the layer of any previous camera before the new one is applied.
		DetachFromCamera();

		// set new camera...
		cameraToAttach = cam;
		if(cameraToAttach) {
			ResetJoystick();

			// set layer...
			int cullingLayer = cameraToAttach.GetFirstCullingLayer();
			// A value of -1 means the camera has no culling layer, so the camera object's own
			// layer is used instead.
			SetLayer(cullingLayer > -1 ? cullingLayer : cameraToAttach.gameObject.layer);
			
			// align...
			AlignToScreen();

			// AlignToScreen runs before showing the joystick, so it appears in place.
			// ResetJoystick cleared isTouched, so the alignment guard passes.
			SetActive(true);
		}
	}

	public virtual kCameraControl GetCameraToAttach () {
		return cameraToAttach;
	}

	public virtual void DetachFromCamera () {
		if(cameraToAttach) {
			// reset originals...
			SetActive(false);
			// Returns the parts to the layer they had when Create ran.
			SetLayer(originals.layer);

			ResetJoystick();

			// remove camera...
			cameraToAttach = null;
		}
	}

	public virtual bool IsAttached () {
		return cameraToAttach != null;
	}

	public virtual void SetActive (bool _active) {
		if(objectReference && stick && background) {
			// Objects are shown only when the service reports UsingOnGUI. SetEnabled still
			// receives the requested state either way.
			objectReference.SetActive(_active && k.service.UsingOnGUI());
			stick.gameObject.SetActive(_active && k.service.UsingOnGUI());
			background.gameObject.SetActive(_active && k.service.UsingOnGUI());
		}
		
		SetEnabled(_active);
	}

	public virtual void SetScale (float _scale) {
		// Zero or negative values become 0.01.
		if(_scale <= 0) {
			_scale = 0.01f;
		} 

		if(objectReference && stick && background) {
			// set stick...
			tempRect = stick.pixelInset;
			// Sizes are rounded, and the inset is offset by half the size so the texture stays
			// centred. Example: a 64-pixel original at scale 1.5 becomes 96 wide with x = -48.
			tempRect.width = Mathf.Round(originals.stickWidth * _scale);
			tempRect.height = Mathf.Round(originals.stickHeight * _scale);
			tempRect.x = -Mathf.Round(tempRect.width / 2);
			tempRect.y = -Mathf.Round(tempRect.height / 2);
			stick.pixelInset = tempRect;
			
			// set background...
			tempRect = background.pixelInset;
			tempRect.width = Mathf.Round(originals.backgroundWidth * _scale);
			tempRect.height = Mathf.Round(originals.backgroundHeight * _scale);
			tempRect.x = -Mathf.Round(tempRect.width / 2);
			tempRect.y = -Mathf.Round(tempRect.height / 2);
			background.pixelInset = tempRect;
			
			// align...
			pixelRadius = originals.pixelRadius * _scale * kGlobals.skinSize;
			alignOffset.x = originals.alignOffset.x * _scale * kGlobals.skinSize;
			alignOffset.y = originals.alignOffset.y * _scale * kGlobals.skinSize;
			scale = _scale;
			// Syncing lastScale stops Update from calling SetScale again.
			lastScale = scale;

			AlignToScreen();
		}		
	}

	public virtual void SetLayer (int layer) {
		if(objectReference && stick && background) {
			// set layers to culling layer...
			objectReference.gameObject.layer = layer;
			stick.gameObject.layer = layer;
			background.gameObject.layer = layer;
		}
	}

	public virtual void SetHorizontalAlign (JoystickHorizontalAlign align) {
		// change align variable...
		alignHorizontal = align;
		lastAlignHorizontal = align;
		AlignToScreen();
		
		// Only the horizontal setter reports the change to kService.control.
		kService.control.SetJoystickAlign(alignHorizontal, SenderType.Value);
	}

	public virtual void SetVerticalAlign (JoystickVerticalAlign align) {
		// change align variable...
		alignVertical = align;
		lastAlignVertical = align;
		AlignToScreen();
	}

	public virtual void SetAlignOffset (Vector2 offset) {
		alignOffset = offset;
		lastAlignOffset = offset;
		AlignToScreen();
	}

	public virtual void SetVisible (bool _visible) {
		// set...
		tempColor = background.color;
		// Only alpha changes, so position, layer and active state are untouched.
		tempColor.a = _visible ? 1.0f : 0.0f;
		background.color = tempColor;
		
		tempColor = stick.color;
		tempColor.a = _visible ? 1.0f : 0.0f;
		stick.color = tempColor;
	}

	public virtual bool IsMouseOverJoystick () {
		bool _mouseOver = false;
		if(background && background.texture) {
			// The hit area uses the background texture's native size centred on the origin, not
			// the scaled pixelInset. It counts only while the background is active. An ongoing
			// touch drag also returns true.
			Rect rect = new Rect(pxOrigPosition.x - (background.texture.width / 2f), pxOrigPosition.y - (background.texture.height / 2f), background.texture.width, background.texture.height);
			_mouseOver = rect.Contains(Input.mousePosition) && background.gameObject.activeInHierarchy;
		}

		return _mouseOver || isTouched;
	}

	public virtual bool IsTouchOverJoystick () {
		return isTouched;
	}

	/*=====  End of LOGIC  ======*/

	/*============================
	=            GET             =
	============================*/

	public virtual GameObject GetObject () {
		return objectReference;
	}

	public virtual GUITexture GetStick () {
		return stick;
	}

	public virtual GUITexture GetBackground () {
		return background;
	}

	public virtual JoystickHorizontalAlign HorizontalAlignStringToEnum (string alignString) {
		JoystickHorizontalAlign _alignEnum = JoystickHorizontalAlign.Left; // set default...
		
		// Matching is exact and lower-case. Any other value, including null or "Right", yields
		// Left.
		switch(alignString) {
			case "left":
				_alignEnum = JoystickHorizontalAlign.Left;
				break;
				
			case "center":
				_alignEnum = JoystickHorizontalAlign.Center;
				break;
				
			case "right":
				_alignEnum = JoystickHorizontalAlign.Right;
				break;
				
		}

		return _alignEnum;
	}

	public virtual string HorizontalAlignEnumToString (JoystickHorizontalAlign alignEnum) {
		string _alignString = "left"; // set default...

		// Enum values outside the three cases yield "left".
		switch(alignEnum) {
			case JoystickHorizontalAlign.Left:
				_alignString = "left";
				break;
				
			case JoystickHorizontalAlign.Center:
				_alignString = "center";
				break;
				
			case JoystickHorizontalAlign.Right:
				_alignString = "right";
				break;
				
		}

		return _alignString;
	}

	/*=====  End of GET  ======*/

	/*===============================
	=            PRIVATE            =
	===============================*/

	private void StoreOriginals () {
		if(objectReference) {
			originals.layer = objectReference.layer;
		}

		if(stick) {
			originals.position = stick.transform.position;
			originals.stickWidth = stick.pixelInset.width;
			originals.stickHeight = stick.pixelInset.height;
		}

		if(background) {
			originals.backgroundWidth = background.pixelInset.width;
			originals.backgroundHeight = background.pixelInset.height;
		}

		// Radius and offsets are stored as set at creation, before scale or skinSize are applied.
		originals.pixelRadius = pixelRadius;
		originals.alignOffset.x = alignOffset.x;
		originals.alignOffset.y = alignOffset.y;
	}

	private Vector2 ClampPositionToCircle(Vector2 position, Vector2 center, float radius) {
		Vector2 v = position;
		
		Vector2 d = position - center;
		float magD = d.magnitude;
		
		// A point inside the radius is returned unchanged. Division by the magnitude happens only
		// when it exceeds a non-negative radius, so it is never zero.
		if(radius < magD) {
			Vector2 u = d / magD;
			v = center + u * radius;
		}
		
		return v;
	}

	private void AlignToScreen () {
		// align the joystick on the screen...
		if(!isTouched && cameraToAttach && stick && background) {
			// Alignment is skipped during a drag so the origin does not move under the finger.
			// Example: screen left 0, width 800, Right alignment and offset 70 give x = 730. Y is
			// computed from the top and then flipped by kUtils.ReverseY.
			int _pxX = 0;
			int _pxY = 0;

			// align with offset...
			switch(alignHorizontal) {
				case JoystickHorizontalAlign.Left: 
					_pxX = Mathf.FloorToInt(kScreen.rect.left + alignOffset.x);
					break;
				
				case JoystickHorizontalAlign.Center: 
					_pxX = Mathf.FloorToInt(kScreen.rect.left + kScreen.rect.width / 2);
					break; 

				case JoystickHorizontalAlign.Right: 
					_pxX = Mathf.FloorToInt(kScreen.rect.right - alignOffset.x);
					break;
			}

			switch(alignVertical) {
				case JoystickVerticalAlign.Top: 
					_pxY = Mathf.FloorToInt(kScreen.rect.top + alignOffset.y);
					break;
				
				case JoystickVerticalAlign.Center: 
					_pxY = Mathf.FloorToInt(kScreen.rect.height / 2);
					break; 
				
				case JoystickVerticalAlign.Bottom: 
					_pxY = Mathf.FloorToInt(kScreen.rect.bottom - alignOffset.y);
					break;
			}

			// reverse y...
			_pxY = Mathf.FloorToInt(kUtils.ReverseY(_pxY));

			stick.transform.position = cameraToAttach.GetCameraComponent().ScreenToViewportPoint(new Vector3(_pxX, _pxY, 0));
			pxOrigPosition.x = _pxX;
			pxOrigPosition.y = _pxY;
			// The ease-back target follows the new alignment.
			originals.position = stick.transform.position;

			// set background...
			background.transform.position = stick.transform.position;
			
			// update z properties...
			tempVec3 = stick.transform.localPosition;
			tempVec3.z = kConstants.JOYSTICK_STICK_DEPTH;
			stick.transform.localPosition = tempVec3;
			tempVec3 = background.transform.localPosition;
			tempVec3.z = kConstants.JOYSTICK_BG_DEPTH;
			background.transform.localPosition = tempVec3;
		}
	}

	private void LoadTextures () {
		// A development skin loads its textures from Resources under its prefix. Other skins load
		// through the skin manager. Each loaded texture resets its inset to native size, centred.
		// An exception ends loading without any report.
		if(stick && background) {
			try {
				SkinStruct skin = kSkinManager.skin;
				Texture2D stickTexture = null, backgroundTexture = null;
				
				if(kService.skinManager.developmentSkin) {
					// load textures...
					string resPath = "Textures/Virtual Joystick/" + kService.skinManager.developmentSkinPrefix;
					stickTexture = (Texture2D)Resources.Load(resPath + "Virtual Joystick Stick", typeof(Texture2D));
					backgroundTexture = (Texture2D)Resources.Load(resPath + "Virtual Joystick Background", typeof(Texture2D));
				}
				else {
					stickTexture = (k.skinManager.LoadAsset(skin.prefix + "Virtual Joystick Stick", typeof(Texture2D)) as Texture2D);
					backgroundTexture = (k.skinManager.LoadAsset(skin.prefix + "Virtual Joystick Background", typeof(Texture2D)) as Texture2D);
				}

				// load stick...
				if(stickTexture) {
					stick.texture = stickTexture;
					stick.pixelInset = new Rect(-(stickTexture.width / 2), -(stickTexture.height / 2), stickTexture.width, stickTexture.height);
				}

				// load background...
				if(backgroundTexture) {
					background.texture = backgroundTexture;
					background.pixelInset = new Rect(-(backgroundTexture.width / 2), -(backgroundTexture.height / 2), backgroundTexture.width, backgroundTexture.height);
				}
			}
			catch(System.Exception) {
			}
		}
	}

	/*=====  End of PRIVATE  ======*/

	/*====================================
	=            EVENTHANDLER            =
	====================================*/

	public virtual void OnScreenResize (object[] _params) {
		// The joystick re-aligns because screen edges may have moved.
		AlignToScreen();
	}

	public virtual void OnSkinChanged (object[] _params) { 
		// The new textures' native sizes become the baseline. SetScale then reapplies the current
		// scale to them; without this step it would restore the old sizes.
		if(hasCreated) {
			// load new textures...
			LoadTextures();

			// reset dimensions...
			if(stick) {
				originals.stickWidth = stick.pixelInset.width;
				originals.stickHeight = stick.pixelInset.height;
			}

			if(background) {
				originals.backgroundWidth = background.pixelInset.width;
				originals.backgroundHeight = background.pixelInset.height;
			}
			
			// rescale to apply changes...
			SetScale(scale);
		}
	}

	/*=====  End of EVENTHANDLER  ======*/

	#endregion
}
