/*
 * Turns single-finger touch input into click-style events each frame, and answers whether the
 * mouse or a touch is clear of on-screen controls. LateUpdate follows one touch through its
 * phases, using shared flags, timestamps and the began/ended positions. From these it raises
 * clicked-anywhere, pointer-moved, long-click and double-click events through kService.events.
 * IsMouseFree and IsTouchFree check a fixed series of UI layers, and a FreeExclude list can skip
 * any of them. The per-layer queries read an InputInterface when SetInputInterface has supplied
 * one, and otherwise ask the GUI, window, page, joystick, contrast, zoom and menu-button services
 * directly.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Service/System/Input")]
public class kInput : kAsset {
	/// <summary>
	/// Maximum seconds from the first tap to the resolution of a double click; LateUpdate compares
	/// it with Time.time - doubleClickTime.
	/// </summary>
	private float doubleClickDelay = 0.35f;
	/// <summary>
	/// This starting value is replaced in Awake by one eighth of the smaller screen side, so a
	/// 1920x1080 screen gives 135 pixels.
	/// </summary>
	private float doubleClickDistance = 20.0f;
	/// <summary>
	/// Copy of the inspector value taken in Awake, so LateUpdate rescales from the base each frame
	/// instead of compounding the scale.
	/// </summary>
	private float originalLongClickDistance;
	private float longClickDelay = 1.0f;
	private float longClickDistance = 5.0f;
	private float rightClickDelay = 0.3f;
	private float rightClickDistance = 1.0f;

	/// <summary>
	/// Set through SetGUIDragging; while true, the fallback GUI checks report the pointer as over
	/// GUI even when nothing is under it.
	/// </summary>
	private bool isGUIDragging = false;
	private bool isTouched = false;
	private Vector2 lastPosition = Vector2.zero;
	private Vector2 touchBeganPosition = Vector2.zero;
	private Vector2 touchEndedPosition = Vector2.zero;
	private bool isMoving = false;
	private bool hasMoved = false;
	/// <summary>
	/// True while the current touch is still a long-click candidate. It is cleared when the touch
	/// drifts too far, when the long click fires, or when a double click is recognised.
	/// </summary>
	private bool longClicked = false;
	private float longClickTime = 0.0f;
	/// <summary>
	/// Pending first tap; a new touch that begins while this is still set becomes a double-click
	/// candidate.
	/// </summary>
	private bool leftClicked = false;
	private bool doubleClicked = false;
	private float doubleClickTime = 0.0f;
	private bool rightClicked = false;
	private float rightClickTime = 0.0f;
	private kGUIBase[] customGUIElements = new kGUIBase[]{};

	/// <summary>
	/// When non-null, the over-GUI, text, joystick, bar and menu-button queries read its flags
	/// instead of querying the services.
	/// </summary>
	private InputInterface inputInterface;

	public virtual void Awake() {
		doubleClickDistance = Mathf.Min(Screen.width, Screen.height) * 0.125f;
		originalLongClickDistance = longClickDistance;
	}

	public virtual void LateUpdate() {
		float distance = 0.0f;
		// Scales the base distance by the average screen side over 795. For example, base 5 on
		// 1920x1080 gives 5 * 1500 / 795, about 9.4 pixels. The + 0.0f makes the sum float before
		// halving.
		longClickDistance = originalLongClickDistance * (((Screen.width + Screen.height + 0.0f) * 0.5f) / 795.0f);
		// Only exactly one touch drives click tracking; zero touches or several touches just reset
		// isTouched and hasMoved.
		if(Input.touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			isTouched = true;
			if(touch.phase == TouchPhase.Began) {

				// Every new touch reports clicked-anywhere before it is classified as a first or
				// second tap.
				kService.events.DoClickedAnywhere( new ClickPosition( touch.position ), ClickedButton.Touch );
				
				// A second tap counts only if it is not over GUI, 2D text or 3D text and the scene
				// has started. Joystick, bars, menu button and GUI elements are excluded from this
				// check.
				if( leftClicked &&
					IsTouchFree( new FreeExclude[]{
						FreeExclude.GUIElement,
						FreeExclude.Joystick,
						FreeExclude.ContrastBar,
						FreeExclude.ZoomBar,
						FreeExclude.MenuButton
					} )
					){
						leftClicked = false;
						longClicked = false;

						doubleClicked = true;
						// Storing the second tap here lets the block below measure the distance
						// between the two taps.
						touchEndedPosition = touch.position;
				} else {
					leftClicked = true;

					// Touches that start on the virtual joystick are never tracked as long clicks.
					longClicked = !kService.virtualJoystick.IsTouchOverJoystick();

					doubleClicked = false;
					// Both timers start at the first tap; doubleClickTime is not reset by the
					// second tap.
					longClickTime = Time.time;
					doubleClickTime = Time.time;
					
					touchBeganPosition = touch.position;
					touchEndedPosition = touch.position;
				}
			}
			// Fires once per touch, because hasMoved resets only when the touch count leaves one.
			if( isTouched && !hasMoved && touch.phase == TouchPhase.Moved ) {
				kService.events.DoPointerMoved();
				hasMoved = true;
			}
			if(longClicked) {
				distance = Vector2.Distance(touch.position, touchBeganPosition);
				// Drifting at least longClickDistance from the start cancels the long click for
				// the rest of this touch.
				if(distance >= longClickDistance) {
					longClicked = false;
				} else if(distance < longClickDistance && Time.time - longClickTime > longClickDelay) {
					leftClicked = false;
					rightClicked = false;
					longClicked = false;
					doubleClicked = false;
					kService.events.DoLongClicked( new ClickPosition( touchBeganPosition ) );
				}
			} else {
				longClicked = false;
			}
		} else {
			// Click flags are not cleared here, so a pending first tap survives lifting the finger
			// and the window check below keeps running.
			isTouched = false;
			hasMoved = false;
		}
		
		// Runs every frame, with or without a touch, to resolve or expire a pending click.
		if(leftClicked || doubleClicked) {
			distance = Vector2.Distance( touchBeganPosition, touchEndedPosition );
				
			// For example, with a 135-pixel threshold and a 0.35 s delay, a second tap 60 pixels
			// away and 0.2 s after the first fires the double click.
			if( distance < doubleClickDistance &&
				Time.time - doubleClickTime <= doubleClickDelay &&
				doubleClicked
				){
					leftClicked = false;
					rightClicked = false;
					longClicked = false;
					doubleClicked = false;
					kService.events.DoDoubleClicked( new ClickPosition( touchBeganPosition ) );
				return;
			} else if( distance < doubleClickDistance &&
				Time.time - doubleClickTime > doubleClickDelay
				){
					leftClicked = false;
					doubleClicked = false;
			} else if( distance >= doubleClickDistance ){
				leftClicked = false;
				doubleClicked = false;
				return;
			}
		}
	}

	/// <summary>
	/// Each layer is checked unless its FreeExclude value is in exclude, and null runs every check.
	/// The first blocking layer returns false, and passing them all yields kGlobals.sceneStarted.
	/// The joystick, contrast, zoom and menu checks call the services directly and ignore
	/// inputInterface.
	/// </summary>
	public virtual bool IsMouseFree(params FreeExclude[] exclude) {
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.Screen) < 0) {
			if (!IsMouseOnScreen()) {
				return false;
			}
		}
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.GUI) < 0) {
			if (IsMouseOverGUI()) {
				return false;
			}
		}
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.Text2D) < 0) {
			if (IsMouseOverText2D()) {
				return false;
			}
		}
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.Text3D) < 0) {
			if (IsMouseOverText3D()) {
				return false;
			}
		}
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.Joystick) < 0) {
			if (kService.virtualJoystick.IsMouseOverJoystick()) {
				return false;
			}
		}
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.GUIElement) < 0) {
			if (IsMouseOverGUIElement()) {
				return false;
			}
		}
		if (exclude == null || Array.IndexOf<FreeExclude>(exclude, FreeExclude.ContrastBar) < 0) {
			if (kService.contrast.IsMouseOverBar()) {
				return false;
			}
		}
		if(  exclude == null || Array.IndexOf<FreeExclude>( exclude, FreeExclude.ZoomBar ) < 0){
			if (kService.zoom.IsMouseOverBar()) {
				return false;
			}
		}
		if(  exclude == null || Array.IndexOf<FreeExclude>( exclude, FreeExclude.MenuButton ) < 0){
			if(  kService.menuButton.IsMouseOverButton()  ){
				return false;
			}
		}

		return kGlobals.sceneStarted;
	}
	
	/// <summary>
	/// Linear search, equivalent to the Array.IndexOf &gt;= 0 tests used elsewhere.
	/// </summary>
	public virtual bool IsFreeExcludeInArray(FreeExclude freeExclude, FreeExclude[] array) {
		int i = 0;
		for(i = 0; i < array.Length; i++) {
			if(freeExclude == array[i]) {
				return true;
			}
		}
		return false;
	}

	/*-----------------------------------------------------------*/
	
	public virtual void SetInputInterface(InputInterface _inputInterface) {
		// Passing null returns the queries to asking the services directly.
		inputInterface = _inputInterface;
	}

	/*-----------------------------------------------------------*/

	/* GUI */
	
	public virtual bool IsMouseOverGUI() {
		// With an interface, the zoom bar, menu button and contrast bar flags also count as GUI.
		if(inputInterface != null) {
			return  inputInterface.mouseOverGUI ||
					inputInterface.mouseOverZoomBar ||
					inputInterface.mouseOverMenuButton ||
					inputInterface.mouseOverContrastBar;
		} else {
			return  k.guiManager.IsMouseOverAnyGUI() ||
					k.windowManager.IsMouseOverAnyWindow() ||
					k.pageManager.IsMouseOverAnyPage() ||
					isGUIDragging;
		}
	}

	/* Text 2D */

	public virtual bool IsMouseOverText2D() {
		if(inputInterface != null) {
			return inputInterface.mouseOverText2D;
		} else {
			return IsMouseOverText2DOnGUI();
		}
	}

	/* Joystick */

	public virtual bool IsMouseOverJoystick() {
		if(inputInterface != null) {
			return inputInterface.mouseOverJoystick;
		} else {
			return kService.virtualJoystick.IsMouseOverJoystick();
		}
	}

	/* Contrast bar */
	
	public virtual bool IsMouseOverContrastBar() {
		if(inputInterface != null) {
			return inputInterface.mouseOverContrastBar;
		} else {
			return kService.contrast.IsMouseOverBar();
		}
	}

	/* Zoom bar */

	public virtual bool IsMouseOverZoomBar() {
		if(inputInterface != null) {
			return inputInterface.mouseOverZoomBar;
		} else {
			return kService.zoom.IsMouseOverBar();
		}
	}

	/* Menu button */

	public virtual bool IsMouseOverMenuButton() {
		if(inputInterface != null) {
			return inputInterface.mouseOverMenuButton;
		} else {
			return kService.menuButton.IsMouseOverButton();
		}
	}

	/// <summary>
	/// Null means no exclusions in IsMouseFree.
	/// </summary>
	public virtual bool IsMouseFree() {
		return this.IsMouseFree(null);
	}

	/*-----------------------------------------------------------*/
	
	public virtual bool IsTouchFree(params FreeExclude[] exclude) {
		// Same order and rules as IsMouseFree without the Screen check; exclude is used directly
		// with no null branch, and the parameterless overload passes an empty array.
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.GUI) < 0) {
			if(IsTouchOverGUI()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.Text2D) < 0) {
			if(IsTouchOverText2D()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.Text3D) < 0) {
			if(IsTouchOverText3D()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.Joystick) < 0) {
			if(kService.virtualJoystick.IsTouchOverJoystick()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.GUIElement) < 0) {
			if(IsTouchOverGUIElement()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.ContrastBar) < 0) {
			if(kService.contrast.IsTouchOverBar()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.ZoomBar) < 0) {
			if(kService.zoom.IsTouchOverBar()) {
				return false;
			}
		}
		if(Array.IndexOf<FreeExclude>(exclude, FreeExclude.MenuButton) < 0) {
			if(kService.menuButton.IsTouchOverButton()) {
				return false;
			}
		}
		return kGlobals.sceneStarted;
	}
	
	public virtual bool IsTouchFree() {
		return this.IsTouchFree(new FreeExclude[]{});
	}
	
	/*-----------------------------------------------------------*/
	
	public virtual bool IsMouseOnScreen() {
		// Always true, so the Screen check in IsMouseFree never blocks.
		return true;
	}

	/// <summary>
	/// Hit-tests the mouse against the current camera's GUILayer; false when there is no current
	/// camera or it has no GUILayer.
	/// </summary>
	public virtual bool IsMouseOverGUIElement() {
		bool hasGUIElement = false;
		kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();
		if(currentCameraControl) {
			GUILayer guiLayer = currentCameraControl.GetComponent<GUILayer>();
			if(guiLayer) {
				hasGUIElement = guiLayer.HitTest(Input.mousePosition) != null;
			}
		}
		return hasGUIElement;
	}
	
	public virtual bool IsTouchOverGUIElement() {
		bool hasGUIElement = false;


		if(Input.touchCount > 0) {

			kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();
			if(currentCameraControl) {
				GUILayer guiLayer = currentCameraControl.GetComponent<GUILayer>();
				if(guiLayer) {
					// Touch variants test the last touch in Input's list, index touchCount - 1.
					hasGUIElement = guiLayer.HitTest(Input.GetTouch(Input.touchCount - 1).position) != null;
				}
			}
		}

		return hasGUIElement;
	}

	/// <summary>
	/// True only when the hit element maps to a kText2D that is visible and active in the
	/// hierarchy.
	/// </summary>
	public virtual bool IsMouseOverText2DOnGUI() {
		bool isOverText = false;
		kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();
		if(currentCameraControl) {
			GUILayer guiLayer = currentCameraControl.GetComponent<GUILayer>();
			if(guiLayer) {
				GUIElement guiElement = guiLayer.HitTest(Input.mousePosition);
				if(guiElement) {
					kText2D guiElementText = kService.textManager.GetText2DByGUIElement(guiElement);
					isOverText = guiElementText != null ?
						guiElementText.visible && guiElementText.gameObject.activeInHierarchy
						: false;
				}
			}
		}
		return isOverText;
	}

	public virtual bool IsTouchOverText2DOnGUI() {

		bool isOverText = false;
		// The interface flag takes precedence here as well, even when called directly rather than
		// through IsTouchOverText2D.
		if(inputInterface != null) {
			isOverText = inputInterface.touchOverText2D;
		}
		else if(Input.touchCount > 0) {
			kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();

			if(currentCameraControl != null) {
				GUILayer guiLayer = currentCameraControl.GetComponent<GUILayer>();
				if(guiLayer != null) {
					GUIElement guiElement = guiLayer.HitTest(Input.GetTouch(Input.touchCount - 1).position);
					if(guiElement != null) {
						kText2D guiElementText = kService.textManager.GetText2DByGUIElement(guiElement);

						isOverText = guiElementText != null? guiElementText.visible && guiElementText.gameObject.activeInHierarchy : false;
					}
				}
			}
		}
		return isOverText;
	}

	
	/// <summary>
	/// Returns the text without the visibility and active checks, and resolves through k rather
	/// than kService.
	/// </summary>
	public virtual kText2D GetText2DUnderMouse() {
		kText2D text = null;
		kCameraControl currentCameraControl = k.cameraManager.GetCurrentCamera();
		if(currentCameraControl) {
			GUILayer guiLayer = currentCameraControl.GetComponent<GUILayer>();
			if(guiLayer) {
				GUIElement guiElement = guiLayer.HitTest(Input.mousePosition);
				if(guiElement) {
					text = k.textManager.GetText2DByGUIElement(guiElement);
				}
			}
		}
		return text;
	}
	
	public virtual kText2D GetText2DUnderTouch() {
		kText2D text = null;
		if(Input.touchCount > 0) {
			kCameraControl currentCameraControl = k.cameraManager.GetCurrentCamera();
			if(currentCameraControl) {
				GUILayer guiLayer = currentCameraControl.GetComponent<GUILayer>();
				if(guiLayer) {
					GUIElement guiElement = guiLayer.HitTest(Input.GetTouch(Input.touchCount - 1).position);
					if(guiElement) {
						text = k.textManager.GetText2DByGUIElement(guiElement);
					}
				}
			}
		}
		return text;
	}
	

	public virtual bool IsMouseOverText3D() {
		RaycastHit hit = new RaycastHit();
		bool isOverText = false;
		kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();
		if(currentCameraControl) {
			// Casts an unbounded ray through the current camera limited to its culling mask; only
			// the nearest collider is examined, so text behind another collider is not found.
			if(Physics.Raycast(currentCameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, currentCameraControl.GetComponent<Camera>().cullingMask)) {
				kText3D text = kService.textManager.GetText3DByCollider(hit.collider);
				isOverText = text != null ?
					text.visible && text.gameObject.activeInHierarchy
					: false;
			}
		}
		return isOverText;
	}
	
	public virtual bool IsTouchOverText3D() {
		RaycastHit hit = new RaycastHit();
		bool isOverText = false;
		if(Input.touchCount > 0) {
			kCameraControl currentCameraControl = kService.cameraManager.GetCurrentCamera();
			if(currentCameraControl) {
				// Same ray test from the last touch's position.
				if(Physics.Raycast(currentCameraControl.GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(Input.touchCount - 1).position), out hit, Mathf.Infinity, currentCameraControl.GetComponent<Camera>().cullingMask)) {
					kText3D text = kService.textManager.GetText3DByCollider(hit.collider);
					isOverText = text != null ?
						text.visible && text.gameObject.activeInHierarchy
						: false;
				}
			}
		}
		return isOverText;
	}

	public virtual bool IsTouchOverGUI() {

		if(inputInterface != null) {
			return  inputInterface.touchOverGUI ||
					inputInterface.touchOverZoomBar ||
					inputInterface.touchOverMenuButton ||
					inputInterface.touchOverContrastBar;
		} else {
			return  k.guiManager.IsTouchOverAnyGUI() ||
					k.windowManager.IsTouchOverAnyWindow() ||
					k.pageManager.IsTouchOverAnyPage() ||
					isGUIDragging;
		}
	}
	
	public virtual bool IsTouchOverText2D() {
		if(inputInterface != null) {
			return inputInterface.touchOverText2D;
		} else {
			return IsTouchOverText2DOnGUI();
		}
	}
	
	public virtual bool IsTouchOverJoystick() {
		if(inputInterface != null) {
			return inputInterface.touchOverJoystick;
		} else {
			return kService.virtualJoystick.IsTouchOverJoystick();
		}
	}
	
	public virtual bool IsTouchOverContrastBar() {
		if(inputInterface != null) {
			return inputInterface.touchOverContrastBar;
		} else {
			return kService.contrast.IsTouchOverBar();
		}
	}
	
	public virtual bool IsTouchOverZoomBar() {
		if(inputInterface != null) {
			return inputInterface.touchOverZoomBar;
		} else {
			return kService.zoom.IsTouchOverBar();
		}
	}
	
	public virtual bool IsTouchOverMenuButton() {
		if(inputInterface != null) {
			return inputInterface.touchOverMenuButton;
		} else {
			return kService.menuButton.IsTouchOverButton();
		}
	}
	
	/// <summary>
	/// While true, the fallback GUI queries report over-GUI regardless of what is under the
	/// pointer.
	/// </summary>
	public virtual void SetGUIDragging(bool dragging) {
		isGUIDragging = dragging;
	}
	
	public virtual void AddCustomGUIElement(kGUIBase _customGUIElement) {
		if(_customGUIElement != null) {
			// Builds a new array on each add; null is ignored.
			customGUIElements = customGUIElements.Concat(new kGUIBase[]{_customGUIElement}).ToArray();
		}
	}
}
