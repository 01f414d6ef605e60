/*
 * Shared base for the per-block components of an info page: it holds the block's source index, its
 * selection flag and the manager. Destroy here only deactivates the GameObject and raises the
 * deprecated flag. The owning content's per-frame purge later destroys the GameObject and drops
 * the entry.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GUIHierarchyInfoPageContentBase : MonoBehaviour
{
    //properties

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Position of the block's source in infoStructData.htmlBlocks, which can differ from its
    /// position in the content's htmlBlocks.
    /// </summary>
    public int index = 0;

    public bool selected = false;

    protected GUIHierarchyManager manager;

    protected bool deprecated = false;

    //methods

    public virtual void Awake()
    {
    }

    //Use this for initialization
    public virtual void Start()
    {
    }

    //Update is called once per frame
    public virtual void Update()
    {
    }

    public virtual GUIHierarchyElement[] GetElements()
    {
        return new GUIHierarchyElement[] {};
    }

    public virtual bool IsDeprecated()
    {
        return deprecated;
    }

    public virtual void SetManager(GUIHierarchyManager _manager)
    {
        manager = _manager;
    }

    public virtual void SetSelection(bool _selected)
    {
        selected = _selected;
    }

    public virtual void Destroy()
    {
        gameObject.SetActive(false);
        enabled = false;
        deprecated = true;
    }
}
