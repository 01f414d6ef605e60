/*
 * Records drag state for a UI element from EventSystem callbacks so other code can poll it. A
 * pointer press that could start a drag sets potentialDrag, an actual drag start sets dragging,
 * and the end of a drag clears both flags.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class GalvoDexAppScrollExtensions : MonoBehaviour, IEndDragHandler, IEventSystemHandler, IBeginDragHandler, IInitializePotentialDragHandler
{
    [HideInInspector]
    public string additionalProperties;

    private bool dragging;
    private bool potentialDrag;

    public virtual bool IsDragging()
    {
        return dragging;
    }

    public virtual bool IsPotentialDragging()
    {
        return potentialDrag;
    }

    public virtual void OnInitializePotentialDrag(PointerEventData eventData)
    {
        potentialDrag = true;
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        potentialDrag = false;
    }
}
