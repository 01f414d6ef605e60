using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using System;


[Serializable]
[ExecuteInEditMode]
public class PathCurvePoint : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;

    public BezierCurvePointStruct data = new BezierCurvePointStruct();

    BezierCurvePointStruct prevData = new BezierCurvePointStruct();
    BezierCurvePointStruct nextData = new BezierCurvePointStruct();

    public bool swapNext;
    public bool swapPrev;

    PathCurve pathCurve;
  
    public virtual void SetPathCurve(PathCurve _pathCurve) {
        pathCurve = _pathCurve;
    }

    public virtual void Start() {
        data.anchor = transform;
        data.anchorPosition = transform.position;
        data.name = gameObject.name;
    }

    public virtual void Update() {
    }

    public virtual void UpdateWeigths() {
        if (pathCurve) {
            prevData = pathCurve.GetPreviousData(this);
            nextData = pathCurve.GetNextData(this);

            Vector3 prevPos = Vector3.Lerp(data.anchorPosition, nextData.anchorPosition, 0.5f);
            Vector3 nextPos = Vector3.Lerp(data.anchorPosition, prevData.anchorPosition, 0.5f);

            float dist=Vector3.Distance(prevPos,nextPos);

            float nextDist = Vector3.Distance(data.anchorPosition, nextData.anchorPosition);
            float prevDist = Vector3.Distance(data.anchorPosition, prevData.anchorPosition);

            data.weights.x = Vector3.Distance(data.anchorPosition, data.controlPoint2) / ((nextDist*dist) / (nextDist + prevDist));
            data.weights.y = Vector3.Distance(data.anchorPosition, data.controlPoint1) / ((prevDist*dist) / (nextDist + prevDist));
        }
    }
}
