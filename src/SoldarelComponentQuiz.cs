/*
 * Runs a quiz in which the user clicks parts of a model and classifies each one. Selecting a part
 * sets objectIndex. Update then moves the camera target from originalCenter toward
 * transformedCenter and narrows the field of view over transitionLength, and it hides on-screen
 * texts while zoomed in. An answer button calls SetAnswer, which colours the part, records the
 * answer and, after a delay, deselects it so the camera zooms back out. Once zoomed out with every
 * part answered, Check colours each part right or wrong. In the editor the component keeps
 * running, and assigning addObject builds a new quiz part with click colliders.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class SoldarelComponentQuiz : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	public bool isActive = false;
	public bool resetQuiz = false;
	public bool check = false;
	/// <summary>
	/// Vertical lift added to transformedCenter when placing the zoomed-in camera target.
	/// </summary>
	public float objectOffset = 0.5f;
	public Transform originalCenter;
	public Transform transformedCenter;
	public kCameraControl quizCamera;
	public float nextQuestionDelay = 1.0f;
	public SoldarelComponentQuizObject[] objects = new SoldarelComponentQuizObject[0];
	/// <summary>
	/// -1 means nothing is selected; any in-range value drives the zoom-in. Inspector edits are
	/// picked up by Update.
	/// </summary>
	public int objectIndex = -1;
	public float targetFieldOfView = 20f;
	public float progressTransitionThreshold = 1.0f;
	/// <summary>
	/// Zero or below makes targetProgress snap to the interpolated value instead of easing toward
	/// it.
	/// </summary>
	public float interpolationSpeed = 1.0f;
	public GameObject addObject;
	[Range(0,1)]
	public float targetProgress = 1f;
	public float interpolatedTargetProgress = 1f;
	public float desiredTargetProgress = 1f;
	public float originalTargetProgress = 0f;
	public Color colorHighvoltage = new Color(0,0,0);
	public Color colorPeripheral = new Color(0,0,0);
	public Color colorRight = new Color(0,0,0);
	public Color colorWrong = new Color(0,0,0);
	public Color colorHighlight = new Color(0,0,0);
	public AnimationCurve cameraTargetProgressCurve;
	public AnimationCurve cameraFOVProgressCurve;
	public AnimationCurve objectProgressCurve;
	public float transitionLength = 3f;
	public float objectTransitionLength = 2f;

	public GUIHierarchySoldarelComponentQuiz guiHierarchySoldarelComponentQuiz;

	public Transform renderersParent;

	private kText2D[] text2Ds = new kText2D[0];
	private float originalFieldOfView = 0f;
	/// <summary>
	/// Holds the value Update last applied, so changes to objectIndex made elsewhere are pushed
	/// through SetObjectIndex.
	/// </summary>
	private int lastObjectIndex = -1;
	/// <summary>
	/// Last in-range selection, kept after deselection for GetLastObject.
	/// </summary>
	private int lastActiveObjectIndex = -1;
	private float lastDesiredTargetProgress = 0f;
	private float desiredProgressTransition = 1f;
	private float transitionStart = 0f;
	private float transitionEnd = 0f;
	private float evaluatedTargetProgress = 0f;
	private float evaluatedFOVProgress = 0f;
	private bool listeningToAnswer = false;
	private GUIHierarchyButton pushedButton = null;
	private CommonClickHandler commonClickHandler;
	private Vector3 targetObjectMiddlePoint = Vector3.zero;
	private GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	private bool textsVisible = false;
	private bool lastTextsVisible = false;
	private bool lastActive = false;
	private bool debugAssets = false;
	private int assignedObjectCount = 0;
	private int lastAssignedObjectCount = 0;
	/// <summary>
	/// Snapshot taken in Awake; SetActive only toggles quizzes that existed then.
	/// </summary>
	private SoldarelComponentQuiz[] allSoldarelComponentQuiz = new SoldarelComponentQuiz[0];

	/// <summary>
	/// In play mode, stores the camera's starting field of view as the zoomed-out value, resets
	/// answers and binds each object to this quiz. lastActive is synced afterwards, so Update does
	/// not reset again on the first frame.
	/// </summary>
	public virtual void Awake(){
		int i = 0;
		if(Application.isPlaying){
			allSoldarelComponentQuiz = FindObjectsOfType<SoldarelComponentQuiz> ();
			if(quizCamera != null){
				originalFieldOfView = quizCamera.GetComponent<Camera> ().fieldOfView;
			}
			commonClickHandler = new CommonClickHandler (10f, 0.025f);
			lastObjectIndex = objectIndex;
			ResetQuiz ();
			for(i = 0; i < objects.Length; i ++){
				objects [i].SetSoldarelComponentQuiz (this);
				objects [i].SetHighlightRenderers ();
			}
			lastActive = isActive;
		}else{
			DebugAssets ();
		}
		UpdateNonBakedRenderers ();
	}

	public virtual void DebugAssets(){
		
	}

	/// <summary>
	/// For each object renderer, finds a different renderer under renderersParent with the same
	/// name. For example, a renderer "Fuse" pairs with a copy also named "Fuse". The last match
	/// wins and a slot stays null when none exists; without renderersParent nothing changes.
	/// </summary>
	public virtual void UpdateNonBakedRenderers(SoldarelComponentQuizObject _object){
		int i = 0;
		Component[] renderers;
		if (renderersParent != null) {
			renderers = renderersParent.gameObject.GetComponentsInChildren(typeof(Renderer), true);
			_object.nonBakedRenderers = new Renderer[_object.renderers.Length];
			for (i = 0; i < _object.renderers.Length; i++) { 
				foreach (Renderer _renderer in renderers) {
					if(_object.renderers[i] != _renderer){
						if (_object.renderers [i].name == _renderer.name) {
							_object.nonBakedRenderers[i] = _renderer;
						}
					}
				}
			}
		}
	}

	public virtual void UpdateNonBakedRenderers(){
		int i = 0;
		for(i = 0; i < objects.Length; i ++){
			UpdateNonBakedRenderers (objects [i]);
			objects [i].UpdateReferences ();
		}
	}

	public virtual void Update(){
		if(Application.isPlaying){
			if(guiHierarchyLayoutDefault == null){
				guiHierarchyLayoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault> ();
			}
			// The desired end state is binary: 1 (zoomed in) while a valid object is selected,
			// else 0.
			if (objectIndex >= 0 && objectIndex < objects.Length) {
				desiredTargetProgress = 1f;
				originalTargetProgress = 0f;
			} else {
				desiredTargetProgress = 0f;
				originalTargetProgress = 1f;
			}
			// A change of target restarts the timed transition from now.
			if(desiredTargetProgress != lastDesiredTargetProgress){
				transitionStart = Time.time;
				transitionEnd = transitionStart + transitionLength;
				lastDesiredTargetProgress = desiredTargetProgress;
			}
			if(quizCamera != null && quizCamera.target != null && originalCenter != null && transformedCenter != null){
				//place camera target
				desiredProgressTransition = (Time.time - transitionStart) / transitionLength;
				if(Time.time >= transitionEnd){
					transitionStart = 0;
					transitionEnd = 0;
					desiredProgressTransition = 1f;
				}
				interpolatedTargetProgress = Mathf.Lerp(originalTargetProgress, desiredTargetProgress, desiredProgressTransition);
				if(interpolationSpeed > 0){
					// Eases toward the timed value; at speed 1 and 60 frames per second, each
					// frame closes about 1/60 of the remaining gap.
					targetProgress = Mathf.Lerp(targetProgress, interpolatedTargetProgress, Time.deltaTime * interpolationSpeed);
				}else{
					targetProgress = interpolatedTargetProgress;
				}
				if(cameraTargetProgressCurve != null && cameraTargetProgressCurve.keys.Length > 1){
					evaluatedTargetProgress = cameraTargetProgressCurve.Evaluate(targetProgress);
				}else{
					evaluatedTargetProgress = targetProgress;
				}	
				if(cameraTargetProgressCurve != null && cameraTargetProgressCurve.keys.Length > 1){
					evaluatedFOVProgress = cameraTargetProgressCurve.Evaluate(targetProgress);
				}else{
					evaluatedFOVProgress = targetProgress;
				}
				quizCamera.target.position = Vector3.Lerp(originalCenter.position, transformedCenter.position + Vector3.up * objectOffset, evaluatedTargetProgress);
				//smooth FOV change
				quizCamera.GetComponent<Camera>().fieldOfView = Mathf.Lerp(originalFieldOfView, targetFieldOfView, evaluatedFOVProgress);
				
				//smooth object FOV change
				if(objectIndex >= 0 && objectIndex < objects.Length){
					// The zoom FOV drifts toward the selected object's own value and keeps it
					// after deselection.
					targetFieldOfView = Mathf.Lerp(targetFieldOfView, objects[objectIndex].targetFieldOfView, Time.deltaTime * 2f);
				}
				
				//hide texts
				if(targetProgress > 0.1f){
					textsVisible = false;
				}else{
					textsVisible = true;
				}
				if(textsVisible != lastTextsVisible){
					SetText2DsVisible(textsVisible);
					lastTextsVisible = textsVisible;
				}
			}
			// Values set by SetObjectIndex itself also pass through here once more; setting -1
			// hides every object.
			if(objectIndex != lastObjectIndex){
				SetObjectIndex(objectIndex);
				lastObjectIndex = objectIndex;
			}
			if(resetQuiz){
				ResetQuiz();
				resetQuiz = false;
			}
			if(check){
				Check();
				check = false;
			}
			// Activating or deactivating the quiz clears all answers and the selection.
			if(isActive != lastActive){
				ResetQuiz();
				lastActive = isActive;
			}
			if(isActive){
				UpdateClick();
				UpdateAutoCheck();
			}
		}else{
			if(debugAssets){
				DebugAssets();
				debugAssets = false;
			}
			// Edit-mode trigger: the assigned object is converted once and the field is cleared.
			if(addObject != null){
				AddObject(addObject);
				addObject = null;
			}
		}
	}

	/// <summary>
	/// Creates a child quiz object at the mean of its renderers' bounds centres; for example,
	/// centres (0,0,0) and (2,0,0) give (1,0,0). Each renderer's GameObject is then duplicated with
	/// a MeshCollider, and the duplicates' renderers are disabled, leaving invisible click targets.
	/// </summary>
	public virtual void AddObject(GameObject go){
		Vector3 center = new Vector3();
		int i = 0;
		SoldarelComponentQuizObject soldarelComponentQuizObject = new GameObject ("obj_" + go.name).AddComponent<SoldarelComponentQuizObject>();
		foreach(Renderer renderer in go.GetComponentsInChildren<Renderer>()){
			soldarelComponentQuizObject.renderers = soldarelComponentQuizObject.renderers.Concat (new Renderer[]{renderer} ).ToArray ();
			center += renderer.bounds.center;
		}
		center /= (float)soldarelComponentQuizObject.renderers.Length;
		soldarelComponentQuizObject.transform.SetParent (transform);
		soldarelComponentQuizObject.transform.position = center;
		objects = objects.Concat (new SoldarelComponentQuizObject[]{ soldarelComponentQuizObject }).ToArray ();

		GameObject collidersParent = new GameObject (soldarelComponentQuizObject.name + "_colliders");
		GameObject collider = null;
		collidersParent.transform.SetParent (transform);
		collidersParent.transform.position = soldarelComponentQuizObject.transform.position;
		for(i = 0; i < soldarelComponentQuizObject.renderers.Length; i ++){
			collider = Instantiate (soldarelComponentQuizObject.renderers [i].gameObject);
			collider.transform.position = soldarelComponentQuizObject.renderers [i].transform.position;
			collider.transform.rotation = soldarelComponentQuizObject.renderers [i].transform.rotation;
			collider.transform.SetParent (collidersParent.transform);
			collider.name = soldarelComponentQuizObject.renderers [i].name + "_c";
			soldarelComponentQuizObject.colliders = soldarelComponentQuizObject.colliders.Concat (new Collider[]{collider.AddComponent<MeshCollider> ()}).ToArray ();
		}
		for(i = 0; i < soldarelComponentQuizObject.colliders.Length; i ++){
			soldarelComponentQuizObject.colliders [i].GetComponent<Renderer> ().enabled = false;
		}
	}

	/// <summary>
	/// Falls back to the first object before any selection, so at least one object must exist.
	/// </summary>
	public virtual SoldarelComponentQuizObject GetLastObject(){
		if (lastActiveObjectIndex > -1) {
			return objects [lastActiveObjectIndex];
		} else {
			return objects [0];
		}
	}

	/// <summary>
	/// Runs only when fully zoomed out, so answers given while zoomed in are counted after return.
	/// With 4 objects, the count rising from 3 to 4 triggers one Check.
	/// </summary>
	public virtual void UpdateAutoCheck(){
		assignedObjectCount = GetAssignedObjectCount ();
		if (interpolatedTargetProgress == 0) {
			if (assignedObjectCount != lastAssignedObjectCount) {
				if (assignedObjectCount == objects.Length) {
					Check ();
				}
				lastAssignedObjectCount = assignedObjectCount;
			}
		}
	}

	public virtual int GetAssignedObjectCount(){
		int i = 0;
		int count = 0;
		for(i = 0; i < objects.Length; i ++){
			if(objects[i].answer != SoldarelComponentType.None){
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// Unanswered objects keep their current colour.
	/// </summary>
	public virtual void Check(){
		int i = 0;
		for(i = 0; i < objects.Length; i ++){
			if(objects[i].answer != SoldarelComponentType.None){
				if(objects[i].type == objects[i].answer){
					objects[i].SetColor(colorRight);
				}else{
					objects[i].SetColor(colorWrong);
				}
			}
		}
	}

	public virtual void ResetQuiz(){
		int i = 0;
		for(i = 0; i < objects.Length; i ++){
			objects[i].answer = SoldarelComponentType.None;
			objects[i].ResetColors();
		}
		objectIndex = -1;
	}

	/// <summary>
	/// Texts are gathered lazily; if none match, the search repeats on each call.
	/// </summary>
	public virtual void SetText2DsVisible(bool _visible){
		int i = 0;
		if(text2Ds.Length == 0){
			GetText2Ds();
		}
		for(i = 0; i < text2Ds.Length; i ++){
			text2Ds[i].SetVisible(_visible);
		}
	}

	/// <summary>
	/// Collects only texts whose layer is rendered by the quiz camera.
	/// </summary>
	public virtual void GetText2Ds(){
		int i = 0;
		if(k.textManager != null && k.cameraManager != null){
			for(i = 0; i < k.textManager.text2Ds.Length; i ++){
				if(k.cameraManager.IsLayerOnLayerMask(k.textManager.text2Ds[i].gameObject.layer, quizCamera.GetComponent<Camera>().cullingMask)){
					text2Ds = text2Ds.Concat(new kText2D[]{k.textManager.text2Ds[i]}).ToArray();
				}
			}
		}
	}

	public virtual void UpdateClick(){
		int i = 0;
		commonClickHandler.Update ();
		if (commonClickHandler.leftButton.click) {
			kCameraControl activeCamera = k.cameraManager.GetCurrentCamera ();
			RaycastHit[] hits = null;
			hits = Physics.RaycastAll (activeCamera.GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition), Mathf.Infinity, activeCamera.GetComponent<Camera> ().cullingMask);
			float minHitDist = Mathf.Infinity;
			int minHitIndex = -1;
			for(i = 0; i < hits.Length; i ++){
				if(hits[i].collider && hits[i].distance < minHitDist){
					minHitIndex = i;
					minHitDist = hits[i].distance;
				}
			}
			if(minHitIndex > -1){
				// Parts can be picked only while the view is nearly zoomed out.
				if(targetProgress < 0.1f){
					SetObjectIndex(hits[minHitIndex].collider);
				}
			}
		}
		commonClickHandler.Reset ();
	}

	/// <summary>
	/// Ignored until a part has been selected. DoRight and DoWrong start DoNext, which runs at once
	/// up to its first yield and clears listeningToAnswer, so a second press before the delay is
	/// ignored. Only the two named types recolour the part.
	/// </summary>
	public virtual void SetAnswer(SoldarelComponentType answerType, GUIHierarchyButton button){
		if(listeningToAnswer){
			if(objectIndex >= 0 && objectIndex < objects.Length){
				pushedButton = button;
				if(objects[objectIndex].type == answerType){
					DoRight();
				}else{
					DoWrong();
				}
				switch(answerType){
				case SoldarelComponentType.Highvoltage:
					objects[objectIndex].SetColor(colorHighvoltage); 
					break;
				case SoldarelComponentType.Peripheral:
					objects[objectIndex].SetColor(colorPeripheral);
					break;
				}
				objects[objectIndex].answer = answerType;
			}
		}
	}

	/// <summary>
	/// After the delay, clearing objectIndex makes Update hide the part and zoom back out. The
	/// camera is re-matched when its view direction differs by more than 90 degrees from its
	/// original one.
	/// </summary>
	public virtual IEnumerator DoNext(){
		listeningToAnswer = false;
		guiHierarchySoldarelComponentQuiz.HideButtons();
		yield return new WaitForSeconds(nextQuestionDelay);
		objectIndex = -1;
		guiHierarchySoldarelComponentQuiz.DoNext();
		if(Vector3.Angle(quizCamera.target.position - quizCamera.transform.position, quizCamera.GetOriginals().targetTransform.position - quizCamera.GetOriginals().cameraTransform.position) > 90f){
			k.cameraManager.Match(quizCamera.name);
		}
	}

	public virtual void DoRight(){
		Debug.Log("GOOD ANSWER!");
		StartCoroutine(DoNext());
	}

	public virtual void DoWrong(){
		Debug.Log("BAD ANSWER!");
		StartCoroutine(DoNext());
	}

	public virtual void DoObjectClick(SoldarelComponentQuizObject soldarelComponentQuizObject){
		int i = 0;
		listeningToAnswer = true;
		for(i = 0; i < objects.Length; i ++){
			if(objects[i] == soldarelComponentQuizObject){
				SetObjectIndex(i);
				return;
			}
		}
	}

	private Collider clickedCollider;
	public virtual void SetObjectIndex(Collider collider){
		int i = 0;
		int i2 = 0;
		clickedCollider = collider;
		// Set even when the collider belongs to no object.
		listeningToAnswer = true;
		for(i = 0; i < objects.Length; i ++){
			for(i2 = 0; i2 < objects[i].colliders.Length; i2 ++){
				if(objects[i].colliders[i2] == collider){
					SetObjectIndex(i);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Shows only the chosen object; an out-of-range index hides all of them and does not show the
	/// answer buttons.
	/// </summary>
	public virtual void SetObjectIndex(int _objectIndex){
		int i = 0;
		objectIndex = _objectIndex;
		for(i = 0; i < objects.Length; i ++){
			if(i == objectIndex){
				objects[i].Show();
			}else{
				objects[i].Hide();
			}
		}
		if(objectIndex >= 0 && objectIndex < objects.Length){
			lastActiveObjectIndex = objectIndex;
			guiHierarchySoldarelComponentQuiz.ShowButtons();
		}
	}

	/// <summary>
	/// Update sees the change of isActive and resets the quiz.
	/// </summary>
	public virtual void ExitQuiz(){
		isActive = false;
	}

	/// <summary>
	/// Exclusive: this quiz becomes active and every other one from the Awake snapshot is
	/// deactivated.
	/// </summary>
	public virtual void SetActive(){
		int i = 0;
		for(i = 0; i < allSoldarelComponentQuiz.Length; i ++){
			if(allSoldarelComponentQuiz[i] == this){
				allSoldarelComponentQuiz[i].isActive = true;
			}else{
				allSoldarelComponentQuiz[i].isActive = false;
			}
		}
	}
}
