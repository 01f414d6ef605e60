/*
 * Makes a button used as an icon, with a visibility flag, an id, an order value and a stored
 * layout default. Its own OnClick does nothing, so a pointer click logs the object's name and
 * mouse button, and then defers to the base button's handling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyIcon : GUIHierarchyButton
{
    public bool visible = true;

    public string iconId;
    public int iconOrder = 0;

    /// <summary>
    /// Stored by SetLayoutDefault. No other code here reads it.
    /// </summary>
    protected GUIHierarchyLayoutDefault layoutDefault;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault = _layoutDefault;
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public override void OnClick()
    {
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The log line is skipped when the event data is null, but the base handler is still
        // called.
        if (eventData != null)
        {
            RenderSharp.Debug.Log(gameObject.name + " OnClick - " + eventData.button);
        }
        base.OnPointerClick(eventData);
    }
}
