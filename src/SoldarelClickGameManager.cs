/*
 * Runs one step of a click-to-find game. Each frame, Update casts a ray from the current camera
 * through the mouse on a left click and marks every item owning the nearest collider hit as found.
 * While the manager is active, CheckCompletion waits until every item is found. It then either
 * shows the model select window or, with no window, starts rightEvent and activates the next
 * manager in the chain. The window's button and continue callbacks take the same advance path. The
 * eventStarted flag keeps a finished step from firing again until the manager is reactivated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

[System.Serializable]
public class SoldarelClickGameManager : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Gates only the completion check in Update; clicks are still recorded onto items while this
	/// is false.
	/// </summary>
	public bool isActive = false;
	/// <summary>
	/// Inspector trigger: Update clears every item's found flag and sets this back to false.
	/// </summary>
	public bool reset = false;

	public SoldarelClickGameManagerItem[] items;

	public TemplateEvent rightEvent;
	public TemplateEvent wrongEvent;

	public GUIHierarchySoldarelClickGameManager guiHierarchySoldarelClickGameManager;

	/// <summary>
	/// Managers form a chain: activating or deactivating this one always deactivates the next, and
	/// finishing this one activates the next.
	/// </summary>
	public SoldarelClickGameManager nextSoldarelClickGameManager = null;

	public int rightSelection = 0;
	protected WindowSoldarelModelSelect windowSoldarelModelSelect;

	protected CommonClickHandler commonClickHandler;

	public SoldarelClickGameManager(){
		items = new SoldarelClickGameManagerItem[0];
	}
		
	public virtual void Awake(){
		commonClickHandler = new CommonClickHandler (10f, 0.025f);
	}

	/// <summary>
	/// Message-style entry: a first parameter, if present, is cast to bool and used, so a non-bool
	/// value throws; an empty array activates.
	/// </summary>
	public virtual void SetActive(object[] _params){
		if(_params.Length > 0){
			bool _isActive = (bool)_params[0];
			SetActive (_isActive);
		}else{
			SetActive ();
		}
	}

	public virtual void SetActive(){
		SetActive (true);
	}

	public virtual void SetActive(bool _isActive){
		isActive = _isActive;

		// Deactivated first so that only the step being finished explicitly switches the next one
		// on.
		if (nextSoldarelClickGameManager != null) {
			nextSoldarelClickGameManager.SetActive (false);
		}

		if (isActive) {
			if (windowSoldarelModelSelect == null) {
				windowSoldarelModelSelect = FindObjectOfType<WindowSoldarelModelSelect> ();
			}
			if (windowSoldarelModelSelect != null) {
				windowSoldarelModelSelect.SetRightSelection (rightSelection);
				// The window is told this is the last game exactly when no next manager is linked.
				if (nextSoldarelClickGameManager != null) {
					windowSoldarelModelSelect.SetLastGame (false);
				} else {
					windowSoldarelModelSelect.SetLastGame (true);
				}
			}
		}

		modelSelectWindowVisible = false;
	}

	public virtual void Reset(){
		int i = 0;
		for(i = 0; i < items.Length; i ++){
			items[i].active = false;
		}
	}

	/// <summary>
	/// Wraps a single collider in a new item and appends it; relies on the new item's colliders
	/// array being non-null, since Concat throws on null.
	/// </summary>
	public virtual void AddClickObject(Collider collider){
		SoldarelClickGameManagerItem item = new SoldarelClickGameManagerItem ();
		item.colliders = item.colliders.Concat (new Collider[]{ collider} ).ToArray ();
		items = items.Concat (new SoldarelClickGameManagerItem[]{ item }).ToArray();
	}

	/// <summary>
	/// Null is ignored; a collider listed in several items marks all of them as found.
	/// </summary>
	public virtual void CheckClick(Collider _collider){
		int i = 0;
		int i2 = 0;
		if(_collider != null){
			i = 0;
			for(i = 0; i < items.Length; i ++){
				for(i2 = 0; i2 < items[i].colliders.Length; i2 ++){
					if(items[i].colliders[i2] == _collider){
						items[i].active = true;
					}
				}
			}
		}
	}

	public virtual void CheckCompletion(){
		int i = 0;
		// The window is looked up lazily and told to call back to this object, so its button
		// events reach OnButtonClick or DoContinue.
		if (windowSoldarelModelSelect == null) {
			windowSoldarelModelSelect = FindObjectOfType<WindowSoldarelModelSelect> ();
			if (windowSoldarelModelSelect != null) {
				windowSoldarelModelSelect.SetCallbackObject (gameObject);
			}
		}
		int activeCount = 0;
		i = 0;
		for(i = 0; i < items.Length; i ++){
			if(items[i].active){
				activeCount ++;
			}
		}
		// With 3 items, all 3 must be found; with zero items, 0 equals 0 and completion fires at
		// once.
		if(activeCount == items.Length){
			if (!eventStarted) {
				if (windowSoldarelModelSelect != null) {
					windowSoldarelModelSelect.SetWindowContentIndex (0);
					windowSoldarelModelSelect.Show ();
					modelSelectWindowVisible = true;
					// Clearing the found flags stops the window from being shown again next frame,
					// because eventStarted stays false on this path.
					Reset ();
				} else {
					SetActive (false);
					if (rightEvent != null) {
						if (nextSoldarelClickGameManager != null) {
							nextSoldarelClickGameManager.SetActive (true);
						}
						rightEvent.StartEvent ();
						eventStarted = true;
					}
				}
			}
		}
	}

	public virtual bool IsModelSelectWindowVisible(){
		// Reports the window component's enabled state, not the modelSelectWindowVisible field.
		return (windowSoldarelModelSelect != null && windowSoldarelModelSelect.enabled);
	}

	public virtual void OnButtonClick(object[] _params){
		PointerEventData eventData = (PointerEventData)_params [0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params [1];
		// Unity object truth test: the chain advances only when a rightEvent is assigned;
		// wrongEvent, if assigned, is started as well.
		if (rightEvent) {
			SetActive (false);
			if (nextSoldarelClickGameManager != null) {
				nextSoldarelClickGameManager.SetActive (true);
			}
			rightEvent.StartEvent ();
			eventStarted = true;
		}
		if (wrongEvent) {
			wrongEvent.StartEvent ();
			eventStarted = true;
		}

		modelSelectWindowVisible = false;
		if (windowSoldarelModelSelect != null) {
			windowSoldarelModelSelect.Hide ();
		}
	}

	/// <summary>
	/// The object[] overloads ignore their parameters; DoCompleted and DoContinue end in the same
	/// advance-and-hide logic.
	/// </summary>
	public virtual void DoCompleted(object[] _params){
		DoCompleted ();
	}

	public virtual void DoCompleted(){
		DoContinue ();
	}

	public virtual void DoContinue(object[] _params){
		DoContinue ();
	}

	public virtual void DoContinue(){
		if (rightEvent) {
			SetActive (false);
			if (nextSoldarelClickGameManager != null) {
				nextSoldarelClickGameManager.SetActive (true);
			}
			rightEvent.StartEvent ();
			eventStarted = true;
		}

		modelSelectWindowVisible = false;
		if (windowSoldarelModelSelect != null) {
			windowSoldarelModelSelect.Hide ();
		}
	}

	protected bool modelSelectWindowVisible = false;
	protected bool lastActive = false;
	/// <summary>
	/// Blocks CheckCompletion from starting the event twice; cleared each time the manager becomes
	/// active.
	/// </summary>
	protected bool eventStarted = false;
	public virtual void Update(){
		int i = 0;
		if(reset){
			Reset();
			reset = false;
		}

		if(isActive){
			CheckCompletion();
		}
		commonClickHandler.Update ();
		if (commonClickHandler.leftButton.click) {
			// RaycastAll returns hits in no set order, so the loop keeps the one with the smallest
			// distance; the ray uses the current camera's culling mask.
			activeCamera = k.cameraManager.GetCurrentCamera();
			hits = null;
			hits = Physics.RaycastAll (activeCamera.GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition), Mathf.Infinity, activeCamera.GetComponent<Camera> ().cullingMask);
			float minHitDist = Mathf.Infinity;
			int minHitIndex = -1;
			i = 0;
			for(i = 0; i < hits.Length; i ++){
				if(hits[i].collider && hits[i].distance < minHitDist){
					minHitIndex = i;
					minHitDist = hits[i].distance;
				}
			}
			if(minHitIndex > -1){
				CheckClick (hits [minHitIndex].collider);
			}
		}
		// Click state is cleared every frame after being read, so a click counts only once.
		commonClickHandler.Reset ();

		// Edge detection: on activation, the GUI hierarchy is pointed at this manager and the
		// window callback is re-registered.
		if(isActive != lastActive){
			if(isActive){
				guiHierarchySoldarelClickGameManager.soldarelClickGameManager = this;
				if(windowSoldarelModelSelect != null){
					windowSoldarelModelSelect.SetCallbackObject (gameObject);
				}
			}
			if (isActive) {
				eventStarted = false;
			}
			lastActive = isActive;
		}
	}

	private kCameraControl activeCamera;
	private RaycastHit[] hits = null;
}
