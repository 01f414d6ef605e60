/*
 * Serializable record that groups an atom object with its rod and label objects, a type id, and
 * revealed and correct flags. Rod renderers stay private behind virtual accessors.
 */
using System;
using UnityEngine;

[Serializable]
public class AtomContainerClass
{
    public GameObject atomObj;

    public GameObject rodObj;

    public int typeID;

    public GameObject textObj;

    public bool revealed;

    public bool correct;

    private MeshRenderer[] rodRenderers;
    

    [HideInInspector]
    public int[] wrongTypeChoiceIDs = new int[0];

    public virtual MeshRenderer[] GetRodRenderers()
    {
        return this.rodRenderers;
    }

    public virtual void SetRodRenderers(MeshRenderer[] renderers)
    {
        this.rodRenderers = renderers;
    }
}
