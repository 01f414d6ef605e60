/*
 * Records sampled positions of objectReference in a bounded ring buffer and draws them as a gizmo
 * path. Update takes a new sample only after the object has moved more than sampleDistance from
 * the last sample. Once maxSegmentCount samples exist, new samples overwrite the oldest ones.
 * OnDrawGizmos joins neighbouring samples but leaves out the join between the newest and oldest
 * samples.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class MotionDebug : MonoBehaviour
{
    [UnityEngine.Serialization.FormerlySerializedAs("object")]
    public GameObject objectReference;

    public Color pathColor = Color.green;
    public float sampleDistance = 0.1f;
    public bool reset = false;
    public int maxSegmentCount = 100;

    private Vector3[] positions = new Vector3[] { };
    private Vector3 lastPosition;
    /// <summary>
    /// Counts every sample taken, not only the stored ones. Its value modulo maxSegmentCount is the
    /// next slot to overwrite.
    /// </summary>
    private int segmentCount = 0;

    [HideInInspector()]
    public string additionalProperties;

    public virtual void Awake()
    {
      Reset();
    }

    public virtual void Reset()
    {
      // lastPosition is kept, so the next sample still needs a move of more than sampleDistance
      // from it.
      positions = new Vector3[] { };
      segmentCount = 0;
    }

    public virtual void Update()
    {
      if (reset)
      {
        Reset();
        reset = false;
      }
      if (((bool) (UnityEngine.Object) objectReference) && (double) Vector3.Distance(lastPosition, objectReference.transform.position) > (double) sampleDistance)
      {
        if (positions.Length < maxSegmentCount)
        {
          positions = ((System.Collections.Generic.IEnumerable<Vector3>) positions).Concat<Vector3>((System.Collections.Generic.IEnumerable<Vector3>) new Vector3[1]
          {
            objectReference.transform.position
          }).ToArray<Vector3>();
        }
        else
        {
          // With maxSegmentCount 100, sample number 100 overwrites slot 0 and sample 101
          // overwrites slot 1.
          positions[segmentCount % maxSegmentCount] = objectReference.transform.position;
        }
        lastPosition = objectReference.transform.position;
        ++segmentCount;
      }
    }

    public virtual void OnDrawGizmos()
    {
      if (!enabled)
      {
        return;
      }

      Gizmos.color = pathColor;
      Vector3 previousPosition = Vector3.zero;
      if (positions.Length == maxSegmentCount)
      {
        // When the buffer is full, drawing starts from the last slot so the line from slot max-1
        // to slot 0 can be drawn.
        previousPosition = positions[positions.Length - 1];
      }
      if (positions == null || positions.Length == 0)
      {
        return;
      }
      for (int i = 0; i < positions.Length; ++i)
      {
        // Index segmentCount % maxSegmentCount holds the oldest sample, so the line into it would
        // join newest to oldest. Before the buffer fills, that index is past the end and every
        // line is drawn. A previous point exactly at Vector3.zero counts as having no start point.
        if (previousPosition != Vector3.zero && segmentCount % maxSegmentCount != i)
        {
          Gizmos.DrawLine(previousPosition, positions[i]);
        }
        previousPosition = positions[i];
      }
    }
}
