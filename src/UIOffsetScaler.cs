/************ files ************/
using System;
 
/************ dlls ************/
 
/************ Unity dlls ************/
using UnityEngine;


[Serializable()]
public class UIOffsetScaler : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Vector2 originalOffset = new Vector2(0, 0);

    private RectTransform rectTransform;
    private bool listenerSet;

    public virtual void Awake()
    {
        rectTransform = this.GetComponent<RectTransform>();

    }

    public virtual void Update()
    {
        // Registration waits until k.events is available and then happens once; the offset is
        // applied at that moment so the element is placed before any later call.
        if (!listenerSet && k.events)
        {
            k.events.AddToReceivers(gameObject, MessageSendingMethod.Broadcast, false);
            listenerSet = true;
            UpdateOffsetBySkinSize();
        }
    }

    public virtual void UpdateOffsetBySkinSize()
    {
        // Example: originalOffset (10, -20) with a kGlobals.skinSize of 2 gives an
        // anchoredPosition of (20, -40).
        rectTransform.anchoredPosition = originalOffset * kGlobals.skinSize;

    }

    public virtual void OnSkinChanged()
    {
        // Always scales from originalOffset, so repeated calls do not compound.
        UpdateOffsetBySkinSize();

    }

}
