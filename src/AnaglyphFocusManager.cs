/*
 * Keeps a stereo focal point and interaxial scale in step with the scene by reading precomputed
 * spherical depth images, in which a direction picks a pixel and its alpha times a maximum depth
 * gives a distance. Start creates a focal-point object for each listed camera that has a target
 * but no focal point, then places every entry once without interpolation. Each Update finds the
 * depth-mask entry for the manager's current camera, then runs UpdateAnaglyphFocus and
 * UpdateDepthImageView; UpdateAnaglyphFocus runs twice, once per scan direction, when the entry
 * uses inside-out scanning. The methods share state through fields: currentCameraData selects
 * which entry every helper reads, closestColliderDistance is rewritten by each depth sample, and
 * lastPointX and lastPointY decide when the depth window is rescanned.
 */
using UnityEngine;

[RequireComponent(typeof(CameraDepthMaskManager))]
[System.Serializable()]
public class AnaglyphFocusManager : MonoBehaviour
{
  public static string version = "1.0.3";
  public bool debugScan = true;
  public bool debugInsideOutScan = true;
  /// <summary>
  /// Bounds of the range that UpdateDepthImageView maps the spread of depth alphas onto; an alpha
  /// spread of 0 gives the minimum and a spread of 1 the maximum.
  /// </summary>
  public float interaxialScaleMinimum = 30f;
  public float interaxialScaleMaximum = 120f;
  public Vector2 depthImagePosition = new Vector2(-1f, -1f);
  /// <summary>
  /// Multiplies Time.deltaTime as the Lerp factor when the focal point eases toward its desired
  /// position; at 60 frames per second and 1.0 it closes about 1.7 percent of the gap per frame.
  /// </summary>
  private float focusingSpeed = 1.0f;
  /// <summary>
  /// GetCenterFocalPointPosition recomputes this from the swept angle before its loop runs, so the
  /// loop never uses the starting value.
  /// </summary>
  private int centerTargetSegmentCount = 24;
  /// <summary>
  /// Tolerance in world units for Vector3Approximately.
  /// </summary>
  private float vectorMinimumDistance = 0.001f;
  [HideInInspector()]
  public string additionalProperties;

  private Texture2D depthImageView;
  private kCameraManager cameraManager;
  private CameraDepthMaskManager cameraDepthMaskManager;
  private CameraDepthMaskData currentCameraData;
  private Vector3 lastCameraPosition;
  private Vector3 lastCameraTargetPosition;
  /// <summary>
  /// Written by every depth sample, including each segment of GetCenterFocalPointPosition, so it
  /// holds whichever sample ran last.
  /// </summary>
  private float closestColliderDistance;
  private float desiredminimumInteraxialScale;
  /// <summary>
  /// Angular tolerance in degrees for the scan comparisons in GetCenterFocalPointPosition; it keeps
  /// its default of zero, so those comparisons are exact.
  /// </summary>
  private float viewAngleOffset;
  /// <summary>
  /// Origin pixel of the depth window last scanned; starting at 0,0 means a window that first lands
  /// at 0,0 is not scanned until it moves.
  /// </summary>
  private int lastPointX = 0;
  private int lastPointY = 0;
  /// <summary>
  /// NaN marks that no depth window has been scanned yet, and the per-frame easing of the
  /// interaxial scale is skipped while it stays NaN.
  /// </summary>
  private float desiredInteraxialScale = float.NaN;
  private kCameraControl activeCamera;

  /// <summary>
  /// Last position computed for the focal point to move toward, set by each UpdateAnaglyphFocus
  /// pass that reaches a focal-point transform.
  /// </summary>
  public Vector3 desiredFocalPointPosition = new Vector3();

  public virtual void Awake()
  {
    cameraManager = MonoBehaviour.FindObjectOfType<kCameraManager>();
    // RequireComponent on the class puts this component on the same GameObject, so the lookup
    // finds it.
    cameraDepthMaskManager = gameObject.GetComponent<CameraDepthMaskManager>();
  }

  public virtual void Start()
  {
    // Runs after Awake has cached both managers, which CreateFocalPointTransforms reads.
    CreateFocalPointTransforms();
  }

  public virtual void Update()
  {
    activeCamera = cameraManager.GetCurrentCamera();

    // The lookup runs only when the camera changes or no entry is set. GetCurrentCameraData
    // ignores a camera without a target, so after switching to one the previous entry stays
    // current and the search repeats every frame.
    if (currentCameraData == null || activeCamera != currentCameraData.camera)
    {
      GetCurrentCameraData(activeCamera);
    }

    if (currentCameraData != null)
    {
      // With inside-out scanning both directions run: only the pass matching the entry's flag
      // moves the focal point, while the other still resets other cameras' focal points and draws
      // its own debug lines.
      if (currentCameraData.insideOutScan)
      {
        UpdateAnaglyphFocus(true);  //Update center to target scan
        UpdateAnaglyphFocus(false); //Update inside to out scan
      }
      else
      {
        UpdateAnaglyphFocus();      //Update inside to out scan (default)
      }
      UpdateDepthImageView();
    }
  }

  /// <summary>
  /// Called from Start. Objects are created before the placing loop so each entry's focal point
  /// exists when UpdateAnaglyphFocus positions it.
  /// </summary>
  public virtual void CreateFocalPointTransforms()
  {
    int i = 0;
    for (i = 0; i < cameraDepthMaskManager.cameraData.Length; i++)
    {
      if (cameraDepthMaskManager.cameraData[i].camera && cameraDepthMaskManager.cameraData[i].camera.target && !cameraDepthMaskManager.cameraData[i].camera.anaglyphSettings.focalPointTransform)
      {
        GameObject focalpointGO = new GameObject(cameraDepthMaskManager.cameraData[i].camera.name + "_focalpoint");
        focalpointGO.transform.parent = k.temporary.GetObject().transform;
        // Starting at the target makes the first placement a direct write, since the focal point
        // is eased only when it differs from the target.
        focalpointGO.transform.position = cameraDepthMaskManager.cameraData[i].camera.target.position;
        cameraDepthMaskManager.cameraData[i].camera.anaglyphSettings.focalPointTransform = focalpointGO.transform;
      }
    }

    for (i = 0; i < cameraDepthMaskManager.cameraData.Length; i++)
    {
      // Each entry is made current in turn so the helpers read its data; the scan direction passed
      // matches the entry's own flag, so the focal point is written directly with no Lerp.
      currentCameraData = cameraDepthMaskManager.cameraData[i];
      UpdateAnaglyphFocus(cameraDepthMaskManager.cameraData[i].insideOutScan, false);
      // UpdateDepthImageView first reselects the entry of the manager's current camera, so this
      // call works on that camera rather than entry i; the next iteration sets currentCameraData
      // again.
      UpdateDepthImageView(false);
      k.anaglyph.SetFocalPointDistance(cameraDepthMaskManager.cameraData[i].camera);
      cameraDepthMaskManager.cameraData[i].camera.UpdateCameraOriginals();
    }
  }

  /// <summary>
  /// Linear scan over the entries; if several match, the last one with a target wins, and no match
  /// leaves currentCameraData as it was.
  /// </summary>
  public virtual void GetCurrentCameraData(kCameraControl camera)
  {
    int i = 0;
    for (i = 0; i < cameraDepthMaskManager.cameraData.Length; i++)
    {
      if (cameraDepthMaskManager.cameraData[i].camera == camera)
      {
        // Only a camera that has a target is taken as the current one.
        if (cameraDepthMaskManager.cameraData[i].camera.target)
        {
          currentCameraData = cameraDepthMaskManager.cameraData[i];
          lastCameraPosition = currentCameraData.camera.transform.position;
          lastCameraTargetPosition = currentCameraData.camera.target.position;
        }
      }
    }
  }

  /// <summary>
  /// Returns Unity Euler angles of the direction between the points, each in the 0 to 360 range, so
  /// a slight upward pitch reads near 360 rather than negative; equal points give zero.
  /// </summary>
  public virtual Vector3 GetAngle(Vector3 from, Vector3 to)
  {
    Vector3 angle = Vector3.zero;

    if (from != to)
    {
      angle = Quaternion.LookRotation(to - from).eulerAngles;
    }
    return angle; //Returns angles: x: up/down, y: left/right
  }

  /// <summary>
  /// Maps yaw across the image width and pitch plus 90 degrees across the height, then flips the
  /// row. On a 1024 by 512 map, yaw 90 and pitch 45 give x = floor(90 * 1024 / 360) = 256 and y =
  /// floor(135 * 512 / 180) = 384, so pixel (256, 128) is read. Without a texture Color.clear comes
  /// back, whose zero alpha becomes a zero distance.
  /// </summary>
  public virtual Color GetDepthPixelAtAngle(Vector3 angle, bool insideOutScan)
  {
    Texture2D depthImage = insideOutScan ? currentCameraData.insideOutDepthImage : currentCameraData.depthImage;
    if (depthImage)
    {
      int x = Mathf.FloorToInt(angle.y * depthImage.width / 360f);
      int y = Mathf.FloorToInt((angle.x + 90) * depthImage.height / 180f);
      return depthImage.GetPixel(x, depthImage.height - y);
    }
    else
    {
      return Color.clear;
    }
  }

  public virtual float GetClosestColliderDistance(Vector3 targetPosition, Vector3 cameraPosition, float maxTargetDistance, bool insideOutScan)
  {
    Vector3 angle = GetAngle(targetPosition, cameraPosition);
    // The direction runs from the target toward the ray origin, and alpha scales the maximum
    // depth: alpha 0.25 with a maximum of 40 gives 10.
    return GetDepthPixelAtAngle(angle, insideOutScan).a * maxTargetDistance;
  }

  public virtual void UpdateAnaglyphFocus()
  {
    // Defaults to the forward scan with interpolation, the per-frame path.
    UpdateAnaglyphFocus(false);
  }

  public virtual void UpdateAnaglyphFocus(bool insideOutScan)
  {
    UpdateAnaglyphFocus(insideOutScan, true);
  }

  /// <summary>
  /// Samples depth from the original target toward a ray origin, turns it into a point, refines it
  /// with GetCenterFocalPointPosition and eases the camera's focal point there; a camera without a
  /// focal-point transform instead gets its minimum interaxial scale from the same distance.
  /// </summary>
  public virtual void UpdateAnaglyphFocus(bool insideOutScan, bool interpolateFocus)
  {
    int i = 0;
    Vector3 rayOriginPosition = new Vector3();
    float maxTargetDistance = 0f;
    Color debugColor = new Color();

    if (currentCameraData != null && currentCameraData.camera)
    {
      // The original target position from the camera's stored originals is the centre the depth
      // images are sampled around.
      Vector3 originalTargetPosition = currentCameraData.camera.GetOriginals().targetTransform.position;

      if (insideOutScan) //Behind
      {
        // The ray origin moves along the camera-to-target line to where that line leaves the
        // sphere of inside-out depth around the original target.
        rayOriginPosition = currentCameraData.camera.transform.position +
                            (currentCameraData.camera.target.position - currentCameraData.camera.transform.position).normalized * GetCameraDistanceFromDepthLimit(insideOutScan)
                            ;
        maxTargetDistance = currentCameraData.maximumInsideOutPixelDepth;
      }
      else
      {
        rayOriginPosition = currentCameraData.camera.transform.position; //Original
        maxTargetDistance = currentCameraData.maximumPixelDepth;
      }

      // Freeview swaps the roles: the camera becomes the centre and the target the ray origin.
      if (currentCameraData.cameraFreeview)
      {
        originalTargetPosition = currentCameraData.camera.transform.position;
        rayOriginPosition = currentCameraData.camera.target.position;
      }

      closestColliderDistance = GetClosestColliderDistance(originalTargetPosition, rayOriginPosition, maxTargetDistance, insideOutScan);
      Vector3 rayCastDirection = (rayOriginPosition - originalTargetPosition).normalized;

      // Point on the surface of the depth sphere in the ray's direction; the candidate focal point
      // steps inward from it by the sampled distance, so with a maximum of 40 and a distance of 10
      // it lies 30 units from the centre.
      Vector3 decalRayCastPosition = originalTargetPosition + rayCastDirection * maxTargetDistance;

      if (currentCameraData.camera.anaglyphSettings.focalPointTransform)
      {
        desiredFocalPointPosition = GetCenterFocalPointPosition(decalRayCastPosition - rayCastDirection * closestColliderDistance, insideOutScan);

        bool hitSomething = true;

        // Read after GetCenterFocalPointPosition, which rewrites closestColliderDistance for each
        // segment it samples, so when that scan runs this tests its last sample.
        if (float.IsNaN(closestColliderDistance))
        {
          hitSomething = false;
        }

        if (hitSomething)
        {
          // Every other camera's focal point goes back to its original target, so only the current
          // camera keeps a shifted focus.
          for (i = 0; i < cameraDepthMaskManager.cameraData.Length; i++)
          {
            if (cameraDepthMaskManager.cameraData[i] != currentCameraData && cameraDepthMaskManager.cameraData[i].camera.anaglyphSettings.focalPointTransform)
            {
              cameraDepthMaskManager.cameraData[i].camera.anaglyphSettings.focalPointTransform.position = cameraDepthMaskManager.cameraData[i].camera.GetOriginals().targetTransform.position;
            }
          }

          // Only the pass whose direction matches the entry's setting writes the focal point, so
          // the two passes in one frame do not both move it.
          if ((insideOutScan  && currentCameraData.insideOutScan) ||
              (!insideOutScan && !currentCameraData.insideOutScan))
          {
            // Both sides of the non-short-circuit & are evaluated; the Lerp runs only with
            // interpolation on and the focal point off the target, otherwise the position is set
            // at once.
            if (currentCameraData.camera.anaglyphSettings.focalPointTransform.position != currentCameraData.camera.target.position & interpolateFocus)
            {
              currentCameraData.camera.anaglyphSettings.focalPointTransform.position = Vector3.Lerp(currentCameraData.camera.anaglyphSettings.focalPointTransform.position,
                                                                                              desiredFocalPointPosition, Time.deltaTime * focusingSpeed);
            }
            else
            {
              currentCameraData.camera.anaglyphSettings.focalPointTransform.position = desiredFocalPointPosition;
            }
          }

          if (insideOutScan)
          {
            debugColor = new Color(1f, 1f, 0.5f);
          }
          else
          {
            debugColor = new Color(1f, 0.5f, 0.5f);
          }

          if ((insideOutScan && debugInsideOutScan) || (!insideOutScan && debugScan))
          {
            Debug.DrawLine(decalRayCastPosition, desiredFocalPointPosition, debugColor);
            k.cameraManager.DrawDebugCross(decalRayCastPosition, desiredFocalPointPosition, debugColor);
          }
        }
      }
      else
      {
        // Scales the global minimum by how close the sampled depth is: maximum 40, distance 10 and
        // global minimum 30 give 120. An existing positive value is eased toward it; zero or less
        // is replaced directly.
        desiredminimumInteraxialScale = maxTargetDistance / closestColliderDistance * k.anaglyph.minimumInteraxialScale;
        if (currentCameraData.camera.anaglyphSettings.minimumInteraxialScale > 0f)
        {
          currentCameraData.camera.anaglyphSettings.minimumInteraxialScale = Mathf.Lerp(currentCameraData.camera.anaglyphSettings.minimumInteraxialScale,
                                                                                                desiredminimumInteraxialScale, Time.deltaTime);
        }
        else
        {
          currentCameraData.camera.anaglyphSettings.minimumInteraxialScale = desiredminimumInteraxialScale;
        }
      }
    }
  }

  /**
      Calculate distance from the currently set insideout or scan depthmask map maximum pixel value
  */
  public virtual float GetCameraDistanceFromDepthLimit(bool insideOutScan)
  {
    float angleA = 0f;
    float angleB = 0f;
    float angleC = 0f;
    float s = 0;
    // Radius of the depth sphere for the chosen scan direction.
    float maxDistance = insideOutScan ? currentCameraData.maximumInsideOutPixelDepth : currentCameraData.maximumPixelDepth;
    float cameraTargetDistance = Vector3.Distance(currentCameraData.camera.transform.position, currentCameraData.camera.target.position);

    // Solves, with the law of sines, the triangle of original target A, current target C and the
    // point P where the ray from the camera through C reaches maxDistance from A, and returns
    // camera-to-C plus C-to-P. Camera (0,0,-10), C at the origin, A at (3,0,0) and maxDistance 5
    // give 90 degrees at C, sine 0.6, angles 36.87 and 53.13, s = 4 and a result of 14; P =
    // (0,0,4) is indeed 5 from A.
    Vector3 pointB = currentCameraData.camera.transform.position;
    Vector3 pointA = currentCameraData.camera.GetOriginals().targetTransform.position;
    Vector3 pointC = currentCameraData.camera.target.position;

    float angleBangle = GetAngle(pointB, pointA, pointC);

    angleA = 180f - angleBangle;  //Angles should always equal 180

    // If C is farther than maxDistance from A this sine exceeds 1 and Mathf.Asin yields NaN, which
    // carries into the result.
    float sinus = Vector3.Distance(pointA, pointC) / maxDistance * Mathf.Sin(AngleToRadian(angleA));

    angleC = RadianToAngle(Mathf.Asin(sinus));
    angleB = 180 - angleC - angleA;

    s = Mathf.Sin(AngleToRadian(angleB)) * maxDistance / Mathf.Sin(AngleToRadian(angleA));

    return cameraTargetDistance + s;

  }

  public virtual float GetAngle(Vector3 pointA, Vector3 pointB, Vector3 origo)
  {
    // Unsigned angle in degrees at origo between the two points, from 0 to 180.
    return Vector3.Angle(pointA - origo, pointB - origo);
  }

  public virtual float AngleToRadian(float angle)
  {
    return angle * Mathf.Deg2Rad;
  }

  public virtual float RadianToAngle(float rad)
  {
    return rad * Mathf.Rad2Deg;
  }

  public virtual bool Vector3Approximately(Vector3 vector1, Vector3 vector2)
  {
    return Vector3.Distance(vector1, vector2) <= vectorMinimumDistance;
  }

  /// <summary>
  /// Refines the focal point when the target has moved off its original position. It samples depth
  /// along directions from the original target toward points on the camera's line of sight between
  /// the camera and the depth limit, and looks for sampled surface points that reach across that
  /// line as seen from the camera. The crossing point nearest the camera, projected onto the line,
  /// is returned; without one, a non-crossing sample is returned. Outside those conditions, or in
  /// freeview, the input position comes back unchanged.
  /// </summary>
  public virtual Vector3 GetCenterFocalPointPosition(Vector3 focalPointPosition, bool insideOutScan)
  {
    int i = 0;

    Color selectedColor = new Color();
    float maxTargetDistance = 0f;
    bool intersectionPointFound = false;

    Vector3 intersectionPoint;
    Vector3 intersectionPointCamera = new Vector3();

    float intersectionRayLength = 0;
    float closestintersectionRayLength = Mathf.Infinity;

    Vector3 closestOutsideIntersectionPoint = Vector3.zero; //Intersection point outside the area of the target object
    Vector3 closestIntersectionPoint = Vector3.zero;

    Vector3 targetPosition = currentCameraData.camera.GetOriginals().targetTransform.position;

    // Requires a depth image, a target more than vectorMinimumDistance from its original position,
    // and no freeview.
    if (currentCameraData != null && currentCameraData.depthImage && currentCameraData.camera.target &&
        !Vector3Approximately(currentCameraData.camera.target.position, targetPosition) && !currentCameraData.cameraFreeview)
    {
      float closestOrthogonalDistance = Mathf.Infinity;
      intersectionPointCamera = currentCameraData.camera.transform.position;
      float orthogonalLength = 0;
      float maxTargetPixelCount =
          Mathf.Max(currentCameraData.depthImage.height, currentCameraData.depthImage.width); //Store number of pixels of the target on both x and y axis
      float targetPointAngle = Vector3.Angle(currentCameraData.camera.target.position - targetPosition, currentCameraData.camera.transform.position - targetPosition);

      // There is about one segment per depth pixel across the swept angle. For example, 30 degrees
      // on a 1024 pixel map gives floor(30 * 1024 / 360) = 85 segments. An angle below one pixel
      // still gives one segment.
      centerTargetSegmentCount = Mathf.Max(1, Mathf.FloorToInt(targetPointAngle * maxTargetPixelCount / 360));

      for (i = 0; i < centerTargetSegmentCount; i++)
      {
        // Fraction in [0, 1) along the line of sight, so the exit point itself is never sampled.
        float segmentNumber = ((float)i + 0f) / (float)centerTargetSegmentCount;

        //Center target distance only scanned equal to the square inside or embed scan set for the target object
        Vector3 outsideTargetPositionForCameraPosition = currentCameraData.camera.target.position;
        // The exit point depends only on the camera, target and scan direction, so each iteration
        // gets the same one.
        outsideTargetPositionForCameraPosition = currentCameraData.camera.transform.position +
                                                 (currentCameraData.camera.target.position - currentCameraData.camera.transform.position).normalized * GetCameraDistanceFromDepthLimit(insideOutScan)
                                                 ;

        if (insideOutScan)
        {
          maxTargetDistance = currentCameraData.maximumInsideOutPixelDepth;
        }
        else
        {
          maxTargetDistance = currentCameraData.maximumPixelDepth;
        }

        // A point on the line of sight is projected onto the sphere of radius maxTargetDistance
        // around the original target, giving one sample direction per segment.
        Vector3 nextPosition = Vector3.Lerp(currentCameraData.camera.transform.position, outsideTargetPositionForCameraPosition, segmentNumber);
        //Show point
        nextPosition = targetPosition + (nextPosition - targetPosition).normalized * maxTargetDistance;
        closestColliderDistance = GetClosestColliderDistance(targetPosition, nextPosition, maxTargetDistance, insideOutScan);
        // Since nextPosition is maxTargetDistance from the centre, factor is distance over
        // maximum: 10 over 40 moves the point a quarter of the way in, leaving it 30 units from
        // the centre, the same rule as in UpdateAnaglyphFocus.
        float factor = closestColliderDistance / Vector3.Distance(nextPosition, targetPosition);
        Vector3 closestPointSearch = Vector3.Lerp(nextPosition, targetPosition, factor);

        // Both angles are measured at the camera from the original target, one to the line of
        // sight and one to the sample, so comparing them tells on which side of the line the
        // sample falls.
        float currentCameraAngle = GetAngle(outsideTargetPositionForCameraPosition, targetPosition, currentCameraData.camera.transform.position);
        float currentPointAngle = GetAngle(closestPointSearch, targetPosition, currentCameraData.camera.transform.position);

        //The search angle should either be above or below the ray angle from camera to target, depending on scan direction
        if (insideOutScan)
        {
          // Inside-out accepts samples at or inside the line's angle, the forward scan those at or
          // beyond it.
          intersectionPointFound = currentPointAngle <= currentCameraAngle + viewAngleOffset;
        }
        else
        {
          intersectionPointFound = currentPointAngle >= currentCameraAngle - viewAngleOffset;
        }

        if (insideOutScan)
        {
          if (debugInsideOutScan)
          {
            Debug.DrawLine(targetPosition, nextPosition, new Color(0f, 1f, 0f, 0.2f));
            Debug.DrawLine(nextPosition, closestPointSearch, Color.yellow);
            if (intersectionPointFound)
            {
              Debug.DrawLine(nextPosition, closestPointSearch, Color.cyan);
            }
          }
        }
        else
        {
          if (debugScan)
          {
            Debug.DrawLine(targetPosition, nextPosition, new Color(0f, 1f, 0f, 0.2f));
            Debug.DrawLine(targetPosition, closestPointSearch, Color.red);
            if (intersectionPointFound)
            {
              Debug.DrawLine(targetPosition, closestPointSearch, Color.cyan);
            }
          }
        }

        selectedColor = Color.green;

        if (intersectionPointFound)
        {
          bool insideColliderArea = false; //Intersection point was found within the target (thus not used in calculation for most depth/parallax value)

          // With a zero offset this needs exactly equal angles; the sample then lies on the line
          // and is used as is.
          if (Mathf.Abs(currentPointAngle - currentCameraAngle) <= viewAngleOffset)
          { //Intersection point is on ray from camera to target
            intersectionPoint = closestPointSearch;
          }
          else
          { //Calculate original outside intersection point
            intersectionPointCamera = currentCameraData.camera.transform.position;
            intersectionPoint = GetIntersectionPoint(intersectionPointCamera, //Ray is cast from camera
                                                     targetPosition,
                                                     closestPointSearch,
                                                     outsideTargetPositionForCameraPosition,
                                                     insideOutScan);

            // A projection farther than the maximum depth from the centre is flagged and left out
            // of the nearest choice.
            if (Vector3.Distance(intersectionPoint, targetPosition) > maxTargetDistance)
            {
              insideColliderArea = true;
            }

            // A NaN from the triangle maths falls back to the sampled point.
            if (float.IsNaN(intersectionPoint.x) || float.IsNaN(intersectionPoint.y) || float.IsNaN(intersectionPoint.z))
            {
              intersectionPoint = closestPointSearch;
            }
          }

          // intersectionPointCamera holds the camera position, so lengths are measured from the
          // camera.
          intersectionRayLength = Vector3.Distance(intersectionPointCamera, intersectionPoint);

          // Keeps the accepted point nearest the camera; on equal lengths the earlier segment
          // stays.
          if (intersectionRayLength < closestintersectionRayLength && !insideColliderArea)
          {
            closestintersectionRayLength = intersectionRayLength;
            closestOutsideIntersectionPoint = intersectionPoint;
          }
        }
        else
        {
          // The angle is taken between the exit point and the original target, not the sample, so
          // it is the same for every segment and the smallest orthogonalLength belongs to the
          // non-crossing sample nearest the camera.
          float rayCastHitAngle = GetAngle(outsideTargetPositionForCameraPosition, targetPosition, intersectionPointCamera); //Between target object center focal ray and colliderPoint
          float closestPointDistance = Vector3.Distance(closestPointSearch, intersectionPointCamera);

          orthogonalLength = Mathf.Sin(AngleToRadian(rayCastHitAngle)) * closestPointDistance;

          if (orthogonalLength < closestOrthogonalDistance)
          {
            closestOrthogonalDistance = orthogonalLength;
            closestIntersectionPoint = closestPointSearch;
          }
        }

      }

      if ((insideOutScan && debugInsideOutScan) || (!insideOutScan && debugScan))
      {
        Debug.DrawLine(targetPosition, closestIntersectionPoint, selectedColor);
      }

      //If no intersection point was found, return the closest pixel on/in the target in a perpendicular angle with the camera
      if (closestintersectionRayLength == Mathf.Infinity)
      {
        // Vector3.zero comes back when every sample crossed and every crossing point was excluded.
        return closestIntersectionPoint;
      }
      else
      {
        return closestOutsideIntersectionPoint;
      }
    }
    else
    {
      return focalPointPosition;
    }
  }

  /// <summary>
  /// Projects a sample onto the camera's line of sight. angleA is the angle at the camera between
  /// sample and line, so orthogonal is the sample's distance from the line and sB = length *
  /// cos(angleA) the distance along it to the foot: length 10 and angleA 30 give 5 and about 8.66.
  /// angleCsample is the sample's angle in the camera, target, sample triangle; angleB, built from
  /// it per scan direction, sets orhtoB, and the point returned lies sB - orhtoB from the camera
  /// along the line.
  /// </summary>
  public virtual Vector3 GetIntersectionPoint(Vector3 cameraPosition, Vector3 targetPosition, Vector3 closestColliderPoint, Vector3 outsideTargetPosition, bool insideOutScan)
  {
    float angleB = 0f;
    Color debugColor = Color.red;

    float angleA = GetAngle(closestColliderPoint, outsideTargetPosition, cameraPosition);
    float angleBasample = GetAngle(closestColliderPoint, cameraPosition, targetPosition);
    float angleC = GetAngle(closestColliderPoint, targetPosition, cameraPosition);
    float angleCsample = 180f - angleC - angleBasample;

    float length = Vector3.Distance(cameraPosition, closestColliderPoint);
    float orthogonal = Mathf.Sin(AngleToRadian(angleA)) * length;

    float sB = orthogonal / Mathf.Tan(AngleToRadian(angleA));

    if (insideOutScan)
    {
      angleB = angleCsample - 90f - angleA;
    }
    else
    {
      angleB = 90f - angleA - angleCsample;
    }

    float orhtoB = orthogonal * Mathf.Tan(AngleToRadian(angleB));

    float originalLength = sB - orhtoB;
    Vector3 originalPoint = cameraPosition + (outsideTargetPosition - cameraPosition).normalized * originalLength;

    if ((insideOutScan && debugInsideOutScan) || (!insideOutScan && debugScan))
    {
      Debug.DrawLine(originalPoint, closestColliderPoint, debugColor);
    }

    return originalPoint;
  }

  public virtual void UpdateDepthImageView()
  {
    // Defaults to interpolation, the per-frame path.
    UpdateDepthImageView(true);
  }

  /// <summary>
  /// Reads the depth map inside a window matching the camera's field of view around the
  /// camera-target direction, and maps the spread between the smallest and largest alpha there onto
  /// the interaxial scale range in k.anaglyph.minimumInteraxialScale.
  /// </summary>
  public virtual void UpdateDepthImageView(bool interpolateInteraxialScale)
  {
    int x = 0;
    int y = 0;
    float currentAlpha = 0f;
    // Reselects the entry for the camera k.cameraManager reports, overriding any entry the caller
    // set when that camera has a target.
    GetCurrentCameraData(k.cameraManager.GetCurrentCamera());
    if (currentCameraData != null && currentCameraData.depthImage)
    {
      // Window size in pixels: the map's pixels per degree times the field of view. A 1024 by 512
      // map with a 60 degree view gives about 170.7 on both axes, so the loops cover 171 by 171
      // pixels.
      Vector2 imageAngle = new Vector2((currentCameraData.depthImage.height + 0f) / 180 * currentCameraData.camera.GetComponent<Camera>().fieldOfView,
                                       (currentCameraData.depthImage.width + 0f) / 360 * currentCameraData.camera.GetComponent<Camera>().fieldOfView);

      Vector3 pointA = currentCameraData.camera.transform.position;
      Vector3 pointB = currentCameraData.camera.target.position;
      Texture2D currentTexture = currentCameraData.depthImage;

      // Direction from the target to the camera.
      Vector3 rayAngle = GetAngle(pointB, pointA);

      // The inside-out map is read the opposite way, camera to target: negating pitch and adding
      // 180 to yaw reverses a direction.
      if (currentCameraData.insideOutScan)
      {
        rayAngle.x = rayAngle.x * -1f;
        rayAngle.y = rayAngle.y + 180f;
        currentTexture = currentCameraData.insideOutDepthImage;
      }

      // Window origin: yaw minus half the field of view across the width, and negated pitch minus
      // half the view minus 90 across the height.
      int depthPointX = Mathf.FloorToInt((rayAngle.y - currentCameraData.camera.GetComponent<Camera>().fieldOfView * 0.5f) * currentTexture.width / 360f);
      int depthPointY = Mathf.FloorToInt(((-1f * rayAngle.x) - currentCameraData.camera.GetComponent<Camera>().fieldOfView * 0.5f - 90) * currentTexture.height / 180f);

      // The window is rescanned only when its origin pixel moves.
      if (depthPointX != this.lastPointX || depthPointY != this.lastPointY)
      {
        this.lastPointX = depthPointX;
        this.lastPointY = depthPointY;
        float alphaDelta = Mathf.Infinity;
        float maxAlpha = 0;
        int sampleIndex = 0; // index into the samples array
        for (y = depthPointY; y < depthPointY + imageAngle.y; y++)
        {
          for (x = depthPointX; x < depthPointX + imageAngle.x; x++)
          {
            // Samples are indexed in scan order, rows outer and columns inner; a negative result
            // means no stored sample.
            currentAlpha = currentCameraData.GetAlpha(sampleIndex, currentCameraData.insideOutScan);

            // If missing radial sample, assume a full rectangular depthmap
            if (currentAlpha < 0)
            {
              currentAlpha = currentTexture.GetPixel(x, y).a;
            }

            if (alphaDelta > currentAlpha)
            {
              alphaDelta = currentAlpha;
            }

            if (maxAlpha < currentAlpha)
            {
              maxAlpha = currentAlpha;
            }
            sampleIndex++; // increment sample index
          }
        }

        // Alphas from 0.2 to 0.7 with the default range give 30 + 0.5 * 90 = 75.
        desiredInteraxialScale = interaxialScaleMinimum + (maxAlpha - alphaDelta) * (interaxialScaleMaximum - interaxialScaleMinimum);
        // The Start path writes the value at once.
        if (!interpolateInteraxialScale)
        {
          k.anaglyph.minimumInteraxialScale = desiredInteraxialScale;
        }
      }

      // Eases every frame, even when the window did not move, by a Time.deltaTime fraction of the
      // gap.
      if (interpolateInteraxialScale && !float.IsNaN(desiredInteraxialScale))
      {
        k.anaglyph.minimumInteraxialScale = Mathf.Lerp(k.anaglyph.minimumInteraxialScale, desiredInteraxialScale,
                                                            Time.deltaTime);
      }
    }
  }
}
