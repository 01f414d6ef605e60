/*
 * Serializable group of atom containers with a name, color, icon and update flag.
 */
using UnityEngine;

[System.Serializable]
public class AtomTypeContainerClass
{
    public string name;
    public Color color;
    public bool update = false;
    public AtomContainerClass[] atoms;
    public Texture icon;
    public IconHandler iconHandler;
}
