// Stand-in for the Fibrum VR headset SDK: FibrumController.vrCamera is the VR camera rig of the scene,
// whose vrCameraHeading follows the wearer's head. No headset is attached here, so the heading stays
// where the scene puts it. A rig registers itself when it wakes.
using UnityEngine;

public class FibrumController : MonoBehaviour
{
    public static FibrumCameraVR vrCamera;
}

public class FibrumCameraVR : MonoBehaviour
{
    public Transform vrCameraHeading;

    void Awake()
    {
        if (vrCameraHeading == null) vrCameraHeading = transform;
        FibrumController.vrCamera = this;
    }
}
