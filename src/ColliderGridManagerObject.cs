using System;
using UnityEngine;

/// <summary>
/// One group of objects of ColliderGridManager. Only the group selected by the manager's
/// objectIndex is rendered; each object needs a Renderer.
/// </summary>
[Serializable]
public class ColliderGridManagerObject
{
    public GameObject[] objects = new GameObject[0];
}
