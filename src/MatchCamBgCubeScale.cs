/*
 * Each frame, scales this object to the camera's view rectangle at drawDistance, or at the far
 * clip distance when drawDistance is not positive. It also sets its local z to the far clip
 * distance plus distanceOffset, so it acts as a screen-sized backdrop.
 */
using UnityEngine;

[System.Serializable]
public class MatchCamBgCubeScale : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Camera cam;
	public float drawDistance;
	public float distanceOffset;
	Vector3 tempPos;

	Vector3 farClippingPlaneCenter;
	Quaternion cameraRotation;
	public float screenWidth = 962;
	public float screenHeight = 525;
	float farClippingPlaneHeight;
	float usedDrawDistance;


	// Update is called once per frame
	public virtual void Update()
	{
		farClippingPlaneCenter = new Vector3();
		farClippingPlaneHeight = 0;
		usedDrawDistance = drawDistance > 0 ? drawDistance : cam.farClipPlane;
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		drawDistance = Vector3.Distance(transform.position, cam.transform.position);

		cameraRotation = cam.transform.rotation;
		farClippingPlaneCenter = cam.transform.position + (cameraRotation * Vector3.forward) * usedDrawDistance;

		if (cam.orthographic)
		{
			farClippingPlaneHeight = cam.orthographicSize * 2;
		}
		else
		{
			// Perspective view height at that distance. For a 60° field of view at 10 units this
			// is 2 * tan(30°) * 10 ≈ 11.55, and a 16:9 screen then gives a width of about 20.53.
			farClippingPlaneHeight = 2.0f * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.PI / 180.0f) * usedDrawDistance;
		}
		float farClippingPlaneWidth = farClippingPlaneHeight * screenWidth / screenHeight;
		tempPos = transform.localPosition;
		tempPos.z = cam.farClipPlane + distanceOffset;
		transform.localPosition = tempPos;

		transform.localScale = new Vector3(farClippingPlaneWidth, farClippingPlaneHeight, 1);
	}
}
