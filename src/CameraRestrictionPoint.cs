/*
 * Holds the pitch and distance limits for one restriction point around the camera target. In edit
 * mode, Update snaps the point onto a level circle around the target, at the camera's current
 * distance. It fills any zero limits from the camera's current settings and keeps each minimum
 * below its maximum. The manager supplies the camera and manager references through SetCamera and
 * SetManager.
 */
using UnityEngine;
using System;

#region Class CameraRestrictionPoint
[System.Serializable]
[ExecuteInEditMode]
public class CameraRestrictionPoint : MonoBehaviour
{
    #region External Variables
    [HideInInspector] public string additionalProperties;
    public float yMinLimit;
    public float yMaxLimit;
    public float minDistance;
    public float maxDistance;
    #endregion
    #region Variables

    private Vector3 lastPosition;
    private float lastMinDistance, lastMaxDistance, lastYMinLimit, lastYMaxLimit;
    private kCameraOrbit cam;
    private CameraRestrictionManager manager;
    private CameraRestrictionPointAltitudeExtension cameraRestrictionPointAltitudeExtension;
    #endregion
    #region Methods

    /// <summary>
    /// Caches the altitude extension on this object. While none is attached, it returns null and
    /// searches again on each call.
    /// </summary>
    public virtual CameraRestrictionPointAltitudeExtension GetCameraRestrictionPointAltitudeExtension()
    {
        if (cameraRestrictionPointAltitudeExtension == null)
        {
            cameraRestrictionPointAltitudeExtension = gameObject.GetComponent<CameraRestrictionPointAltitudeExtension>();
        }
        return cameraRestrictionPointAltitudeExtension;
    }

    public virtual void SetCamera(kCameraOrbit _cam)
    {
        cam = _cam;
    }
    public virtual kCameraOrbit GetCamera()
    {
        return cam;
    }

    public virtual void Update()
    {
        // Runs only in edit mode with a camera and target, and only when the point is not on the
        // target.
        if (!Application.isPlaying && cam && cam.target && transform.position != cam.target.transform.position)
        {
            // Runs only after the point moves. It faces the point away from the target in yaw
            // only, then sets its radius to the camera-to-target distance.
            if (lastPosition != transform.position)
            {
                transform.rotation = Quaternion.LookRotation(transform.position - cam.target.transform.position);
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                transform.position = cam.target.transform.position + (transform.rotation * Vector3.forward) * Vector3.Distance(cam.transform.position, cam.target.transform.position);
                lastPosition = transform.position;
            }
            // Zero counts as unset, so while this runs a limit of exactly 0 is replaced by the
            // camera's value.
            if (minDistance == 0)
                minDistance = cam.zoomPositionMinimum;
            if (maxDistance == 0)
                maxDistance = cam.zoomPositionMaximum;

            // The camera's orbit limits are relative to its pitch, so the current pitch is added
            // to store an absolute limit.
            if (yMinLimit == 0)
                yMinLimit = cam.orbitMinimumY + cam.transform.eulerAngles.x;

            if (yMaxLimit == 0)
                yMaxLimit = cam.orbitMaximumY + cam.transform.eulerAngles.x;

            if (minDistance < 0)
                minDistance = 0;

            // On a change, the edited minimum is pushed just below the maximum. For example, min
            // 12 with max 10 becomes 9.99999.
            if (lastMinDistance != minDistance)
            {
                if (minDistance >= maxDistance)
                    minDistance = maxDistance - 0.00001f;
                lastMinDistance = minDistance;
            }

            if (lastMaxDistance != maxDistance)
            {
                if (maxDistance <= minDistance)
                    maxDistance = minDistance + 0.00001f;
                lastMaxDistance = maxDistance;
            }

            if (lastYMinLimit != yMinLimit)
            {
                if (yMinLimit >= yMaxLimit)
                    yMinLimit = yMaxLimit - 0.00001f;
                lastYMinLimit = yMinLimit;
            }

            if (lastYMaxLimit != yMaxLimit)
            {
                if (yMaxLimit <= yMinLimit)
                    yMaxLimit = yMinLimit + 0.00001f;
                lastYMaxLimit = maxDistance;
            }
        }
    }

    public virtual void SetManager(CameraRestrictionManager _manager)
    {
        manager = _manager;
    }

    public virtual void OnDrawGizmos()
    {
        // The icon is shown only while the manager reports the selection state.
        if (manager && manager.InSelection())
        {
            Gizmos.DrawIcon(this.transform.position, "Gizmo Line Base Object");
        }
    }
    #endregion

}
#endregion
