// Stand-in for the AR SDK EasyAR's scene behaviours (AR camera, image tracker, targets, the camera
// that renders the device picture) and its Target. No AR device is attached here, so no target is ever
// found, lost, loaded or unloaded and no text message arrives: the events are kept for the
// subscribers and stay silent.
using System;
using UnityEngine;

namespace EasyAR
{
    public class Target
    {
        public int Id { get; }
        public string Name { get; }

        public Target(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }

    public class TargetAbstractBehaviour : MonoBehaviour
    {
    }

    public class ImageTargetBaseBehaviour : TargetAbstractBehaviour
    {
    }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        public event Action<ARCameraBaseBehaviour, TargetAbstractBehaviour, Target> TargetFound;
        public event Action<ARCameraBaseBehaviour, TargetAbstractBehaviour, Target> TargetLost;
        public event Action<ARCameraBaseBehaviour, string> TextMessage;
    }

    public class ImageTrackerBaseBehaviour : MonoBehaviour
    {
        public event Action<ImageTrackerBaseBehaviour, ImageTargetBaseBehaviour, Target, bool> TargetLoad;
        public event Action<ImageTrackerBaseBehaviour, ImageTargetBaseBehaviour, Target, bool> TargetUnload;
    }

    // The camera picture as a texture; with no AR device it stays as the scene sets it.
    public class RenderCameraBehaviour : MonoBehaviour
    {
        public Texture2D tex2d;
    }
}
