/*
 * Records the active, renderer-enabled and material state of every renderer under objectParents.
 * When that state changes, it hides the switch behind a camera transition. Awake builds the
 * records and two holder parents, one of them inactive. After OnReady, UpdateFadeObjects compares
 * each record with its live object. On a change it either records the new state at once, or clones
 * the objects, gives the clones the old recorded state, and sorts them by the camera's culling
 * mask. In that case it sets camera masks through the camera manager and then records the new
 * state. Update clears fadeInProgress when the camera manager reports no current transition.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Serialization;

/// <summary>
/// Snapshot of one tracked object's state, compared against the live object to detect changes.
/// </summary>
[System.Serializable]
public class ObjectFadeHandlerData {

	[HideInInspector]
	public string name;
	/// <summary>
	/// FormerlySerializedAs keeps values that were saved under the field name "object".
	/// </summary>
	[FormerlySerializedAs("object")]
	public GameObject gameObject = null;
	/// <summary>
	/// Clone used during a fade, assigned by CreateTemporaryObjects.
	/// </summary>
	public GameObject temporaryObject = null;
	public bool active = false;
	public bool rendererEnabled = false;
	public Material[] materials = new Material[0];
	
	/// <summary>
	/// Takes the snapshot at construction, so a new record reports no change.
	/// </summary>
	public ObjectFadeHandlerData(GameObject _object) {
		name = _object.name;
		gameObject = _object;
		Setup();
	}

	/// <summary>
	/// Without a Renderer only active is refreshed, and rendererEnabled and materials keep their
	/// earlier values.
	/// </summary>
	public virtual void Setup() {
		var i = 0;
		active = gameObject.activeSelf;
		if (gameObject.GetComponent<Renderer>()) {
			materials = new Material[0];
			rendererEnabled = gameObject.GetComponent<Renderer>().enabled;
			for (i = 0; i < gameObject.GetComponent<Renderer>().materials.Length; i++) {
				materials = materials.Concat(new[] { gameObject.GetComponent<Renderer>().materials[i] }).ToArray();
			}
		}
	}

	public virtual bool IsActiveChanged() {
		return active != gameObject.activeSelf;
	}

	public virtual bool IsRendererEnabledChanged() {
		return gameObject.GetComponent<Renderer>() && rendererEnabled != gameObject.GetComponent<Renderer>().enabled;
	}

	public virtual bool IsMaterialChanged() {
		var i = 0;
		if (gameObject.GetComponent<Renderer>()) {
			// Only the overlapping prefix is compared. With 2 recorded and 3 current materials
			// where the first two match, the result is false.
			for (i = 0; i < gameObject.GetComponent<Renderer>().materials.Length && i < materials.Length; i++) {
				if (gameObject.GetComponent<Renderer>().materials[i] != materials[i]) {
					return true;
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// True when any of the three checks finds a difference.
	/// </summary>
	public virtual bool IsChanged() {
		if (IsActiveChanged() || IsRendererEnabledChanged() || IsMaterialChanged()) {
			return true;
		}
		return false;
	}

}

[System.Serializable]
public class ObjectFadeHandler : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Roots whose child renderers, collected in Awake, become the tracked records.
	/// </summary>
	public GameObject[] objectParents = new GameObject[0];
	public ObjectFadeHandlerData[] objectData = new ObjectFadeHandlerData[0];
	/// <summary>
	/// Layer given to the clones; DoFadeIn adds it to the temporary camera mask.
	/// </summary>
	public int temporaryObjectLayer = 3;
	public GameObject[] temporaryObjects = new GameObject[0];
	/// <summary>
	/// Records the clones mirror, index-matched with temporaryObjects.
	/// </summary>
	public ObjectFadeHandlerData[] changedObjects = new ObjectFadeHandlerData[0];
	/// <summary>
	/// Trigger flag: Update runs one faded update when it is set and then clears it.
	/// </summary>
	public bool updateFadeObjects = false;

	private string TEMPORARY_PARENT = "_TEMP_";
	private string TEMPORARY_PARENT_HIDDEN = "_TEMP_HIDDEN_";
	/// <summary>
	/// Bits of the tracked objects' layers that the camera showed; SetObjectVisibility rebuilds it.
	/// </summary>
	private LayerMask defaultObjectLayerMask;
	private GameObject temporaryVisibleObjectParent;
	private GameObject temporaryHiddenObjectParent;
	private bool fadeInProgress = false;
	private bool ready = false;
	private TransitionStruct currentTransition;
	
	public virtual void Awake () {
		int i = 0;
		Renderer[] allRenderers = new Renderer[0];
		for (i = 0; i < objectParents.Length; i++) {
			foreach (Renderer thisRenderer in objectParents[i].GetComponentsInChildren<Renderer>()) {
				allRenderers = allRenderers.Concat(new[] { thisRenderer }).ToArray();
			}
		}
		// Every renderer found becomes its own record, including renderers nested under another
		// tracked renderer.
		objectData = new ObjectFadeHandlerData[0];
		for (i = 0; i < allRenderers.Length; i++) {
			objectData = objectData.Concat(new[] { new ObjectFadeHandlerData(allRenderers[i].gameObject) }).ToArray();
		}

		// Each holder is created once. The hidden holder is inactive, so clones moved under it are
		// not rendered.
		if (!temporaryVisibleObjectParent) {
			temporaryVisibleObjectParent = new GameObject(TEMPORARY_PARENT);
			temporaryVisibleObjectParent.transform.parent = transform;
			temporaryVisibleObjectParent.transform.localPosition = Vector3.zero;
		}
		if (!temporaryHiddenObjectParent) {
			temporaryHiddenObjectParent = new GameObject(TEMPORARY_PARENT_HIDDEN);
			temporaryHiddenObjectParent.transform.parent = transform;
			temporaryHiddenObjectParent.transform.localPosition = Vector3.zero;
			temporaryHiddenObjectParent.SetActive(false);
		}
	}

	public virtual void Update() {
		if (updateFadeObjects) {
			UpdateFadeObjects();
			updateFadeObjects = false;
		}
		if (fadeInProgress) {
			currentTransition = k.cameraManager.GetCurrentTransition();
			if (currentTransition == null) {
				fadeInProgress = false;
			}
		}
	}

	public virtual void UpdateFadeObjects(object[] _params) {
		if (_params.Length > 0) {
			var thisDoFade = Convert.ToBoolean(_params[0]);
			UpdateFadeObjects(thisDoFade);
		} else {
			UpdateFadeObjects();
		}
	}

	public virtual void UpdateFadeObjects() {
		UpdateFadeObjects(true);
	}

	/// <summary>
	/// Does nothing before OnReady. If any record changed, the whole objectData array becomes the
	/// changed set.
	/// </summary>
	public virtual void UpdateFadeObjects(bool doFade) {
		int i = 0;
		if (ready) {
			bool somethingChanged = false;
			for (i = 0; i < objectData.Length; i++) {
				if (objectData[i].IsChanged()) {
					somethingChanged = true;
				}
			}

			if (somethingChanged) {
				// This assigns the same array, not a copy, so changedObjects and objectData share
				// indices.
				changedObjects = objectData;

				// While a fade is running, or when no fade is requested, the new state is recorded
				// at once and no clones are made.
				if (doFade && !fadeInProgress) {
					DoFadeIn(k.cameraManager.GetCurrentCamera());
				} else {
					SetupObjects();
				}
			}
		}
	}

	public virtual void DestroyTemporaryObjects() {
		int i = 0;
		for (i = 0; i < temporaryObjects.Length; i++) {
			Destroy(temporaryObjects[i]);
		}
		temporaryObjects = new GameObject[0];
	}

	/// <summary>
	/// lossyScale is written as localScale while the clone is still at the root, so its world scale
	/// matches. The later reparenting keeps the world transform.
	/// </summary>
	public virtual void CreateTemporaryObjects() {
		int i = 0;
		DestroyTemporaryObjects();

		for (i = 0; i < changedObjects.Length; i++) {
			GameObject thisTemporaryObject = Instantiate(changedObjects[i].gameObject);
			thisTemporaryObject.name = changedObjects[i].gameObject.name;
			thisTemporaryObject.transform.position = changedObjects[i].gameObject.transform.position;
			thisTemporaryObject.transform.rotation = changedObjects[i].gameObject.transform.rotation;
			thisTemporaryObject.transform.localScale = changedObjects[i].gameObject.transform.lossyScale;
			thisTemporaryObject.layer = temporaryObjectLayer;
			changedObjects[i].temporaryObject = thisTemporaryObject;

			// Nested renderers that are tracked get their own copies, so they are removed from this one.
			Renderer[] originalRenderers = changedObjects[i].gameObject.GetComponentsInChildren<Renderer>(true);
			Renderer[] copiedRenderers = thisTemporaryObject.GetComponentsInChildren<Renderer>(true);
			// Pairs renderers by index, which relies on the clone's hierarchy order matching the
			// original's.
			for (int c = 0; c < originalRenderers.Length && c < copiedRenderers.Length; c++) {
				GameObject originalChild = originalRenderers[c].gameObject;
				if (originalChild != changedObjects[i].gameObject && objectData.Any(d => d.gameObject == originalChild)) {
					copiedRenderers[c].gameObject.SetActive(false);
					Destroy(copiedRenderers[c].gameObject);
				}
			}
			
			foreach (var thisFlare in thisTemporaryObject.GetComponentsInChildren<LensFlare>()) {
				thisFlare.enabled = false;
			}

			temporaryObjects = temporaryObjects.Concat(new[] { thisTemporaryObject }).ToArray();
			if (temporaryVisibleObjectParent) {
				thisTemporaryObject.transform.parent = temporaryVisibleObjectParent.transform;
			}
		}
	}

	/// <summary>
	/// Clones are reused while temporaryObjects is non-empty; only DestroyTemporaryObjects makes
	/// them be rebuilt.
	/// </summary>
	public virtual void DoFadeIn(kCameraControl thisCameraFrom) {
		if (temporaryObjects.Length == 0) {
			CreateTemporaryObjects();
		}

		// Clones receive the recorded pre-change state, because SetupObjects re-records only at
		// the end.
		ApplySavedProperiesOnTemporaryObjects();
		int originalLayerMask = thisCameraFrom.GetComponent<Camera>().cullingMask;
		SetObjectVisibility(originalLayerMask);
		// & binds before |, so the result is (original & ~tracked layers) | temporary layer. Mask
		// 0b1011, tracked layer 1 and temporary layer 3 give 0b1001.
		int tempLayerMask = originalLayerMask & (~defaultObjectLayerMask.value) | (1 << temporaryObjectLayer);
		k.cameraManager.SetCameraLayerMask(thisCameraFrom, tempLayerMask, false);
		k.cameraManager.SetCameraLayerMask(thisCameraFrom, originalLayerMask, true);

		SetupObjects();
		fadeInProgress = true;
	}

	/// <summary>
	/// Needs a clone on every record. Clones of camera-visible layers go under the visible holder,
	/// and the rest go under the inactive one.
	/// </summary>
	public virtual void SetObjectVisibility(int originalLayerMask) {
		int i = 0;
		defaultObjectLayerMask.value = 0;
		for (i = 0; i < objectData.Length; i++) {
			if (k.cameraManager.IsLayerOnLayerMask(objectData[i].gameObject.layer, originalLayerMask)) {
				defaultObjectLayerMask.value |= (1 << objectData[i].gameObject.layer);
				objectData[i].temporaryObject.transform.parent = temporaryVisibleObjectParent.transform;
			} else {
				objectData[i].temporaryObject.transform.parent = temporaryHiddenObjectParent.transform;
			}
		}
	}

	public virtual void ApplySavedProperiesOnTemporaryObjects() {
		int i = 0, j = 0;
		for (i = 0; i < temporaryObjects.Length; i++) {
			// Index i matches across temporaryObjects and changedObjects because both were filled
			// in the same loop.
			temporaryObjects[i].SetActive(changedObjects[i].active);
			temporaryObjects[i].GetComponent<Renderer>().enabled = changedObjects[i].rendererEnabled;
			// The clones of an earlier fade are destroyed; the materials the copy took from its
			// original at creation are still the original's.
			Material[] originalMaterials = changedObjects[i].gameObject.GetComponent<Renderer>().sharedMaterials;
			foreach (Material oldMaterial in temporaryObjects[i].GetComponent<Renderer>().sharedMaterials) {
				if (!originalMaterials.Contains(oldMaterial)) {
					Destroy(oldMaterial);
				}
			}
			// The material list is rebuilt from a fresh Instantiate of each recorded material, one
			// per slot.
			temporaryObjects[i].GetComponent<Renderer>().materials = new Material[0];
			
			for (j = 0; j < changedObjects[i].materials.Length; j++) {
				temporaryObjects[i].GetComponent<Renderer>().materials = temporaryObjects[i].GetComponent<Renderer>().materials.Concat(new[] { Instantiate(changedObjects[i].materials[j]) }).ToArray();
			}
		}
	}

	public virtual void SetupObjects() {
		int i = 0;
		for (i = 0; i < objectData.Length; i++) {
			objectData[i].Setup();
		}
	}

	/// <summary>
	/// Until this is called, UpdateFadeObjects ignores every request.
	/// </summary>
	public virtual void OnReady() {
		ready = true;
	}

}
