/*
 * Quiz logic in which the player clicks the odd-one-out objects. Entering shows them all and
 * enables their colliders; exiting hides them. While the logic is active, each left click casts a
 * ray from the current camera through the mouse and passes the nearest hit object to Click. A hit
 * on a listed object counts as right, hides that object with a fade, and turns off every collider
 * until DoContinueLogic turns them back on.
 */
using UnityEngine;

[System.Serializable]
public class LogicKakukktojas : LogicQuiz {
	public GameObject[] kakukktojasok = new GameObject[0];
	protected CommonClickHandler commonClickHandler;
	protected ObjectFadeHandler objectFadeHandler;
	public override void DoEnterLogic(bool needReset){
		base.DoEnterLogic(needReset);
		// Objects are shown without a fade, and the fade handler is refreshed without fading.
		SetActive(true, false);
		if (objectFadeHandler) {
			objectFadeHandler.UpdateFadeObjects(false);
		}
		SetCollider(true);
	}
	public virtual void SetActive (GameObject kakukktojasokItem, bool _active, bool fade){
		kakukktojasokItem.SetActive(_active);
		if (objectFadeHandler) {
			objectFadeHandler.UpdateFadeObjects(fade);
		}
	}
	public virtual void SetActive (bool _active, bool fade){
		foreach (GameObject kakukktojasokItem in kakukktojasok) {
			SetActive(kakukktojasokItem, _active, fade);
		}
	}
	public virtual void SetActive (bool _active){
		SetActive(_active, true);
	}
	public virtual void SetCollider (GameObject kakukktojasokItem, bool _active){
		if (kakukktojasokItem.GetComponent<Collider>()) {
			kakukktojasokItem.GetComponent<Collider>().enabled = _active;
		}
	}
	public virtual void SetCollider (bool _active){
		foreach (GameObject kakukktojasokItem in kakukktojasok) {
			SetCollider(kakukktojasokItem, _active);
		}
	}
	public override void DoExitLogic (bool needReset){
		base.DoExitLogic(needReset);
		SetActive(false, false);
		if (objectFadeHandler) {
			objectFadeHandler.UpdateFadeObjects(false);
		}
	}
	public override void DoContinueLogic (){
		base.DoContinueLogic();
		SetCollider(true);
	}
	public override void DoGetCurrentQuestion (){
		base.DoGetCurrentQuestion();
	}
	public override void DoStartCurrentQuestion (){
		base.DoStartCurrentQuestion();
	}
	public override void Awake (){
		base.Awake();
		commonClickHandler = new CommonClickHandler(10.0f, 0.025f);
		objectFadeHandler = FindObjectOfType<ObjectFadeHandler>();
	}
	public override void Start (){
		base.Start();
	}
	public virtual void Click (GameObject clickedObject){
		if (IsGameObjectInArray(clickedObject, kakukktojasok)) {
			DoRight();
			// Disabling all colliders blocks further answers until DoContinueLogic re-enables
			// them.
			SetCollider(false);
			SetActive(clickedObject, false, true);
		}
	}
	public virtual bool IsGameObjectInArray (GameObject go, GameObject[] array){
		foreach (GameObject goItem in array) {
			if (goItem == go) {
				return true;
			}
		}
		return false;
	}
	public override void Update (){
		base.Update();
		if (isActive) {
			commonClickHandler.Update();
			if (commonClickHandler.leftButton.click) {
				kCameraControl cameraControl = k.cameraManager.GetCurrentCamera();
				RaycastHit[] hitInfoArr = null;
				// All hits along the ray, filtered by the camera's culling mask, are collected so
				// that the nearest can be picked; a nearer non-target object absorbs the click.
				hitInfoArr = Physics.RaycastAll(cameraControl.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), Mathf.Infinity, cameraControl.GetComponent<Camera>().cullingMask);
				float minDistance = Mathf.Infinity;
				int minDistanceIndex = -1;
				for (int i = 0; i < hitInfoArr.Length; i++) {
					RaycastHit hit = hitInfoArr[i];
					if (hit.collider && hit.distance < minDistance) {
						minDistance = hit.distance;
						minDistanceIndex = i;
					}
				}
				if (minDistanceIndex > -1) {
					Click(hitInfoArr[minDistanceIndex].collider.gameObject);
				}
			}
			// Reset happens only while the logic is active.
			commonClickHandler.Reset();
		}
	}
	public override void ResetLogic (){
		base.ResetLogic();
	}
	public override void ResetData (){
		base.ResetData();
	}
	public override void ResetWindows (){
		base.ResetWindows();
	}
};
