/*
 * A text label built on kText2D that plays one of several roles chosen by gameMode: plain text,
 * hot spot, a draggable answer, or the drop target cloned from that answer. In play mode Awake
 * registers the text and any clone with k.textManager, and wires each click collider so that
 * clicks reach OnColliderClick, which runs the OnButtonClick coroutine. A SoldarelText2DManager,
 * set through SetSoldarelText2DManager, drives the drag game: AddDragDelta moves
 * screenPositionOffset, and once the manager assigns gameTarget and stickTotarget,
 * GetScreenPosition follows that target. Update keeps gameState in step with pairedText, and
 * CheckPair grades a hot-spot pair.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EasyAR;

[System.Serializable]
public class SoldarelText2D : kText2D {
	#region MODE
	/// <summary>
	/// The manager's UpdateStandardTexts does not count a text with this set when it decides
	/// whether any standard text is visible.
	/// </summary>
	public bool useInfoPage;
	/// <summary>
	/// Only the first entry is read by GetHotSpot; a non-empty array also forces line alpha to zero
	/// in SetLinesAlpha.
	/// </summary>
	public Transform[] hotSpots;
	public Collider[] clickColliders;
	public SoldarelText2DGameMode gameMode;
	public SoldarelText2DGameState gameState;
	/// <summary>
	/// Assigned from outside; Update notices a change by comparing it with lastPairedText, and
	/// CheckPair treats the pair as correct only when this field refers to this same text.
	/// </summary>
	public SoldarelText2D pairedText;
	public bool pairChecked;
	public bool pairCorrect;
	private SoldarelText2D lastPairedText;
	public GUIHierarchySoldarelText2DExtension guiHierarchySoldarelText2DExtension;
	public TemplateEvent onClickTemplateEvent;
	#endregion
	#region TEXT2D_OVERRIDE
	/// <summary>
	/// Added to the computed screen position while dragging; the manager sets it back to zero when
	/// the text is dropped.
	/// </summary>
	public Vector3 screenPositionOffset;
	public SoldarelText2DManager soldarelText2DManager;
	public bool stickTotarget;
	/// <summary>
	/// Half-width and half-height of the drop box used by CloseEnough; Update overwrites the
	/// default of 20 with half the button's rect size each frame.
	/// </summary>
	public Vector3 gameTargetAcceptRange;
	/// <summary>
	/// The target this draggable currently sits on; originalGameTarget is its own clone, so a match
	/// between the two counts as a right answer.
	/// </summary>
	public SoldarelText2D gameTarget;
	public SoldarelText2D originalGameTarget;
	/// <summary>
	/// Makes Update register the pointer callbacks only once.
	/// </summary>
	private bool callbacksSet;
	private string originalName;
	/// <summary>
	/// Set by the manager to the largest label size; used as the rect size of a draggable text.
	/// </summary>
	private Vector2 maxSize;
	private Renderer clickRenderer;
	private ColliderClickHandler colliderClickHandler;
	/// <summary>
	/// Edit-mode single value that Update moves into an empty hotSpots array and then clears.
	/// </summary>
	private Transform hotSpot;
	private SoldarelComponentQuizObject soldarelComponentQuizObject;
	#endregion

	public SoldarelText2D() {
		hotSpots = new Transform[0];
		gameMode = SoldarelText2DGameMode.None;
		gameTargetAcceptRange = new Vector3(20f, 20f, 0f);
	}

	/// <summary>
	/// CreateGameTarget runs before registration so that the newly made clone can be registered in
	/// the same pass.
	/// </summary>
	public virtual void Awake() {
		if(Application.isPlaying) {
			if(gameMode == SoldarelText2DGameMode.Draggable) {
				CreateGameTarget();
			}

			k.textManager.AddText2DReference(this);
			if(originalGameTarget) {
				k.textManager.AddText2DReference(originalGameTarget);
			}

			originalName = gameObject.name;

			// Each collider's renderer is hidden so it only acts as an invisible click area, and a
			// new ColliderClickHandler is told to send OnColliderClick to this game object.
			for(int i = 0 ; i < clickColliders.Length ; i ++) {
				if(clickColliders[i] != null) {
					clickRenderer = clickColliders[i].gameObject.GetComponent<Renderer>();
					if(clickRenderer != null) {
						clickRenderer.enabled = false;
					}

					colliderClickHandler = clickColliders[i].gameObject.AddComponent<ColliderClickHandler>();
					ColliderClickHandlerMessageData colliderClickHandlerMessageData = new ColliderClickHandlerMessageData();
					colliderClickHandlerMessageData.gameObject = gameObject;
					colliderClickHandlerMessageData.functionName = "OnColliderClick";
					colliderClickHandler.onClickEvents = colliderClickHandler.onClickEvents.Concat(new ColliderClickHandlerMessageData[] { colliderClickHandlerMessageData }).ToArray();

					// The collider takes this object's layer, so it is hit by the same raycasts as
					// the text itself.
					clickColliders[i].gameObject.layer = gameObject.layer;
				}
			}
		}
	}

	public virtual Transform GetHotSpot() {
		if(hotSpots.Length > 0) {
			return hotSpots[0];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Both overloads ignore any arguments and only start the click coroutine.
	/// </summary>
	public virtual void OnColliderClick() {
		StartCoroutine(OnButtonClick());
	}

	public virtual void OnColliderClick(object[] _params) {
		StartCoroutine(OnButtonClick());
	}

	#region TARGETS
	/// <summary>
	/// Splits this text into a draggable answer and a target clone at the same parent and position.
	/// </summary>
	public virtual void CreateGameTarget() {
		int i = 0;

		// The mode is set to Target before Instantiate so the clone copies Target; its own Awake
		// then does not see Draggable and does not clone again. This text is switched back to
		// Draggable afterwards.
		gameMode = SoldarelText2DGameMode.Target;
		originalGameTarget = Instantiate(this);
		originalGameTarget.transform.parent = transform.parent;
		originalGameTarget.transform.position = transform.position;

		// Points every line of the clone at the clone's own game object rather than at this text.
		for(i = 0 ; i < originalGameTarget.lines.Length ; i ++) {
			originalGameTarget.lines[i].lineBase.gameObject = originalGameTarget.gameObject;
		}

		if(originalGameTarget.GetGUIHierarchyText2D() != null) {
			originalGameTarget.GetGUIHierarchyText2D().SetSelectedState(TextSelectedState.Normal, true);
		}

		originalGameTarget.name = name + "_gameTarget";
		gameMode = SoldarelText2DGameMode.Draggable;

		// The draggable keeps no lines, and isFixed also makes SetLinesAlpha return zero for it.
		isFixed = true;
		lines = new kLine[0];

		if(soldarelText2DManager != null) {
			// The clone is added to the manager's list only when no entry with the same game
			// object is present yet.
			if(!soldarelText2DManager.IsSoldarelText2DInArray(originalGameTarget, soldarelText2DManager.texts)) {
				soldarelText2DManager.texts = soldarelText2DManager.texts.Concat(new SoldarelText2D[] { originalGameTarget }).ToArray();
			}
		}
	}
	#endregion
	
	public override void Start() {
		if(Application.isPlaying) {
			base.Start();
		}
	}

	/// <summary>
	/// While stuck to a target other than itself, the text takes the target's screen position;
	/// otherwise it caches the base position in screenPosition. The offset is added in both cases,
	/// e.g. target at (300, 200) with offset (15, -5) gives (315, 195).
	/// </summary>
	public override Vector3 GetScreenPosition() {
		Vector3 outVector = new Vector3();

		if(stickTotarget && gameTarget != null && gameTarget != this) {
			outVector = gameTarget.GetScreenPosition();
		} else {
			screenPosition = base.GetScreenPosition();
			outVector = screenPosition;
		}
		return outVector + screenPositionOffset;
	}

	public override GUIHierarchyText2D GetGUIHierarchyText2D() {
		return guiHierarchyText2D;
	}

	/// <summary>
	/// Hot-spot texts and fixed texts never show their lines, whatever alpha is requested.
	/// </summary>
	protected override void SetLinesAlpha(float alpha) {
		if(GetHotSpot() != null || isFixed) {
			alpha = 0f;
		}

		base.SetLinesAlpha(alpha);
	}

	public virtual void Update() {
		if(Application.isPlaying) {
			// SET GUISELECTIONBUTTON CALLBACKS
			if(callbacksSet == false && guiHierarchyText2D != null && guiHierarchyText2D.textButton != null) {
				guiHierarchyText2D.textButton.SetPointerDownCallbackObject(guiHierarchyText2D.gameObject);
				guiHierarchyText2D.textButton.SetPointerUpCallbackObject(guiHierarchyText2D.gameObject);
				callbacksSet = true;
			}

			if(guiHierarchyText2D != null && guiHierarchyText2D.textButton != null) {
				// Example: a 160 by 50 button gives a range of (80, 25), so CloseEnough accepts
				// points inside the button's rectangle around its screen position.
				gameTargetAcceptRange.x = guiHierarchyText2D.textButton.rectTransform.rect.width * 0.5f;
				gameTargetAcceptRange.y = guiHierarchyText2D.textButton.rectTransform.rect.height * 0.5f;
			}

			if(label != null && gameMode == SoldarelText2DGameMode.None) {
				// Plain texts are renamed to their original name plus the current label text with
				// line breaks removed.
				gameObject.name = originalName + " (" + label.GetText().Replace("\n", "") + ")";
			}
		} else {
			if(hotSpots.Length == 0 && hotSpot != null) {
				hotSpots = hotSpots.Concat(new Transform[] { hotSpot }).ToArray();
				hotSpot = null;
			}
		}

		// Runs in edit and play mode; any change of pairedText clears pairChecked and sets
		// PairedHotSpot or UnsetHotSpot.
		if(pairedText != lastPairedText) {
			pairChecked = false;
			if(pairedText != null) {
				gameState = SoldarelText2DGameState.PairedHotSpot;
			} else {
				gameState = SoldarelText2DGameState.UnsetHotSpot;
			}
			lastPairedText = pairedText;
		}
	}

	/// <summary>
	/// Uses strict comparisons: with range (80, 25) and screen position (400, 300), the point (470,
	/// 320) is close enough, while (480, 300) is not because 80 is not below 80.
	/// </summary>
	public virtual bool CloseEnough(Vector3 position) {
		if(Mathf.Abs(position.x - GetScreenPosition().x) < gameTargetAcceptRange.x && Mathf.Abs(position.y - GetScreenPosition().y) < gameTargetAcceptRange.y) {
			return true;
		} else {
			return false;
		}
	}

	public virtual void ResetScreenPositionOffset() {
		screenPositionOffset = Vector3.zero;
	}

	/// <summary>
	/// With a GUI hierarchy present, the requested alpha is ignored: 0.001 is used when there is a
	/// hint and 0 when there is none.
	/// </summary>
	protected override void SetHintAlpha(float alpha) {
		if(guiHierarchyText2D != null) {
			if(HasHint()) {
				guiHierarchyText2D.SetHintAlpha(0.001f);
			} else {
				guiHierarchyText2D.SetHintAlpha(0f);
			}
			return;
		}

		if(guiHintComponent && guiHintComponent.color.a != alpha) {
			Color newColor = guiHintComponent.color;
			newColor.a = alpha;
			guiHintComponent.color = newColor;
		}
	}

	protected override void SetHintColor(Color color) {
		if(guiHierarchyText2D != null) {
			guiHierarchyText2D.SetHintColor(color);
			return;
		}

		if(guiHintComponent && guiHintComponent.color != color / 2f) {
			// Dividing a Color by 2 halves all four channels, alpha included.
			guiHintComponent.color = color / 2f;
		}
	}

	/// <summary>
	/// Only draggable texts move; the manager's OnDrag then marks a drag so the camera can be
	/// frozen.
	/// </summary>
	public virtual void AddDragDelta(Vector3 delta) {
		if(gameMode == SoldarelText2DGameMode.Draggable) {
			screenPositionOffset += delta;
			if(soldarelText2DManager != null) {
				soldarelText2DManager.OnDrag();
			}
		}
	}

	public override void SetBackgroundColor(Color color) {
		// Target texts always draw a transparent background.
		if(gameMode == SoldarelText2DGameMode.Target) {
			color.a = 0f;
		}
		base.SetBackgroundColor(color);
	}

	public override void SetTextColor(Color color) {
		if(gameMode == SoldarelText2DGameMode.Target && guiHierarchyText2D && guiHierarchyText2D.textButton) {
			// A target's text alpha follows its button's visibility but never drops below 0.0001.
			color.a = Mathf.Max(guiHierarchyText2D.textButton.visibility, 0.0001f);
		}

		base.SetTextColor(color);
	}

	public virtual void SetMaxSize(Vector2 _maxSize) {
		maxSize = _maxSize;
	}

	public override Rect GetGUITextComponentScreenRect() {
		Rect outRect = base.GetGUITextComponentScreenRect();

		// A draggable text reports the shared maximum label size instead of its own size.
		if(gameMode == SoldarelText2DGameMode.Draggable) {
			outRect.width = maxSize.x;
			outRect.height = maxSize.y;
		}

		return outRect;
	}

	public override void SetSelectedState(TextSelectedState state) {
		// Selection state changes apply only to plain texts; every other mode keeps its state.
		if(gameMode == SoldarelText2DGameMode.None) {
			base.SetSelectedState(state);
		}
	}

	public virtual bool IsGameTargetFree() {
		return soldarelText2DManager.IsGameTargetFree(this);
	}

	/// <summary>
	/// Plain texts never show a selection, targets show it fully only while no draggable occupies
	/// them, and every other mode uses the requested alpha.
	/// </summary>
	public override void SetSelectionAlpha(float _alpha) {
		if(gameMode == SoldarelText2DGameMode.None) {
			base.SetSelectionAlpha(0f);
		} else if(gameMode == SoldarelText2DGameMode.Target) {
			if(soldarelText2DManager.IsGameTargetFree(this)) {
				base.SetSelectionAlpha(1f);
			} else {
				base.SetSelectionAlpha(0f);
			}
		} else {
			base.SetSelectionAlpha(_alpha);
		}
	}

	public virtual void SetSoldarelText2DManager(SoldarelText2DManager _soldarelText2DManager) {
		soldarelText2DManager = _soldarelText2DManager;
	}

	public virtual void SetSoldarelComponentQuizObject(SoldarelComponentQuizObject _soldarelComponentQuizObject) {
		soldarelComponentQuizObject = _soldarelComponentQuizObject;
	}

	public override void SetGUIHierarchyText2D(GUIHierarchyText2D _guiHierarchyText2D) {
		base.SetGUIHierarchyText2D(_guiHierarchyText2D);

		if(guiHierarchyText2D != null) {
			// Adds a new extension component on each call and links it back to this text.
			guiHierarchySoldarelText2DExtension = guiHierarchyText2D.gameObject.AddComponent<GUIHierarchySoldarelText2DExtension>();
			guiHierarchySoldarelText2DExtension.SetSoldarelText2D(this);

			guiHierarchyText2D.SetTextButtonCallbackGameObject(gameObject);
			// Targets and texts with a click event need a selection object, so it is initialized
			// if missing before the state is reset to Normal.
			if(gameMode == SoldarelText2DGameMode.Target) {
				if(guiHierarchyText2D.selection == null) {
					guiHierarchyText2D.Initialize();
				}
				guiHierarchyText2D.SetSelectedState(TextSelectedState.Normal, true);
			}

			if(onClickTemplateEvent != null) {
				if(guiHierarchyText2D.selection == null) {
					guiHierarchyText2D.Initialize();
				}
				guiHierarchyText2D.SetSelectedState(TextSelectedState.Normal, true);
			}
		}
	}

	/// <summary>
	/// Detaching clears gameTarget and restores the original background. Attaching makes the
	/// target's GUI share its sibling index with this text's GUI, replacing any earlier link.
	/// </summary>
	public virtual void SetStickTotarget(bool _stickTotarget) {
		stickTotarget = _stickTotarget;
		if(stickTotarget == false) {
			gameTarget = null;
			ResetBackgroundColor();
		}

		if(gameTarget != null && stickTotarget == true) {
			gameTarget.GetGUIHierarchyText2D().ClearTextToShareSiblingIndexWith();
			gameTarget.GetGUIHierarchyText2D().AddTextToShareSiblingIndexWith(guiHierarchyText2D);
		}
	}

	/// <summary>
	/// Does nothing while no pair is set.
	/// </summary>
	public void CheckPair() {
		if(pairedText != null) {
			pairChecked = true;
			if(pairedText == this) {
				pairCorrect = true;
				gameState = SoldarelText2DGameState.CorrectHotSpot;
			} else {
				pairCorrect = false;
				gameState = SoldarelText2DGameState.WrongHotSpot;
			}
		}
	}

	/// <summary>
	/// After this, Update sees pairedText change to null and sets gameState to UnsetHotSpot.
	/// </summary>
	public void ResetPair() {
		pairedText = null;
		pairChecked = false;
	}

	public virtual void ResetBackgroundColor() {
		backgroundColor = originalBackgroundColor;
	}

	public virtual void OnButtonClick(object[] _params) {
		// Expects the pointer event first and the pressed button second; other types make the
		// casts throw.
		PointerEventData eventData = (PointerEventData)_params[0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

		// A hot-spot button pressed on a text in HotSpot mode opens its text menu; any other press
		// runs the normal click.
		if(guiHierarchySoldarelText2DExtension.HasHotSpotButton(button) && gameMode == SoldarelText2DGameMode.HotSpot) {
			soldarelText2DManager.ShowTextMenu(this);
		} else {
			StartCoroutine(OnButtonClick());
		}
	}

	public override void SetActive(bool _active, bool setImmediately = false) {
		base.SetActive(_active, setImmediately);
		// When a text is deactivated, the manager makes the hot-spot managers of its group active
		// again.
		if(_active == false && soldarelText2DManager != null) {
			soldarelText2DManager.SetActiveHotSpot(this);
		}
	}

	/// <summary>
	/// A quiz object, when set, handles the click. Otherwise a click event shows the selection,
	/// waits a quarter second, then starts; without an event, the manager deactivates this text's
	/// hot spots. A draggable text is always detached from its target at the end.
	/// </summary>
	public virtual IEnumerator OnButtonClick() {
		if(soldarelComponentQuizObject != null) {
			soldarelComponentQuizObject.OnSoldarelText2DClick();
		} else {
			if(onClickTemplateEvent != null) {
				if(guiHierarchyText2D != null && guiHierarchyText2D.selection != null) {
					guiHierarchyText2D.selection.visibility = 1f;
				}

				yield return new WaitForSeconds(0.25f);

				onClickTemplateEvent.StartEvent();
				if(gameMode == SoldarelText2DGameMode.None && guiHierarchyText2D != null) {
					guiHierarchyText2D.SetSelectedState(TextSelectedState.Normal);
				}
			} else {
				if(soldarelText2DManager != null) {
					soldarelText2DManager.SetInactiveHotSpot(this);
				}
			}
		}

		if(gameMode == SoldarelText2DGameMode.Draggable) {
			SetStickTotarget(false);
		}
	}
}
