/*
 * Base class for components that capture scene state (SetState), restore it (ApplyState) and
 * convert it to and from JSON. Only the JsonData overload of SetJson keeps anything, storing it in
 * jsonData.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using System;
using System.Security.Cryptography;


[System.Serializable]
public class SceneStateBase : MonoBehaviour {

	public LitJson.JsonData jsonData;

	public virtual void Start() {
	}

	public virtual void Update() {
	}

	public virtual void SetState() {
	}

	public virtual void ApplyState() {
	}

	public virtual void SetJson(string json) {
		
	}

	public virtual string GetJson() {
		// Subclasses append their output to this result; in C#, concatenating null with a string
		// yields just the string.
		return null;
	}

	public virtual void SetJson(LitJson.JsonData _jsonData) {
		jsonData = _jsonData;
	}
}
