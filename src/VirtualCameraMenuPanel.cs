/*
 * Keeps a panel of VirtualCameraMenuButton objects sized and placed in front of the active camera.
 * Awake links each button to the panel and binds the panel, through SetCameraControl, to the
 * camera manager's current camera, choosing Orbit positioning when that camera has an orbit
 * component. Each play-mode Update retries a pending walk-button check, then runs UpdatePosition,
 * UpdateButtons and UpdateButtonDials in that order; forceDialLayout places active buttons on a
 * circle, in the editor too. Rescaling waits for DoUpdateScale and needs SetVirtualCameraMenu
 * called first, since it pushes clip planes to that menu.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class VirtualCameraMenuPanel : MonoBehaviour
{
	[HideInInspector]
	public string	additionalProperties;
	public VirtualCameraMenuPanelPositioningMode menuPositioningMode = VirtualCameraMenuPanelPositioningMode.FreeView;
	public VirtualCameraMenuPanelButtonLayoutMode buttonLayoutMode;
	public Camera	menuCamera;

	public kCameraControl cameraControl;
	public kCameraOrbit	cameraOrbit;
	public kCameraFreeview	cameraFreeview;
	public kCameraFixed	cameraFixed;
	public kCameraAnimated	cameraAnimated;
	public kCameraFirstPerson cameraFirstPerson;

	public float	guiScale = 1.0f;
	public float	uiElementScale = 0.1f;
	public bool		morphTransform = false;
	float			neededCameraDistance;
	float			minimumUIWidth;
	float			targetUIWidth;
	float			cameraDistance;
	public bool		forceDialLayout = false;
	public VirtualCameraMenuButton[] buttons = new VirtualCameraMenuButton[0];
	public Color			color = Color.white;
	public bool				useUI = false;
	public float			dialInnerScale = 0.2f;
	public int				dialSegmentCount = 36;
	/// <summary>
	/// DoForceDialLayout multiplies the unit direction by this value, so its sign matters: with -1,
	/// the first active button sits at 180 degrees, where the rotated up vector points down, and
	/// the negative distance flips it to straight above the centre.
	/// </summary>
	public float			dialButtonDistance = -1;
	public float			dialZOffset = 0.1f;
	public Mesh				dial5Mesh;
	public Mesh				dial6Mesh;
	
	Vector3					p0;
	Vector3					p1;
	Vector3					p2;
	Vector3					p3;
							
	Vector3					buttonDirection;
	Quaternion				buttonRotation;
	
	/// <summary>
	/// Set in Awake and cleared only once CheckWalkButton finds the control buttons initialized, so
	/// Update retries the check every frame until then.
	/// </summary>
	bool					checkWalkButton;
	bool					walkButtonActive;
	
	int						buttonCount;
	int						lastButtonCount;
	
	Vector3					tempPos;
	
	public virtual void Awake()
	{
		for (int i=0; i<buttons.Length; i++)
		{
			buttons[i].SetVirtualCameraMenuPanel(this);
		}
		if (Application.isPlaying)
		{
			SetInitialButtonDirection();
		}
		
		checkWalkButton = true;
		
		if (k.cameraManager)
		{
			SetCameraControl(k.cameraManager.cameras[k.cameraManager.cameraIndex]);
		}
	}

	public virtual void OnControlButtonClick(object[] _params)
	{
		CheckWalkButton();
	}
	
	/// <summary>
	/// Does nothing, leaving checkWalkButton set, until k.controlButtons exists and is initialized.
	/// The walk flag turns off when the current control button id is "Seta" and turns on when any
	/// control button has the Walking style; otherwise it keeps its previous value. Only the first
	/// button with id "Walk" is shown or hidden.
	/// </summary>
	public virtual void CheckWalkButton()
	{
		if (k.controlButtons && k.controlButtons.IsInitialized())
		{
			if (k.controlButtons.GetCurrentButton() != null && k.controlButtons.GetCurrentButton().id == "Seta")
			{
				walkButtonActive = false;
			}
			else
			{
				for (int i=0; i<kControlButtons.buttons.Length; i++)
				{
					if (kControlButtons.buttons[i].style == ControlButtonStyle.Walking)
					{
						walkButtonActive = true;
						break;
					}
				}
			}
			
			for (int i=0; i<buttons.Length; i++)
			{
				if (buttons[i].id == "Walk")
				{
					buttons[i].SetActive(walkButtonActive);
					break;
				}
			}
			
			UpdateButtonDials();
			
			checkWalkButton = false;
		}
	}

	/// <summary>
	/// Counts buttons by their own activeSelf flag and acts only when the count differs from the
	/// last call. Only 5 and 6 have meshes; other counts keep the current meshes but are still
	/// recorded, so a change from 6 to 4 to 5 reapplies dial5Mesh.
	/// </summary>
	public virtual void UpdateButtonDials()
	{
		buttonCount = 0;
		
		for (int i=0; i<buttons.Length; i++)
		{
			if (buttons[i].gameObject.activeSelf)
			{
				buttonCount ++;
			}
		}
		
		if (buttonCount != lastButtonCount)
		{
			if (buttonCount == 5)
			{
				UpdateButtonDials(dial5Mesh);
			}
			else
			if (buttonCount == 6)
			{
				UpdateButtonDials(dial6Mesh);
			}
			
			lastButtonCount = buttonCount;
		}
	}

	public virtual void UpdateButtonDials(Mesh dialMesh)
	{
		for (int i=0; i<buttons.Length; i++)
		{
			buttons[i].SetButtonDial(dialMesh);
		}
	}
	
	public virtual void SetVirtualCameraMenu(VirtualCameraMenu _virtualCameraMenu)
	{
		virtualCameraMenu = _virtualCameraMenu;
	}

	public virtual VirtualCameraMenu GetVirtualCameraMenu()
	{
		return virtualCameraMenu;
	}
	
	public virtual void SetInitialButtonDirection()
	{
		for (int i=0; i<buttons.Length; i++)
		{
			buttons[i].SetInitialButtonDirection();
		}
	}
	
	public virtual void Update()
	{
		if (forceDialLayout)
		{
			DoForceDialLayout();
		}
		
		if (Application.isPlaying)
		{
			if (checkWalkButton)
			{
				CheckWalkButton();
			}
			
			UpdatePosition();
			UpdateButtons();
			
			UpdateButtonDials();
		}
	}

	bool	updateScale;
	
	public virtual void DoUpdateScale()
	{
		updateScale = true;
	}

	/// <summary>
	/// The angle step is -360/n degrees from a start of 180, so four active buttons sit at 180, 90,
	/// 0 and -90. The radius is dialButtonDistance times localScale.magnitude, which is w times the
	/// square root of 3 for a uniform scale w.
	/// </summary>
	public virtual void DoForceDialLayout()
	{
		float a = 180.0f;
		int	selected = 0;
		
		for (int i=0; i<buttons.Length; i++)
		{
			if (buttons[i].gameObject.activeSelf)
			{
				selected++;
			}
		}
		
		float s = -360.0f / (float) selected;
		
		for (int i=0; i<buttons.Length; i++)
		{
			if (buttons[i].gameObject.activeSelf)
			{
				buttonRotation = Quaternion.Euler(0.0f, 0.0f, a);
				buttonDirection = transform.rotation * buttonRotation * Vector3.up;
				buttons[i].transform.position = transform.position + buttonDirection.normalized * dialButtonDistance * transform.localScale.magnitude;
				a += s;
			}
		}
	}
	
	public virtual void SetCameraControl(kCameraControl _cameraControl)
	{
		menuCamera = _cameraControl.GetCameraComponent();
		cameraControl = _cameraControl;
		cameraOrbit = cameraControl.gameObject.GetComponent<kCameraOrbit>();
		cameraFreeview = cameraControl.gameObject.GetComponent<kCameraFreeview>();
		cameraFixed = cameraControl.gameObject.GetComponent<kCameraFixed>();
		cameraAnimated = cameraControl.gameObject.GetComponent<kCameraAnimated>();
		cameraFirstPerson = cameraControl.gameObject.GetComponent<kCameraFirstPerson>();
		if (cameraOrbit != null)
		{
			menuPositioningMode = VirtualCameraMenuPanelPositioningMode.Orbit;
		}
		else
		{
			menuPositioningMode = VirtualCameraMenuPanelPositioningMode.FreeView;
		}		
	}
	
	private VirtualCameraMenu virtualCameraMenu;

	float closeEnoughScale;
	
	/// <summary>
	/// a grows from 0.0001 by factors of ten, at most ten times, until it exceeds the x scale, and
	/// both values are rounded after multiplying by 100/a. With scale.x 2.5, a becomes 10, so 1.21
	/// and 1.24 both round to 12 and match, while 1.27 rounds to 13.
	/// </summary>
	public virtual bool CloseEnough(float num1, float num2)
	{	
		float a = 0.0001f;
	
		for (int i=0; i<10; i++)
		{
			if (a > transform.localScale.x)
			{
				break;
			}
			
			a = a * 10;
		}
		
		closeEnoughScale = 100.0f / a;
		
		return Mathf.Round(num1 * closeEnoughScale) == Mathf.Round(num2 * closeEnoughScale);
	}
	
	private float dialDepth;
	
	/// <summary>
	/// Does nothing without both a camera and a camera control. The width is distance ×
	/// tan(fieldOfView × guiScale in radians) × 2, using the full angle: with a target 5 away, a
	/// field of view of 60 and guiScale 1, Orbit gives about 17.32, and FreeView, which doubles the
	/// distance, gives about 34.64.
	/// </summary>
	public virtual void UpdatePosition()
	{
		if (menuCamera != null && cameraControl != null)
		{
			if (cameraControl.target != null)
			{
				cameraDistance = Vector3.Distance(cameraControl.transform.position, cameraControl.target.position);
			}
			else
			{
				cameraDistance = 1.0f;
			}
			
			if (menuPositioningMode == VirtualCameraMenuPanelPositioningMode.FreeView)
			{
				neededCameraDistance = cameraDistance * 2;
			} 
			else
			{
				neededCameraDistance = cameraDistance;
			}
					
			minimumUIWidth = neededCameraDistance * Mathf.Tan(menuCamera.fieldOfView * guiScale * Mathf.PI / 180.0f ) * 2.0f;
			targetUIWidth = minimumUIWidth;
			
			if (updateScale)
			{
				tempPos = transform.localScale;
				tempPos.x = targetUIWidth;
				// y and z take the new width, so the panel scales uniformly.
				tempPos.y = targetUIWidth;
				tempPos.z = targetUIWidth;
				transform.localScale = tempPos;
				updateScale = false;
			
				tempPos = transform.localPosition;
				
				// FreeView leaves the panel unrotated at a local z equal to the camera-target
				// distance; Orbit turns it 180 degrees about y and sets local z to minus that
				// distance.
				if (menuPositioningMode == VirtualCameraMenuPanelPositioningMode.FreeView)
				{
					transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
					tempPos.z = neededCameraDistance - cameraDistance;
				}
				else
				{
					transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
					tempPos.z = neededCameraDistance * -1.0f;
				}
			
				transform.localPosition = tempPos;
				// The clip depth is the panel's local z distance, raised to at least the
				// camera-target distance and doubled in FreeView. The clip range is that depth
				// plus or minus the new width.
				dialDepth = Mathf.Abs(transform.localPosition.z);	
				
				if (cameraControl != null && cameraControl.target != null)
				{
					dialDepth = Mathf.Max(dialDepth, Vector3.Distance(cameraControl.transform.position, cameraControl.target.position));
				}
				
				if (menuPositioningMode == VirtualCameraMenuPanelPositioningMode.FreeView)
				{
					dialDepth = dialDepth * 2;
				}
				
				virtualCameraMenu.SetClipPlane(dialDepth-transform.localScale.x, dialDepth+transform.localScale.x);
			}
		}
	}

	public virtual void UpdateButtons()
	{
		for (int i=0; i<buttons.Length; i++)
		{
			// Each button updates first and is then forced to a uniform uiElementScale and a local
			// z of 0.
			buttons[i].UpdateButton();
			
			buttons[i].transform.localScale = Vector3.one * uiElementScale;
			tempPos = buttons[i].transform.localPosition;
			tempPos.z = 0;
			buttons[i].transform.localPosition = tempPos;
		}
	}
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = color;

		p0 = transform.position - (transform.right * 0.5f * transform.lossyScale.x) + (transform.up * 0.5f * transform.lossyScale.y);
		p1 = transform.position + (transform.right * 0.5f * transform.lossyScale.x) + (transform.up * 0.5f * transform.lossyScale.y);
		p2 = transform.position + (transform.right * 0.5f * transform.lossyScale.x) - (transform.up * 0.5f * transform.lossyScale.y);
		p3 = transform.position - (transform.right * 0.5f * transform.lossyScale.x) - (transform.up * 0.5f * transform.lossyScale.y);
		
		Gizmos.DrawLine(p0, p1);
		Gizmos.DrawLine(p1, p2);
		Gizmos.DrawLine(p2, p3);
		Gizmos.DrawLine(p3, p0);
	}
	
	/// <summary>
	/// Expects the new camera control at index 1 of the message parameters.
	/// </summary>
	public virtual void OnCameraChanged(object[] _params)
	{
		SetCameraControl(_params[1] as kCameraControl);
		
		for (int i=0; i<buttons.Length; i++)
		{
			if (kUtils.StringsEqual(buttons[i].id, "Texts"))
			{
				buttons[i].activeButton = kGlobals.textsVisible;
			}
		}
	}
}
