using System;
using UnityEngine;

/// <summary>
/// One collider cell of ColliderGridManager's grid. The manager sets selected while the mouse is
/// over the cell and picks the nearest of crossElements, the cross points at the cell's corners.
/// The cell collects those crosses from the manager the first time it updates, and again whenever
/// the manager's updateCrossElements is ticked.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class ColliderGridElement : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
    public bool selected;
    public ColliderGridCrossElement[] crossElements = new ColliderGridCrossElement[0];

    protected ColliderGridManager manager;
    protected bool crossElementsCollected;

    public virtual void Update () {
        if (!manager) {
            manager = FindObjectOfType<ColliderGridManager>();
        }
        if (manager && (!crossElementsCollected || manager.updateCrossElements)) {
            CollectCrossElements();
        }
    }

    /// <summary>
    /// A cross sits at a shared corner of its neighbouring cells, half a cell from each cell
    /// centre on every axis, so a corner cross is at most half a cell diagonal away.
    /// </summary>
    public virtual void CollectCrossElements () {
        float maxDistance = Mathf.Sqrt(3.0f) * 0.5f * manager.gridScale + 0.001f;
        ColliderGridCrossElement[] found = new ColliderGridCrossElement[0];
        for (int i = 0; i < manager.crossElements.Length; i++) {
            if (manager.crossElements[i] && Vector3.Distance(manager.crossElements[i].transform.position, transform.position) <= maxDistance) {
                Array.Resize(ref found, found.Length + 1);
                found[found.Length - 1] = manager.crossElements[i];
            }
        }
        crossElements = found;
        crossElementsCollected = true;
    }
}
