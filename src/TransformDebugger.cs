/*
 * Collects lines and arrows and draws them as scene gizmos, in edit mode and in play mode. AddLine
 * and AddArrow append entries, white by default, and Clear drops them all. OnDrawGizmos draws
 * lines through Gizmos and hands arrows to a kCameraManager that Update looks up lazily.
 */
using System.Linq;
using UnityEngine;

public enum TransformDebuggerDataType
{
    Line,
    Arrow
}

/// <summary>
/// One gizmo, a segment from positionFrom to positionTo in color, drawn either as a plain line or
/// as an arrow.
/// </summary>
[System.Serializable]
public class TransformDebuggerData
{
    public TransformDebuggerDataType type;
    public Vector3 positionFrom;
    public Vector3 positionTo;
    public Color color;

    //----------------------------------------------
    // Constructor
    //----------------------------------------------

    public TransformDebuggerData(Vector3 _positionFrom, Vector3 _positionTo, TransformDebuggerDataType _type, Color _color)
    {
        type = TransformDebuggerDataType.Line;
        positionFrom = _positionFrom;
        positionTo = _positionTo;
        type = _type;
        color = _color;
    }
}

[System.Serializable]
[ExecuteInEditMode]
public class TransformDebugger : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    // Data
    public TransformDebuggerData[] data = new TransformDebuggerData[0];

    // Private
    private kCameraManager cameraManager;

    //----------------------------------------------
    // Clear
    //----------------------------------------------

    public virtual void Clear()
    {
        // A new empty array replaces the old one, so holders of the previous array keep their
        // entries.
        data = new TransformDebuggerData[0];
    }

    //----------------------------------------------
    // OnDrawGizmos
    //----------------------------------------------

    public virtual void OnDrawGizmos()
    {
        int i = 0;

        i = 0;
        while(i < data.Length)
        {
            if(data[i].type == TransformDebuggerDataType.Line)
            {
                Gizmos.color = data[i].color;
                Gizmos.DrawLine(data[i].positionFrom, data[i].positionTo);
            }

            // Arrows are drawn only once a camera manager has been found and only when their
            // endpoints differ, so zero-length arrows are skipped.
            if(data[i].type == TransformDebuggerDataType.Arrow && cameraManager && data[i].positionFrom != data[i].positionTo) cameraManager.DrawDebugArrow(data[i].positionFrom, data[i].positionTo, data[i].color);

            i++;
        }
    }

    //----------------------------------------------
    // AddLine
    //----------------------------------------------

    public virtual void AddLine(Vector3 positionFrom, Vector3 positionTo)
    {
        AddLine(positionFrom, positionTo, Color.white);
    }

    //----------------------------------------------
    // AddLine
    //----------------------------------------------

    public virtual void AddLine(Vector3 positionFrom, Vector3 positionTo, Color color)
    {
        // Concat and ToArray build a new array one entry longer, so entries keep insertion order
        // and are drawn in that order.
        data = data.Concat(new TransformDebuggerData[] { new TransformDebuggerData(positionFrom, positionTo, TransformDebuggerDataType.Line, color) }).ToArray();
    }

    //----------------------------------------------
    // AddArrow
    //----------------------------------------------

    public virtual void AddArrow(Vector3 positionFrom, Vector3 positionTo)
    {
        AddArrow(positionFrom, positionTo, Color.white);
    }

    //----------------------------------------------
    // AddArrow
    //----------------------------------------------

    public virtual void AddArrow(Vector3 positionFrom, Vector3 positionTo, Color color)
    {
        data = data.Concat(new TransformDebuggerData[] { new TransformDebuggerData(positionFrom, positionTo, TransformDebuggerDataType.Arrow, color) }).ToArray();
    }

    //----------------------------------------------
    // Update
    //----------------------------------------------

    public virtual void Update()
    {
        UpdateReferences();
    }

    //----------------------------------------------
    // UpdateReferences
    //----------------------------------------------

    public virtual void UpdateReferences()
    {
        // The scene is searched only while no manager is held; Unity's null check also treats a
        // destroyed manager as missing, which triggers a new search.
        if(cameraManager == null)   cameraManager = FindObjectOfType<kCameraManager>();
    }
}
