/*
 * Shows a row of camera icons at the bottom of the screen for the group holding the current
 * camera, and switches camera when an icon is clicked or the slider is dragged. Cameras are
 * grouped by culling mask. In the editor, Update builds each group's switch order by repeatedly
 * appending the unordered camera at the smallest horizontal angle from the last ordered one. At
 * runtime, Update reads the current camera and transition from k.cameraManager, refreshes
 * groupIndex and the per-camera angles, and sets the fade target that OnGUI eases toward. Switch
 * requests go by camera name to CameraLinkManager, and OnCameraChanged resyncs the indexes
 * afterwards.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
class CameraAngleSwitcher : MonoBehaviour {
	public CameraAngleSwitcherGroupData[] groupData = new CameraAngleSwitcherGroupData[0];
	/// <summary>
	/// Index into groupData of the group OnGUI draws. UpdateIndexes overwrites it with the group
	/// holding the current camera, and OnGUI draws no icons while it is out of range.
	/// </summary>
	public int groupIndex;
	[HideInInspector]
	public Texture2D buttonLeftTexture;
	[HideInInspector]
	public Texture2D buttonRightTexture;
	
	/// <summary>
	/// Starting sizes in pixels. OnGUI recomputes sliderWidth and sliderHeight from the icon count
	/// on every call.
	/// </summary>
	float sliderWidth = 200;
	float sliderHeight = 25;
	float toggleButtonSize = 20;
	float toggleButtonGapSize = 5;
	
	int lastGroupIndex;
	CameraLinkManager cameraLinkManager;
	kCameraControl currentCamera;
	bool useDragToSelectCamera = true;
	/// <summary>
	/// Set when a switch is requested through CameraLinkManager and cleared in OnCameraChanged.
	/// </summary>
	bool switchingCamera = false;
	
	Rect sliderRect;
	Rect toggleButtonRect;
	Rect extendedToggleButtonRect;
	Vector2 toggleButtonPosition;
	
	
	Texture2D iconDisabled;
	Texture2D iconEnabled; 
	Texture2D grid;
	
	bool isDragged;
	bool mouseDown;
	bool isCursorActive;
	bool lastMouseDown;
	float isCursorActiveTimer;
	
	
	/// <summary>
	/// Screen x of the centres of the first and last icon. A drag is clamped between them and
	/// mapped onto 0 to 1.
	/// </summary>
	float buttonCenterLeft;
	float buttonCenterRight; // Changes with Screen Height and Width
	
	float sliderCursorPositionX;
	float sliderCursorValue;
	bool sliderRectContains = false;
	
	TransitionStruct currentTransition;
	/// <summary>
	/// OnGUI eases currentAlpha toward desiredAlpha, which Update sets to 0 during a transition
	/// between groups and to 1 otherwise.
	/// </summary>
	float currentAlpha;
	float desiredAlpha;
	/// <summary>
	/// Cached result of IsTransitionWithinGroup plus the flag marking it valid. Update clears the
	/// flag whenever no cross-group transition is running, so the cache only lives through one such
	/// transition.
	/// </summary>
	bool isTransitionWithinGroup;
	bool gotTransitionWithinGroup;
	
	public virtual void Start() {
		// The manager is looked up lazily because the current transition is read from it straight
		// away.
		if (k.cameraManager == null) {
			k.cameraManager = FindObjectOfType<kCameraManager>();
		}
		currentTransition = k.cameraManager.GetCurrentTransition();
			
		if (Application.isPlaying) {
			if (!cameraLinkManager) {
				cameraLinkManager = FindObjectOfType<CameraLinkManager>();
			}
		} else {
			// Outside play mode an empty group list is seeded from every camera the manager holds,
			// grouped by AddCameraToGroup.
			if (groupData.Length == 0) {
				for (int i = 0; i < k.cameraManager.cameras.Length; i ++) {
					AddCameraToGroup(k.cameraManager.cameras[i]);
				}
			}
		}
	}
	
	public virtual void AddCameraToGroup(kCameraControl cameraControl) {
		int i;
		int indexOfGroupWithSameCameraMask = -1;
		
		// A group matches when its first camera has the same culling mask as the new camera. If
		// several groups match, the last one scanned wins.
		for (i = 0; i < groupData.Length; i ++) {
			if (groupData[i].cameraData.Length != 0) {
				if (groupData[i].cameraData[0].cameraControl.GetComponent<Camera>().cullingMask == cameraControl.GetComponent<Camera>().cullingMask) {
					indexOfGroupWithSameCameraMask = i;
				}
				
				if (groupData[i].cameraData[0].cameraControl == cameraControl) {
					indexOfGroupWithSameCameraMask = -1;
					break;
				}
			}
		}
		
		if (indexOfGroupWithSameCameraMask > -1) {
			groupData[indexOfGroupWithSameCameraMask].AddCamera(cameraControl);
		} else {
			// With no matching group, the camera starts a new single-camera group appended at the
			// end.
			groupData = groupData.Concat(new CameraAngleSwitcherGroupData[] {new CameraAngleSwitcherGroupData(cameraControl)}).ToArray();
		}
		
	}
	
	public virtual void OnGUI() {
		// Frame-rate scaled easing: at 60 fps each call closes about a sixth of the remaining gap
		// to desiredAlpha.
		currentAlpha = Mathf.Lerp(currentAlpha, desiredAlpha, Time.deltaTime * 10);
		
		if (iconDisabled != null && iconEnabled != null) {
			if (groupIndex > -1 && groupIndex < groupData.Length) {
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha);
				GUI.skin = kService.skinManager.GetCurrentGUISkin();
				
				// The width fits n icons with n-1 gaps between them. With 4 icons of 20 and gaps
				// of 5 that is 4*20 + 3*5 = 95 pixels, centred horizontally on the bottom edge of
				// kScreen.rect.
				sliderWidth = groupData[groupIndex].switchOrder.Length * toggleButtonSize + (groupData[groupIndex].switchOrder.Length - 1) * toggleButtonGapSize;
				sliderHeight = toggleButtonSize + toggleButtonGapSize;
				
				sliderRect = new Rect((Screen.width - sliderWidth) * 0.5f, kScreen.rect.bottom - sliderHeight, sliderWidth, sliderHeight);
				GUI.Box(sliderRect, "");
				
				// Icons are laid out left to right from the box's top-left corner, each step
				// advancing by icon size plus gap.
				toggleButtonPosition = Vector2.zero;
				toggleButtonPosition.x = sliderRect.x;
				toggleButtonPosition.y = sliderRect.y;
				
				for (int i = 0; i < groupData[groupIndex].switchOrder.Length; i ++){
					
					// Used for the slider
					if (i == 0) {
						buttonCenterLeft = toggleButtonPosition.x + toggleButtonSize * 0.5f;
					}
					
					if (i == groupData[groupIndex].switchOrder.Length -1) {
						buttonCenterRight = toggleButtonPosition.x + toggleButtonSize * 0.5f;
					}
					
					toggleButtonRect = new Rect(toggleButtonPosition.x, toggleButtonPosition.y, toggleButtonSize, toggleButtonSize);
					// The hit area is widened by half a gap on each side, so neighbouring areas
					// meet and a drag between two icons still lands on one of them.
					extendedToggleButtonRect = new Rect(toggleButtonRect.x - toggleButtonGapSize * 0.5f, toggleButtonRect.y, toggleButtonRect.width + toggleButtonGapSize, toggleButtonRect.height);
					GUI.Box(toggleButtonRect, new GUIContent(i == groupData[groupIndex].switchOrderIndex ? iconEnabled : iconDisabled), "Settings Toggle Icon");
					toggleButtonPosition.x += toggleButtonSize;
					toggleButtonPosition.x += toggleButtonGapSize;

					// Input is handled only after a MouseDown inside the slider. This MouseUp
					// check runs before isCursorActive is cleared further down in the same call,
					// so the releasing click still switches camera.
					if (isCursorActive) {
						if (extendedToggleButtonRect.Contains(Event.current.mousePosition)) {
							
							if (Event.current.type == EventType.MouseUp) {
								groupData[groupIndex].SetSliderAtOrderIndex(i);
								SwitchCameraAtOrder(i);
							} else if (Event.current.type == EventType.MouseDrag) {
								sliderCursorPositionX = Event.current.mousePosition.x;
								// Example: a box at x=100 with 4 icons gives centres 110 and 185,
								// so a drag at x=147.5 yields (147.5-110)/75 = 0.5.
								sliderCursorPositionX = Mathf.Clamp(sliderCursorPositionX, buttonCenterLeft, buttonCenterRight);
								
								// With a single icon both centres are equal, so the value is taken
								// as zero.
								sliderCursorValue = buttonCenterRight > buttonCenterLeft ? (sliderCursorPositionX - buttonCenterLeft) / (buttonCenterRight - buttonCenterLeft) : 0;
								
								if (useDragToSelectCamera) {
									groupData[groupIndex].SetSlider(sliderCursorValue);
								}
							}
						}	
					}
				}
				
			}
		} else {
			// Icons load only once the skin manager is ready. Until then no icons are drawn, and
			// the load is retried on later calls.
			if (kService.skinManager.IsInitialized()) {
				LoadIcons();
			}
		}
		
		
		// isDragged -Prevent other UI from seeing input
		sliderRectContains = sliderRect.Contains(kUtils.ReverseY(Input.mousePosition));
		
		// mouseDown means exactly one touch. isDragged turns on when that touch is over the slider
		// and stays on until it lifts, even if the finger slides off.
		if (Input.touchCount == 1) {
			mouseDown = true;
		} else {
			mouseDown = false;
		}
		
		if (mouseDown) {
			if (sliderRectContains) {
				isDragged = true;
			}
		} else {
			isDragged = false;
		}
		
		kService.input.SetGUIDragging(isDragged);
		
		
		// Track active cursor
		if (Event.current.type == EventType.MouseDown) {
			if (sliderRect.Contains(Event.current.mousePosition)) {
				isCursorActive = true;
			}
		}
		
		if (isCursorActive) {
			isCursorActiveTimer += Time.deltaTime;
		} else {
			isCursorActiveTimer = 0;
		}
		
		// The cursor deactivates on any MouseUp, inside the slider or not.
		if (Event.current.type == EventType.MouseUp) {
			isCursorActive = false;
		}
		
		// lastMouseDown follows isCursorActive only once the cursor has been active for more than
		// half a second.
		if (lastMouseDown != isCursorActive) {
			if (isCursorActiveTimer > 0.5f) {
				lastMouseDown = isCursorActive;
			}
		}
	}
	public virtual void LoadIcons() {
		// Exceptions are swallowed, leaving the icons null so that OnGUI tries again.
		try {
			string iconName = "";
			iconName = kSkinManager.skin.prefix + "GUI Settings Toggle Icon";
			iconDisabled = k.skinManager.LoadAsset(iconName + " Disabled", typeof(Texture2D)) as Texture2D;
			iconEnabled = k.skinManager.LoadAsset(iconName + " Enabled", typeof(Texture2D)) as Texture2D;
		} catch (Exception) { }
	}
		
	public virtual bool IsTransitionWithinGroup() {
		if (!gotTransitionWithinGroup) {
			// Two cameras found in no group both map to -1 and so count as the same group.
			isTransitionWithinGroup = GetGroupIndex(currentTransition.fromCamera) == GetGroupIndex(currentTransition.toCamera);
			gotTransitionWithinGroup = true;
		}
		return isTransitionWithinGroup;
	}
	
	public virtual int GetGroupIndex(kCameraControl cameraControl) {
		int i;
		
		// Returns the first group holding the camera, so a camera listed in several groups reports
		// the lowest index.
		for (int i2 = 0; i2 < groupData.Length; i2 ++) {
			for (i = 0; i < groupData[i2].cameraData.Length; i ++) {
				if (groupData[i2].cameraData[i].cameraControl == cameraControl) {
					return i2;
				}
			}
		}
		return -1;
	}
	
	public virtual void Update() {
		int i;
		int i2;
		if (Application.isPlaying) {
			currentCamera = k.cameraManager.GetCurrentCamera();
			currentTransition = k.cameraManager.GetCurrentTransition();
			
			UpdateCurrentMetrics();
			
			// Fades the switcher out during a transition that leaves the current group.
			if (currentTransition != null && !IsTransitionWithinGroup()) {
				desiredAlpha = 0;
			} else {
				gotTransitionWithinGroup = false;
				desiredAlpha = 1;
			}
		} else {
			// Editor-time ordering: each call extends every incomplete switch order by one camera,
			// or by two when it was empty and gets camera 0 first.
			for (i = 0; i < groupData.Length; i ++) {
				groupData[i].Update();
				
				if (groupData[i].switchOrder.Length < groupData[i].cameraData.Length) {
					if (groupData[i].switchOrder.Length == 0) {
						groupData[i].switchOrder = groupData[i].switchOrder.Concat(new int[] { 0 }).ToArray();
					}
					
					if (groupData[i].switchOrder.Length != 0) {
						// UpdateCurrentMetrics works on groupIndex, so it is pointed at this group
						// for the call and restored even if the call throws.
						int savedGroupIndex = groupIndex;
						groupIndex = i;
						try {
							UpdateCurrentMetrics(groupData[i].cameraData[groupData[i].switchOrder[groupData[i].switchOrder.Length - 1]].cameraControl);
						} finally {
							groupIndex = savedGroupIndex;
						}
						float closestDistance = Mathf.Infinity;
						float closestAngle = Mathf.Infinity;
						int indexOfClosest = -1;
						// Picks the unordered camera with the smallest angle to the last camera
						// already in the order.
						for (i2 = 0; i2 < groupData[i].cameraData.Length; i2 ++) {
							if (!IsIntInArray(i2, groupData[i].switchOrder)) {
								if (closestDistance > groupData[i].cameraData[i2].GetCurrentDistance()) {
									closestDistance = groupData[i].cameraData[i2].GetCurrentDistance();
								}
								
								if (closestAngle > groupData[i].cameraData[i2].GetCurrentAngle()) {
									closestAngle = groupData[i].cameraData[i2].GetCurrentAngle();
									indexOfClosest = i2;
								}
							}
						}
						
						if (indexOfClosest > -1) {
							groupData[i].switchOrder = groupData[i].switchOrder.Concat(new int[] { indexOfClosest }).ToArray();
						}
					}
				}
			}
		}
		
		// Update Slider Values
		for (i = 0; i < groupData.Length; i ++) {
			// Every group's slider is advanced each frame. Debug lines are drawn only for the
			// active group: white from each camera to its target, and green along the switch
			// order.
			groupData[i].UpdateSlider();
			
			if (i == groupIndex) {
				for (i2 = 0; i2 < groupData[i].cameraData.Length; i2 ++) {
					Debug.DrawLine(groupData[i].cameraData[i2].cameraControl.GetOriginals().cameraTransform.position, groupData[i].cameraData[i2].cameraControl.GetOriginals().targetTransform.position, Color.white);
				}
				
				for (i2 = 1; i2 < groupData[i].switchOrder.Length; i2 ++) {
					Debug.DrawLine(groupData[i].cameraData[groupData[i].GetCameraIndexInOrder(i2 - 1)].cameraControl.GetOriginals().cameraTransform.position, groupData[i].cameraData[groupData[i].GetCameraIndexInOrder(i2)].cameraControl.GetOriginals().cameraTransform.position, Color.green);
				}
					
			}
		}
	}
	
	public virtual bool IsIntInArray(int _int, int[] _array) {
		for (int i = 0; i < _array.Length; i ++) {
			if (_array[i] == _int) {
				return true;
			}
		}
		return false;
	}
	
	public virtual void UpdateCurrentMetrics() {
		UpdateCurrentMetrics(currentCamera);
	}
	
	public virtual void UpdateCurrentMetrics(kCameraControl _currentCamera) {
		// Indexes are refreshed first, so that with no transition running groupIndex names the
		// current camera's group.
		UpdateIndexes();
		
		// Only the horizontal offset from target to camera is compared, so the angle is measured
		// around the vertical axis and lies between 0 and 180. A camera due south of its target
		// and another due north of its own give 180.
		Vector3 relativePosition = (_currentCamera.transform.position - _currentCamera.target.position);
		relativePosition.y = 0;
			
		for (int i = 0; i < groupData[groupIndex].cameraData.Length; i ++) {
			if (groupData[groupIndex].cameraData[i].cameraControl != _currentCamera) {
				Vector3 relativePosition2 = (groupData[groupIndex].cameraData[i].cameraControl.transform.position - groupData[groupIndex].cameraData[i].cameraControl.target.position);
				relativePosition2.y = 0;
				
				Vector3 right = (groupData[groupIndex].cameraData[i].cameraControl.transform.position + groupData[groupIndex].cameraData[i].cameraControl.transform.right) - groupData[groupIndex].cameraData[i].cameraControl.target.position;
				
				groupData[groupIndex].cameraData[i].SetCurrentAngle(Vector3.Angle(relativePosition, relativePosition2));
				// Distance is measured between the two cameras' targets, not between the cameras.
				groupData[groupIndex].cameraData[i].SetCurrentDistance(Vector3.Distance(_currentCamera.target.position, groupData[groupIndex].cameraData[i].cameraControl.target.position));
				
            } else {
            	// The reference camera itself is marked with -1 for both values.
            	groupData[groupIndex].cameraData[i].SetCurrentAngle(-1);
            	groupData[groupIndex].cameraData[i].SetCurrentDistance(-1);
            }
        }
		
		float currentClosest = 360; // Start with the max angle which is 360 and cycle through to get the lowest one.
		int indexOfClosest = -1;
		for (int i = 0; i < groupData[groupIndex].cameraData.Length; i ++) {
            // Cameras at an angle of exactly 0 are passed over. Every camera loses its closest
            // flag before the winner is marked and gets a trailing asterisk on its name.
            if(Mathf.Abs(groupData[groupIndex].cameraData[i].GetCurrentAngle()) < currentClosest && Mathf.Abs(groupData[groupIndex].cameraData[i].GetCurrentAngle()) > 0) {
            	currentClosest = Mathf.Abs(groupData[groupIndex].cameraData[i].GetCurrentAngle());
            	indexOfClosest = i;
            }
            
            groupData[groupIndex].cameraData[i].SetTheClosest(false);
        }
		
		groupData[groupIndex].cameraData[indexOfClosest].name = groupData[groupIndex].cameraData[indexOfClosest].cameraControl.name + "*";
		groupData[groupIndex].cameraData[indexOfClosest].SetTheClosest(true);
	}
	
	public virtual void UpdateIndexes() {
		int i;
		
		// CameraIndex & CameraOrderIndex
		bool quickExitLoop = false;
		// During a transition the indexes keep their previous values. They are also left unchanged
		// if the current camera is in no group.
		if (currentTransition == null) {
			for (int i2 = 0; i2 < groupData.Length; i2 ++) {
				for (i = 0; i < groupData[i2].cameraData.Length; i ++) {
					if (groupData[i2].cameraData[i].cameraControl == currentCamera) {
						groupIndex = i2;
						groupData[groupIndex].cameraIndex = i;
						// switchOrderIndex is rewritten from the camera's position in the switch
						// order, so the highlighted icon follows the live camera.
						if (groupData[groupIndex].switchOrderIndex != groupData[groupIndex].GetSwitchOrderIndexByCameraIndex(i)) {
							groupData[groupIndex].switchOrderIndex = groupData[groupIndex].GetSwitchOrderIndexByCameraIndex(i);
						}
						
						quickExitLoop = true;
						break;
					}
				}
				
				if (quickExitLoop) {
					break;
				}
			}
		}
	}
	
	public virtual void SwitchCameraAtOrder(int orderIndex) {
		// Maps a position in the switch order to a camera index, then switches by that index.
		SwitchCamera(groupData[groupIndex].GetCameraIndexInOrder(orderIndex));
	}
	
	public virtual void SwitchCamera(int cameraIndex) {
		groupData[groupIndex].cameraIndex = cameraIndex;
		SwitchCamera(groupData[groupIndex].cameraData[groupData[groupIndex].cameraIndex].cameraControl);
	}
	
	public virtual void SwitchCamera(kCameraControl cameraTo) {
		// Without a CameraLinkManager, which Start looks up only in play mode, the request is
		// dropped.
		if (cameraLinkManager != null) {
			switchingCamera = true;
			cameraLinkManager.SwitchCamera(cameraTo.name);
		}
	}
	
	/// <summary>
	/// Resyncs the current camera and the indexes once a switch has completed.
	/// </summary>
	public virtual void OnCameraChanged(object[] _params) {
		switchingCamera = false;
		currentCamera = k.cameraManager.GetCurrentCamera();
		
		UpdateIndexes();
	}
}
