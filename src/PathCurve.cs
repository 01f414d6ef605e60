using System.Linq;
using UnityEngine;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif


[Serializable]
[ExecuteInEditMode]
public class PathCurve : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    public BezierCurveStruct data = new BezierCurveStruct();
    public PathCurveInterpolationData interpolation = new PathCurveInterpolationData();

    public bool update;
    public bool loop;
    public bool drawCurve;

    public int segmentCount = 24;

    public Color color = Color.white;

    public PathCurvePoint[] points = new PathCurvePoint[0];

    public bool addPoint;

    private PathCurveProjector pathCurveProjector;

    public virtual void Awake() {
        if (!pathCurveProjector) {
            pathCurveProjector = GetComponent<PathCurveProjector>();
            if (pathCurveProjector) {
                data.SetPathCurveProjector(pathCurveProjector);
            }
        }
    }

    public virtual void Update() {
        int i = 0;

        if (points.Length > 0) {
            for (i = 0; i < points.Length; i++) {
                if (points[i].swapNext) {
                    points[i].swapNext = false;
                    SwapPoint(i + 1, i);
                    break;
                }
                if (points[i].swapPrev) {
                    points[i].swapPrev = false;
                    SwapPoint(i, i - 1);
                    break;
                }
            }
        } else {
            InitPoints();
        }

        if (!Application.isPlaying || update) {
            UpdateCurveData();
        }

        if (addPoint) {
            AddPoint();
            addPoint = false;
        }
    }

    public virtual void AddPoint() {
        PathCurvePoint newPoint = new GameObject("point_" + points.Length, new System.Type[] { }).AddComponent<PathCurvePoint>() as PathCurvePoint;
        newPoint.transform.parent = transform;
        newPoint.transform.localPosition = Vector3.zero;

        points = points.Concat<PathCurvePoint>(new PathCurvePoint[] { newPoint }).ToArray();
    }

    public virtual void InitPoints() {
        for (var i = 0;i < gameObject.GetComponentsInChildren<Transform>().Length; i++) {
            var child = gameObject.GetComponentsInChildren<Transform>()[i];
            if (child != transform) {
                PathCurvePoint point = child.gameObject.GetComponent<PathCurvePoint>();
                if (!point) {
                    point = child.gameObject.AddComponent<PathCurvePoint>();
                }

                if (point) {
                    point.Update();
                    points = points.Concat<PathCurvePoint>(new PathCurvePoint[] { point }).ToArray();
                }
            }

        }
    }

    public virtual void UpdateCurveData() {
        int i = 0;
        
        while (data.curvePoints.Length < points.Length) {
            data.curvePoints = data.curvePoints.Concat<BezierCurvePointStruct>(new BezierCurvePointStruct[] { new BezierCurvePointStruct() }).ToArray();
        }

        data.curveSegmentPoints = new Vector3[0];

        for (i = 0; i < points.Length; i++) {
            points[i].SetPathCurve(this);
            data.curvePoints[i].anchor = points[i].data.anchor;
            data.curvePoints[i].anchorPosition = points[i].data.anchorPosition;
            data.curvePoints[i].weights = points[i].data.weights;
            data.curvePoints[i].rotation = points[i].data.rotation;
        }

        data.CalculateCurvePoints();

        data.GetSegmentPoints(segmentCount, loop);

        for (i = 0; i < points.Length; i++) {
            points[i].data.controlPoint1 = data.curvePoints[i].controlPoint1;
            points[i].data.controlPoint2 = data.curvePoints[i].controlPoint2;
        }

        interpolation.UpdateCurveData(this);
    }

    public virtual void SwapPoint(int index1, int index2) {
        if (index1 >= 0 && index2 >= 0 && index1 < points.Length && index2 < points.Length) {
            PathCurvePoint temp = points[index1];
            points[index1] = points[index2]; 
            points[index2] = temp;
        }
    }

    public virtual float GetLength() {
        int i = 0;
        float length = 0f;

        for (i = 0; i < data.curveSegmentPoints.Length - 1; i++) {
            length += Vector3.Distance(data.curveSegmentPoints[i], data.curveSegmentPoints[i + 1]);
        }

        return length;
    }

    public virtual int GetIndex(PathCurvePoint point) {
        int i = 0;
        for (i = 0; i < points.Length; i++) {
            if (points[i] == point) {
                return i;
            }
        }
        return -1;
    }

    public virtual int SecureIndex(int index) {
        if (index < 0) {
            return points.Length - 1;
        } else if (index >= points.Length) {
            return 0;
        }
        return index;
    }

    public virtual BezierCurvePointStruct GetPreviousData(PathCurvePoint point) {
        int i = GetIndex(point);
        if (i >= 0 && i < points.Length) {
            return points[SecureIndex(i - 1)].data;
        }
        return null;
    }

    public virtual float GetCurveLength() {
        int i = 0;
        float len = 0;
        if (data.curveSegmentPoints.Length > 1) {
            for (i = 1; i < data.curveSegmentPoints.Length; i++) {
                len += Vector3.Distance(data.curveSegmentPoints[i - 1], data.curveSegmentPoints[i]);
            }
        }
        return len;
    }

    public virtual Vector3 GetPosition(float _interpolation) {
        return interpolation.GetPosition(_interpolation);
    }

    public virtual BezierCurvePointStruct GetNextData( PathCurvePoint point) {
        int i = GetIndex(point);
        if (i >= 0 && i < points.Length) {
            return points[SecureIndex(i + 1)].data;
        }
        return null;
    }

    public virtual void OnDrawGizmos() {
        int i = 0;
        
        if (drawCurve) {
            for (i = 0; i < data.curveSegmentPoints.Length - 1; i++) {
                Gizmos.color = color;
                Gizmos.DrawLine(data.curveSegmentPoints[i], data.curveSegmentPoints[i + 1]);
                Gizmos.color = Color.red;
                Gizmos.DrawLine(data.curveSegmentPoints[i], data.curveSegmentPoints[i] + (data.curveSegmentNormals[i] * interpolation.rulerUnitSize));
            }
            

            interpolation.DrawLines(this);
        }
    }
}
