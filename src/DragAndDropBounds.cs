/*
 * Lays out DragAndDropClick items inside a box given by this transform's position and local scale.
 * Items come from AddItems, and Awake empties the array. Setting rotateItems or arrangeItems makes
 * Update run RotateItems or ArrangeItems once. ArrangeItems orders items by bounding volume, fills
 * rows along primaryDirection and stacks rows along secondaryDirection, then moves each item's
 * parent transform.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DragAndDropBounds : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Rows run along primaryDirection and stack along secondaryDirection. GetSize maps each
    /// direction to one scale axis.
    /// </summary>
    public Vector3 primaryDirection = Vector3.right;
    public Vector3 secondaryDirection = -Vector3.up;
    public DragAndDropClick[] items = new DragAndDropClick[] { };
    public Vector3 randomRotationBounds = new Vector3(10f, 10f, 10f);
    public float itemBoundsBorder = 0.5f;
    public SortBySize sortBySize = SortBySize.Descending;
    public bool rotateItems;
    public bool arrangeItems;
    public bool drawOnSelected;

    /// <summary>
    /// Working state for ArrangeItems, rebuilt at the start of every call.
    /// </summary>
    Vector3[] itemPositions;
    int rowIndex = 0;
    int[] startIndexes;
    float[] itemsWidth;
    float[] itemsHeight;
    float boundWidth;
    float boundHeight;

    //awake
    public virtual void Awake()
    {
        // Items assigned in the inspector are dropped here, so the list has to be supplied through
        // AddItems after Awake.
        items = new DragAndDropClick[] { };
    }

    //update
    public virtual void Update()
    {
        //rotate items
        if (rotateItems)
        {
            RotateItems();
            rotateItems = false;
        }

        //arrange items
        if (arrangeItems)
        {
            ArrangeItems();
            arrangeItems = false;
        }
    }

    //add items
    public virtual void AddItems(DragAndDropClick[] _items)
    {
        // Stores the caller's array itself. ArrangeItems may later replace it with a sorted array.
        items = _items;
    }

    //rotate items
    public virtual void RotateItems()
    {
        //random rotation
        for (int i = 0; i < items.Length; i++)
        {
            Vector3 randomVector = new Vector3(Random.Range(-randomRotationBounds.x, randomRotationBounds.x), Random.Range(-randomRotationBounds.y, randomRotationBounds.y), Random.Range(-randomRotationBounds.z, randomRotationBounds.z));
            // Adds a random offset of up to ±randomRotationBounds per axis to the parent's current
            // Euler angles. With the defaults, each axis shifts by at most 10 degrees.
            items[i].transform.parent.rotation = Quaternion.Euler(items[i].transform.parent.eulerAngles + randomVector);

            //update item bounds
            items[i].CreateMeshBounds(itemBoundsBorder);

            //set random transform
            items[i].SetRandomTransform();
        }
    }

    //arrange items
    public virtual void ArrangeItems()
    {
        //create arrays
        int i = 0;
        int j = 0;
        int safeExitWhile = 0;
        itemPositions = new Vector3[] { };
        rowIndex = 0;
        startIndexes = new int[] { 0 };
        itemsWidth = new float[] { 0 };
        itemsHeight = new float[] { 0 };
        // With the default directions (right and -up), width is localScale.x and height is
        // localScale.y.
        boundWidth = GetSize(primaryDirection, transform.localScale);
        boundHeight = GetSize(secondaryDirection, transform.localScale);

        //get items volume
        float[] itemsVolume = new float[items.Length];
        for (i = 0; i < items.Length; i++)
        {
            Vector3 extents = items[i].GetBounds().extents;
            // The product of half-extents serves as a volume. An item with any zero extent gets
            // volume 0, and the sort below never picks it.
            itemsVolume[i] = extents.x * extents.y * extents.z;
        }

        //arrange items by sort sizes
        DragAndDropClick[] itemsSorted = new DragAndDropClick[items.Length];
        int sortedItemCount = 0;
        int count = 0;
        // Selection sort: each pass takes the largest (Descending) or smallest (Ascending)
        // remaining positive volume, and ties go to the later index. It then zeroes that volume so
        // it is not picked again, and it stops early once no positive volume is left.
        for (i = 0; i < items.Length; i++)
        {
            if (sortBySize == SortBySize.Ascending)
            {
                count = -1;
                float smallestValue = Mathf.Infinity;
                for (j = 0; j < itemsVolume.Length; j++)
                {
                    if (itemsVolume[j] <= smallestValue && itemsVolume[j] > 0)
                    {
                        smallestValue = itemsVolume[j];
                        count = j;
                    }
                }

                if (count > -1)
                {
                    itemsSorted[sortedItemCount] = items[count];
                    itemsVolume[count] = 0;
                    sortedItemCount += 1;
                }
                else break;
            }
            else if (sortBySize == SortBySize.Descending)
            {
                int smallestIndex = -1;
                float oldSmallestValue = -1;
                for (j = 0; j < itemsVolume.Length; j++)
                {
                    if (itemsVolume[j] >= oldSmallestValue && itemsVolume[j] > 0)
                    {
                        oldSmallestValue = itemsVolume[j];
                        smallestIndex = j;
                    }
                }

                if (smallestIndex > -1)
                {
                    itemsSorted[sortedItemCount] = items[smallestIndex];
                    itemsVolume[smallestIndex] = 0;
                    sortedItemCount += 1;
                }
                else break;
            }
        }

        //check if sorted items exists
        int nullRefItemCheck = 0;
        for (i = 0; i < itemsSorted.Length; i++)
        {
            if (itemsSorted[i] != null) nullRefItemCheck++;
        }

        //apply sorted items to main array
        if (count > -1 && nullRefItemCheck == itemsSorted.Length)
        {
            items = itemsSorted;
        }

        //arrage items
        while (itemPositions.Length < items.Length && rowIndex < items.Length)
        {
            for (i = startIndexes[rowIndex]; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    float itemWidth = GetSize(primaryDirection, items[i].GetBounds().extents) * 2;
                    float itemHeight = GetSize(secondaryDirection, items[i].GetBounds().extents) * 2;

                    //if new row start
                    if (itemsWidth[rowIndex] > 0 && itemsWidth[rowIndex] + itemWidth > boundWidth)
                    {
                        startIndexes = startIndexes.Concat(new int[] { i }).ToArray();
                        itemsWidth = itemsWidth.Concat(new float[] { 0 }).ToArray();
                        itemsHeight = itemsHeight.Concat(new float[] { 0 }).ToArray();
                        rowIndex += 1;
                        break;
                    }

                    //get item position
                    float positionOffset = 0;
                    // A row's offset is the sum of the heights of earlier rows. A row's height is
                    // the tallest item placed in it so far, and a shorter item sits at a random
                    // depth within that height.
                    for (j = 0; j < rowIndex; j++) positionOffset += itemsHeight[j];
                    itemsHeight[rowIndex] = Mathf.Max(itemsHeight[rowIndex], itemHeight);
                    float randomHeightOffset = Random.Range(0, itemsHeight[rowIndex] - itemHeight);
                    // Positions are relative to the box corner, with the item centre placed half
                    // its size in along each axis.
                    itemPositions = itemPositions.Concat(new Vector3[] { (primaryDirection * (itemsWidth[rowIndex] + itemWidth * 0.5f)) + (secondaryDirection * (positionOffset + itemHeight * 0.5f + randomHeightOffset)) }).ToArray();
                    itemsWidth[rowIndex] = itemsWidth[rowIndex] + itemWidth;
                }

                // Counts item visits across all passes. After any pass that pushes it past 100 the
                // layout stops, and unplaced items are not moved.
                safeExitWhile++;
            }

            //safe while exit
            if (safeExitWhile > 100) break;
        }

        //set position
        Vector3 centerBottomBackPosition = transform.position - primaryDirection * boundWidth * 0.5f - secondaryDirection * boundHeight * 0.5f;
        for (i = 0; i < items.Length && i < itemPositions.Length; i++)
        {
            // Moves the parent transform, as RotateItems does.
            items[i].transform.parent.position = centerBottomBackPosition + itemPositions[i];

            //set random transform
            items[i].SetRandomTransform();
        }
    }

    //get size
    public virtual float GetSize(Vector3 directionVector, Vector3 scaleVector)
    {
        // Returns the scale component on the axis where the direction is largest in absolute
        // value, with ties going to the later axis. For example, (0,-1,0) gives scaleVector.y.
        directionVector.x = Mathf.Abs(directionVector.x); directionVector.y = Mathf.Abs(directionVector.y); directionVector.z = Mathf.Abs(directionVector.z);
        if (directionVector.x > directionVector.y)
        {
            if (directionVector.x > directionVector.z) return scaleVector.x;
            else return scaleVector.z;
        }
        else if (directionVector.y > directionVector.z) return scaleVector.y;
        else return scaleVector.z;
    }

    public virtual void OnDrawGizmos()
    {
    }

    //fix rotation
    public virtual void FixRotation()
    {
        // Aligns the box axes with its parent.
        transform.localRotation = Quaternion.identity;
    }

    //get min axis
    public virtual Vector3 GetMinAxis()
    {
        // World axis of the smallest local scale component, with ties going to forward.
        if (transform.localScale.x < transform.localScale.y)
        {
            if (transform.localScale.x < transform.localScale.z) return transform.right;
            else return transform.forward;
        }
        else if (transform.localScale.y < transform.localScale.z) return transform.up;
        else return transform.forward;
    }

    //discretize number
    public virtual float DiscretizeNumber(float number)
    {
        //bound number
        if (number < -0.5f) { number = -1; }
        else if (number > 0.5f) { number = 1; }
        else number = 0;
        return number;
    }

    //discretize vector
    public virtual Vector3 DiscretizeVector(Vector3 vector)
    {
        // Applied per component, so (0.7, -0.2, -0.9) gives (1, 0, -1).
        return new Vector3(DiscretizeNumber(vector.x), DiscretizeNumber(vector.y), DiscretizeNumber(vector.z));
    }
}
