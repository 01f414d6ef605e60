using UnityEngine;

/// <summary>
/// One item of an EventPopupMenu menu: the control button with the same id that it switches to,
/// its label, whether it is the current one, and the events started when it becomes current
/// (onEnable) or stops being current (onDisable). A title item is a label that cannot be clicked.
/// </summary>
[System.Serializable]
public class EventPopupMenuItemData
{
    public string id = "";
    [HideInInspector]
    public string name = "";
    [HideInInspector]
    public string rawName = "";
    [HideInInspector]
    public bool state = false;
    [HideInInspector]
    public ControlButtonStruct controlButton;
    [HideInInspector]
    public Rect rect = new Rect();
    public TemplateEvent[] onEnable = new TemplateEvent[0];
    public TemplateEvent[] onDisable = new TemplateEvent[0];
    protected bool isTitle = false;

    public virtual bool IsTitle()
    {
        return isTitle;
    }

    public virtual void SetTitle(bool _isTitle)
    {
        isTitle = _isTitle;
    }
}
