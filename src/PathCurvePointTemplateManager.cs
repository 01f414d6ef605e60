using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using System;
using System.Linq;

[Serializable]
[ExecuteInEditMode]
public class PathCurvePointTemplateManager : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;

    public PathCurve pathCurve;

    public Menu3DRow[] associatedRows = new Menu3DRow[0];

    public int index;

    public bool setPoints;
    public bool updateTemplate;
    public bool createTemplate;

    public GameObject[] templateParents = new GameObject[0];

    public virtual void Start() {
    }
    

    public virtual void Update() {
        if(setPoints){
            SetPoints();
            UpdateAssociatedRows();
            setPoints = false;
        }

        if(updateTemplate){
            UpdateTemplate();
            updateTemplate = false;
        }

        if(createTemplate){
            CreateTemplate();
            createTemplate = false;
        }
    }

    public virtual void UpdateAssociatedRows() {
        int i = 0;
        for (i = 0; i < associatedRows.Length; i++) {
            associatedRows[i].UpdateImageObjects();
        }
    }

    public virtual void SetPoints() {
        int j;
        
        if (index < templateParents.Length && index > -1) {
            for (j = 0; j < templateParents[index].GetComponentsInChildren<Transform>().Length; j++) {
                var child = templateParents[index].GetComponentsInChildren<Transform>()[j];
                if (child != templateParents[index].transform) {
                    UseTemplatePointTransform(child);
                }
            }
        }
    }

    public virtual void UseTemplatePointTransform(Transform templatePoint) {
        int i = 0;
        if (pathCurve) {
            for (i = 0; i < pathCurve.points.Length; i++) {
                if(pathCurve.points[i].name == templatePoint.name){
                    pathCurve.points[i].transform.position = templatePoint.position;
                    pathCurve.points[i].transform.rotation = templatePoint.rotation;
                    pathCurve.points[i].transform.localScale = templatePoint.localScale;
                    break;
                }
            }
        }
    }

    public virtual void CreateTemplate() {
        int i = 0;
        if (pathCurve) {
            GameObject newTemplateParent = new GameObject("_new_template");
            newTemplateParent.transform.parent = pathCurve.transform;
            newTemplateParent.transform.localPosition = Vector3.zero;
            newTemplateParent.transform.localRotation = Quaternion.identity;
            newTemplateParent.transform.localScale = Vector3.one;

            for (i = 0; i < pathCurve.points.Length; i++) {
                AddNewTemplatePoint(pathCurve.points[i].transform, newTemplateParent);
            }

            templateParents = templateParents.Concat<GameObject>(new GameObject[] { newTemplateParent }).ToArray();
        }
    }

    public virtual void UpdateTemplate() {
        int i = 0, j = 0;
        Transform[] templatePoints = new Transform[0];

        if (index < templateParents.Length && index > -1) {
            for (j = 0; j < templateParents[index].GetComponentsInChildren<Transform>().Length; j++) {
                var child = templateParents[index].GetComponentsInChildren<Transform>()[j];
                if (child != templateParents[index].transform) {
                    templatePoints = templatePoints.Concat<Transform>(new Transform[] { child }).ToArray();
                }
            }
        }

        if (pathCurve) {
            for (i = 0; i < pathCurve.points.Length; i++) {
                for (j = 0; j < templatePoints.Length; j++) {
                    if (pathCurve.points[i].name == templatePoints[j].name) {
                        ApplyTransform(templatePoints[j], pathCurve.points[i].transform);
                        break;
                    }
                }
            }
        }
    }

    public virtual void AddNewTemplatePoint(Transform pathCurvePoint, GameObject newTemplateParent) {
        GameObject newTemplatePoint = new GameObject(pathCurvePoint.name);
        newTemplatePoint.transform.parent = newTemplateParent.transform;
        ApplyTransform(newTemplatePoint.transform, pathCurvePoint);
    }

    public virtual void ApplyTransform(Transform target, Transform source) {
        target.position = source.position;
        target.rotation = source.rotation;
        target.localScale = source.localScale;
    }
}
