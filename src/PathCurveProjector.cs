using System.Linq;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using System;

[Serializable]
public class PathCurveProjector : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;
    
    public Vector3 direction = new Vector3(0,-1,0);
    public float scale = 1;

    public GameObject colliderParent;

    private GameObject lastColliderParent;

    public Color debugColor = Color.red;

    public LayerMask colliderLayerMask = -1;

    private Collider[] colliders = new Collider[0];

    public virtual void Awake() {
        SetupColliders();
    }

    public virtual void Update() {
        if (lastColliderParent != colliderParent) {
            SetupColliders();
            lastColliderParent = colliderParent;
        }
    }

    public virtual void SetupColliders() {
        int i = 0;

        colliders = new Collider[0];

        if (colliderParent) {
            for (i = 0; i < colliderParent.GetComponentsInChildren<Collider>().Length; i++) {
                var collider = colliderParent.GetComponentsInChildren<Collider>()[i];
                colliders = colliders.Concat<Collider>(new Collider[] { collider }).ToArray();
            }
        }
    }

    public virtual void DrawRay(Vector3 projectFrom, Vector3 projectTo) {
        int i = 0;

        Vector3 lastPoint = new Vector3();
        Vector3 currentPoint = new Vector3();

        int rayIterations = 24;
        float nextIteration = 0.0f;

        for (i = 0; i < rayIterations; i++) {
            if (lastPoint != Vector3.zero && i % 2 != 0) {
                Debug.DrawLine(lastPoint, currentPoint, debugColor);
            }

            nextIteration = ((float)i + (float)1) / ((float)rayIterations + (float)0);

            lastPoint = currentPoint;
            currentPoint = Vector3.Lerp(projectFrom, projectTo, nextIteration);
        }
    }

    public virtual Vector3[] ProjectPath(Vector3[] curveSegmentPoints) {
        int i = 0;

        int c = 0;

        float distance = 0;

        RaycastHit[] hits = null;

        for (i = 0; i < curveSegmentPoints.Length; i++) {
            Vector3 projectFrom = curveSegmentPoints[i] - (direction.normalized * scale * 0.5f);
            Vector3 projectTo = curveSegmentPoints[i] + (direction.normalized * scale * 0.5f);

            DrawRay(projectFrom, projectTo);

            hits = Physics.RaycastAll(projectFrom, (projectTo - projectFrom), scale, colliderLayerMask.value);

            float closestDistance = float.PositiveInfinity;
            int closestIndex = -1;
            bool isCollider = false;

            for (var j = 0; j < hits.Length; j++) {
                if (hits[j].collider) {
                    isCollider = false;
                    if (colliders.Length > 0) {
                        //check if the hit collider is one of the specified ones
                        for (c = 0; c < colliders.Length; c++) {
                            if (colliders[c] == hits[j].collider) {
                                isCollider = true;
                                break;
                            }
                        }
                    } else {
                        isCollider = true;
                    }

                    if (isCollider) {
                        distance = Vector3.Distance(hits[j].point, projectFrom);
                        if (distance < closestDistance) {
                            closestIndex = j;
                            closestDistance = distance;
                        }
                    }
                }
            }

            if (closestIndex > -1) {
                curveSegmentPoints[i] = hits[closestIndex].point;
            }
        }

        return curveSegmentPoints;
    }
}
