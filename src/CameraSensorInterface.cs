/*
 * Creates an empty transform at start and passes it to every camera the camera manager lists. Each
 * frame while VR is on, it sets that transform's rotation from the VR camera heading and its local
 * position from the device accelerometer.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraSensorInterface : kAsset { 
    public Transform cameraInputTransform;
    private GameObject cameraInputTransformObj; 

    public virtual void Start()
    {
        int i = 0; 

        cameraInputTransformObj = new GameObject("cameraInputTransform"); 
        cameraInputTransform = cameraInputTransformObj.transform;
        k.temporary.Attach(cameraInputTransform); 

        for (i = 0; i < k.cameraManager.cameras.Length; i++)
        {
            k.cameraManager.cameras[i].SetCameraInputTransform(cameraInputTransform); 
        }
	}
	
    public virtual void Update()
    {
        if (cameraInputTransform != null && kGlobals.vr)
        {
            cameraInputTransform.rotation = FibrumController.vrCamera.vrCameraHeading.rotation;
            cameraInputTransform.localPosition = Input.acceleration;
        }
	}
}
