using System;
using UnityEngine;

/// <summary>
/// One cross point of ColliderGridManager's grid, where the lights can be moved by a click. The
/// manager sets selected on the cross nearest to the mouse; the cross then grows from the
/// manager's crossScale to crossScaleSelected (both times gridScale) at crossTransitionSpeed, and
/// shrinks back when no longer selected.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class ColliderGridCrossElement : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
    public bool selected;

    protected ColliderGridManager manager;

    public virtual void Update () {
        if (!manager) {
            manager = FindObjectOfType<ColliderGridManager>();
        }
        if (manager && Application.isPlaying) {
            float desiredScale = (selected ? manager.crossScaleSelected : manager.crossScale) * manager.gridScale;
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * desiredScale, Time.deltaTime * manager.crossTransitionSpeed);
        }
    }
}
