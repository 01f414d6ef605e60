/*
 * Serializable named, coloured rectangle data whose layer defaults to -1, plus a component holding
 * only a hidden string.
 */
using UnityEngine;


[System.Serializable]
public class GizmoRectData
{
    public string name = "";
    public Rect rect;
    public Color color;   
    public int layer = -1;
}

[System.Serializable]
[ExecuteInEditMode]
public class GizmoDrawer : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";

    
}
