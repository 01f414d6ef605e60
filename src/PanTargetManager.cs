/*
 * Scales this object, the pan target of one orbit camera, so that its height follows the camera's
 * zoom within a reach left over by the camera's visible height. Awake finds the kCameraOrbit whose
 * panTarget is this transform. In play mode it also builds a hidden helper cube sized to the pan
 * radius, whose bounds give the reference height. Each Update first rescales from the pan heights
 * stored on the previous call. It then recomputes the view heights from the camera's field of view
 * and distance, or its orthographic size, and derives new minimum and maximum pan heights from
 * maximumPanReach; the four Get helpers feed that view-height step.
 */
using System;
using UnityEngine;

[ExecuteInEditMode()]
[Serializable()]
public class PanTargetManager
    : MonoBehaviour
{
    [HideInInspector()]
    public string additionalProperties;

    /// <summary>
    /// Total height shared between the visible view and the pan target; both pan heights are this
    /// minus a view height, floored at zero.
    /// </summary>
    public float maximumPanReach;

    float panTargetheight = 0;
    float minimumPanHeight = 0;
    float maximumPanHeight = 0;
    float currentPanHeight = 0;

    float minimumViewHeight = 0;
    float maximumViewHeight = 0;

    float viewHeight = 0;

    kCameraOrbit cameraOrbit;

    float zoom = 0;

    float targetDistance = 0;

    Renderer tempCube = null;
    Transform tempCameraTransform = null;

    float tempCubeHeight = 0;

    float reachDistance = 0;

    Transform tempTarget = null;

    /// <summary>
    /// -1 marks a value not yet captured; Update fills these once, on its first play-mode call with
    /// a camera found.
    /// </summary>
    float originalZoom = -1;
    float originalViewHeight = -1;

    float neededPanHeight = 0;

    float neededTargetScale = 0;

    Vector3 originalScale = new Vector3();

    public virtual void Awake()
    {
        int i = 0;

        if (k.cameraManager == null)
        {
            k.cameraManager = GameObject.FindObjectOfType<kCameraManager>();
        }

        // After this loop cameraOrbit is either the orbit whose panTarget is this transform or
        // null, because a non-matching orbit is cleared before the next camera is tried.
        for (i = 0; i < k.cameraManager.cameras.Length; i++)
        {
            cameraOrbit = k.cameraManager.cameras[i].gameObject.GetComponent<kCameraOrbit>();
            if (cameraOrbit != null)
            {
                if (this.transform == cameraOrbit.panTarget)
                {
                    break;
                }
                else
                {
                    cameraOrbit = null;
                }
            }
        }

        if (Application.isPlaying)
        {
            // Prevent other originalScale stuff mess up the value
            originalScale = this.transform.localScale;

            if (tempCube == null)
            {
                tempCube = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<Renderer>();
                tempCube.name = "tempCube";
            }

            tempCube.transform.SetParent(this.transform);
            tempCube.transform.localPosition = Vector3.zero;
            tempCube.transform.localEulerAngles = Vector3.zero;
            if (cameraOrbit != null)
            {
                // The cube's edge equals the pan diameter, so its height starts as twice panRadius
                // in this object's local units.
                tempCube.transform.localScale = Vector3.one * cameraOrbit.panRadius * 2;
            }

            if (tempCameraTransform == null)
            {
                tempCameraTransform = new GameObject("tempCameraTransform").transform;
            }
            if (cameraOrbit != null)
            {
                // Parenting under the orbit with a zero local pose copies the camera's position
                // and rotation onto the helper.
                tempCameraTransform.SetParent(cameraOrbit.transform);
                tempCameraTransform.localPosition = Vector3.zero;
                tempCameraTransform.localEulerAngles = Vector3.zero;
            }

            // SetParent keeps the world pose here, so the helper keeps the camera pose under this
            // object's parent; the cube is carried along while the helper's rotation is zeroed,
            // then moved under the same parent so that later scaling of this object does not
            // resize it.
            tempCameraTransform.SetParent(this.transform.parent);
            tempCameraTransform.position = tempCube.transform.position;
            tempCube.transform.SetParent(tempCameraTransform);
            tempCameraTransform.localEulerAngles = Vector3.zero;
            tempCube.transform.SetParent(this.transform.parent);
            // Renderer bounds are in world space, so this height includes the cube's rotation and
            // its parents' scale.
            tempCubeHeight = tempCube.bounds.size.y;

            if (tempTarget == null && cameraOrbit != null)
            {
                tempTarget = new GameObject("tempTarget").transform;
                tempTarget.transform.position = cameraOrbit.target.position;
                kService.temporary.Attach(tempTarget, this.gameObject.name + "_tempTarget");
            }

            // The cube only serves as a measure, so it is neither drawn nor able to collide.
            tempCube.enabled = false;
            if (tempCube.gameObject.GetComponent<Collider>() != null)
            {
                tempCube.gameObject.GetComponent<Collider>().enabled = false;
            }
        }
    }

    public virtual float GetMaxFoV(kCameraOrbit _cameraOrbit)
    {
        // With position zoom the field of view stays fixed and only distance changes, so the min
        // and max FoV are both the camera's current value.
        if (_cameraOrbit.zoomMethod == ZoomMethod.Position)
        {
            return _cameraOrbit.GetComponent<Camera>().fieldOfView;
        }
        return _cameraOrbit.zoomFieldOfViewMaximum;
    }

    public virtual float GetMinFoV(kCameraOrbit _cameraOrbit)
    {
        if (_cameraOrbit.zoomMethod == ZoomMethod.Position)
        {
            return _cameraOrbit.GetComponent<Camera>().fieldOfView;
        }
        return _cameraOrbit.zoomFieldOfViewMinimum;
    }

    public virtual float GetMaxDistance(kCameraOrbit _cameraOrbit)
    {
        if (_cameraOrbit.zoomMethod == ZoomMethod.Position)
        {
            return _cameraOrbit.zoomPositionMaximum;
        }
        // Outside position zoom, distance does not follow zoom, so both distance helpers return
        // the current camera-to-target distance.
        return (Vector3.Distance(_cameraOrbit.transform.position, _cameraOrbit.target.position));
    }

    public virtual float GetMinDistance(kCameraOrbit _cameraOrbit)
    {
        if (_cameraOrbit.zoomMethod == ZoomMethod.Position)
        {
            return _cameraOrbit.zoomPositionMinimum;
        }
        return (Vector3.Distance(_cameraOrbit.transform.position, _cameraOrbit.target.position));
    }

    public virtual void Update()
    {
        if (Application.isPlaying)
        {
            if (cameraOrbit != null)
            {
                zoom = cameraOrbit.GetZoom();
                if (originalZoom == -1) { originalZoom = zoom; }

                if (tempCube != null)
                {
                    tempCubeHeight = tempCube.bounds.size.y;
                }
                panTargetheight = tempCubeHeight;

                if (originalViewHeight == -1) { originalViewHeight = viewHeight; }
                // Zoom 0 yields maximumPanHeight and zoom 1 yields minimumPanHeight; pan heights 5
                // and 15 with zoom 0.25 give 12.5. These pan heights come from the end of the
                // previous Update, so the first play-mode frame lerps between zeros.
                neededPanHeight = Mathf.Lerp(minimumPanHeight, maximumPanHeight, 1 - zoom);
                neededTargetScale = neededPanHeight / panTargetheight;
                // A zero reference height with a positive needed height gives positive infinity,
                // which this check skips, leaving the scale as it was.
                if (neededTargetScale != Mathf.Infinity)
                {
                    // Scaling from originalScale rather than the current scale keeps the factor
                    // from compounding across frames.
                    this.transform.localScale = originalScale * neededTargetScale;
                }
            }
        }
        else
        {
            // Outside play mode no helper cube exists, so the height is taken as the pan target's
            // world Y scale times the pan diameter.
            panTargetheight = cameraOrbit.panTarget.lossyScale.y * cameraOrbit.panRadius * 2;
        }

        if (cameraOrbit != null)
        {
            if (cameraOrbit.target != null)
            {
                if (cameraOrbit.zoomMethod != ZoomMethod.Orthographic)
                {
                    targetDistance = Vector3.Distance(cameraOrbit.transform.position, cameraOrbit.target.position);
                    // Frustum height at a distance is 2·tan(fov/2)·distance; for example, a 60°
                    // FoV at distance 10 gives 2·0.577·10 ≈ 11.55.
                    minimumViewHeight = 2 * Mathf.Tan(GetMinFoV(cameraOrbit) * 0.5f * Mathf.PI / 180) * GetMinDistance(cameraOrbit);
                    maximumViewHeight = 2 * Mathf.Tan(GetMaxFoV(cameraOrbit) * 0.5f * Mathf.PI / 180) * GetMaxDistance(cameraOrbit);
                    viewHeight = 2 * Mathf.Tan(cameraOrbit.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.PI / 180) * targetDistance;
                }
                else
                {
                    // Orthographic size is half the view height, hence the doubling.
                    minimumViewHeight = cameraOrbit.zoomOrthographicMinimum * 2;
                    maximumViewHeight = cameraOrbit.zoomOrthographicMaximum * 2;
                    viewHeight = cameraOrbit.GetComponent<Camera>().orthographicSize * 2;
                }
            }

            // A taller view leaves less reach for the target: maximumPanReach 20 with view heights
            // 5 and 15 gives pan heights 5 and 15, and a view taller than the reach clamps to 0.
            minimumPanHeight = Mathf.Max(0, maximumPanReach - maximumViewHeight);
            maximumPanHeight = Mathf.Max(0, maximumPanReach - minimumViewHeight);
        }
    }
}
