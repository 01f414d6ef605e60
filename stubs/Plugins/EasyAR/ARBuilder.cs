// Stand-in for the AR SDK EasyAR's builder: the one place that lists the AR camera and image tracker
// behaviours of the scene.
using System.Collections.Generic;
using UnityEngine;

namespace EasyAR
{
    public class ARBuilder
    {
        static ARBuilder instance;

        public static ARBuilder Instance => instance ??= new ARBuilder();

        public List<ARCameraBaseBehaviour> ARCameraBehaviours => new List<ARCameraBaseBehaviour>(Object.FindObjectsOfType<ARCameraBaseBehaviour>());

        public List<ImageTrackerBaseBehaviour> ImageTrackerBehaviours => new List<ImageTrackerBaseBehaviour>(Object.FindObjectsOfType<ImageTrackerBaseBehaviour>());
    }
}
