using UnityEngine;

//Use this in an empty scene to create an export folder.

[System.Serializable]
[ExecuteInEditMode]
public class CreateExportFolder : MonoBehaviour {
	
	public virtual void Awake () {

		// Created at the scene root at the origin. Each Awake adds another object named "export".
		GameObject exportFolder = new GameObject("export");

		exportFolder.transform.parent = null;
		exportFolder.transform.position = Vector3.zero;

	}
}
