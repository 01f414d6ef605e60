/*
 * Links a SceneStateManager to SerializableSceneStateContainer data and declares virtual hooks,
 * which subclasses can override, for saving, loading and serializing named states; the component
 * also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Security.Cryptography;


[Serializable]
[ExecuteInEditMode]
public class SceneStateContainer : MonoBehaviour {
	public SceneStateManager sceneStateManager;

	public SerializableSceneStateContainer serializedData;



	public virtual void Update() {
	}

	public virtual void SaveState(string name) {
	}

	public virtual void LoadState(string name) {
	}

	public virtual void SerializeObject() {
	}
}
