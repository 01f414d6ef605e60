using System;
using UnityEngine;

/// <summary>
/// Renderer part of FollowObject: the source renderer whose enabled state and material alpha are copied.
/// </summary>
[Serializable]
public class FollowObjectRendererClass
{
    public MeshRenderer meshRenderer;
    public bool followEnabled = true;
    public bool followMaterialColorAlpha = false;
}
