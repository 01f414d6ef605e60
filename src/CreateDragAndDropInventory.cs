/*
 * Static references shared by the drag-and-drop inventory: four manager components plus the
 * camera, canvas, content, scroll and mask objects of its UI. The class has no methods, so every
 * field stays null until some code assigns it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateDragAndDropInventory : MonoBehaviour
{
    public static DragAndDropInventoryCameraManager dragAndDropInventoryCameraManager;
    public static DragAndDropHierarchy dragAndDropHierarchy;
    public static LogicDragAndDrop logicDragAndDrop;
    public static DragAndDropInventoryManager dragAndDropInventoryManager;

    /// <summary>
    /// Being static, one set of inventory UI references is shared by all instances and can be read
    /// without one.
    /// </summary>
    public static GameObject inventoryCameraObj;
    public static Camera inventoryCamera;
    public static GameObject inventoryCanvasObj;
    public static GameObject inventoryContentObj;
    public static Image inventoryContentImage;
    public static Canvas inventoryCanvas;
    public static CanvasScaler inventoryCanvasScaler;
    public static GraphicRaycaster inventoryGraphicRaycaster;
    public static CanvasGroup inventoryCanvasGroup;
    public static Image inventoryImage;
    public static ScrollRect inventoryScrollRect;
    public static Mask inventoryMask;
    public static GameObject inventoryObj;


}
