/*
 * Each frame, also in edit mode, turns this object like cam, places it cameraDistance units along
 * cam's forward, and scales x and y to resolution times scale.
 */
using System;
using UnityEngine;
[Serializable]
[ExecuteInEditMode]
public class StickToCameraChameleon : MonoBehaviour
{
	public Camera cam;
	public Vector2 resolution = new Vector2 (962f, 525f);
	public float cameraDistance = 100f;
	public float scale = 1f;

	[HideInInspector]
	public string additionalProperties;

	#region Process

	// Update is called once per frame
	public virtual void Update ()
	{
		transform.rotation = cam.transform.rotation;
		transform.position = cam.transform.position + cam.transform.rotation * Vector3.forward * cameraDistance;
		transform.localScale = new Vector3 (resolution.x * scale, resolution.y * scale, 1f);
	}

	#endregion
}
