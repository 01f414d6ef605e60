/*
 * Animates one corner camera view until it fills the screen, then hands control to another
 * corner's camera through the camera manager. Start copies each handler's size and offset into a
 * parallel switch-data array, which later serves as the restore point. Each frame, Update first
 * checks for a camera manager transition between two of these corner cameras, then for a change of
 * index, and either one starts a switch. While a switch runs, the source handler is lerped toward
 * a centred full-screen view. When progress reaches 1, Switch is called, and on the next frame the
 * stored vectors are put back.
 */
using UnityEngine;
using System.Linq;
#pragma warning disable 1591

[System.Serializable]
public class CornerCameraSwitcher : MonoBehaviour {
	[HideInInspector] public string additionalProperties;

	// DESIGNER VARIABLES
	public CornerCameraHandler[] cornerCameraHandlers = new CornerCameraHandler[0];
	[SerializeField] private CornerCameraHandlerSwitchData[] cornerCameraHandlerSwitchDatas = new CornerCameraHandlerSwitchData[0];
	public int index;
	// PRIVATE VARIABLES
	private int lastIndex;
	private int switchIndexFrom = -1;
	private int switchIndexTo = -1;
	private bool switchCamera;
	private bool resetVectors;
	private float switchSpeed = 1f;
	[Range(0f, 1f)]
	private float switchProgress;

	private Vector2 middleOffset = Vector2.zero;
	private TransitionStruct currentTransition;

	public virtual void Start () {
		int a = 0;
		// The switch data must line up with the handlers by index. An array that is too long is
		// emptied and then rebuilt, which drops its existing entries; one that is too short is
		// padded with new default entries.
		if(cornerCameraHandlerSwitchDatas.Length != cornerCameraHandlers.Length) {
			if(cornerCameraHandlerSwitchDatas.Length > cornerCameraHandlers.Length)
				cornerCameraHandlerSwitchDatas = new CornerCameraHandlerSwitchData[0];
			while(cornerCameraHandlerSwitchDatas.Length < cornerCameraHandlers.Length) {
				cornerCameraHandlerSwitchDatas = cornerCameraHandlerSwitchDatas.Concat(new CornerCameraHandlerSwitchData[] {
					new CornerCameraHandlerSwitchData()
				}).ToArray();
			}

		}
		// This snapshot is what the reset step restores once a switch has finished.
		for(a = 0; a < cornerCameraHandlers.Length; a++) {
			cornerCameraHandlerSwitchDatas[a].sizeVector = cornerCameraHandlers[a].sizeVector;
			cornerCameraHandlerSwitchDatas[a].offsetVector = cornerCameraHandlers[a].offsetVector;
		}

	}

	public virtual void UpdateTransitions () {
		// Checking for transitions
		bool foundA = false;
		bool foundB = false;
		int a = 0;
		if(k.cameraManager != null) {
			currentTransition = k.cameraManager.GetCurrentTransition();
			if(currentTransition != null) {
				int indexFrom = -1;
				int indexTo = -1;
				for(a = 0; a < cornerCameraHandlers.Length; a++) {
					// Each handler's active host camera is picked by the group and host indices
					// stored in its switch data.
					if(currentTransition.fromCamera == cornerCameraHandlers[a].cameras[cornerCameraHandlerSwitchDatas[a].cameraGroupIndex].hostCameras[cornerCameraHandlerSwitchDatas[a].hostCameraIndex]) {
						foundA = true;
						indexFrom = a;
					}
					if(currentTransition.toCamera == cornerCameraHandlers[a].cameras[cornerCameraHandlerSwitchDatas[a].cameraGroupIndex].hostCameras[cornerCameraHandlerSwitchDatas[a].hostCameraIndex]) {
						foundB = true;
						indexTo = a;
					}
				}
				// The transition is taken over only when both of its cameras belong to this
				// switcher. The manager's transitions are cleared and the animation restarts here.
				// Setting lastIndex keeps the index check in Update from starting a second switch.
				if(foundA && foundB) {
					k.cameraManager.transitions[k.cameraManager.transitions.Length -1] = null;
					k.cameraManager.transitions = new TransitionStruct[0];
					switchIndexFrom = indexFrom;
					switchIndexTo = indexTo;
					switchProgress = 0f;
					lastIndex = index;
				}
			}
		}
	}

	public virtual void Update () {
		UpdateTransitions();
		// An index outside 0 to Length-1 is ignored and lastIndex is left as it was.
		if(index != lastIndex && index > -1 && index < cornerCameraHandlers.Length) {
			switchIndexFrom = lastIndex;
			switchIndexTo = index;
			switchProgress = 0f;
			lastIndex = index;
		}
		if(switchIndexFrom > -1 && switchIndexTo > -1) {
			if(switchProgress >= 1f) {
				// Now is the time - can do switch
				switchProgress = 1f;
				switchCamera = true;
			}
			// Only the x size is lerped, and y copies it so the view scales evenly. For example, a
			// stored size of 0.25 at progress 0.5 gives 0.625.
			cornerCameraHandlers[switchIndexFrom].sizeVector.x = Mathf.Lerp(cornerCameraHandlerSwitchDatas[switchIndexFrom].sizeVector.x, 1f, switchProgress);
			cornerCameraHandlers[switchIndexFrom].sizeVector.y = cornerCameraHandlers[switchIndexFrom].sizeVector.x;

			// This offset centres the scaled view. For example, a width of 1920 at size 0.625
			// gives (1920-1200)*0.5 = 360.
			middleOffset.x = (Screen.width - (Screen.width * cornerCameraHandlers[switchIndexFrom].sizeVector.x)) * 0.5f;
			middleOffset.y = (Screen.height - (Screen.height * cornerCameraHandlers[switchIndexFrom].sizeVector.y)) * 0.5f;

			cornerCameraHandlers[switchIndexFrom].offsetVector.x = Mathf.Lerp(cornerCameraHandlerSwitchDatas[switchIndexFrom].offsetVector.x, middleOffset.x, switchProgress);
			cornerCameraHandlers[switchIndexFrom].offsetVector.y = Mathf.Lerp(cornerCameraHandlerSwitchDatas[switchIndexFrom].offsetVector.y, middleOffset.y, switchProgress);

			// With switchSpeed 1, the animation takes about one second.
			switchProgress += Time.deltaTime * switchSpeed;
		}
		// This runs on the frame after Switch. It restores the source handler and ends the switch.
		if(resetVectors) {
			cornerCameraHandlers[switchIndexFrom].sizeVector = cornerCameraHandlerSwitchDatas[switchIndexFrom].sizeVector;
			cornerCameraHandlers[switchIndexFrom].offsetVector = cornerCameraHandlerSwitchDatas[switchIndexFrom].offsetVector;
			switchIndexFrom = -1;
			switchIndexTo = -1;
			resetVectors = false;
			switchCamera = false;
		}
		// The manager is switched using the name of the target handler's active host camera.
		if(switchCamera) {
			// Do switch
			k.cameraManager.Switch(cornerCameraHandlers[switchIndexTo].cameras[cornerCameraHandlerSwitchDatas[switchIndexTo].cameraGroupIndex].hostCameras[cornerCameraHandlerSwitchDatas[switchIndexTo].hostCameraIndex].name);
			switchCamera = false;
			resetVectors = true;
		}
	}

}
