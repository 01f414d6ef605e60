/*
 * Keeps kText2D labels on scene anchors seen through one corner camera, so the labels follow
 * points inside that picture-in-picture view. Start finds renderCamera's index among the handler's
 * entries and switches each label to physical-screen fixed positioning from the bottom left. In
 * play mode Update projects each anchor through renderCamera, scales the result by skin size, adds
 * the entry's pixel inset and subtracts an alignment offset. In edit mode it only rebuilds each
 * item's display name.
 */
using UnityEngine;

[System.Serializable]
public class CornerCameraHandlerProjectorData {
    [HideInInspector]
    public string name;
    public Transform anchor;
    public kText2D[] text2ds;
}

[System.Serializable]
[ExecuteInEditMode]
public class CornerCameraHandlerProjector : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    public CornerCameraHandlerProjectorData[] data;

    public Camera renderCamera;

    public CornerCameraHandler cornerCameraHandler;

    /// <summary>
    /// Pixel offsets recomputed for each label from its alignment and screen rect.
    /// </summary>
    private int vertAlign = 1;
    private int horzAlign = 1;

    private Vector3 worldToScreenPoint;
    /// <summary>
    /// Stays at −1 if no handler entry uses renderCamera.
    /// </summary>
    private int renderCameraIndex = -1;

    public virtual void Start() {
        int i = 0;
        int j = 0;


        for (i = 0; i < cornerCameraHandler.cameras.Length; i++) {
            if (cornerCameraHandler.cameras[i].renderCamera == renderCamera) {
                renderCameraIndex = i;
                break;
            }
        }

        for (i = 0; i < data.Length; i++) {
            for (j = 0; j < data[i].text2ds.Length; j++) {
                data[i].text2ds[j].fixedAlignTo = FixedAlignTo.PhysicalScreen;
                data[i].text2ds[j].OverrideFixedPositioning(HorizontalAlign.Left, VerticalAlign.Bottom);
            }
        }
    }

    public virtual void Update() {
        int i = 0;
        int j = 0;

        if (!Application.isPlaying) {
            for (i = 0; i < data.Length; i++) {
                data[i].name = "";
                if (data[i].anchor != null) {
                    data[i].name += data[i].anchor.name;
                }
                data[i].name += " - ";
                for (j = 0; j < data[i].text2ds.Length; j++) {
                    if (data[i].text2ds[j] != null) {
                        // Example: anchor "Tower" with labels "A" and "B" gives "Tower - A, B";
                        // the separator is skipped after the last label.
                        data[i].name += data[i].text2ds[j].name + (j < data[i].text2ds.Length - 1 ? ", " : "");
                    }
                }
            }
        } else {
            for (i = 0; i < data.Length; i++) {
                for (j = 0; j < data[i].text2ds.Length; j++) {
                    // Example: a 100×40 label aligned right and top gets horzAlign 100 and
                    // vertAlign 40; center and None use half of each.
                    switch (data[i].text2ds[j].fixedVertAlign) {
                        case VerticalAlign.Top: vertAlign = Mathf.FloorToInt(data[i].text2ds[j].GetScreenRect().height); break;
                        case VerticalAlign.Bottom: vertAlign = 0; break;
                        case VerticalAlign.Center: vertAlign = Mathf.FloorToInt(data[i].text2ds[j].GetScreenRect().height * 0.5f); break;
                        case VerticalAlign.None: vertAlign = Mathf.FloorToInt(data[i].text2ds[j].GetScreenRect().height * 0.5f); break;
                    }
                    switch (data[i].text2ds[j].fixedHorzAlign) {
                        case HorizontalAlign.Left: horzAlign = 0; break;
                        case HorizontalAlign.Right: horzAlign = Mathf.FloorToInt(data[i].text2ds[j].GetScreenRect().width); break;
                        case HorizontalAlign.Center: horzAlign = Mathf.FloorToInt(data[i].text2ds[j].GetScreenRect().width * 0.5f); break;
                        case HorizontalAlign.None: horzAlign = Mathf.FloorToInt(data[i].text2ds[j].GetScreenRect().width * 0.5f); break;
                    }

                    worldToScreenPoint = renderCamera.WorldToScreenPoint(data[i].anchor.transform.position);
                    // Example: projected x 50 at skinSize 2, inset x 1500 and horzAlign 100 gives
                    // 100 + 1500 − 100 = 1500.
                    data[i].text2ds[j].fixedOffset.x = worldToScreenPoint.x * kGlobals.skinSize + cornerCameraHandler.GetPixelInset(renderCameraIndex).x - horzAlign;
                    data[i].text2ds[j].fixedOffset.y = worldToScreenPoint.y * kGlobals.skinSize + cornerCameraHandler.GetPixelInset(renderCameraIndex).y - vertAlign;
                }
            }
        }
    }
}
