using UnityEngine;
using UnityEngine.UI;

public class CameraFadeImageManager : MonoBehaviour {
	public Canvas faderCanvas = null;
	public RawImage faderImage = null;
	public GUIHierarchyManager manager = null;
	void Update () {
		if (manager == null) {
			manager = FindObjectOfType<GUIHierarchyManager>();
			if (manager != null && faderImage != null && manager != null && manager.imageMaterial != null) {
				faderImage.material = manager.imageMaterial;
			}

			if (manager == null && faderImage != null) {
				faderImage.color = Color.clear;
			}
		}
	}

	public void Initialize () {
		if (faderImage == null) {
			faderImage = CreateFaderImage();
		}
	}

	public virtual RawImage GetFaderImage () {
		return faderImage;
	}

	public virtual	RawImage CreateFaderImage () {
		GameObject go = new GameObject("faderCanvas");
		go.transform.SetParent(transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.layer = 5;
		faderCanvas = go.AddComponent<Canvas>();
		faderCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		faderCanvas.pixelPerfect = false;
		faderCanvas.sortingOrder = 0;

		GUIHierarchyElement element = CreateGUIHierarchyElement("faderImage", faderCanvas.transform);
		element.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		faderImage = element.gameObject.AddComponent<RawImage>();
		faderImage.color = Color.clear;
		faderImage.gameObject.layer = gameObject.layer;
		faderImage.enabled = false;
		if (manager != null && manager.imageMaterial != null) {
			faderImage.material = manager.imageMaterial;
		}

		return faderImage;
	}

	public virtual GUIHierarchyElement CreateGUIHierarchyElement (string name, Transform parent) {
		GUIHierarchyElement element = CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyElement>();
		element.SetManager(FindObjectOfType<GUIHierarchyManager>());
		return element;
	}

	public virtual RectTransform CreateUIElement (string name, Transform parent, GameObject prefab) {
		GameObject go = null;

		if ((bool)prefab) {
			go = Instantiate(prefab);
			go.name = name;
		} else {
			go = new GameObject(name);
			go.AddComponent<RectTransform>();
		}

		go.transform.SetParent(parent, false);
		go.transform.localEulerAngles = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<RectTransform>();
	}
}
