/*
 * Restricts an orbit camera's zoom distance and pitch limits according to restriction points
 * placed as children around its target. UpdatePoints collects those child points, sorts them by
 * yaw around the target, and hands each one the camera and this manager. Every frame, Update finds
 * the two neighbouring points whose yaws bracket the camera's heading and interpolates their
 * limits between them. In play mode it writes the result into the camera, smoothed by dampening or
 * applied directly. Awake resolves the camera, narrows its zoom range to the points and builds the
 * sorted list before the first Update. DrawHull renders whatever hull vertex arrays are held,
 * using GL immediate mode.
 */
using UnityEngine;
using System.Linq;
using System;


#region Class CameraRestrictionManager
[System.Serializable]
[ExecuteInEditMode]
public class CameraRestrictionManager : MonoBehaviour
{
    #region External Variables
    [HideInInspector] public string additionalProperties;
    /// <summary>
    /// Orbit camera being restricted. Awake fills it from this object or its parent when it is
    /// unassigned.
    /// </summary>
    public kCameraOrbit cam;
    /// <summary>
    /// Selects the hull drawn by DrawHull through |drawHull % MAXHULLCOUNT|. For example, 7 and -2
    /// both give 2. A result of 0 draws nothing, and Awake resets this to 0 in play mode.
    /// </summary>
    public int drawHull;
    public int detail = 36;
    public Color camColor = new Color(1, 1, 1, 0.2f);
    /// <summary>
    /// After UpdatePoints, holds the child points in ascending yaw around the target. Update
    /// indexes it in step with pointsAngles.
    /// </summary>
    public CameraRestrictionPoint[] points = new CameraRestrictionPoint[0];
    /// <summary>
    /// Above 0, limits move toward their targets by Time.deltaTime * dampening per frame. At 0 or
    /// below, they are set directly.
    /// </summary>
    public float dampening = 10;
    /// <summary>
    /// Per-axis weight on panOffsetVector for the hull offset. DrawHull clamps each axis to [-1,
    /// 1].
    /// </summary>
    public Vector3 panControl;
    /// <summary>
    /// One-shot flag: Update rebuilds the points once, then clears it.
    /// </summary>
    public bool update;
    public bool testMode;
    #endregion
    #region Variables

    static public string version = "1.0.2";
    public static Material lineMaterial;
    private Vector3Array[] lerpMinSegmentPoints = new Vector3Array[0];
    private Vector3Array[] lerpMaxSegmentPoints = new Vector3Array[0];
    private Vector3[] lowSegmentPointMins = new Vector3[0], lowSegmentPointMaxs = new Vector3[0], highSegmentPointMins = new Vector3[0], highSegmentPointMaxs = new Vector3[0];
    /// <summary>
    /// Fraction from 0 to 1 of the way from points[nextIndex] to points[j]. Update computes it and
    /// uses it to interpolate every limit.
    /// </summary>
    private float betweenScale;
    private int MAXHULLCOUNT = 5;
    /// <summary>
    /// Indices into the child components, in ascending yaw order.
    /// </summary>
    private int[] pointsOrder;
    /// <summary>
    /// Yaw in degrees [0, 360) of each points entry around the target, in the same ascending order.
    /// Update's bracket search depends on this order.
    /// </summary>
    private float[] pointsAngles;
    /// <summary>
    /// Camera euler angles captured in Awake in play mode. Its x converts between the points'
    /// absolute pitch limits and the camera's relative orbit limits.
    /// </summary>
    private Vector3 panOffsetVector, origEulerAngles;
    private bool inSelection;
    /// <summary>
    /// Object found by name in Start or Update. It is the third corner of the triangle used to
    /// rescale the distance limits.
    /// </summary>
    private GameObject originalTarget;
    /// <summary>
    /// Scratch fields overwritten on each GetSegmentMax/MinDistance call.
    /// </summary>
    private CameraRestrictionPointAltitudeExtension cameraRestrictionPointAltitudeExtension, nextCameraRestrictionPointAltitudeExtension;
    private Vector3 cameraPosition;
    private float usedMaxDistance, usedMinDistance, usedYMinLimit, usedYMaxLimit, angleAtOriginalTarget, angleAtTarget, angleUnit, allowedMaxDistance, allowedMinDistance;
    private Color debugColor;
    /// <summary>
    /// Scratch results of the segment distance interpolation, overwritten on every call.
    /// </summary>
    private float thisMaxDistanceHigh, thisMaxDistanceLow, thisMaxDistance, thisMinDistance, nextMaxDistance, nextMinDistance;
    #endregion


    #region Methods
    /// <summary>
    /// Lazily creates one shared material from the named shader. Hide flags keep it out of the
    /// hierarchy and out of saved scenes, and later calls reuse it.
    /// </summary>
    static public void CreateLineMaterial()
    {
        if (!lineMaterial)
        {
            lineMaterial = new Material(Shader.Find("Hidden/Lines/ColoredBlended"));
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    /// <summary>
    /// Emits triangles for one hull ring chosen by drawHull. Each quad between point k and its
    /// neighbour l is split into two triangles, all shifted by the pan offset.
    /// </summary>
    public virtual void DrawHull()
    {
        Vector3 p1 = new Vector3(), p2 = new Vector3(), p3 = new Vector3();
        int i = 0;
        int j = 0;
        int k = 0;
        int l = 0;

        // Keeps each panControl axis in [-1, 1], so the offset never exceeds panOffsetVector on
        // any axis.
        if (panControl.x < -1)
            panControl.x = -1;
        if (panControl.x > 1)
            panControl.x = 1;

        if (panControl.y < -1)
            panControl.y = -1;
        if (panControl.y > 1)
            panControl.y = 1;

        if (panControl.z < -1)
            panControl.z = -1;
        if (panControl.z > 1)
            panControl.z = 1;

        // Component-wise product, so each axis scales independently. For example, panControl (1,
        // -0.5, 0) with offset (4, 2, 6) gives (4, -1, 0).
        Vector3 panOff = new Vector3(panOffsetVector.x * panControl.x, panOffsetVector.y * panControl.y, panOffsetVector.z * panControl.z);


        // The material must exist before SetPass, and SetPass must come before GL.Begin for the
        // colour and shader to take effect.
        CreateLineMaterial();
        GL.Color(camColor);
        GL.PushMatrix();
        lineMaterial.SetPass(0);
        GL.Begin(GL.TRIANGLES);
        if (Mathf.Abs(drawHull % MAXHULLCOUNT) == 1)
        {
            // Loops over the shorter of the two arrays. The last index wraps l to 0, closing the
            // ring back to the first point.
            for (i = 0; i < lowSegmentPointMins.Length && i < highSegmentPointMins.Length; i++)
            {
                k = i;
                l = i + 1;
                if (l >= lowSegmentPointMins.Length || l >= highSegmentPointMins.Length)
                    l = 0;
                // Expects lerpMinSegmentPoints to have an entry for every ring index and the l
                // entry to be at least as long as the k entry. Each j step stitches one quad
                // between the two vertical strips.
                for (j = 0; j < lerpMinSegmentPoints[k].vectors.Length - 1; j++)
                {
                    p1 = lerpMinSegmentPoints[k].vectors[j] + panOff;
                    p2 = lerpMinSegmentPoints[l].vectors[j] + panOff;
                    p3 = lerpMinSegmentPoints[k].vectors[j + 1] + panOff;
                    GL.Vertex3(p1.x, p1.y, p1.z);
                    GL.Vertex3(p2.x, p2.y, p2.z);
                    GL.Vertex3(p3.x, p3.y, p3.z);

                    p1 = lerpMinSegmentPoints[l].vectors[j] + panOff;
                    p2 = lerpMinSegmentPoints[l].vectors[j + 1] + panOff;
                    p3 = lerpMinSegmentPoints[k].vectors[j + 1] + panOff;
                    GL.Vertex3(p1.x, p1.y, p1.z);
                    GL.Vertex3(p2.x, p2.y, p2.z);
                    GL.Vertex3(p3.x, p3.y, p3.z);
                }
            }
        }
        else if (Mathf.Abs(drawHull % MAXHULLCOUNT) == 2)
        {
            // Mode 2 joins each low minimum vertex to its low maximum, forming a flat band between
            // the inner and outer limits.
            for (i = 0; i < lowSegmentPointMins.Length && i < lowSegmentPointMaxs.Length; i++)
            {
                k = i;
                l = i + 1;
                if (l >= lowSegmentPointMins.Length || l >= lowSegmentPointMaxs.Length)
                    l = 0;
                p1 = lowSegmentPointMins[k] + panOff;
                p2 = lowSegmentPointMins[l] + panOff;
                p3 = lowSegmentPointMaxs[k] + panOff;
                GL.Vertex3(p1.x, p1.y, p1.z);
                GL.Vertex3(p2.x, p2.y, p2.z);
                GL.Vertex3(p3.x, p3.y, p3.z);

                p1 = lowSegmentPointMins[l] + panOff;
                p2 = lowSegmentPointMaxs[l] + panOff;
                p3 = lowSegmentPointMaxs[k] + panOff;
                GL.Vertex3(p1.x, p1.y, p1.z);
                GL.Vertex3(p2.x, p2.y, p2.z);
                GL.Vertex3(p3.x, p3.y, p3.z);
            }
        }
        else if (Mathf.Abs(drawHull % MAXHULLCOUNT) == 3)
        {
            // Mode 3 builds the same band from the high vertex arrays.
            for (i = 0; i < highSegmentPointMins.Length && i < highSegmentPointMaxs.Length; i++)
            {
                k = i;
                l = i + 1;
                if (l >= highSegmentPointMins.Length || l >= highSegmentPointMaxs.Length)
                    l = 0;
                p1 = highSegmentPointMins[k] + panOff;
                p2 = highSegmentPointMins[l] + panOff;
                p3 = highSegmentPointMaxs[k] + panOff;
                GL.Vertex3(p1.x, p1.y, p1.z);
                GL.Vertex3(p2.x, p2.y, p2.z);
                GL.Vertex3(p3.x, p3.y, p3.z);

                p1 = highSegmentPointMins[l] + panOff;
                p2 = highSegmentPointMaxs[l] + panOff;
                p3 = highSegmentPointMaxs[k] + panOff;
                GL.Vertex3(p1.x, p1.y, p1.z);
                GL.Vertex3(p2.x, p2.y, p2.z);
                GL.Vertex3(p3.x, p3.y, p3.z);
            }
        }
        else if (Mathf.Abs(drawHull % MAXHULLCOUNT) == 4)
        {
            // Mode 4 mirrors mode 1, but uses the maximum-distance strips.
            for (i = 0; i < lowSegmentPointMaxs.Length && i < highSegmentPointMaxs.Length; i++)
            {
                k = i;
                l = i + 1;
                if (l >= lowSegmentPointMaxs.Length || l >= highSegmentPointMaxs.Length)
                    l = 0;
                for (j = 0; j < lerpMaxSegmentPoints[k].vectors.Length - 1; j++)
                {
                    p1 = lerpMaxSegmentPoints[k].vectors[j] + panOff;
                    p2 = lerpMaxSegmentPoints[l].vectors[j] + panOff;
                    p3 = lerpMaxSegmentPoints[k].vectors[j + 1] + panOff;
                    GL.Vertex3(p1.x, p1.y, p1.z);
                    GL.Vertex3(p2.x, p2.y, p2.z);
                    GL.Vertex3(p3.x, p3.y, p3.z);

                    p1 = lerpMaxSegmentPoints[l].vectors[j] + panOff;
                    p2 = lerpMaxSegmentPoints[l].vectors[j + 1] + panOff;
                    p3 = lerpMaxSegmentPoints[k].vectors[j + 1] + panOff;
                    GL.Vertex3(p1.x, p1.y, p1.z);
                    GL.Vertex3(p2.x, p2.y, p2.z);
                    GL.Vertex3(p3.x, p3.y, p3.z);
                }
            }
        }
        // Closes the triangle batch and restores the matrix pushed above. Every branch, including
        // mode 0, reaches this pair.
        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// Draws one line in the current Gizmos colour through the shared line material.
    /// </summary>
    public virtual void DrawGizmoLine(Vector3 from, Vector3 to)
    {
        CreateLineMaterial();
        GL.Color(Gizmos.color);
        GL.PushMatrix();
        lineMaterial.SetPass(0);
        GL.Begin(GL.LINES);
        GL.Vertex3(from.x, from.y, from.z);
        GL.Vertex3(to.x, to.y, to.z);
        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// MaximizeDefaultRestrictions runs after the cam lookup below, so it also works on a camera
    /// that the lookup found.
    /// </summary>
    public virtual void Awake()
    {
        // Looks first for a Camera on this object, then on the parent. In either case it takes the
        // kCameraOrbit on that same object.
        if (!cam)
        {
            if (GetComponent<Camera>())
                cam = GetComponent<Camera>().gameObject.GetComponent<kCameraOrbit>();
            else if (transform.parent && transform.parent.gameObject.GetComponent<Camera>())
                cam = transform.parent.gameObject.GetComponent<kCameraOrbit>();
        }
        // Runs after the lookup, and UpdatePoints needs cam.target as well.
        MaximizeDefaultRestrictions();
        UpdatePoints();
        MAXHULLCOUNT = 5;
        panControl = Vector3.zero;
        // Only in play mode is the hull hidden and the starting pitch stored. In edit mode
        // origEulerAngles stays at its default.
        if (Application.isPlaying)
        {
            drawHull = 0;
            this.origEulerAngles = cam.transform.eulerAngles;
        }        
    }

    /// <summary>
    /// With Position zoom, sets the camera's zoom range to the largest point minimum and the
    /// smallest point maximum, then widens it to include the current distance. For example,
    /// minimums {2, 5}, maximums {20, 15} and a current distance of 18 give 5 to 18. With no
    /// points, the range is 0 to Infinity.
    /// </summary>
    public virtual void MaximizeDefaultRestrictions()
    {
        #region Maximize Zoom Distance
        int j = 0;
        float increaseMinDistance = 0;
        float decreaseMaxDistance = Mathf.Infinity;
        if (cam.zoomMethod == ZoomMethod.Position)
        {
            for (j = 0; j < points.Length; j++)
            {
                if (points[j].minDistance > increaseMinDistance)
                    increaseMinDistance = points[j].minDistance;
                if (points[j].maxDistance < decreaseMaxDistance)
                    decreaseMaxDistance = points[j].maxDistance;
            }

            // Widening to the current distance keeps the camera's present zoom inside the new
            // range.
            float currentDistance = Vector3.Distance(cam.transform.position, cam.target.position);
            if (decreaseMaxDistance < currentDistance)
                decreaseMaxDistance = currentDistance;
            if (increaseMinDistance > currentDistance)
                increaseMinDistance = currentDistance;

            cam.zoomPositionMinimum = increaseMinDistance;
            cam.zoomPositionMaximum = decreaseMaxDistance;
        }
        #endregion
    }

    /// <summary>
    /// In play mode, looks up the reference target by a path built from the camera's name. Update
    /// retries with a shorter path while it is missing.
    /// </summary>
    public virtual void Start()
    {
        if (Application.isPlaying)
        {
            originalTarget = GameObject.Find("Main Service/Temporary/" + cam.name + "/Temporary Target");
        }
    }

    /// <summary>
    /// Two-step interpolation. Vertically, when both points have an altitude extension, each
    /// point's lower/upper maximum is interpolated by lerpYSegmentIteration; otherwise its plain
    /// maxDistance is used. Horizontally, the two values are then blended by j / segmentCount.
    /// </summary>
    public virtual float GetSegmentMaxDistance(float lerpYSegmentIteration, int i, int nextIndex, int j, int segmentCount)
    {
        cameraRestrictionPointAltitudeExtension = points[i].GetCameraRestrictionPointAltitudeExtension();
        nextCameraRestrictionPointAltitudeExtension = points[nextIndex].GetCameraRestrictionPointAltitudeExtension();
        if (cameraRestrictionPointAltitudeExtension != null && nextCameraRestrictionPointAltitudeExtension != null)
        {
            thisMaxDistance = Mathf.Lerp(cameraRestrictionPointAltitudeExtension.lowerMaxDistance, cameraRestrictionPointAltitudeExtension.upperMaxDistance, lerpYSegmentIteration);
            nextMaxDistance = Mathf.Lerp(nextCameraRestrictionPointAltitudeExtension.lowerMaxDistance, nextCameraRestrictionPointAltitudeExtension.upperMaxDistance, lerpYSegmentIteration);
        }
        else
        {
            thisMaxDistance = points[i].maxDistance;
            nextMaxDistance = points[nextIndex].maxDistance;
        }
        // Example: this lower 10 and upper 20, next lower 30 and upper 50, y = 0.5 gives 15 and
        // 40. With j = 1 and segmentCount = 4, the result is 15 + 0.25 * 25 = 21.25.
        return Mathf.Lerp(thisMaxDistance, nextMaxDistance, (j + 0.0f) / segmentCount);
    }

    /// <summary>
    /// Same two-step interpolation as GetSegmentMaxDistance, applied to the minimum distances.
    /// </summary>
    public virtual float GetSegmentMinDistance(float lerpYSegmentIteration, int i, int nextIndex, int j, int segmentCount)
    {
        cameraRestrictionPointAltitudeExtension = points[i].GetCameraRestrictionPointAltitudeExtension();
        nextCameraRestrictionPointAltitudeExtension = points[nextIndex].GetCameraRestrictionPointAltitudeExtension();
        if (cameraRestrictionPointAltitudeExtension != null && nextCameraRestrictionPointAltitudeExtension != null)
        {
            thisMinDistance = Mathf.Lerp(cameraRestrictionPointAltitudeExtension.lowerMinDistance, cameraRestrictionPointAltitudeExtension.upperMinDistance, lerpYSegmentIteration);
            nextMinDistance = Mathf.Lerp(nextCameraRestrictionPointAltitudeExtension.lowerMinDistance, nextCameraRestrictionPointAltitudeExtension.upperMinDistance, lerpYSegmentIteration);
        }
        else
        {
            thisMinDistance = points[i].minDistance;
            nextMinDistance = points[nextIndex].minDistance;
        }

        return Mathf.Lerp(thisMinDistance, nextMinDistance, (j + 0.0f) / segmentCount);
    }

    /// <summary>
    /// Rebuilds points from the child CameraRestrictionPoint components, ordered by yaw around the
    /// camera target. It also renames each point and gives it the camera and this manager.
    /// </summary>
    public virtual void UpdatePoints()
    {
        int i = 0;
        Component[] goPoints = gameObject.GetComponentsInChildren<CameraRestrictionPoint>();
        pointsOrder = new int[0];
        if (goPoints == null)
        {
            print("no points :(");
            return;
        }
        pointsAngles = new float[goPoints.Length];
        for (i = 0; i < goPoints.Length; i++)
        {
            // Yaw of the direction from the target to the point, in [0, 360).
            pointsAngles[i] = Quaternion.LookRotation(goPoints[i].transform.position - cam.target.position).eulerAngles.y;
        }
        int someInt = 0;

        // Selection sort: each pass picks the smallest remaining yaw, then marks it as used with
        // Infinity. Ties go to the lower child index.
        for (int j = 0; j < goPoints.Length; j++)
        {
            float currentSmallest = Mathf.Infinity;
            for (i = 0; i < goPoints.Length; i++)
            {
                if (pointsAngles[i] < currentSmallest)
                {
                    currentSmallest = pointsAngles[i];
                    someInt = i;
                }
            }
            pointsOrder = pointsOrder.Concat(new int[] { someInt }).ToArray();
            pointsAngles[someInt] = Mathf.Infinity;
        }

        // Child objects are renamed to this object's name plus "_p" and their sorted index.
        CameraRestrictionPoint[] cpoints = new CameraRestrictionPoint[goPoints.Length];
        for (i = 0; i < goPoints.Length; i++)
        {
            cpoints[i] = goPoints[pointsOrder[i]] as CameraRestrictionPoint;
            cpoints[i].SetCamera(cam);
            cpoints[i].gameObject.name = name + "_p" + i;
        }
        points = cpoints;
        // Angles are recomputed in sorted order because the sort overwrote them with Infinity.
        for (i = 0; i < points.Length; i++)
        {
            pointsAngles[i] = Quaternion.LookRotation(points[i].transform.position - cam.target.position).eulerAngles.y;
            points[i].SetManager(this);
        }
    }


    /// <summary>
    /// Per frame, in edit and play mode: handles the refresh flag, locates the bracketing points,
    /// and either applies the limits (play) or colours a test line (selection).
    /// </summary>
    public virtual void Update()
    {
        debugColor = new Color();
        // Retries the lookup each frame until the object exists.
        if (!originalTarget)
            originalTarget = GameObject.Find(cam.name + "/Temporary Target");
        if (update)
        {
            UpdatePoints();
            update = false;
        }
        // Keeps detail within 2 to 64.
        if (detail < 2)
            detail = 2;
        if (detail > 64)
            detail = 64;

        if (cam && cam.target && points.Length > 0)
        {
            int nextIndex = 0;
            int i = 0;
            int j = 0;
            float angleFromZero = 0;
            for (i = 0; i < points.Length; i++)
            {
                // The camera faces the target, so its yaw minus 180 is the direction from the
                // target to the camera, matching pointsAngles. For example, a yaw of 200 gives 20.
                angleFromZero = cam.transform.eulerAngles.y - 180;
                if (angleFromZero < 0)
                    angleFromZero += 360;

                // j is the next point, wrapping to 0 after the last. If nothing matches, the loop
                // ends with j = 0, nextIndex = 0, and betweenScale keeping its previous value.
                j = i + 1;
                if (j >= points.Length)
                    j = 0;

                if (j > 0)
                { // Somewhere between start and end
                    // Strict comparisons, so a heading exactly on a point's yaw matches no
                    // interior interval.
                    if (pointsAngles[i] < angleFromZero && pointsAngles[j] > angleFromZero)
                    {
                        betweenScale = (angleFromZero - pointsAngles[i]) / (pointsAngles[j] - pointsAngles[i]);
                        nextIndex = i;
                        break;
                    }
                }
                else
                { // Between last and first indices
                    // Wrap interval from the last point to the first, across 0 degrees. For
                    // example, angles [30, 150, 270] with heading 20: (20 - 270 + 360) / (30 + 360
                    // - 270) = 110 / 120 ≈ 0.917.
                    if (pointsAngles[i] < angleFromZero || pointsAngles[j] > angleFromZero)
                    {
                        float tempAngleFromZero = angleFromZero - pointsAngles[i];
                        if (tempAngleFromZero < 0)
                            tempAngleFromZero += 360;
                        betweenScale = tempAngleFromZero / (pointsAngles[j] + 360 - pointsAngles[i]);
                        nextIndex = i;
                        break;
                    }
                }
            }
            // Limits are applied only in play mode and once the reference target exists.
            if (Application.isPlaying && originalTarget)
            {
                cameraPosition = cam.GetDesiredPosition();

                // Each limit is a linear blend between the two bracketing points.
                usedMaxDistance = Mathf.Lerp(points[nextIndex].maxDistance, points[j].maxDistance, betweenScale);
                usedMinDistance = Mathf.Lerp(points[nextIndex].minDistance, points[j].minDistance, betweenScale);
                usedYMinLimit = Mathf.Lerp(points[nextIndex].yMinLimit, points[j].yMinLimit, betweenScale);
                usedYMaxLimit = Mathf.Lerp(points[nextIndex].yMaxLimit, points[j].yMaxLimit, betweenScale);


                // Angles in degrees at the reference target and at the current target, within the
                // triangle they form with the desired camera position.
                angleAtOriginalTarget = GetAngleInPoint(originalTarget.transform.position, cam.target.position, cameraPosition);
                angleAtTarget = GetAngleInPoint(cam.target.position, cameraPosition, originalTarget.transform.position);

                // sin to change scale
                angleUnit = (float)(2.0 * Math.PI / 360.0);
                // The law of sines gives the ratio of the side opposite the reference-target angle
                // (camera to target) to the side opposite the target angle (camera to reference
                // target). The limit is rescaled by that ratio.
                allowedMaxDistance = usedMaxDistance / Mathf.Sin(angleAtTarget * angleUnit) * Mathf.Sin(angleAtOriginalTarget * angleUnit);
                allowedMinDistance = usedMinDistance / Mathf.Sin(angleAtTarget * angleUnit) * Mathf.Sin(angleAtOriginalTarget * angleUnit);

                // When the scaling yields NaN, the unscaled interpolated limits are kept.
                if (!float.IsNaN(allowedMaxDistance) && !float.IsNaN(allowedMinDistance))
                {
                    usedMaxDistance = allowedMaxDistance;
                    usedMinDistance = allowedMinDistance;

                    // Minimum is at least 0.01, and the maximum stays at least 0.01 above it.
                    usedMinDistance = Mathf.Max(usedMinDistance, 0.01f);

                    // set to manager min distance if max distance is less
                    usedMaxDistance = Mathf.Max(usedMaxDistance, (usedMinDistance + 0.01f));
                }

                // Mathf.Lerp clamps its factor to 1, so a long frame snaps straight to the target.
                // For example, dampening 10 at 60 fps closes about 1/6 of the gap each frame.
                if (dampening > 0)
                {
                    cam.zoomPositionMaximum = Mathf.Lerp(cam.zoomPositionMaximum, usedMaxDistance, Time.deltaTime * dampening);
                    cam.zoomPositionMinimum = Mathf.Lerp(cam.zoomPositionMinimum, usedMinDistance, Time.deltaTime * dampening);

                    // Converts the camera's relative limit to absolute pitch, blends toward the
                    // point limit, then converts back.
                    cam.orbitMinimumY = Mathf.Lerp(cam.orbitMinimumY + origEulerAngles.x, usedYMinLimit, Time.deltaTime * dampening) - origEulerAngles.x;
                    cam.orbitMaximumY = Mathf.Lerp(cam.orbitMaximumY + origEulerAngles.x, usedYMaxLimit, Time.deltaTime * dampening) - origEulerAngles.x;
                }
                else
                {
                    cam.zoomPositionMaximum = usedMaxDistance;
                    cam.zoomPositionMinimum = usedMinDistance;

                    cam.orbitMinimumY = usedYMinLimit - origEulerAngles.x;
                    cam.orbitMaximumY = usedYMaxLimit - origEulerAngles.x;
                }

                // Called only while the camera reports flying or is disabled.
                if (cam.IsFlying() || !cam.enabled)
                    cam.UpdateDesiredVariables();

                #region Debug.DrawLine
                // Green line along the camera direction, from the minimum to the maximum zoom
                // distance.
                Debug.DrawLine(cam.target.transform.position + (cameraPosition - cam.target.transform.position).normalized * cam.zoomPositionMinimum, cam.target.transform.position + (cameraPosition - cam.target.transform.position).normalized * cam.zoomPositionMaximum, Color.green);
                #endregion
            }
            else if (inSelection)
            {
                #region Draw Test Collider Line
                float distanceFromTarget = Vector3.Distance(cameraPosition, cam.target.position);

                // Green when pitch and distance lie strictly inside the interpolated limits, red
                // otherwise.
                if (cam.transform.eulerAngles.x > Mathf.Lerp(points[nextIndex].yMinLimit, points[j].yMinLimit, betweenScale) &&
                cam.transform.eulerAngles.x < Mathf.Lerp(points[nextIndex].yMaxLimit, points[j].yMaxLimit, betweenScale) &&
                distanceFromTarget > Mathf.Lerp(points[nextIndex].minDistance, points[j].minDistance, betweenScale) &&
                distanceFromTarget < Mathf.Lerp(points[nextIndex].maxDistance, points[j].maxDistance, betweenScale))
                {
                    debugColor = Color.green;
                }
                else
                {
                    debugColor = Color.red;
                }
                Debug.DrawLine(cam.transform.position, cam.target.position, debugColor);
                #endregion

            }
        }
        else if (!Application.isPlaying && points.Length == 0)
        {
            UpdatePoints();
        }
    }

    public virtual bool InSelection()
    {
        return inSelection;
    }

    /// <summary>
    /// Unsigned angle in degrees, 0 to 180, at origo between the directions to the two points.
    /// </summary>
    public virtual float GetAngleInPoint(Vector3 origo, Vector3 point1, Vector3 point2)
    {
        return Vector3.Angle((point1 - origo), (point2 - origo));
    }
    #endregion

}
#endregion
