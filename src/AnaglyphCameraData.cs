/*
 * Holds a kCameraControl with its anaglyph eye distance, copied once as a float at construction.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AnaglyphCameraData
{
    public kCameraControl camera;

    public float eyeDistance;

    public AnaglyphCameraData(kCameraControl camera)
    {
        this.camera = camera;
        // A null camera throws here.
        this.eyeDistance = camera.anaglyphSettings.eyeDistance;
    }
}
