using UnityEngine;

/// <summary>
/// An empty component whose virtual Start and Update can be overridden by subclasses.
/// </summary>
[System.Serializable]
public class ExportFolder : MonoBehaviour {

	// Use this for initialization
	public virtual void Start () {
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
	}
}
