/*
 * Serializable pair of color and material arrays, both starting empty.
 */
using UnityEngine;

[System.Serializable]
public class DragAndDropClickOriginalColorData
{
    public Color[] colors = new Color[] { };
    public Material[] meshOriginalMaterials = new Material[] { };
}
