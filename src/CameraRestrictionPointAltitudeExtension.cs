/*
 * Drives its point's minimum and maximum distance from the camera's vertical progress,
 * interpolating between lower and upper values. While the lower and upper values are equal, both
 * are reseeded from the point's current limit. The range therefore takes effect only once they
 * differ, and only in play mode with both ends above 0. The manager also reads these fields for
 * its segment interpolation.
 */
using UnityEngine;
using System;

#region Class CameraRestrictionPointAltitudeExtension
[System.Serializable]
[ExecuteInEditMode]
public class CameraRestrictionPointAltitudeExtension : MonoBehaviour
{
    #region External Variables
    [HideInInspector] public string additionalProperties;
    public float lowerMinDistance;
    public float upperMinDistance;
    public float lowerMaxDistance;
    public float upperMaxDistance;
    #endregion
    #region Variables

    private float yProgress;
    private CameraRestrictionPoint cameraRestrictionPoint;
    #endregion
    #region Methods
    public virtual void Update()
    {
        if (cameraRestrictionPoint == null)
        {
            cameraRestrictionPoint = gameObject.GetComponent<CameraRestrictionPoint>();
        }
        if (cameraRestrictionPoint != null)
        {
            if (cameraRestrictionPoint.GetCamera() != null)
            {
                // Keeps the last progress when the point has no camera.
                yProgress = cameraRestrictionPoint.GetCamera().GetYProgress();
            }
            if (lowerMaxDistance == upperMaxDistance)
            {
                upperMaxDistance = cameraRestrictionPoint.maxDistance;
                lowerMaxDistance = cameraRestrictionPoint.maxDistance;
            }
            else
            {
                if (Application.isPlaying && lowerMaxDistance > 0 && upperMaxDistance > 0)
                {
                    // Mathf.Lerp clamps progress to [0, 1]. For example, lower 10, upper 30 and
                    // progress 0.25 give 15.
                    cameraRestrictionPoint.maxDistance = Mathf.Lerp(lowerMaxDistance, upperMaxDistance, yProgress);
                }
            }
            if (lowerMinDistance == upperMinDistance)
            {
                upperMinDistance = cameraRestrictionPoint.minDistance;
                lowerMinDistance = cameraRestrictionPoint.minDistance;
            }
            else
            {
                if (Application.isPlaying && upperMinDistance > 0 && lowerMinDistance > 0)
                {
                    cameraRestrictionPoint.minDistance = Mathf.Lerp(lowerMinDistance, upperMinDistance, yProgress);
                }
            }
        }
    }
    #endregion

}
#endregion
