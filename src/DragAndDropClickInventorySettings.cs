/*
 * Copies the inspector-set inventoryScale into a DragAndDropClick on the same object during Awake;
 * without one, nothing happens.
 */
using UnityEngine;

/// <summary>
/// Allows setting a custom inventory scale
/// </summary>
public class DragAndDropClickInventorySettings : MonoBehaviour
{
    public float inventoryScale = 1;

    private DragAndDropClick dragAndDropClick;

    private void Awake()
    {
        dragAndDropClick = gameObject.GetComponent<DragAndDropClick>();
        if (dragAndDropClick != null) dragAndDropClick.SetInventoryScale(inventoryScale);
    }
}
