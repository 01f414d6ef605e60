using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Face objects of Scene to camera.
/// </summary>
[Serializable]
[AddComponentMenu("Accessories/Misc/FacingGlobal")]
public class FacingGlobal : MonoBehaviour {

	/// <summary>
	/// <para>Starts to face when Awake is called?</para>
	/// </summary>
	public bool isFacing = true;
	/// <summary>
	/// <para>Reverses orientation.</para>
	/// </summary>
	public bool reverseOrientation;
	/// <summary>
	/// <para>Additional properties.</para>
	/// </summary>
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// <para>Determines how information is updated.</para>
	/// </summary>
	public UpdateIn updateIn;
	/// <summary>
	/// <para>Faces object only in Y axis.</para>
	/// </summary>
	public bool YAxisOnly;
	/// <summary>
	/// <para>Determines the scope.</para>
	/// </summary>
	public FacingScope scope;
	/// <summary>
	/// <para>Determines how elements are collected.</para>
	/// </summary>
	public FacingCollectBy collectBy;
	/// <summary>
	/// <para>Prefixes.</para>
	/// </summary>
	public string[] prefixes = new string[] {};
	/// <summary>
	/// <para>Tags.</para>
	/// </summary>
	public string[] tags = new string[] {};
	/// <summary>
	/// <para>Layers.</para>
	/// </summary>
	public LayerMask layers;

	GameObject[] objects = new GameObject[] {};
	int[] allLayers = new int[] {};
	kCameraControl currentCamera;
	kCameraControl cam;

	/// <summary>
	/// <para>Awake this instance.</para>
	/// </summary>
	public virtual void Awake () {
		int i = 0;
		Component[] renderers = null;

		switch (scope) {
		case FacingScope.Self:
			// Self scope sees only active child renderers, while Scene scope collects every active
			// renderer in the scene.
			renderers = GetComponentsInChildren<Renderer>();
			break;
		case FacingScope.Scene:
			renderers = GameObject.FindObjectsOfType<Renderer>();
			break;
		}

		foreach (Renderer renderer in renderers) {
			switch (collectBy) {
			case FacingCollectBy.Prefixes:
				i = 0;
				for (; i < prefixes.Length; i++) {
					// An object matching several prefixes or tags is added once for each match and
					// turned that many times per frame.
					if (prefixes[i].Trim() != "" && renderer.gameObject.name.IndexOf(prefixes[i]) == 0) {
						objects = objects.Concat(new GameObject[] { renderer.gameObject }).ToArray();
					}
				}
				break;
			case FacingCollectBy.Tags:
				i = 0;
				for (; i < tags.Length; i++) {
					if (tags[i].Trim() != "" && renderer.gameObject.CompareTag(tags[i])) {
						objects = objects.Concat(new GameObject[] { renderer.gameObject }).ToArray();
					}
				}
				break;
			case FacingCollectBy.Layers:
				// The layer mask test shifts 1 left by the layer index, so layer 8 tests bit 256.
				if ((layers.value & (1 << renderer.gameObject.layer)) != 0) {
					objects = objects.Concat(new GameObject[] { renderer.gameObject }).ToArray();
				}
				break;
			}
		}

		i = 0;
		for (; i < objects.Length; i++) {
			// The distinct layers of the collected objects decide which cameras may be used to
			// face them.
			if (objects[i] && System.Array.IndexOf(allLayers, objects[i].layer) < 0) {
				allLayers = allLayers.Concat(new int[] { objects[i].layer }).ToArray();
			}
		}
	}

	/// <summary>
	/// <para>Update this instance.</para>
	/// </summary>
	public virtual void Update () {
		if (isFacing && updateIn == UpdateIn.Update) {
			DoFacing();
		}
	}

	/// <summary>
	/// <para>Late Update this instance.</para>
	/// </summary>
	public virtual void LateUpdate () {
		if (isFacing && updateIn == UpdateIn.LateUpdate) {
			DoFacing();
		}
	}

	/// <summary>
	/// <para>Faces the objects to camera.</para>
	/// </summary>
	void DoFacing () {
		int i = 0;

		currentCamera = kService.cameraManager.GetCurrentCamera();

		if (k.cameraManager.IsLayerOnLayerMask(allLayers, currentCamera.GetComponent<Camera>().cullingMask)) {
			cam = currentCamera;
		}

		// When no camera has been found yet, the first camera in the manager that renders these
		// layers is used, and it stays chosen until the current camera qualifies.
		if (cam == null) {
			i = 0;
			for (; i < k.cameraManager.cameras.Length; i++) {
				if (k.cameraManager.IsLayerOnLayerMask(allLayers, k.cameraManager.cameras[i].GetComponent<Camera>().cullingMask)) {
					cam = k.cameraManager.cameras[i];
					break;
				}
			}
		}

		if (cam) {
			Vector3 back = (reverseOrientation) ? Vector3.forward : Vector3.back;

			i = 0;
			for (; i < objects.Length; i++) {
				if (YAxisOnly) {
					// The target keeps the object's own height, so only yaw changes.
					objects[i].transform.LookAt(new Vector3(cam.transform.position.x, objects[i].transform.position.y, cam.transform.position.z));
				} else {
					if (cam.GetComponent<Camera>().orthographic) {
						objects[i].transform.LookAt(objects[i].transform.position + cam.transform.rotation * back, cam.transform.rotation * Vector3.up);
					} else {
						objects[i].transform.LookAt(cam.transform.position, cam.transform.rotation * Vector3.up);
					}
				}
			}
		}
	}

}
