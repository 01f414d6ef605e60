/*
 * Records which camera is active and that camera's "originals": camera and target transforms,
 * field of view, clip planes and related values. It writes them as a "cameraControlState" JSON
 * fragment, reads them back, and restores them by switching the camera manager to the saved
 * camera. Fields of type kCameraControl act as triggers: after setState, applyState or
 * switchCameraTo is assigned, the next Update acts on that camera and then clears the field. A
 * switch happens in two phases. SwitchCameraTo installs the saved originals and asks
 * k.cameraManager to match the camera; Update finishes the switch once GetCurrentTransition
 * returns null, by setting the zoom target again and restoring the camera's earlier permanent
 * originals.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using System;
using System.Security.Cryptography;
using System.Globalization;


[System.Serializable]
public class SceneStateCameraControl : SceneStateBase {

	public kCameraControl switchCameraTo;

	/// <summary>
	/// These are triggers, not stored state; the parameterless SetState only assigns setState, so
	/// the capture happens on the next Update.
	/// </summary>
	public kCameraControl setState;
	public kCameraControl applyState;

	/// <summary>
	/// savedCamera is the camera that ApplyState switches to, and originals holds the values
	/// captured from it or loaded from JSON.
	/// </summary>
	public kCameraControl savedCamera;
	public CameraOriginalsStruct originals = new CameraOriginalsStruct ();

	/// <summary>
	/// Only one pending switch is tracked; starting another switch replaces the tracked camera and
	/// its saved permanent originals.
	/// </summary>
	private bool cameraSwitchInProgress = false;
	private kCameraControl switchedCameraControl = null;

	private CameraOriginalsStruct cameraToOriginals;
	/// <summary>
	/// The target camera's permanent originals from before the switch; they are put back once the
	/// transition ends.
	/// </summary>
	private CameraOriginalsStruct cameraToPermanentOriginals;

	private kCameraOrbit cameraOrbit;



	/// <summary>
	/// Called by Unity when the component is reset in the editor; it clears the saved camera, the
	/// captured values and any pending switch request.
	/// </summary>
	public virtual void Reset() {
		switchCameraTo = null;

		savedCamera = null;

		originals = new CameraOriginalsStruct ();
	}



	public override void Start () {
		base.Start();
	}

	public override void Update() {
		base.Update ();

		// Update checks capture, then apply, then switch, then completion, so a capture and an
		// apply raised in the same frame apply the fresh values. Recording savedCamera here is
		// what lets a later ApplyState switch back to the captured camera.
		if (setState != null) {
			SetState (setState);
			savedCamera = setState;

			setState = null;
		}

		if (applyState != null) {
			ApplyState (applyState);

			applyState = null;
		}


		if (switchCameraTo != null) {
			SwitchCameraTo (switchCameraTo);
			switchCameraTo = null;
		}

		// Completion waits until the camera manager reports no current transition.
		if (cameraSwitchInProgress && k.cameraManager.GetCurrentTransition() == null) {
			// The zoom target is set once when the switch starts and again after the transition
			// ends.
			UpdateZoomTargetPosition (switchedCameraControl);

			switchedCameraControl.SetPermanentOriginals (cameraToPermanentOriginals);

			cameraSwitchInProgress = false;
			switchedCameraControl = null;
		}
	}

	public virtual void SwitchCameraTo(kCameraControl cameraControl) {
		switchedCameraControl = cameraControl;
		cameraSwitchInProgress = true;

		cameraToOriginals = cameraControl.GetOriginals ();
		cameraToPermanentOriginals = cameraControl.GetPermanentOriginals ();
		// Both the current and the permanent originals receive the saved values during the
		// transition; the permanent ones are put back afterwards in Update.
		cameraControl.SetOriginals (originals);
		cameraControl.SetPermanentOriginals (originals);

		UpdateZoomTargetPosition (cameraControl);

		// The camera is identified by its object name, the same name that GetJson writes and
		// SetJson looks up.
		k.cameraManager.Match (cameraControl.name);
	}

	#region get_save_callbacks

	public override void SetState() {
		base.SetState ();

		// Only requests the capture; Update performs it and records the camera as savedCamera.
		setState = k.cameraManager.GetCurrentCamera ();
	}

	public virtual void SetState(kCameraControl cameraControl) {
		// Replaces the stored originals with whatever the camera control returns.
		originals = cameraControl.ReadCameraOriginals ();
	}

	public override void ApplyState() {
		base.ApplyState ();

		// Does nothing if no camera has been captured or loaded.
		if (savedCamera != null) {
			SwitchCameraTo (savedCamera);
		}
	}

	public virtual void UpdateZoomTargetPosition(kCameraControl cameraControl) {
		cameraOrbit = cameraControl.gameObject.GetComponent<kCameraOrbit> ();
		// Applies only when the camera object has a kCameraOrbit with a zoom target; its original
		// zoom target position becomes the saved target position.
		if (cameraOrbit != null && cameraOrbit.zoomTarget != null) {
			cameraOrbit.SetOriginalZoomTargetPosition (originals.targetTransform.position);
		}
	}

	/// <summary>
	/// Unlike the parameterless ApplyState, this only sets originals on the given camera and does
	/// not switch to it.
	/// </summary>
	public virtual void ApplyState(kCameraControl cameraControl) {
		cameraControl.SetOriginals (originals);
	}
	#endregion





	#region json_callbacks

	public override void SetJson(string json) {
		// Only forwards to the base class, which keeps nothing; loading goes through the JsonData
		// overload.
		base.SetJson (json);
	}

	public override string GetJson() {
		return GetJson (2);
	}

	/// <summary>
	/// InvariantCulture always writes '.' as the decimal separator, so 1.5 stays "1.5" instead of
	/// "1,5", which would break the JSON array.
	/// </summary>
	public virtual string GetJsonVector3(Vector3 vector3) {
		return "[" + Convert.ToString (vector3.x, CultureInfo.InvariantCulture) + ", " + 
			Convert.ToString (vector3.y, CultureInfo.InvariantCulture) + ", " + 
			Convert.ToString (vector3.z, CultureInfo.InvariantCulture) + "]";
	}

	/// <summary>
	/// Written in x, y, z, w order, the order SetJsonQuaternion reads back.
	/// </summary>
	public virtual string GetJsonQuaternion(Quaternion quaternion) {
		return "[" + Convert.ToString (quaternion.x, CultureInfo.InvariantCulture) + ", " + 
			Convert.ToString (quaternion.y, CultureInfo.InvariantCulture) + ", " + 
			Convert.ToString (quaternion.z, CultureInfo.InvariantCulture) + ", " + 
			Convert.ToString (quaternion.w, CultureInfo.InvariantCulture) + "]";
	}

	/// <summary>
	/// Writes seven keys, the last one without a trailing comma. The target transform below uses
	/// the same keys, and SetJson reads all of them back.
	/// </summary>
	public virtual string GetJsonCameraTransform(int depth) {
		int i =0;

		string json = "";

		string tabs = "";
		for (i = 0; i < depth; i++) { tabs += "\t"; }

		json += tabs + "\"position\": " + GetJsonVector3 (originals.cameraTransform.position) + ",\n";
		json += tabs + "\"localPosition\": " + GetJsonVector3 (originals.cameraTransform.localPosition) + ",\n";

		json += tabs + "\"rotation\": " + GetJsonQuaternion (originals.cameraTransform.rotation) + ",\n";
		json += tabs + "\"localRotation\": " + GetJsonQuaternion (originals.cameraTransform.localRotation) + ",\n";

		json += tabs + "\"eulerAngles\": " + GetJsonVector3 (originals.cameraTransform.eulerAngles) + ",\n";
		json += tabs + "\"localEulerAngles\": " + GetJsonVector3 (originals.cameraTransform.localEulerAngles) + ",\n";

		json += tabs + "\"localScale\": " + GetJsonVector3 (originals.cameraTransform.localScale) + "\n";


		return json;
	}

	public virtual string GetJsonTargetTransform(int depth) {
		int i =0;

		string json = "";

		string tabs = "";
		for (i = 0; i < depth; i++) { tabs += "\t"; }

		json += tabs + "\"position\": " + GetJsonVector3 (originals.targetTransform.position) + ",\n";
		json += tabs + "\"localPosition\": " + GetJsonVector3 (originals.targetTransform.localPosition) + ",\n";

		json += tabs + "\"rotation\": " + GetJsonQuaternion (originals.targetTransform.rotation) + ",\n";
		json += tabs + "\"localRotation\": " + GetJsonQuaternion (originals.targetTransform.localRotation) + ",\n";

		json += tabs + "\"eulerAngles\": " + GetJsonVector3 (originals.targetTransform.eulerAngles) + ",\n";
		json += tabs + "\"localEulerAngles\": " + GetJsonVector3 (originals.targetTransform.localEulerAngles) + ",\n";

		json += tabs + "\"localScale\": " + GetJsonVector3 (originals.targetTransform.localScale) + "\n";


		return json;
	}


	/// <summary>
	/// Has a side effect: if nothing has been saved yet, it captures the current camera and records
	/// it first. If there is still no camera, it writes an empty "cameraControlState" object. With
	/// depth 2, the key gets two tabs, its properties three, and the transform fields four. As with
	/// the button state, the caller supplies the enclosing braces and any comma.
	/// </summary>
	public virtual string GetJson(int depth) {
		int i = 0;

		string json = "";

		string prpTabs = "";
		for (i = 0; i < depth; i++) { prpTabs += "\t"; }

		if (savedCamera == null) {
			savedCamera = k.cameraManager.GetCurrentCamera ();
			if (savedCamera != null) { SetState (savedCamera); }
		}

		json += prpTabs + "\"cameraControlState\": {\n";

		if (savedCamera != null) {

			json += prpTabs + "\t\"savedCamera\": \"" + savedCamera.name + "\",\n";

			json += prpTabs + "\t\"cameraTransform\": {\n";
			json += GetJsonCameraTransform (depth + 2);
			json += prpTabs + "\t},\n";

			json += prpTabs + "\t\"targetTransform\": {\n";
			json += GetJsonTargetTransform (depth + 2);
			json += prpTabs + "\t},\n";

			json += prpTabs + "\t\"fieldOfView\": " + Convert.ToString (originals.fieldOfView, CultureInfo.InvariantCulture) + ",\n";
			json += prpTabs + "\t\"orthographicSize\": " + Convert.ToString (originals.orthographicSize, CultureInfo.InvariantCulture) + ",\n";
			// An integer mask, so it needs no culture handling.
			json += prpTabs + "\t\"cullingMask\": " + originals.cullingMask + ",\n";
			json += prpTabs + "\t\"shadowDistance\": " + Convert.ToString (originals.shadowDistance, CultureInfo.InvariantCulture) + ",\n";
			json += prpTabs + "\t\"eyeDistance\": " + Convert.ToString (originals.eyeDistance, CultureInfo.InvariantCulture) + ",\n";
			json += prpTabs + "\t\"focalPointDistance\": " + Convert.ToString (originals.focalPointDistance, CultureInfo.InvariantCulture) + ",\n";

			json += prpTabs + "\t\"nearClipPlane\": " + Convert.ToString (originals.nearClipPlane, CultureInfo.InvariantCulture) + ",\n";
			json += prpTabs + "\t\"farClipPlane\": " + Convert.ToString (originals.farClipPlane, CultureInfo.InvariantCulture) + "\n";
		}

		json += prpTabs + "}\n";

		return json;
	}

	#endregion







	#region set_camera

	/// <summary>
	/// Reads elements 0 to 2 of a JSON array, in the order GetJsonVector3 writes them.
	/// </summary>
	public virtual Vector3 SetJsonVector3(LitJson.JsonData _jsonData) {
		
		Vector3 value = new Vector3 (0f, 0f, 0f);
		value.x = kJson.JsonToFloat (_jsonData [0]);
		value.y = kJson.JsonToFloat (_jsonData [1]);
		value.z = kJson.JsonToFloat (_jsonData [2]);

		return value;
	}

	/// <summary>
	/// Reads elements 0 to 3 as x, y, z, w; the all-zero starting value is fully overwritten.
	/// </summary>
	public virtual Quaternion SetJsonQuaternion(LitJson.JsonData _jsonData) {
		Quaternion value = new Quaternion (0f, 0f, 0f, 0f);
		value.x = kJson.JsonToFloat (_jsonData [0]);
		value.y = kJson.JsonToFloat (_jsonData [1]);
		value.z = kJson.JsonToFloat (_jsonData [2]);
		value.w = kJson.JsonToFloat (_jsonData [3]);

		return value;
	}

	/// <summary>
	/// Expects the fields of the cameraControlState object at the top level of the data it is
	/// given. The camera is found by name through GetCamera, and every value in originals is
	/// rebuilt from scratch from the JSON.
	/// </summary>
	public override void SetJson(LitJson.JsonData _jsonData) {
			
		base.SetJson (_jsonData);


		savedCamera = null;
		originals = new CameraOriginalsStruct ();

		savedCamera = k.cameraManager.GetCamera (kJson.JsonToString (_jsonData ["savedCamera"]));

		originals.cameraTransform.position = SetJsonVector3 (_jsonData ["cameraTransform"] ["position"]);
		originals.cameraTransform.localPosition = SetJsonVector3 (_jsonData ["cameraTransform"] ["localPosition"]);
		originals.cameraTransform.rotation = SetJsonQuaternion (_jsonData ["cameraTransform"] ["rotation"]);
		originals.cameraTransform.localRotation = SetJsonQuaternion (_jsonData ["cameraTransform"] ["localRotation"]);
		originals.cameraTransform.eulerAngles = SetJsonVector3 (_jsonData ["cameraTransform"] ["eulerAngles"]);
		originals.cameraTransform.localEulerAngles = SetJsonVector3 (_jsonData ["cameraTransform"] ["localEulerAngles"]);
		originals.cameraTransform.localScale = SetJsonVector3 (_jsonData ["cameraTransform"] ["localScale"]);

		originals.targetTransform.position = SetJsonVector3 (_jsonData ["targetTransform"] ["position"]);
		originals.targetTransform.localPosition = SetJsonVector3 (_jsonData ["targetTransform"] ["localPosition"]);
		originals.targetTransform.rotation = SetJsonQuaternion (_jsonData ["targetTransform"] ["rotation"]);
		originals.targetTransform.localRotation = SetJsonQuaternion (_jsonData ["targetTransform"] ["localRotation"]);
		originals.targetTransform.eulerAngles = SetJsonVector3 (_jsonData ["targetTransform"] ["eulerAngles"]);
		originals.targetTransform.localEulerAngles = SetJsonVector3 (_jsonData ["targetTransform"] ["localEulerAngles"]);
		originals.targetTransform.localScale = SetJsonVector3 (_jsonData ["targetTransform"] ["localScale"]);

		originals.fieldOfView = kJson.JsonToFloat (_jsonData ["fieldOfView"]);
		originals.orthographicSize = kJson.JsonToFloat (_jsonData ["orthographicSize"]);
		originals.cullingMask = kJson.JsonToInt (_jsonData ["cullingMask"]);
		originals.shadowDistance = kJson.JsonToFloat (_jsonData ["shadowDistance"]);
		originals.eyeDistance = kJson.JsonToFloat (_jsonData ["eyeDistance"]);
		originals.focalPointDistance = kJson.JsonToFloat (_jsonData ["focalPointDistance"]);
		originals.nearClipPlane = kJson.JsonToFloat (_jsonData ["nearClipPlane"]);
		originals.farClipPlane = kJson.JsonToFloat (_jsonData ["farClipPlane"]);
	}

	#endregion
}
