/*
 * On OnReady, logs the object's name and switches objectReference on, but only when
 * k.service.UsingOnGUI() returns false and a reference is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class ActivateGameObject : MonoBehaviour {
  [HideInInspector] public string additionalProperties;
   [FormerlySerializedAs("object")] public GameObject objectReference;

  public virtual void OnReady()
  {
    Debug.Log(gameObject.name + " - OnReady" ?? "");

    if(k.service.UsingOnGUI() == false && objectReference != null) objectReference.SetActive(true);
  }
}
