/*
 * A serializable group of materials for the die renderers, with two slots by default.
 */
using UnityEngine;
[System.Serializable]
public class DiceMaterials
{
    public Material[] diceMaterials = new Material[2];
}
