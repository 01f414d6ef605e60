/*
 * Each frame places this object at a fixed screen position in front of cameraToLock, offset by the
 * left and top of kScreen.rect.
 */
using UnityEngine;
using System;

[Serializable]
public class LockToScreenSzonar : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public Vector3 screenPosition = Vector3.zero;

	public Camera cameraToLock = null;

	public virtual void Update()
	{
		Vector3 screenPositionFixed = new Vector3(screenPosition.x + kScreen.rect.left, screenPosition.y + kScreen.rect.top, screenPosition.z);

		// Y is flipped from top-left to bottom-left origin, and z is measured beyond the near clip
		// plane.
		Vector3 transformPosition = cameraToLock.ScreenToWorldPoint(new Vector3(screenPositionFixed.x, cameraToLock.pixelHeight - screenPositionFixed.y, screenPositionFixed.z + cameraToLock.nearClipPlane));

		transform.position = transformPosition;
	}
}
