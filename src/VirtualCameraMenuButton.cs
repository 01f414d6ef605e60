using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Class <c>VirtualCameraMenuButton</c> handles the initialisation and operation of buttons.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class VirtualCameraMenuButton : MonoBehaviour
{
  /// <summary>
  /// Property <c>additionalProperties</c> cotains junk data left by legacy code removal.
  /// </summary>
	[HideInInspector]
	public string additionalProperties;
  /// <summary>
  /// Property <c>activeButton</c> determines whether the button is currently a valid input.
  /// </summary>
	public bool activeButton = true;
  /// <summary>
  /// Property <c>morphedTransform</c> is the position the menu icon is currently projected to.
  /// </summary>
	public Transform morphedTransform;
  /// <summary>
  /// Property <c>color</c> is the colour tint applied to the button.
  /// </summary>
	public Color color = Color.white;
  /// <summary>
  /// Property <c>id</c> is the identifier of the button.
  /// </summary>
	public string id;
  /// <summary>
  /// Property <c>absoluteRectTransform</c> is the rectangle the crosshair is seated in relative to the screen.
  /// </summary>
	public RectTransform absoluteRectTransform;
  /// <summary>
  /// Property <c>backgroundParent</c> is the parent holding the background and its selection UI elements.
  /// </summary>
	public Transform backgroundParent;
  /// <summary>
  /// Property <c>backgroundRectTransform</c> is the background UI rectangle the background is seated in.
  /// </summary>
	public RectTransform backgroundRectTransform;
  /// <summary>
  /// Property <c>backgroundSelectionRectTransform</c> is the background UI rectangle the progress animation is seated in.
  /// </summary>
	public RectTransform backgroundSelectionRectTransform;
  /// <summary>
  /// Property <c>backgroundImage</c> is the background image asset.
  /// </summary>
	public Image backgroundImage;
  /// <summary>
  /// Property <c>backgroundSelectionImage</c> is the progress animation image asset.
  /// </summary>
	public Image backgroundSelectionImage;
  /// <summary>
  /// Property <c>leftRectTransform</c> is the background left arc UI rectangle the progress animation is seated in.
  /// </summary>
	public RectTransform leftRectTransform;
  /// <summary>
  /// Property <c>rightRectTransform</c> is the background right arc UI rectangle the progress animation is seated in.
  /// </summary>
	public RectTransform rightRectTransform;
  /// <summary>
  /// Property <c>buttonBaseMesh</c> is the background mesh.
  /// </summary>
	public MeshRenderer buttonBaseMesh;
  /// <summary>
  /// Property <c>buttonMaterialDefault</c> is the default material of the background mesh.
  /// </summary>
	public Material buttonMaterialDefault;
  /// <summary>
  /// Property <c>buttonMaterialHighlight</c> is the alternate material used to highlight a button.
  /// </summary>
  public Material buttonMaterialHighlight;
  /// <summary>
  /// Property <c>buttonSelectionMesh</c> is the progress animation material.
  /// </summary>
	public MeshRenderer buttonSelectionMesh;
  /// <summary>
  /// Property <c>dialMesh</c> is the mesh that contains both the background and progress animation meshes.
  /// </summary>
	public MeshRenderer dialMesh;
  /// <summary>
  /// Property <c>virtualCameraMenuPanel</c> is the parent panel this button is nested within.
  /// </summary>
	private VirtualCameraMenuPanel virtualCameraMenuPanel;
  /// <summary>
  /// Property <c>buttonIndex</c> is the incremental numbering of the current button relative to its parent panel.
  /// </summary>
	private int buttonIndex = -1;
  /// <summary>
  /// Property <c>p0</c> is the first corner of a gizmo outline.
  /// </summary>
  private Vector3 p0;
  /// <summary>
  /// Property <c>p1</c> is the second corner of a gizmo outline.
  /// </summary>
	private Vector3 p1;
  /// <summary>
  /// Property <c>p2</c> is the third corner of a gizmo outline.
  /// </summary>
	private Vector3 p2;
  /// <summary>
  /// Property <c>p3</c> is the fourth corner of a gizmo outline.
  /// </summary>
	private Vector3 p3;
  /// <summary>
  /// Property <c>iuElementAngle</c> is the angle of the crosshair, relative to the current camera projection, measured in degress.
  /// </summary>
	private float iuElementAngle;
  /// <summary>
  /// Property <c>iuElementDistance</c> is the distance from the crosshair to the camera.
  /// </summary>
	private float iuElementDistance;
  /// <summary>
  /// Property <c>cameraMenuPanelDistance</c> is the distance from the panel the crosshair is held by to the camera.
  /// </summary>
	private float cameraMenuPanelDistance;
  /// <summary>
  /// Property <c>iuElementDepth</c> is the distance from the crosshair to the outer radius of the arc.
  /// </summary>
	private float iuElementDepth;
  /// <summary>
  /// Property <c>iuElementDirection</c> is the invert face vector of the crosshair.
  /// </summary>
	private Vector3 iuElementDirection;
  /// <summary>
  /// Property <c>focusing</c> determines whether the cursor is currently focused on the crosshair, in which case the progress animation is played.
  /// </summary>
  protected bool focusing;
  /// <summary>
  /// Property <c>visibility</c> determines the opacity of the crosshair.
  /// </summary>
  protected float visibility;
  /// <summary>
  /// Property <c>focusStartTime</c> is the time in seconds that the cursor started hovering over the crosshair.
  /// </summary>
  protected float focusStartTime;
  /// <summary>
  /// Property <c>desiredCrosshairAlpha</c> is the target opacity of the crosshair.
  /// </summary>
  protected float desiredCrosshairAlpha;
  /// <summary>
  /// Property <c>absoluteImage</c> is the absolute crosshair position relative to the screen.
  /// </summary>
  protected Image absoluteImage;
  /// <summary>
  /// Property <c>leftImage</c> is the background arc UI rectangle the progress animation is seated in.
  /// </summary>
  protected Image leftImage;
  /// <summary>
  /// Property <c>rightImage</c> is the background right arc UI rectangle the progress animation is seated in.
  /// </summary>
  protected Image rightImage;
  /// <summary>
  /// Property <c>buttonBaseCollider</c> is the collider of the background mesh.
  /// </summary>
  protected Collider buttonBaseCollider;
  /// <summary>
  /// Property <c>dialMeshActive</c> determines whether the combined background and progress animation meshes are visible.
  /// </summary>
  protected bool dialMeshActive;
  /// <summary>
  /// Property <c>dialMeshFiler</c> is the MeshFilter component of the dialMesh.
  /// </summary>
  protected MeshFilter dialMeshFilter;
  /// <summary>
  /// Property <c>dialMeshCollider</c> is the mesh collider of the dial mesh.
  /// </summary>
  protected MeshCollider dialMeshCollider;
  /// <summary>
  /// Property <c>initialButtonDirection</c> is the initial direction vector relative to the panel the crosshair is held by.
  /// </summary>
	private Vector3 initialButtonDirection;
  /// <summary>
  /// Property <c>buttonDistance</c> is the initial distance of the crosshair relative to its parent panel.
  /// </summary>
	private float buttonDistance;
  /// <summary>
  /// Property <c>dialOuterScale</c> is the scale of the arc, with the radius calculated from it.
  /// </summary>
  private float dialOuterScale;
  /// <summary>
  /// Property <c>previousButtonIndex</c> is the incremental numbering of the button focused on before the current.
  /// </summary>
	private int previousButtonIndex;
  /// <summary>
  /// Property <c>nextButtonIndex</c> is the incremental numbering of the button focused on after the current.
  /// </summary>
	private int nextButtonIndex;
  /// <summary>
  /// Property <c>previousButtonAngle</c> is the angle measured clockwise of the previous button's crosshair across its parent panel.
  /// </summary>
	private float previousButtonAngle;
  /// <summary>
  /// Property <c>nextButtonAngle</c> is the angle measured clockwise of the next button's crosshair across its parent panel.
  /// </summary>
	private float nextButtonAngle;
  /// <summary>
  /// Property <c>dialRotation</c> is the angle measured clockwise of the previous button's crosshair across its parent panel, with the dial's forward vector inversed.
  /// </summary>
	private Quaternion dialRotation;
  /// <summary>
  /// Property <c>dialRotationStart</c> is the animation start angle measured clockwise of the dial across its parent panel, with the dial's forward vector inversed.
  /// </summary>
	private Quaternion dialRotationStart;
  /// <summary>
  /// Property <c>dialRotationEnd</c> is the animation end angle measured clockwise of the previous button's crosshair across its parent panel, with the dial's forward vector inversed.
  /// </summary>
  private Quaternion dialRotationEnd;
  /// <summary>
  /// Property <c>dialInterpolation</c> is the incremental frame position relative to the animation's end position and time.
  /// </summary>
	private float dialInterpolation;
  /// <summary>
  /// Property <c>interpolatedDialRotation</c> is the position the animation is currently rendering on a given frame.
  /// </summary>
	private Quaternion interpolatedDialRotation;
  /// <summary>
  /// Property <c>lastInterpolatedDialRotation</c> is the previous position of the animation on the previous frame.
  /// </summary>
	private Quaternion lastInterpolatedDialRotation;
  /// <summary>
  /// Property <c>iterationCounter</c> controls the magnitude of asynchronicity between the crosshair and the progress animation.
  /// </summary>
  private int iterationCounter;
  /// <summary>
  /// Property <c>iterationcounterMax</c> is the maximum magnitude of asynchronicity allowed between the crosshair and the progress animation.
  /// </summary>
	private int iterationCounterMax;
  /// <summary>
  /// Property <c>buttonFocused</c> determines whether the cursor is currently focused on the crosshair.
  /// </summary>
	private bool buttonFocused;
  /// <summary>
  /// Property <c>buttonAtRange</c> determines whether the cursor is current focused on the crosshair and the user is holding down the left mouse button.
  /// </summary>
	private bool buttonAtRange;
  /// <summary>
  /// Property <c>angleDifference</c> is the angle relative to the camera of the crosshair.
  /// </summary>
  private float angleDifference;
  /// <summary>
  /// Property <c>newDialMesh</c> stores a new instance of a dial mesh.
  /// </summary>
  private Mesh newDialMesh;
  /// <summary>
  /// Property <c>tempVec2</c> stores a copy of a rectangle's size or position, before the copy's values are altered, as these properties cannot be altered in place.
  /// </summary>
  private Vector2 tempVec2;
  /// <summary>
  /// Property <c>tempColor</c> stores a copy the crosshair's color, before the copy's alpha values is altered, as color properties are read only.
  /// </summary>
  private Color tempColor;

  /// <summary>
  /// Method <c>Awake</c> instantiates visually important properties before any updates are rendered.
  /// </summary>
  public virtual void Awake ()
	{
		// Awake creates the morphed transform only when none is assigned, so a transform set in
		// the inspector is reused and reparented rather than replaced.
		if (morphedTransform == null)
		{
			morphedTransform = new GameObject(gameObject.name + "_morphedTransform").transform;
		}
		// Parenting to the button keeps the morphed transform moving with it, and the unit local
		// scale makes the gizmo outline and the morph start from the button's own scale.
		morphedTransform.parent = transform;
		morphedTransform.localScale = Vector3.one;
		if (buttonBaseMesh != null)
		{
			// This stays null when the base mesh has no collider, so anything reading
			// buttonBaseCollider has to allow for that.
			buttonBaseCollider = buttonBaseMesh.gameObject.GetComponent<Collider>();
		}
	}
  
  /// <summary>
  /// Method <c>ResetMaterial</c> calls SetMaterial to reset the crosshair material back to its default.
  /// </summary>
	public virtual void ResetMaterial ()
	{
		// A null default material is ignored by SetMaterial, so the current material stays.
		SetMaterial(buttonMaterialDefault);
	}

  /// <summary>
  /// Method <c>Highlight</c> calls SetMaterial to set the crosshair material to the highlight material.
  /// </summary>
  public virtual void Highlight ()
  {
    SetMaterial(buttonMaterialHighlight);
  }

  /// <summary>
  /// Method <c>SetMaterial</c> is a material setter.
  /// </summary>
	public virtual void SetMaterial (Material _material)
	{
    // Checks if the intended new material is valid.
		if (_material != null)
		{
      // If the application is playing, sets the crosshair's material. Else, sets the shared material.
			if (Application.isPlaying)
			{
				// In play mode, assigning .material gives this renderer its own material copy, so
				// other buttons sharing the asset are not tinted. In the editor, sharedMaterial is
				// set to avoid leaking instances into the scene. SetMaterial assumes
				// buttonBaseMesh is assigned.
				buttonBaseMesh.material = _material;
			}
			else
			{
				buttonBaseMesh.sharedMaterial = _material;
			}
		}
	}

  /// <summary>
  /// Method <c>UpdateButtonLayoutMode</c> updates the crosshair's presentation state relative to its parent panel.
  /// </summary>
  public virtual void UpdateButtonLayoutMode ()
	{
    // Checks if there's a parent panel.
		if (virtualCameraMenuPanel != null)
		{
      // Checks if the parent panel is using the 3D layout mode, and renders the dial and rectangle UI.
			if (virtualCameraMenuPanel.buttonLayoutMode == VirtualCameraMenuPanelButtonLayoutMode.Layout3D)
			{
        // Checks if the crosshair's UI rectangle is visible.
				if (absoluteRectTransform.gameObject.activeSelf == !virtualCameraMenuPanel.useUI)
				{
					// Each SetActive here is guarded so it runs only when the state actually
					// differs. This method runs every frame, so the guard avoids redundant
					// activation calls. The 3D branch assumes absoluteRectTransform is assigned.
					absoluteRectTransform.gameObject.SetActive(virtualCameraMenuPanel.useUI);
				}
        // Checks if the background UI rectangle exists and is visible.
        if (backgroundParent != null && backgroundParent.gameObject.activeSelf == !virtualCameraMenuPanel.useUI)
        {
          backgroundParent.gameObject.SetActive(virtualCameraMenuPanel.useUI);
        }
        // CHecks if the dial mesh exists and is visible.
				if (dialMesh != null)
				{
          // Checks if the dial mesh is visible.
					dialMeshActive = !virtualCameraMenuPanel.useUI && gameObject.activeSelf;
					// The dial is shown only when the panel does not use UI and the button itself
					// is active, so an inactive button never shows its dial.
					if (dialMesh.gameObject.activeSelf != dialMeshActive)
					{
						dialMesh.gameObject.SetActive(dialMeshActive);
					}
				}
        // Checks if the background mesh exists and is visible.
				if (buttonBaseMesh != null && buttonBaseMesh != null && buttonBaseMesh.gameObject.activeSelf == virtualCameraMenuPanel.useUI)
				{
					buttonBaseMesh.gameObject.SetActive(!virtualCameraMenuPanel.useUI);
				}
        // Checks if the progress animation mesh exists and is visible.
				if (buttonSelectionMesh != null && buttonSelectionMesh != null && buttonSelectionMesh.gameObject.activeSelf == virtualCameraMenuPanel.useUI)
				{
					buttonSelectionMesh.gameObject.SetActive(!virtualCameraMenuPanel.useUI);
				}
        // Checks if a background and progress animation UI rectangle resides rendered in left/right split view, and hides them.
				if (leftRectTransform != null && leftRectTransform.gameObject.activeSelf)
				{
					// The split-view rectangles belong only to the 2D layout, so they are hidden
					// here to stop both layouts showing at once.
					leftRectTransform.gameObject.SetActive(false);
				}
        if (rightRectTransform != null && rightRectTransform.gameObject.activeSelf)
        {
          rightRectTransform.gameObject.SetActive(false);
        }
			}
      // Checks if the parent panel is using the Left/Right split layout mode, and renders it.
      if (virtualCameraMenuPanel.buttonLayoutMode == VirtualCameraMenuPanelButtonLayoutMode.Layout2D)
			{
        // Hides the absolute crosshair UI rectangle in left/right split view.
				if (absoluteRectTransform.gameObject.activeSelf)
				{
					// Layout2D hides everything the 3D branch may have shown. Unlike the other
					// elements, the left and right rectangles below are dereferenced without null
					// checks, so they must be assigned for this mode.
					absoluteRectTransform.gameObject.SetActive(false);
				}
        // Hides the background UI rectangle in left/right split view.
        if (backgroundParent != null && backgroundParent.gameObject.activeSelf)
        {
          backgroundParent.gameObject.SetActive(false);
        }
        // Hides the dial mesh in left/right split view.
				if (dialMesh != null && dialMesh.gameObject.activeSelf)
				{
					dialMesh.gameObject.SetActive(false);
				}
        // Hides the background mesh in left/right split view.
				if (buttonBaseMesh != null && buttonBaseMesh != null && buttonBaseMesh.gameObject.activeSelf)
				{
					buttonBaseMesh.gameObject.SetActive(false);
				}
        // Hides the background progress animation mesh in left/right split view.
				if (buttonSelectionMesh != null && buttonSelectionMesh != null && buttonSelectionMesh.gameObject.activeSelf)
				{
					buttonSelectionMesh.gameObject.SetActive(false);
				}
        // Displays the background and progress animation UI rectangles in left/right split view.
				if (!leftRectTransform.gameObject.activeSelf)
				{
					// The left and right halves are always enabled together so the split view
					// shows both eyes' copies of the button.
					leftRectTransform.gameObject.SetActive(true);
				}
				if (!rightRectTransform.gameObject.activeSelf)
				{
					rightRectTransform.gameObject.SetActive(true);
				}
			}
		}
	}

  /// <summary>
  /// Method <c>UpdateButton</c> updates the crosshair's state on every frame.
  /// </summary>
	public virtual void UpdateButton ()
	{
		// The depth, layout, dial and background steps run only for an active button. Depth goes
		// first so the morphed position is current before the dial and background are oriented.
		if (gameObject.activeSelf)
		{
			UpdateDepth();
			UpdateButtonLayoutMode();
			DrawDial();
			UpdateBackground();
		}
		// The pending mesh swap runs even while the button is inactive, so a mesh queued before
		// deactivation is still applied once the dial renderer is disabled.
		UpdateNewDialMesh();
	}

  /// <summary>
  /// Method <c>SetButtonDial</c> sets the background arc mesh relative to its parent panel and radial distance.
  /// </summary>
	public virtual void SetButtonDial (Mesh mesh)
	{
    // Checks if the dial mesh exists.
    if (dialMesh != null)
		{
      // Checks if the dial mesh filter exists. If it doesn't, it initialises it.
			if (dialMeshFilter == null)
			{
				dialMeshFilter = dialMesh.gameObject.GetComponent<MeshFilter>();
			}
      // Checks if the mesh filter exists.
			if (dialMeshFilter != null)
			{
        // If the game is playing, checks if the mesh is enabled. If it is, stores the mesh to be applied later. Else, sets the mesh.
        if (Application.isPlaying) {
          // While the dial renderer is enabled, the mesh is not swapped straight away. It is held
          // in newDialMesh until UpdateNewDialMesh sees the renderer disabled, so the visible dial
          // never changes shape mid-display. A later call before that replaces the pending mesh.
          if (dialMesh.enabled) {
            newDialMesh = mesh;
          } else {
            dialMeshFilter.mesh = mesh;
          }
        }
        // Else, in editor, sets the shared mesh.
        else {
          // In the editor the shared mesh is set directly, whether or not the renderer is enabled.
          dialMeshFilter.sharedMesh = mesh;
        }
				
			}
		}
	}

  /// <summary>
  /// Method <c>UpdateBackground</c> updates the arc mesh rotation relative to the position of its parent panel.
  /// </summary>
	public virtual void UpdateBackground ()
	{
    // Checks if the background's parent panel exists.
		if (virtualCameraMenuPanel != null)
		{
      // Checks if the background exists and isn't in the same position as its parent panel.
			if (backgroundParent != null && virtualCameraMenuPanel.transform.position != transform.position)
			{
        // Flips the background mesh towards its parent panel.
				backgroundParent.rotation = Quaternion.LookRotation(virtualCameraMenuPanel.transform.position - transform.position, virtualCameraMenuPanel.transform.forward * -1) * Quaternion.Euler(90, 0, 0);
			}
      // Checks if the dial mesh exists.
			if (dialMesh != null)
			{
        // Shifts the dial mesh along its forward vector by the panel's dial offset.
        dialMesh.transform.position = dialMesh.transform.parent.position + dialMesh.transform.forward * virtualCameraMenuPanel.dialZOffset * virtualCameraMenuPanel.transform.localScale.magnitude;
        // Checks if the panel is not in the same position as its parent button.
        if (virtualCameraMenuPanel.transform.position != transform.position) {
          // Turns the dial mesh towards the panel.
          dialMesh.transform.rotation = Quaternion.LookRotation(virtualCameraMenuPanel.transform.position - transform.position, virtualCameraMenuPanel.transform.forward * -1);
        }
			}
		}
	}

  /// <summary>
  /// Method <c>UpdateNewDialMesh</c> updates the background arc mesh.
  /// </summary>
	public virtual void UpdateNewDialMesh ()
	{
    // Checks if a pending mesh exists and the dial mesh is disabled.
		if (newDialMesh != null && !dialMesh.enabled)
		{
      // If the game is playing, sets the mesh. Else, sets the shared mesh.
			if (Application.isPlaying)
			{
				// This runs only while the renderer is disabled, which SetMeshVisibility does at
				// zero visibility, so the swap happens while the dial is invisible. It assumes
				// dialMesh and dialMeshFilter are set whenever a mesh is pending.
				dialMeshFilter.mesh = newDialMesh;
			}
			else
			{
				dialMeshFilter.sharedMesh = newDialMesh;
			}
			// Clearing the pending mesh makes the swap happen once per queued mesh.
			newDialMesh = null;
		}
	}
  
  /// <summary>
  /// Method <c>DrawDial</c> draws the background arc mesh of the crosshair; it does nothing by default.
  /// </summary>
	public virtual void DrawDial () {}
  
  /// <summary>
  /// Method <c>GetPosition</c> gets the morphed position of the crosshair.
  /// </summary>
  public virtual Vector3 GetPosition ()
	{
		if (morphedTransform != null)
		{
			// Without a morphed transform, callers get the unmorphed button position.
			return morphedTransform.position;
		}
		else
		{
			return transform.position;
		}
	}
  
  /// <summary>
  /// Method <c>UpdateDepth</c> updates the crosshair's morph depth.
  /// </summary>
	public virtual void UpdateDepth ()
	{
    // Checks if the parent panel, its camera controller and the morphed position exist.
		if (virtualCameraMenuPanel != null && virtualCameraMenuPanel.cameraControl != null && morphedTransform != null)
		{
      // Calculates the angle between the camera controller's forward vector and the direction from the camera to the crosshair.
			iuElementAngle = Vector3.Angle(virtualCameraMenuPanel.cameraControl.transform.forward, transform.position - (virtualCameraMenuPanel.cameraControl.transform.position + virtualCameraMenuPanel.GetVirtualCameraMenu().positionOffset));
      // Checks if the camera orbit exists, in which case distances are measured to the camera target.
      if (virtualCameraMenuPanel.cameraOrbit != null)
			{
        // Calculates the distance from the crosshair position to the camera target.
				iuElementDistance = Vector3.Distance(transform.position, virtualCameraMenuPanel.cameraControl.target.position + virtualCameraMenuPanel.GetVirtualCameraMenu().positionOffset);
        // Calculates the distance from the panel the crosshair resides on to the camera target.
        cameraMenuPanelDistance = Vector3.Distance(virtualCameraMenuPanel.transform.position, virtualCameraMenuPanel.cameraControl.target.position + virtualCameraMenuPanel.GetVirtualCameraMenu().positionOffset);
			}
			else
			{
        // Calculates the distance from the crosshair position to the camera.
				iuElementDistance = Vector3.Distance(transform.position, virtualCameraMenuPanel.cameraControl.transform.position + virtualCameraMenuPanel.GetVirtualCameraMenu().positionOffset);
        // Calculates the distance from the panel the crosshair resides on to the camera.
        cameraMenuPanelDistance = Vector3.Distance(virtualCameraMenuPanel.transform.position, virtualCameraMenuPanel.cameraControl.transform.position + virtualCameraMenuPanel.GetVirtualCameraMenu().positionOffset);
			}
      // Sets the direction to the inverse of the camera controller's forward vector.
			iuElementDirection = virtualCameraMenuPanel.cameraControl.transform.forward * -1;
      // Calculates the distance from the crosshair position to the outer radius of the arc.
			iuElementDepth = iuElementDistance - cameraMenuPanelDistance;
      // Checks if the crosshair transform is morphing towards the outer radius of the arc.
			if (virtualCameraMenuPanel.morphTransform)
			{
        // Translates the crosshair's position towards the inverse face vector of the camera control vector by the depth distance to the outer radius of the arc.
				morphedTransform.position = transform.position + iuElementDirection * iuElementDepth;
        // Rotates the crosshair to face the camera.
				morphedTransform.rotation = Quaternion.LookRotation(iuElementDirection * -1);
			}
      // Else, resets the morphed transform to the crosshair's own position and rotation.
			else
			{
				// With morphing off, the morphed transform falls back onto the button itself.
				morphedTransform.localPosition = Vector3.zero;
				morphedTransform.localRotation = Quaternion.identity;
			}
		}
	}
	
  /// <summary>
  /// Method <c>SetVirtualCameraMenuPanel</c> sets the parent panel of the crosshair.
  /// </summary>
	public virtual void SetVirtualCameraMenuPanel (VirtualCameraMenuPanel _virtualCameraMenuPanel)
	{
		virtualCameraMenuPanel = _virtualCameraMenuPanel;
		// The index is reset to -1 whenever the panel changes, since an index from the previous
		// panel no longer applies.
		buttonIndex = -1;
	}

  /// <summary>
  /// Method <c>OnEnable</c> initialises the position of the crosshair relative to its panel.
  /// </summary>
	public virtual void OnEnable () {
    // In play mode this snaps the button onto the panel's button radius each time it is enabled.
    // In the editor it only records the direction.
    SetInitialButtonDirection();
	}
  
  /// <summary>
  /// Method <c>SetInitialButtonDirection</c> sets the position of the crosshair relative to its panel.
  /// </summary>
  public virtual void SetInitialButtonDirection ()
	{
    // Checks if the parent panel exists.
		if (virtualCameraMenuPanel != null)
		{
      // Calculates the vector between the crosshiar and the panel.
			initialButtonDirection = transform.position - virtualCameraMenuPanel.transform.position;
      // Checks if the application is playing, and that the initial vector of the crosshair is not a zero Vector.
      if (Application.isPlaying && initialButtonDirection != Vector3.zero) {
        // Normalises the direction of the crosshair, and translates it by the dial button distance, scaled by the panel's scale magnitude.
        transform.position = virtualCameraMenuPanel.transform.position + initialButtonDirection.normalized * virtualCameraMenuPanel.dialButtonDistance * virtualCameraMenuPanel.transform.localScale.magnitude;
      }
		}
	}
  
  /// <summary>
  /// Method <c>OnDrawGizmos</c> draws gizmo outlines of the button and its morphed position.
  /// </summary>
	public virtual void OnDrawGizmos ()
	{
		Gizmos.color = color;
		// These are the corners of a unit quad in the button plane, scaled by the world scale. A
		// lossy scale of (2, 1) gives a 2 by 1 outline centred on the button.
		p0 = transform.position - transform.right * 0.5f * transform.lossyScale.x + transform.up * 0.5f * transform.lossyScale.y;
		p1 = transform.position + transform.right * 0.5f * transform.lossyScale.x + transform.up * 0.5f * transform.lossyScale.y;
		p2 = transform.position + transform.right * 0.5f * transform.lossyScale.x - transform.up * 0.5f * transform.lossyScale.y;
		p3 = transform.position - transform.right * 0.5f * transform.lossyScale.x - transform.up * 0.5f * transform.lossyScale.y;
		Gizmos.DrawLine (p0, p1);
		Gizmos.DrawLine (p1, p2);
		Gizmos.DrawLine (p2, p3);
		Gizmos.DrawLine (p3, p0);
		if (morphedTransform != null)
		{
			// The line joins the real position to the morphed one so the morph offset can be seen
			// in the scene view.
			Gizmos.DrawLine (transform.position, morphedTransform.position);
			p0 = morphedTransform.position - morphedTransform.right * 0.5f * morphedTransform.lossyScale.x + morphedTransform.up * 0.5f * morphedTransform.lossyScale.y;
			p1 = morphedTransform.position + morphedTransform.right * 0.5f * morphedTransform.lossyScale.x + morphedTransform.up * 0.5f * morphedTransform.lossyScale.y;
			p2 = morphedTransform.position + morphedTransform.right * 0.5f * morphedTransform.lossyScale.x - morphedTransform.up * 0.5f * morphedTransform.lossyScale.y;
			p3 = morphedTransform.position - morphedTransform.right * 0.5f * morphedTransform.lossyScale.x - morphedTransform.up * 0.5f * morphedTransform.lossyScale.y;
			Gizmos.DrawLine (p0, p1);
			Gizmos.DrawLine (p1, p2);
			Gizmos.DrawLine (p2, p3);
			Gizmos.DrawLine (p3, p0);
		}
	}

  /// <summary>
  /// Method <c>SetDesiredCrosshairAlpha</c> sets the crosshair's opacity.
  /// </summary>
  public virtual void SetDesiredCrosshairAlpha (float _desiredCrosshairAlpha)
	{
		desiredCrosshairAlpha = _desiredCrosshairAlpha;
	}
  
  /// <summary>
  /// Method <c>GetDesiredCrosshairAlpha</c> gets the crosshair's opacity.
  /// </summary>
  public virtual float GetDesiredCrosshairAlpha ()
	{
		// The alpha reported back already includes the current visibility, so a fully hidden
		// button reports 0 whatever alpha was requested.
		return desiredCrosshairAlpha * visibility;
	}

  /// <summary>
  /// Method <c>SetSize</c> sets the crosshair's size.
  /// </summary>
  public virtual void SetSize (float _size)
	{
		if (leftRectTransform != null)
		{
			tempVec2 = leftRectTransform.sizeDelta;
			tempVec2.x = _size;
			tempVec2.y = _size;
			leftRectTransform.sizeDelta = tempVec2;
		}
		if (rightRectTransform != null)
		{
			tempVec2 = rightRectTransform.sizeDelta;
			tempVec2.x = _size;
			tempVec2.y = _size;
			rightRectTransform.sizeDelta = tempVec2;
		}
	}

  /// <summary>
  /// Method <c>IsActive</c> determines whether the crosshair is active.
  /// </summary>
  public virtual bool IsActive  ()
  {
    return gameObject.activeSelf;
  }
  
  /// <summary>
  /// Method <c>SetActive</c> sets whether the crosshair is active.
  /// </summary>
  public virtual void SetActive  (bool _active)
  {
    gameObject.SetActive(_active);
    // This assumes dialMesh is assigned. The dial is toggled separately, which implies it is not a
    // child of this GameObject.
    dialMesh.gameObject.SetActive(_active);
  }
  
  /// <summary>
  /// Method <c>SetButtonFocused</c> sets whether the cursor is currently focused on the crosshair.
  /// </summary>
  public virtual void SetButtonFocused (bool _buttonFocused)
	{
    buttonFocused = _buttonFocused;
	}
  
  /// <summary>
  /// Method <c>GetButtonFocused</c> determines whether the cursor is currently focused on the crosshair.
  /// </summary>
  public virtual bool GetButtonFocused ()
	{
		return buttonFocused;
	}
  
  /// <summary>
  /// Method <c>SetButtonAtRange</c> sets whether the cursor is currently focused on the crosshair and the user is holding down the left click button.
  /// </summary>
  public virtual void SetButtonAtRange (bool _buttonAtRange)
	{
    buttonAtRange = _buttonAtRange;
	}
  
  /// <summary>
  /// Method <c>GetButtonAtRange</c> gets whether the cursor is currently focused on the crosshair and the user is holding down the left click button.
  /// </summary>
  public virtual bool GetButtonAtRange ()
	{
		return buttonAtRange;
	}
  
  /// <summary>
  /// Method <c>SetAngleDifference</c> sets the angle of the crosshair relative to the current camera position.
  /// </summary>
  public virtual void SetAngleDifference (float _angleDifference)
	{
    angleDifference = _angleDifference;
	}
  
  /// <summary>
  /// Method <c>GetAngleDifference</c> gets the angle of the crosshair relative to the current camera position.
  /// </summary>
  public virtual float GetAngleDifference ()
	{
		return angleDifference;
	}

  /// <summary>
  /// Method <c>SetAnchoredPosition</c> sets the anchored position of the crosshair relative to the screen.
  /// </summary>
  public virtual void SetAnchoredPosition (Vector3 anchoredPosition)
	{
    // Checks if the background left arc UI rectangle is enabled.
		if (leftRectTransform != null)
		{
      // Sets the anchored position of the left arc background rectangle to the game screen.
			leftRectTransform.anchoredPosition = anchoredPosition;
      // Recalculates the anchored position case with respect to the screen width.
			tempVec2 = leftRectTransform.anchoredPosition;
			// Both halves are shifted left by a quarter of the screen width. On a 1920 pixel wide
			// screen, an anchored x of 0 becomes -480. The same offset is applied to both halves,
			// so any separation between them has to come from their anchors.
			tempVec2.x -= Screen.width * 0.25f;
			leftRectTransform.anchoredPosition = tempVec2;
		}
    // Checks if the background right arc UI rectangle is enabled.
    if (rightRectTransform != null)
      {
        // Sets the anchored position of the right arc background rectangle to the game screen.
        rightRectTransform.anchoredPosition = anchoredPosition;
        // Recalculates the anchored position case with respect to the screen width.
        tempVec2 = rightRectTransform.anchoredPosition;
        tempVec2.x -= Screen.width * 0.25f;
        rightRectTransform.anchoredPosition = tempVec2;
      }
	}

  /// <summary>
  /// Method <c>SetFillAmount</c> is the master fill function of the progress animation..
  /// </summary>
  public virtual void SetFillAmount (float fillAmount)
	{
		// An inactive button never shows progress. The UI and mesh fills run in that order, each
		// handling its own missing parts.
		if (activeButton)
		{
			SetUIFillAmount(fillAmount);
			SetMeshFillAmount(fillAmount);
		}
	}

  /// <summary>
  /// Method <c>SetMeshFillAmount</c> fills the progress animation mesh.
  /// </summary>
	public virtual void SetMeshFillAmount (float fillAmount)
	{
		if (Application.isPlaying && dialMesh != null && dialMesh.material != null)
		{
			// The texture is viewed through a window half its height, and the window slides from
			// offset 0 to 0.5 as the fill goes from 0 to 1. A fill of 0.5 gives an offset of 0.25.
			// Reading dialMesh.material creates a per-renderer material instance in play mode,
			// which is why this is skipped in the editor.
			dialMesh.material.mainTextureScale = new Vector2(1.0f, 0.5f);
			dialMesh.material.mainTextureOffset = new Vector2(0, Mathf.Lerp(0, 0.5f, fillAmount));
		}
	}
	
  /// <summary>
  /// Method <c>SetUIFillAmount</c> fills the UI progress animation.
  /// </summary>
	public virtual void SetUIFillAmount (float fillAmount)
	{
		UpdateReferences();
    // Checks of the background progress animation UI rectangle exists.
    if (backgroundSelectionImage != null) {
      // The background selection fill is inverted relative to the split halves, so it empties as
      // they fill.
      backgroundSelectionImage.fillAmount = 1 - fillAmount;
    }
    // Checks if the left arc background progress animation UI rectangle exists.
    if (leftImage != null)
    {
      leftImage.fillAmount = fillAmount;
    }
    // Checks if the right arc background progress animation UI rectangle exists.
    if (rightImage != null)
    {
      rightImage.fillAmount = fillAmount;
    }
  }

  /// <summary>
  /// Method <c>SetVisibility</c> sets the visibility of the crosshair.
  /// </summary>
  public virtual void SetVisibility (float _visibility)
	{
    // The button with id "Texts" is highlighted from the kGlobals.texts flag whenever it is
    // visible, so its material reflects that toggle and not the hover state.
    if (_visibility > 0 && kUtils.StringsEqual(id, "Texts"))
    {
      if (kGlobals.texts)
      {
        Highlight();
      } else {
        ResetMaterial();
      }
    }
		SetUIVisibility(_visibility);
		SetMeshVisibility(_visibility);
	}
  
  /// <summary>
  /// Method <c>SetMeshVisibility</c> sets the visibility of the crosshair's mesh.
  /// </summary>
  /// <param name="_visibility"></param>
  public virtual void SetMeshVisibility (float _visibility)
	{
    // Checks if the game is running..
    if (Application.isPlaying) {
      // Checks if the background mesh exists and is visible.
      if (buttonBaseMesh != null && buttonBaseMesh.material != null)
      {
        // Sets the visibility of the mesh.
        tempColor = buttonBaseMesh.material.color;
        // An inactive button that is visible at all is drawn at a fixed half alpha, while a zero
        // visibility still hides it completely. The dial and selection meshes below use the same
        // rule.
        tempColor.a = !activeButton && _visibility > 0 ? 0.5f : _visibility;
        buttonBaseMesh.material.color = tempColor;
      }
      // Checks if the progress animation mesh exists and is visible.
      if (buttonSelectionMesh != null && buttonSelectionMesh.material != null)
      {
        // Sets the visibility of the progress animation mesh
        tempColor = buttonSelectionMesh.material.color;
        tempColor.a = !activeButton && _visibility > 0 ? 0.5f : _visibility;
        buttonSelectionMesh.material.color = tempColor;
      }
      // Checks if the instanced dial mesh exists.
      if (dialMesh != null && dialMesh.material != null)
      {
        // Sets the visibility of the progress animation mesh.
        tempColor = dialMesh.material.color;
        // Disabling the renderer at zero visibility is what lets UpdateNewDialMesh apply a queued
        // mesh, and re-enabling it on the first visible frame shows the new shape.
        tempColor.a = !activeButton && _visibility > 0 ? 0.5f : _visibility;
        dialMesh.material.color = tempColor;
        // Checks if the dial Mesh is visible but the visibility value has reached zero.
        if (dialMesh.enabled && _visibility <= 0)
        {
          // Disables the dial mesh.
          dialMesh.enabled = false;
        }
        // Else, checks if the dial Mesh is invisible but the visibility value has some visibilty.
        else if (!dialMesh.enabled && _visibility > 0)
        {
          // Enables the dial mesh.
          dialMesh.enabled = true;
        }
      }
    }
  }
  
  /// <summary>
  /// Method <c>SetUIVisibility</c> sets the visibility of the UI elements of the crosshair.
  /// </summary>
  public virtual void SetUIVisibility (float _visibility)
	{
		// The stored visibility feeds GetDesiredCrosshairAlpha and SetFocusing, so it is updated
		// even when no images exist.
		visibility = _visibility;
		UpdateReferences();
    // Checks if the absolute crosshair UI rectangle exists.
		if (absoluteImage != null)
		{
      // Sets the visibility of the absolute crosshair UI rectangle.
			tempColor = absoluteImage.color;
			// The factor of 2 means a desired alpha of 0.5 already gives full opacity at
			// visibility 1. Values above 1 are clamped when the image is drawn.
			tempColor.a = visibility * desiredCrosshairAlpha * 2;
			absoluteImage.color = tempColor;
		}
    // Checks if the background UI rectangle exists.
    if (backgroundImage != null)
    {
      // Sets the visibility of the background UI rectangle.
      tempColor = backgroundImage.color;
      tempColor.a = visibility * desiredCrosshairAlpha * 2;
      backgroundImage.color = tempColor;
    }
    // Checks if the background progress animation UI rectangle exists.
    if (backgroundSelectionImage != null)
    {
      // Sets the visibility of the background progress animation UI rectangle.
      tempColor = backgroundSelectionImage.color;
      tempColor.a = visibility * desiredCrosshairAlpha * 2;
      backgroundSelectionImage.color = tempColor;
    }
    // Checks if the left arc background UI rectangle exists.
    if (leftImage != null)
    {
      // Sets the visibility of the left arc background UI rectangle.
      tempColor = leftImage.color;
      tempColor.a = visibility * desiredCrosshairAlpha * 2;
      leftImage.color = tempColor;
    }
    // Checks if the right background UI rectangle exists.
    if (rightImage != null)
    {
      // Sets the visibility of the right arc background UI rectangle.
      tempColor = rightImage.color;
      tempColor.a = visibility * desiredCrosshairAlpha * 2;
      rightImage.color = tempColor;
    }
  }
  
  /// <summary>
  /// Method <c>UpdateReferences</c> looks up the image components of the crosshair's UI rectangles where they are missing.
  /// </summary>
public virtual void UpdateReferences ()
	{
    // Checks if the absolute crosshair UI rectangle references null.
    if (absoluteImage == null && absoluteRectTransform != null)
		{
      // Initialises the absolute crosshair UI rectangle.
			absoluteImage = absoluteRectTransform.gameObject.GetComponent<Image>();
		}
    // Checks if the background UI rectangle references null.
    if (backgroundImage == null && backgroundRectTransform != null)
    {
      // Initialises the background absolute UI rectangle.
      backgroundImage = backgroundRectTransform.gameObject.GetComponent<Image>();
    }
    // Checks if the background progress animation UI rectangle references null.
    if (backgroundSelectionImage == null && backgroundSelectionRectTransform != null)
    {
      // Initialises the background progress animation UI rectangle.
      backgroundSelectionImage = backgroundSelectionRectTransform.gameObject.GetComponent<Image>();
    }
    // Checks if the left arc background UI rectangle references null.
    if (leftImage == null && leftRectTransform != null)
    {
      // Initialises the left arc background  UI rectangle.
      leftImage = leftRectTransform.gameObject.GetComponent<Image>();
    }
    // Checks if the right arc background UI rectangle references null.
    if (rightImage == null && rightRectTransform != null)
		{
      // Initialises the right arc background UI rectangle.
			rightImage = rightRectTransform.gameObject.GetComponent<Image>();
		}
	}

  /// <summary>
  /// Method <c>SetFocusing</c> sets whether the cursor is currently focused on the crosshair.
  /// </summary>
  public virtual void SetFocusing (bool _focusing)
	{
		// A hidden button cannot become focused, though any visibility above zero allows it.
		focusing = _focusing && visibility != 0;
	}

  /// <summary>
  /// Method <c>GetFocusing</c> determines whether the cursor is currently focused on the crosshair.
  /// </summary>
  public virtual bool GetFocusing ()
	{
		// Focus is reported only for active buttons, so an inactive button keeps its stored focus
		// but never reports it.
		return focusing == true && activeButton == true;
	}

  /// <summary>
  /// Method <c>SetFocusStartTime</c> sets the time in seconds when the cursor starts to focus on the crosshair.
  /// </summary>
  public virtual void SetFocusStartTime (float _focusStartTime)
	{
		focusStartTime = _focusStartTime;
	}

  /// <summary>
  /// Method <c>GetFocusStartTime</c> determines the time in seconds when the cursor starts to focus on the crosshair.
  /// </summary>
  public virtual float GetFocusStartTime ()
	{
		return focusStartTime;
	}
}
