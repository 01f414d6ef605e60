using System;
using UnityEngine;

/// <summary>
/// Internal service.
/// </summary>
[System.Serializable]
public class InternalService : MonoBehaviour {

	/// <summary>
	/// The service path.
	/// </summary>
	public	string			PATH_SERVICE = "../../../service_ng";

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public	string			additionalProperties;

	/// <summary>
	/// Called when external initialization required.
	/// </summary>
	public virtual void OnRequestForExternalInit () {
		// The service is initialized from the passed dbinit text, then given PATH_SERVICE as a
		// relative path.
		k.service.ExternalInitialize(k.dbinitData.editor.passedDbinit.text);
		k.service.SetServicePath(PATH_SERVICE);
	}

}
