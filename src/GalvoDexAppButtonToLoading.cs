/*
 * Switches a button into a loading state and back. AnimateButton adds the LoadingCircle prefab as
 * a child, hides the text and stops raycasts; OnEnable removes the circle and restores both.
 */
using UnityEngine;

[System.Serializable]
public class GalvoDexAppButtonToLoading : MonoBehaviour {
	
	private Transform originalTransform;
	private GameObject circle;
	public GameObject text;
    [HideInInspector]
    public string additionalProperties;
    
    public virtual void Start() {
		originalTransform = this.gameObject.transform;
	}

	public virtual void OnEnable() {
		Destroy(circle);
		text.SetActive(true);
		gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
	}

	public virtual void AnimateButton() {
		DoAnimateButton();
	}
	

	private void DoAnimateButton () {
		GameObject loadingCircle = (GameObject)Resources.Load("Prefabs/LoadingCircle", typeof(GameObject));
		circle = Instantiate (loadingCircle);
		circle.transform.SetParent (this.gameObject.transform,false);
		text.SetActive(false);
		gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	/// <summary>
	/// Must be started with StartCoroutine; it restores the button 0.4 seconds later.
	/// </summary>
	public virtual System.Collections.IEnumerator ActivateRegistrationButtonCallback() {
		yield return new WaitForSeconds(0.4f);
		OnEnable();
	}

}
