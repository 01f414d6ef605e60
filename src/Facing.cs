/*
 * Keeps every renderer under this object turned toward a camera each frame, in Update or
 * LateUpdate as updateIn selects. Awake collects the renderers and the distinct layers they sit
 * on. DoFacing uses those layers to pick a camera that draws them, then prefers a usable camera
 * taking part in the current transition, and finally rotates each renderer toward the chosen
 * camera. The chosen camera and the transition's candidate list are kept in fields between frames.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Face each object to camera.
/// </summary>
[Serializable]
[AddComponentMenu("Accessories/Misc/Facing")]
public class Facing : MonoBehaviour {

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

	Component[] renderers;
	int[] allLayers = new int[] {};
	/// <summary>
	/// The camera faced last time is kept across frames, so when the current camera draws none of
	/// allLayers the previous choice stays in use.
	/// </summary>
	kCameraControl cam;
	kCameraControl currentCamera;
	TransitionStruct currentTransition;
	/// <summary>
	/// This is the transition possibleCameras was built for; comparing against it means the list is
	/// rebuilt only when the transition changes.
	/// </summary>
	TransitionStruct lastTransition;
	kCameraControl[] possibleCameras = new kCameraControl[] {};

	/// <summary>
	/// <para>Awake this instance.</para>
	/// </summary>
	public virtual void Awake () {
		// Passing true includes inactive children, so renderers that are activated later are
		// turned as well.
		renderers = GetComponentsInChildren(typeof(Renderer), true);

		int i = 0;
		i = 0;
		for (; i < renderers.Length; i++) {
			// allLayers ends up holding each layer once; for example, renderers on layers 0, 8 and
			// 0 give {0, 8}.
			if (renderers[i] && System.Array.IndexOf(allLayers, ((Renderer)renderers[i]).gameObject.layer) < 0) {
				allLayers = allLayers.Concat(new int[] { ((Renderer)renderers[i]).gameObject.layer }).ToArray();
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

		if (cam == null) {
			i = 0;
			for (; i < k.cameraManager.cameras.Length; i++) {
				if (k.cameraManager.IsLayerOnLayerMask(allLayers, k.cameraManager.cameras[i].GetComponent<Camera>().cullingMask)) {
					cam = k.cameraManager.cameras[i];
					break;
				}
			}
		}

		currentTransition = k.cameraManager.GetCurrentTransition();

		if (currentTransition != null) {

			if (currentTransition != lastTransition) {
				possibleCameras = new kCameraControl[] {};

				if (currentTransition.flyingStruct != null) {
					if (currentTransition.flyingStruct.fromCamera != null) {
						possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.flyingStruct.fromCamera }).ToArray();
					}

					if (currentTransition.flyingStruct.toCamera != null) {
						possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.flyingStruct.toCamera }).ToArray();
					}
				}

                // The bundle's entries are read only when it holds exactly two; any other length
                // adds no cameras from it.
                if (currentTransition.flyingStructBundle.Length == 2)
                {
                    if (currentTransition.flyingStructBundle[0].fromCamera != null)
                    {
                        possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.flyingStructBundle[0].fromCamera }).ToArray();
                    }

                    if (currentTransition.flyingStructBundle[0].toCamera != null)
                    {
                        possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.flyingStructBundle[0].toCamera }).ToArray();
                    }

                    if (currentTransition.flyingStructBundle[1].fromCamera != null)
                    {
                        possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.flyingStructBundle[1].fromCamera }).ToArray();
                    }

                    if (currentTransition.flyingStructBundle[1].toCamera != null)
                    {
                        possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.flyingStructBundle[1].toCamera }).ToArray();
                    }
                }

				if (currentTransition.fader != null) {
					possibleCameras = possibleCameras.Concat(new kCameraControl[] { currentTransition.fader.GetTemporaryCamera() }).ToArray();
				}

				lastTransition = currentTransition;
			}

			i = 0;
			for (; i < possibleCameras.Length; i++) {
				// Unlike the checks above, this tests this object's own layer rather than
				// allLayers, and the first enabled match replaces the camera picked earlier.
				if (possibleCameras[i] != null && possibleCameras[i].enabled && possibleCameras[i].GetComponent<Camera>().enabled && k.cameraManager.IsLayerOnLayerMask(this.gameObject.layer, possibleCameras[i].GetComponent<Camera>().cullingMask)) {
					cam = possibleCameras[i];
					break;
				}
			}
		}

		if (cam) {
			// reverseOrientation only affects the orthographic case below.
			Vector3 back = (reverseOrientation) ? Vector3.forward : Vector3.back;

			foreach (Renderer renderer in renderers) {
				if (YAxisOnly) {
					// The target keeps the renderer's own height, so the renderer turns only about
					// the vertical axis.
					renderer.transform.LookAt(new Vector3(cam.transform.position.x, renderer.transform.position.y, cam.transform.position.z));
				} else {
					if (cam.GetComponent<Camera>().orthographic) {
						// Each renderer points along the camera's backward direction rather than
						// at its position, so all renderers share one orientation wherever they
						// are.
						renderer.transform.LookAt(renderer.transform.position + cam.transform.rotation * back, cam.transform.rotation * Vector3.up);
					} else {
						// Each renderer's forward axis points at the camera, and the camera's up
						// vector is used so the roll matches the view.
						renderer.transform.LookAt(cam.transform.position, cam.transform.rotation * Vector3.up);
					}
				}
			}
		}
	}

}
