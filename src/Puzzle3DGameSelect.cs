/*
 * Drives a 3D puzzle selection menu. Each frame it marks which entry in puzzle3DGameData matches
 * gameIndex, turns each entry's panel pivot to face away from panelLookAt, and makes only the
 * chosen material panel of each entry opaque. In play mode it also eases the orbit camera's zoom
 * and field of view, the render panels' alpha and the material panel pivot toward either the
 * selected or the default state. ButtonClick maps a clicked button back to a game or material
 * index by comparing transforms. The start button fires the selected entry's start event. Because
 * of ExecuteInEditMode, the layout part also runs in the editor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

[System.Serializable]
[ExecuteInEditMode]
public class Puzzle3DGameSelect : MonoBehaviour {
	// Extra JSON properties
	[HideInInspector] public string additionalProperties;

	public float fieldOfViewLerpSpeed = 5.0f;
	public float zoomLerpSpeed = 5.0f;
	
	public kCameraOrbit menuCamera;
	public Canvas menuCanvas;
	public CanvasGroup menuCanvasGroup;

	public RawImage startButton;

	public Transform panelLookAt;
	
	/// <summary>
	/// Camera targets for Update. The zoom and fieldOfView ease toward the Selected state while any
	/// entry is selected, and toward the Default state otherwise.
	/// </summary>
	public Puzzle3DGameCameraStateData menuCameraStateDefault = new Puzzle3DGameCameraStateData();
	public Puzzle3DGameCameraStateData menuCameraStateSelected = new Puzzle3DGameCameraStateData();
	public Puzzle3DGameCameraStateData menuCameraStateStart = new Puzzle3DGameCameraStateData();

	public Transform materialPanelTarget;
	public Transform materialPanelTargetPivot;
	public Transform materialPanelTargetFrom;
	public Transform materialPanelTargetTo;

	/// <summary>
	/// -1 matches no entry, so every selected flag becomes false and the menu eases back to its
	/// default camera and panel state.
	/// </summary>
	public int gameIndex = -1;
	public Puzzle3DGameData[] puzzle3DGameData = new Puzzle3DGameData[0];

	public float panelWidth = 0.2f;
	public float panelHeight = 0.16f;
	public float gapScale = 0.1f;

	public float targetDistance = 3.5f;

	/// <summary>
	/// Alpha for material panels that are not chosen. While a game is selected, the other games'
	/// render panels also fade to this value.
	/// </summary>
	public float semiTransparentAlpha = 0.7f;
	
	/// <summary>
	/// Recomputed every play-mode frame from the entries' selected flags.
	/// </summary>
	bool haveSelected;

	Vector3 tempPos;
	Color tempColor;

#region Unity Functions
	public virtual void Start () {
	}
	
	GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	
	/// <summary>
	/// Stays false until a layout with a virtual screen is found. The search is retried each frame
	/// until then, and the setup runs only once.
	/// </summary>
	bool virtualScreenSet;
	
	public virtual void Update () {
		int i = 0;
		int j = 0;

		i = 0;

		if (!virtualScreenSet) {
			if (guiHierarchyLayoutDefault == null) {
				guiHierarchyLayoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();
			}
			if ((guiHierarchyLayoutDefault != null) && (guiHierarchyLayoutDefault.virtualScreen != null)) {
				guiHierarchyLayoutDefault.virtualScreen.SetEmptyImage(false);
				guiHierarchyLayoutDefault.virtualScreen.DoUpdateSprite();
				guiHierarchyLayoutDefault.virtualScreen.UpdateImageEnabled();
				virtualScreenSet = true;
			}
		}
		
		while (i < puzzle3DGameData.Length) {
			// The selected flag is derived from gameIndex before the entry's own Update runs, so
			// that update sees the current selection.
			puzzle3DGameData[i].selected = i == gameIndex;
			puzzle3DGameData[i].Update();

			if (puzzle3DGameData[i].panelPivot != null) {
				// LookRotation of the vector from panelLookAt to the pivot turns the pivot's
				// forward axis away from panelLookAt.
				puzzle3DGameData[i].panelPivot.transform.rotation = Quaternion.LookRotation(puzzle3DGameData[i].panelPivot.transform.position - panelLookAt.position);
			}

			if (puzzle3DGameData[i].selected) {
				tempPos = materialPanelTarget.eulerAngles;
				// Only the selected entry steers the target's yaw. LerpAngle takes the short way
				// round, so going from 350 to 10 degrees turns 20 degrees rather than 340. At 60
				// fps each frame covers about 8% of the remaining gap.
				tempPos.y = Mathf.LerpAngle(materialPanelTarget.eulerAngles.y, puzzle3DGameData[i].panelTargetAngle, Time.deltaTime * 5f);
				materialPanelTarget.eulerAngles = tempPos;
			}

			j = 0;
			while (j < puzzle3DGameData[i].materialPanels.Length) {
				tempColor = puzzle3DGameData[i].materialPanels[j].color;
				// The entry's chosen material is fully opaque and every other material panel uses
				// semiTransparentAlpha.
				tempColor.a = puzzle3DGameData[i].materialIndex == j ? 1.0f : semiTransparentAlpha;
				puzzle3DGameData[i].materialPanels[j].color = tempColor;
				j++;
			}
			
			i++;
		}
		
		
		if (Application.isPlaying) {
			if ((menuCanvas != null) && (menuCanvas.worldCamera != null) && (menuCanvasGroup != null)) {
				// The menu canvas can only be seen and clicked while its world camera is enabled.
				menuCanvasGroup.interactable = menuCanvas.worldCamera.enabled;
				menuCanvasGroup.blocksRaycasts = menuCanvas.worldCamera.enabled;
				menuCanvasGroup.alpha = menuCanvas.worldCamera.enabled ? 1.0f : 0.0f;
			}
			

			haveSelected = false;
			i = 0;
			while (i < puzzle3DGameData.Length) {
				if (puzzle3DGameData[i].selected) {
					haveSelected = true;
					break;
				}
				i++;
			}

			if (menuCamera) {
				if (haveSelected) {
					// Lerp with Time.deltaTime times the speed is exponential easing: each frame
					// closes that fraction of the remaining distance, clamped at 1.
					menuCamera.SetZoom(Mathf.Lerp(menuCamera.GetZoom(), menuCameraStateSelected.zoom, Time.deltaTime * zoomLerpSpeed));
					menuCamera.GetComponent<Camera>().fieldOfView = Mathf.Lerp(menuCamera.GetComponent<Camera>().fieldOfView, menuCameraStateSelected.fieldOfView, Time.deltaTime * fieldOfViewLerpSpeed);
					menuCamera.UpdateCameraOriginals();
					menuCamera.UpdateCameraPermanentOriginals();
				} else {
					menuCamera.SetZoom(Mathf.Lerp(menuCamera.GetZoom(), menuCameraStateDefault.zoom, Time.deltaTime * zoomLerpSpeed));
					menuCamera.GetComponent<Camera>().fieldOfView = Mathf.Lerp(menuCamera.GetComponent<Camera>().fieldOfView, menuCameraStateDefault.fieldOfView, Time.deltaTime * fieldOfViewLerpSpeed);
					menuCamera.UpdateCameraOriginals();
					menuCamera.UpdateCameraPermanentOriginals();
				}
			}

			if ((materialPanelTargetPivot != null) && (materialPanelTargetFrom != null) && (materialPanelTargetTo != null)) {
				if (!haveSelected) {
					i = 0;
					while (i < puzzle3DGameData.Length) {
						tempColor = puzzle3DGameData[i].renderPanel.color;
						// With no selection, every render panel fades back to opaque and the pivot
						// returns to the From point.
						tempColor.a = Mathf.Lerp(puzzle3DGameData[i].renderPanel.color.a, 1.0f, Time.deltaTime * 5.0f);
						puzzle3DGameData[i].renderPanel.color = tempColor;
						i++;
					}
					materialPanelTargetPivot.transform.position = Vector3.Lerp(materialPanelTargetPivot.transform.position, materialPanelTargetFrom.transform.position, Time.deltaTime * 5.0f);
				} else {
					i = 0;
					while (i < puzzle3DGameData.Length) {
						tempColor = puzzle3DGameData[i].renderPanel.color;
						// With a selection, the selected panel goes opaque, the others fade to
						// semiTransparentAlpha, and the pivot moves to the To point.
						tempColor.a = Mathf.Lerp(puzzle3DGameData[i].renderPanel.color.a, puzzle3DGameData[i].selected ? 1.0f : semiTransparentAlpha, Time.deltaTime * 5.0f);
						puzzle3DGameData[i].renderPanel.color = tempColor;
						i++;
					}
					materialPanelTargetPivot.transform.position = Vector3.Lerp(materialPanelTargetPivot.transform.position, materialPanelTargetTo.transform.position, Time.deltaTime * 5.0f);
				}
			}
		}

		i = 0;
		while (i < puzzle3DGameData.Length) {
			// Every entry gets a reference back to this menu each frame, in edit mode as well.
			puzzle3DGameData[i].SetPuzzle3DGameSelect(this);
			i++;
		}
	}
#endregion

	public virtual void StartGame () {
		int i = 0;

		i = 0;
		while (i < puzzle3DGameData.Length) {
			// This reads the selected flags written by the last Update, not gameIndex directly.
			if ((puzzle3DGameData[i].selected) && (puzzle3DGameData[i].startEvent != null)) {
				puzzle3DGameData[i].startEvent.StartEvent();
			}
			i++;
		}
	}

	public virtual void ButtonClick (Puzzle3DGameButton puzzle3DGameButton) {
		int i = 0;
		int j = 0;

		// The start button is checked first, but the search below still runs afterwards.
		if (startButton.transform == puzzle3DGameButton.transform) {
			StartGame();
		}
		
		i = 0;
		while (i < puzzle3DGameData.Length) {
			// Clicking a render panel selects that game and stops the whole search. Material
			// panels of later entries are not checked.
			if (puzzle3DGameData[i].renderPanel.transform == puzzle3DGameButton.transform) {
				gameIndex = i;
				break;
			}
			
			j = 0;
			while (j < puzzle3DGameData[i].materialPanels.Length) {
				// This break only leaves the inner loop, so the search goes on through the
				// remaining entries.
				if (puzzle3DGameData[i].materialPanels[j].transform == puzzle3DGameButton.transform) {
					puzzle3DGameData[i].materialIndex = j;
					break;
				}
				j++;
			}
			
			i++;
		}
	}
}
