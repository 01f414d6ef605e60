/*
 * Serializable holder for a photo's image, thumbnail, camera and gizmo data.
 */
using System;
using UnityEngine;

[Serializable]
public class PhotoData
{
    public GUITexture image;

    public GUITexture thumbnail;

    public Camera camera;

    public ReconGizmoData gizmos;
}
