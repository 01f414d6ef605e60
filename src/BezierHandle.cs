using System.Collections.Generic;
using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class BezierCurvePointStruct {
    [HideInInspector]
    public string name;
    public Transform anchor;
    public Vector3 anchorPosition;
    public Vector3 controlPoint1;
    public Vector3 controlPoint2;
    public Vector2 weights;
    public Vector3 rotation;
}

#if UNITY_EDITOR
[CustomEditor(typeof(BezierHandle))]
public class BezierInspectorEditor : NVDebugManagerInspectorEditor {
    public override void OnInspectorGUI () {
        EditorGUILayout.BeginHorizontal();

        BezierHandle handle = (BezierHandle)target;

        if (GUILayout.Button("add anchor")) {
            List<BezierCurvePointStruct> bz = new List<BezierCurvePointStruct>();
            for (int i = 0; i < handle.bezierPoints.Length; i++) 
            {
                bz.Add(handle.bezierPoints[i]);
            }

            GameObject ginst = new GameObject("bezierCurvePair");
            Transform t = null;
            if(handle.bezierCurvesTransform.Count > 0)
            {
                t = handle.bezierCurvesTransform[handle.bezierCurvesTransform.Count - 1];
            }
            if(t != null) {
                ginst.transform.localPosition = t.localPosition;
            }
            handle.bezierCurvesTransform.Add(ginst.transform);
            BezierCurvePointStruct bzcp = new BezierCurvePointStruct()
            {
                rotation = new Vector3(-90, 0, 0),
                controlPoint1 = new Vector3(0, 0, 0),
                controlPoint2 = new Vector3(0, 0, .1F),
                weights = new Vector2(.1F, .1F),
                anchorPosition = new Vector3(0, handle.bezierPoints.Length * 2, 0),
                anchor = ginst.transform,
                name = ginst.name,
            };

            bz.Add(bzcp);
            handle.bezierPoints = bz.ToArray();

            EditorUtility.SetDirty(target);
        }

        EditorGUILayout.EndHorizontal();

    }

    void OnSceneGUI () {
        if (!Application.isPlaying) {
            if (Event.current.ToString() != "Used Layout" && Event.current.ToString() != "Repaint" && Event.current.ToString() != "MouseMove" && Event.current.ToString() != "Layout") {
                Debug.Log("current event: " + Event.current.ToString());
            }
        }
    }

}
#endif
