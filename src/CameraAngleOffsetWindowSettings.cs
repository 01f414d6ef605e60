/*
 * Passes the assigned window to a camera-control component on the same object once at Awake, and,
 * after UseCurrentPage(true), sends the page manager's current page to that component every frame.
 */
using UnityEngine;

[System.Serializable]
public class CameraAngleOffsetWindowSettings : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties = null;
	public kCustomWindow window;


	kCameraControl cameraControl;
	bool useCurrentPage = false;

	public virtual void Awake()
	{
        cameraControl = gameObject.GetComponent<kCameraControl>();

        // Nothing is registered unless both the sibling component and the window exist.
        if (cameraControl != null && window != null)
        {
            cameraControl.SetCameraAngleOffsetWindow(window);
        }
    }

    public void UseCurrentPage(bool _useCurrentPage)
    {
        useCurrentPage = _useCurrentPage;
    }

    public void Update()
    {
        if (cameraControl != null && useCurrentPage)
        {
            cameraControl.SetCameraAngleOffsetPage(k.pageManager.GetCurrentPage());
        }
    }
}
