/*
 * Runs the scene's SoldarelText2D objects: the drag-and-drop matching game, hot-spot groups, link
 * colours, colour bookkeeping and the layout of draggable buttons. Awake collects the texts,
 * corner buttons, header manager and text menus, and hands itself to every text; OnReady then
 * builds the list of standard texts. Each Update gathers used colours once a second has passed,
 * grades the game as soon as no target is free, freezes the camera while a text is dragged, snaps
 * dropped texts in CheckDistances after the pointer is released, lays out draggable buttons in
 * rows, and sets kGlobals.textsVisible. Texts call back through OnDrag, ShowTextMenu and the
 * hot-spot setters.
 */
using System.Linq;

using System;

using UnityEngine;

using Debug = UnityEngine.Debug;
using UnityEngine.UI;

using UnityEngine.PlayerLoop;

[Serializable]
public class SoldarelText2DManager : MonoBehaviour {

	#region snippet
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Groups of texts and global settings with nearly equal background colours; Awake empties it
	/// and Update fills it again.
	/// </summary>
	public SoldarelText2DManagerColorData[] usedColorData;
	public GameObject hotSpotPrototype;
	public SoldarelHotSpotManager hotSpotManager;
	/// <summary>
	/// Replaced in Awake by every SoldarelText2D found in the scene.
	/// </summary>
	public SoldarelText2D[] texts;
	/// <summary>
	/// Sets of texts whose hot-spot managers are switched together.
	/// </summary>
	public SoldarelText2DHotSpotGroup[] hotSpotGroups;

	public bool setMinimumTextButtonSize;
	public Vector2 startPosition;
	public Vector2 minimumTextButtonSize;
	public GUIHierarchySoldarelIconManager soldarelIconManager;
	public float iconManagerOffset;

	public Color rightColor;
	public Color wrongColor;
	public Color linkTextColor;
	public SoldarelText2DManagerLinkTextColorData[] specialLinkTextColors;

	/// <summary>
	/// One-shot request: Update grades the game once and then clears it.
	/// </summary>
	public bool checkTextGametargets;

	public SoldarelText2DManager() {
		usedColorData = new SoldarelText2DManagerColorData[0];
		texts = new SoldarelText2D[0];
		this.hotSpotGroups = new SoldarelText2DHotSpotGroup[0];
		this.setMinimumTextButtonSize = true;
		this.startPosition = Vector2.zero;
		this.minimumTextButtonSize = Vector2.zero;
		this.rightColor = Color.green;
		this.wrongColor = Color.red;
		this.linkTextColor = Color.gray;
		this.specialLinkTextColors = new SoldarelText2DManagerLinkTextColorData[0];
		this.standardTexts = new kText2D[0];
	}

	/// <summary>
	/// Finds the first group that holds the text and sets every hot-spot manager of every text in
	/// that group to Active. Later groups are left alone; nothing happens when no group holds the
	/// text.
	/// </summary>
	public virtual void SetActiveHotSpot(SoldarelText2D _soldarelTex2D) {
		for (int a = 0; a < hotSpotGroups.Length; a++) {
			var found = false;
			for (int b = 0; b < hotSpotGroups[a].texts.Length; b++) {
				if (hotSpotGroups[a].texts[b] == _soldarelTex2D) {
					found = true;
					break;
				}
			}
			if (found) {
				for (int b = 0; b < hotSpotGroups[a].texts.Length; b++) {
					if (hotSpotGroups[a].texts[b] != null && hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension != null) {
						for (int c = 0; c < hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers.Length; c++) {
							hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers[c].SetState(SoldarelHotSpotManagerState.Active);
						}
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// In the first group holding the text, that text's hot-spot managers become Inactive and all
	/// others become Active; e.g. clicking A in group [A, B] leaves only B active.
	/// </summary>
	public virtual void SetInactiveHotSpot(SoldarelText2D _soldarelTex2D) {
		for (int a = 0; a < hotSpotGroups.Length; a++) {
			var found = false;
			for (int b = 0; b < hotSpotGroups[a].texts.Length; b++) {
				if (hotSpotGroups[a].texts[b] == _soldarelTex2D) {
					found = true;
					break;
				}
			}
			if (found) {
				for (int b = 0; b < hotSpotGroups[a].texts.Length; b++) {
					for (int c = 0; c < hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers.Length; c++) {
						if (hotSpotGroups[a].texts[b] == _soldarelTex2D) {
							hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers[c].SetState(SoldarelHotSpotManagerState.Inactive);
						} else {
							hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers[c].SetState(SoldarelHotSpotManagerState.Active);
						}
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// Matches by game object and skips null entries.
	/// </summary>
	public virtual bool IsSoldarelText2DInArray(SoldarelText2D text2D, SoldarelText2D[] array) {
		for (int a = 0; a < array.Length; a++) {
			if (array[a] != null) {
				if (text2D.gameObject == array[a].gameObject) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the right-most horizontalOffset among visible corner buttons plus the width of the
	/// last visible button in array order, or 0 when none is visible. Example: visible offsets 0
	/// and 60 with width 50 give 110. Negative offsets never raise the result, since it starts at
	/// 0.
	/// </summary>
	public virtual float GetCornerButtonOffset() {
		float currentLeft = float.PositiveInfinity;
		float currentRight = 0;
		bool somethingVisible = false;
		float cornerButtonWidth = 0;
		for (int a = 0; a < cornerButtons.Length; a++) {
			if (cornerButtons[a].visible) {
				if (cornerButtons[a].horizontalOffset < currentLeft) {
					currentLeft = cornerButtons[a].horizontalOffset;
				}
				if (cornerButtons[a].horizontalOffset > currentRight) {
					currentRight = cornerButtons[a].horizontalOffset;
				}
				cornerButtonWidth = cornerButtons[a].width;
				somethingVisible = true;
			}
		}
		if (somethingVisible) {
			return currentRight + cornerButtonWidth;
		}
		return 0f;
	}

	private CornerButton[] cornerButtons;

	public virtual void Awake() {
		cornerButtons = UnityEngine.Object.FindObjectsOfType<CornerButton>();
		startPosition = new Vector2(10, 85);
		this.texts = UnityEngine.Object.FindObjectsOfType<SoldarelText2D>();

		this.guiHierarchySoldarelHeaderManager = UnityEngine.Object.FindObjectOfType<GUIHierarchySoldarelHeaderManager>();

		// Every text with a click event gets the general link colour; the special groups below run
		// afterwards, so their colour wins.
		for (int a = 0; a < this.texts.Length; a++) {
			this.texts[a].SetSoldarelText2DManager(this);
			if (this.texts[a].onClickTemplateEvent != null) {
				this.texts[a].backgroundColor = linkTextColor;
			}
		}
		for (int a = 0; a < specialLinkTextColors.Length; a++) {
			for (int b = 0; b < specialLinkTextColors[a].texts.Length; b++) {
				if (specialLinkTextColors[a] != null && specialLinkTextColors[a].texts[b] != null) {
					if (specialLinkTextColors[a].texts[b].onClickTemplateEvent != null) {
						specialLinkTextColors[a].texts[b].backgroundColor = specialLinkTextColors[a].linkTextColor;
					}
				}
			}
		}


		// Emptying the list makes Update gather colours again.
		this.usedColorData = new SoldarelText2DManagerColorData[0];

		this.windowSoldarelTextMenus = UnityEngine.Object.FindObjectsOfType<WindowSoldarelTextMenu>();
	}

	/// <summary>
	/// Builds standardTexts from plain SoldarelText2D objects (no click event, not Draggable or
	/// Target, in no special colour group), then adds other texts registered with k.textManager.
	/// The header manager found in Awake must exist, as its left and right texts are excluded.
	/// </summary>
	public virtual void OnReady() {
		this.standardTexts = new kText2D[0];

		for (int a = 0; a < this.texts.Length; a++) {

			if (this.texts[a].onClickTemplateEvent == null && this.texts[a].gameMode != SoldarelText2DGameMode.Draggable && this.texts[a].gameMode != SoldarelText2DGameMode.Target) {

				bool inSpecialGroup = false;
				for (int b = 0; b < this.specialLinkTextColors.Length; b++) {
					// The text is added once, and only when no special colour group holds it.
					if (IsSoldarelText2DInArray(this.texts[a], this.specialLinkTextColors[b].texts)) {
						inSpecialGroup = true;
						break;
					}
				}
				if (!inSpecialGroup) {
					this.standardTexts = this.standardTexts.Concat(new kText2D[] { this.texts[a] }).ToArray();
				}
			}

			
		}

		for (int a = 0; a < k.textManager.text2Ds.Length; a++) {
			if (k.textManager.text2Ds[a] != guiHierarchySoldarelHeaderManager.textLeft && k.textManager.text2Ds[a] != guiHierarchySoldarelHeaderManager.textRight) {
				// Only texts not already in texts are added, which keeps SoldarelText2D objects to
				// the first loop's filter.
				if (!k.textManager.IsText2DInArray(k.textManager.text2Ds[a], this.texts)) {
					this.standardTexts = this.standardTexts.Concat(new kText2D[] { k.textManager.text2Ds[a] }).ToArray();
				}
			}
		}
	}

	public virtual void AddUsedColor(kText2D text2D) {
		AddUsedColor(text2D.backgroundColor, text2D, null);
	}

	public virtual void AddUsedColor(kText2DGlobalSettings text2DGlobalSettings) {
		AddUsedColor(text2DGlobalSettings.backgroundColor.backgroundColor, null, text2DGlobalSettings);
	}

	/// <summary>
	/// Alpha is ignored. Example: red 1.0 against 0.98 differs by 0.02 * 255 = 5.1.
	/// </summary>
	public virtual float GetColorDistance(Color color1, Color color2) {
		float redDistance = Mathf.Abs(color1.r - color2.r) * 255f;
		float greenDistance = Mathf.Abs(color1.g - color2.g) * 255f;
		float blueDistance = Mathf.Abs(color1.b - color2.b) * 255f;
		// This is the Euclidean distance of the channel differences on a 0..255 scale.
		return Mathf.Sqrt(redDistance * redDistance + greenDistance * greenDistance + blueDistance * blueDistance);
	}

	public virtual bool ColorCloseEnough(Color color1, Color color2) {
		// Colours count as the same when their distance is below 12; a single channel difference
		// of 0.05 gives 12.75 and is a new colour.
		return GetColorDistance(color1, color2) < 12f;
	}

	/// <summary>
	/// The first entry whose stored colour is close enough takes the text or settings; otherwise a
	/// new entry is appended. Entries are compared with their first colour, so two colours 10 apart
	/// can join an entry that a third, 20 from the first, cannot.
	/// </summary>
	public virtual void AddUsedColor(Color color, kText2D text2D, kText2DGlobalSettings text2DGlobalSettings) {
		bool changed = false;
		for (int a = 0; a < usedColorData.Length; a++) {
			if (ColorCloseEnough(color, usedColorData[a].color)) {
				if (text2D != null) {
					usedColorData[a].text2Ds = usedColorData[a].text2Ds.Concat(new kText2D[] { text2D }).ToArray();
				}
				if (text2DGlobalSettings != null) {
					usedColorData[a].text2DGlobalSettings = usedColorData[a].text2DGlobalSettings.Concat(new kText2DGlobalSettings[] { text2DGlobalSettings }).ToArray();
				}
				changed = true;
				break;
			}
		}
		if (!changed) {
			this.usedColorData = this.usedColorData.Concat(new SoldarelText2DManagerColorData[] { new SoldarelText2DManagerColorData(color, text2D, text2DGlobalSettings) }).ToArray();
		}
	}

	public virtual void GatherUsedColorData() {
		kText2D[] currentTexts = new kText2D[0];
		kText2DGlobalSettings[] globalTexts = new kText2DGlobalSettings[0];
		// Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets.
		currentTexts = Resources.FindObjectsOfTypeAll<kText2D>();
		globalTexts = Resources.FindObjectsOfTypeAll<kText2DGlobalSettings>();

		for (int a = 0; a < currentTexts.Length; a++) {
			AddUsedColor(currentTexts[a]);
		}

		for (int a = 0; a < globalTexts.Length; a++) {
			AddUsedColor(globalTexts[a]);
		}
	}

	/// <summary>
	/// Hot-spot texts lose their pair and go back to unset; every other text is detached from its
	/// target.
	/// </summary>
	public virtual void ResetGame() {
		for (int a = 0; a < texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.HotSpot) {
				texts[a].gameState = SoldarelText2DGameState.UnsetHotSpot;
				texts[a].ResetPair();
			} else {
				texts[a].SetStickTotarget(false);
			}
		}
	}

	WindowSoldarelTextMenu[] windowSoldarelTextMenus = new WindowSoldarelTextMenu[0];
	/// <summary>
	/// Shows the first menu that lists the text; texts in no menu show nothing.
	/// </summary>
	public void ShowTextMenu(SoldarelText2D soldarelText2D) {
		bool shown = false;
		for (int i = 0; i < windowSoldarelTextMenus.Length; i++) {
			for (int j = 0; j < windowSoldarelTextMenus[i].texts.Length; j++) {
				if (windowSoldarelTextMenus[i].texts[j] == soldarelText2D) {
					windowSoldarelTextMenus[i].Show(soldarelText2D);
					shown = true;
					break;
				}
			}
			if (shown) {
				break;
			}
		}
	}

	/// <summary>
	/// Called by a text while it is dragged; marks that a drag happened and keeps the camera frozen
	/// for this frame.
	/// </summary>
	public virtual void OnDrag() {
		this.gotDraggableText = true;
		this.freezed = true;
	}
	bool freezed = false;
	kCameraControl currentCameraControl = null;
	bool gotDraggableText = false;
	/// <summary>
	/// Counts updates since the last frame with a drag; a drop is handled only once it exceeds 1.
	/// </summary>
	int updatesCountWithoutFreeze = 0;
	GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	public virtual void Update() {
		// Colours are gathered after the first second of real time; if nothing is found, it tries
		// again every frame.
		if (usedColorData.Length == 0) {
			if (Time.realtimeSinceStartup > 1f) {
				GatherUsedColorData();
			}
		}

		UpdateAutoCheck();

		currentCameraControl = k.cameraManager.GetCurrentCamera();
		// The camera mirrors the freeze only after a drag since the last camera change, as
		// OnCameraChanged clears gotDraggableText.
		if (gotDraggableText && currentCameraControl != null) {
			currentCameraControl.freezed = this.freezed;
		}

		if (freezed) {
			updatesCountWithoutFreeze = 0;
		} else {
			updatesCountWithoutFreeze++;
		}

		mouseDown = Input.GetButton("Fire1");
		touch = Input.touchCount > 0;

		if (this.guiHierarchyLayoutDefault == null) {
			this.guiHierarchyLayoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();
		}
		// With no mouse button or touch held, the freeze ends. Trace: a drag frame sets the count
		// to 0, the next idle frame makes it 1, and the one after calls CheckDistances, which then
		// runs on every further idle frame.
		if (this.guiHierarchyLayoutDefault != null) {
			if (!mouseDown && !touch) {
				if (updatesCountWithoutFreeze > 1) {
					CheckDistances();
				}
				this.freezed = false;
			}
		}

		if (checkTextGametargets) {
			CheckTextGametargets();
			checkTextGametargets = false;
		}

		// Sizes are computed first because the row layout uses minimumTextButtonSize.
		UpdateMinimumTextButtonSize();
		UpdateTextButtonFixPositions();

		UpdateStandardTexts();
	}

	/// <summary>
	/// Texts are visible when at least one standard text is active, not fixed, not on an info page
	/// and not a hot spot; draggables are fixed, so they never count.
	/// </summary>
	public virtual void UpdateStandardTexts() {
		bool visible = false;
		for (int a = 0; a < this.standardTexts.Length; a++) {
			bool soldarelVisible = false;
			bool hotSpot = false;
			SoldarelText2D soldarelText2D = this.standardTexts[a].gameObject.GetComponent<SoldarelText2D>();
			if (soldarelText2D != null) {
				soldarelVisible = soldarelText2D.useInfoPage;
				hotSpot = soldarelText2D.gameMode == SoldarelText2DGameMode.HotSpot;
			}
			if (this.standardTexts[a].gameObject.activeSelf) {
				if (!this.standardTexts[a].isFixed) {
					if (!soldarelVisible) {
						if (!hotSpot) {
							visible = true;
							break;
						}
					}
				}
			}
		}
		kGlobals.textsVisible = visible;
	}

	public virtual void SetTextActive(bool _active) {
		for (int a = 0; a < this.standardTexts.Length; a++) {
			this.standardTexts[a].SetVisible(_active, true);
		}
	}

	bool mouseDown = false;
	bool touch = false;

	GUIHierarchyManager manager;
	kText2D[] standardTexts;
	GUIHierarchySoldarelHeaderManager guiHierarchySoldarelHeaderManager;
	bool oneRowOnly = false;
	/// <summary>
	/// Places each active draggable on the virtual screen in rows, starting at (3 + corner offset,
	/// 13) scaled by desiredSkinSize. Example at scale 1 with 200 wide buttons, no offsets and an
	/// 800 wide screen: x = 3, 203, 403, then the next row starts at 3, one button height lower.
	/// Needs a GUIHierarchyManager in the scene.
	/// </summary>
	public virtual void UpdateTextButtonFixPositions() {
		if (soldarelIconManager)
			iconManagerOffset = soldarelIconManager.GetIconManagerOffset();
		if (manager == null)
			manager = FindObjectOfType<GUIHierarchyManager>();
		cornerButtonOffset = GetCornerButtonOffset();
		startPosition = new Vector2(-17, -7);
		startPosition.x += cornerButtonOffset;
		startPosition.y += 20f;
		startPosition.x += 20f;
		// With menuSize at zero, the menu terms add nothing.
		Vector2 menuSize = new Vector2(0, 0);
		Vector2 lastPosition = (menuSize * manager.desiredSkinSize) + (startPosition * manager.desiredSkinSize);
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.Draggable && texts[a].gameObject.activeSelf) {
				this.texts[a].fixedAlignTo = FixedAlignTo.VirtualScreen;
				this.texts[a].fixedOffset = lastPosition;
				lastPosition.x += minimumTextButtonSize.x * manager.desiredSkinSize;
				lastPosition.x += menuSize.x * manager.desiredSkinSize;
				// The wrap test adds the unscaled button width, while the step itself uses the
				// scaled width.
				if (lastPosition.x + minimumTextButtonSize.x > Screen.width - (iconManagerOffset * manager.desiredSkinSize)) {
					lastPosition.x = (menuSize.x * manager.desiredSkinSize) + (startPosition.x * manager.desiredSkinSize);
					if (!oneRowOnly) {
						lastPosition.y += menuSize.y + (minimumTextButtonSize.y * manager.desiredSkinSize);
					} else {
						lastPosition.x += Screen.width;
					}
				}
			}
		}
	}

	/// <summary>
	/// A stuck draggable turns rightColor when it sits on its own clone and wrongColor otherwise;
	/// hot-spot texts grade their pair.
	/// </summary>
	public virtual void CheckTextGametargets() {
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.Draggable &&
				texts[a].stickTotarget &&
				texts[a].gameTarget != null) {
				if (texts[a].gameTarget == texts[a].originalGameTarget) {
					texts[a].backgroundColor = rightColor;
				} else {
					texts[a].backgroundColor = wrongColor;
				}
			}
			if (texts[a].gameMode == SoldarelText2DGameMode.HotSpot) {
				texts[a].CheckPair();
			}
		}
	}

	GUIHierarchyText2D guiHierarchyText2D;
	/// <summary>
	/// Recomputed from zero each frame. Labels of 120x30 and 90x40 give a raw size of (120, 40),
	/// passed to every text as its max size, then padded to (164, 72) for each draggable and its
	/// clone.
	/// </summary>
	public virtual void UpdateMinimumTextButtonSize() {
		minimumTextButtonSize = Vector2.zero;
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.Draggable) {
				guiHierarchyText2D = this.texts[a].GetGUIHierarchyText2D();
				if (guiHierarchyText2D != null) {
					if (guiHierarchyText2D.textButton != null) {
						if(guiHierarchyText2D.textButton.label != null) {
						if (minimumTextButtonSize.x < guiHierarchyText2D.textButton.label.text.preferredWidth) {
							minimumTextButtonSize.x = guiHierarchyText2D.textButton.label.text.preferredWidth;
						}
						if (minimumTextButtonSize.y < guiHierarchyText2D.textButton.label.text.preferredHeight) {
							minimumTextButtonSize.y = guiHierarchyText2D.textButton.label.text.preferredHeight;
						}
					}
					}
				}
			}
		}
		for (int a = 0; a < this.texts.Length; a++) {
			this.texts[a].SetMaxSize(minimumTextButtonSize);
		}

		minimumTextButtonSize.x = minimumTextButtonSize.x + 44;
		minimumTextButtonSize.y = minimumTextButtonSize.y + 32;

		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.Draggable) {
				SetMinimumTextButtonSize(texts[a]);
				SetMinimumTextButtonSize(texts[a].originalGameTarget);
			}
		}
	}

	LayoutElement textButtonLayoutElement;
	/// <summary>
	/// With the setting off, minWidth -1 leaves the width unset on the LayoutElement and the height
	/// has a minimum of 45.
	/// </summary>
	public virtual void SetMinimumTextButtonSize(SoldarelText2D soldarelText2D) {
		if (soldarelText2D != null) {
			if (soldarelText2D.gameMode == SoldarelText2DGameMode.Draggable || soldarelText2D.gameMode == SoldarelText2DGameMode.Target) {
				guiHierarchyText2D = soldarelText2D.GetGUIHierarchyText2D();
				if (guiHierarchyText2D != null) {
					if (guiHierarchyText2D.textButton != null) {
						textButtonLayoutElement = guiHierarchyText2D.textButton.gameObject.GetComponent<LayoutElement>();
						if (textButtonLayoutElement != null) {
							if (this.setMinimumTextButtonSize) {
								textButtonLayoutElement.minWidth = this.minimumTextButtonSize.x;
								textButtonLayoutElement.minHeight = this.minimumTextButtonSize.y;
							} else {
								textButtonLayoutElement.minWidth = -1;
								textButtonLayoutElement.minHeight = 45;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the index of the first text whose gameTarget is the given text, or -1.
	/// </summary>
	public virtual int GetDraggableTextIndex(SoldarelText2D soldarelText2D) {
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameTarget == soldarelText2D) {
				return a;
			}
		}
		return -1;
	}

	public virtual int GetTargetFreeCount() {
		int count = 0;
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.Target && IsGameTargetFree(texts[a])) {
				count++;
			}
		}
		return count;
	}

	public int targetFreeCount = 0;
	int newTargetFreeCount = 0;
	/// <summary>
	/// Grades once when the free-target count changes to zero, e.g. 3, then 1, then 0; it does not
	/// repeat while the count stays zero, and never fires when there are no targets.
	/// </summary>
	public virtual void UpdateAutoCheck() {
		newTargetFreeCount = GetTargetFreeCount();
		if (targetFreeCount != newTargetFreeCount) {
			if (newTargetFreeCount == 0) {
				CheckTextGametargets();
			}
			targetFreeCount = newTargetFreeCount;
		}
	}

	/// <summary>
	/// Inactive targets are never free; an active target is taken while any text's gameTarget
	/// points at it.
	/// </summary>
	public virtual bool IsGameTargetFree(SoldarelText2D soldarelText2D) {
		if (!soldarelText2D.gameObject.activeSelf) {
			return false;
		}
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameTarget == soldarelText2D) {
				return false;
			}
		}
		return true;
	}

	public virtual void OnCameraChanged(object[] @params) {
		this.gotDraggableText = false;
	}

	float cornerButtonOffset = 0f;
	/// <summary>
	/// Only draggables with a non-zero offset, meaning just dropped, look for targets among the
	/// clones in texts order. A free close target takes the text. An occupied one swaps: the
	/// occupant gets the dropped text's old target, which is null for a text taken from the row, so
	/// the occupant goes back to its row position.
	/// </summary>
	public virtual void CheckDistances() {
		for (int a = 0; a < this.texts.Length; a++) {
			if (texts[a].gameMode == SoldarelText2DGameMode.Draggable) {
				bool gotValidGameTarget = false;
				for (int b = 0; b < this.texts.Length; b++) {
					if (texts[b].originalGameTarget != null && texts[a].screenPositionOffset != Vector3.zero) {
						if (texts[a].CloseEnough(texts[b].originalGameTarget.GetScreenPosition())) {
							if (IsGameTargetFree(texts[b].originalGameTarget)) {
								texts[a].gameTarget = texts[b].originalGameTarget;
								texts[a].SetStickTotarget(true);
								// Zeroing the offset also ends the search, since the loop
								// condition needs a non-zero offset.
								texts[a].ResetScreenPositionOffset();
								texts[a].ResetBackgroundColor();
								gotValidGameTarget = true;
								break;
							} else {
								int draggableIndex = GetDraggableTextIndex(texts[b].originalGameTarget);
								if (draggableIndex > -1) {
									texts[draggableIndex].gameTarget = texts[a].gameTarget;
									texts[draggableIndex].SetStickTotarget(true);
									texts[draggableIndex].ResetScreenPositionOffset();
									texts[draggableIndex].ResetBackgroundColor();

									texts[a].gameTarget = texts[b].originalGameTarget;
									texts[a].SetStickTotarget(true);
									texts[a].ResetScreenPositionOffset();
									texts[a].ResetBackgroundColor();
									gotValidGameTarget = true;
								}
							}
						}
					}
				}
                // A dropped text near no target is detached; every draggable without a target has
                // its offset cleared and returns to its row slot.
                if (!gotValidGameTarget)
                {
                    if (texts[a].screenPositionOffset != Vector3.zero)
                    {
                        this.texts[a].SetStickTotarget(false);
                        texts[a].ResetBackgroundColor();
                    }
                    texts[a].ResetScreenPositionOffset();
                }
			}
		}
		// Requires the layout found in Update, and reorders the GUI siblings after every pass.
		this.guiHierarchyLayoutDefault.UpdateText2DSiblingIndex();
	}

	public virtual void OnBeforeCameraChange(object[] _params) {
		k.control.SetPage("info", false);
	}

	/// <summary>
	/// Sets every hot-spot manager in every group back to Active, undoing SetInactiveHotSpot.
	/// </summary>
	public virtual void OnPageHide(object[] _params) {
		for (int a = 0; a < this.hotSpotGroups.Length; a++) {
			for (int b = 0; b < this.hotSpotGroups[a].texts.Length; b++) {
				for (int c = 0; c < this.hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers.Length; c++) {
					this.hotSpotGroups[a].texts[b].guiHierarchySoldarelText2DExtension.hotSpotManagers[c].SetState(SoldarelHotSpotManagerState.Active);
				}
			}
		}
	}
	#endregion
}
