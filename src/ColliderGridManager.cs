/*
 * Builds a 3D grid of collider elements, plus a smaller inner grid of cross elements, from
 * prototypes. It highlights what the mouse ray hits and, on click, moves the scene lights toward
 * the chosen cross over a timed transition. Update rounds the size, optionally draws debug
 * crosses, handles input, rebuilds the grid when the create flag is set, and switches lights by
 * light mode. In play mode it also shows only the renderers of the object group picked by
 * objectIndex. Create and DrawDebugLines walk the same cell positions, and Create first clears the
 * earlier elements through DestroyElements.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
[ExecuteInEditMode]
public class ColliderGridManager : MonoBehaviour {
    // #PRAGMA FIELDS BEGIN
    [HideInInspector]
    public string additionalProperties;
    public ColliderGridElement colliderPrototype;
    public GameObject colliderParent;
    public GameObject lightCross;
    public ColliderGridCrossElement crossElementPrototype;
    public GameObject crossElementParent;
    /// <summary>
    /// Works as a one-shot trigger: Update runs Create once and then clears the flag.
    /// </summary>
    public bool create;
    public bool updateCrossElements;
    public bool drawConnections;
    public bool drawCrosses;
    /// <summary>
    /// Number of cells along each axis; Update rounds it to whole numbers every frame, so a value
    /// of 2.6 becomes 3 cells.
    /// </summary>
    public Vector3 size;
    public float pointLightMaxDistance;
    public ColliderGridManagerLightMode lightMode;
    /// <summary>
    /// Taken modulo the number of object groups, so 4 with 3 groups shows group 1; a negative value
    /// matches no group, and every group is hidden.
    /// </summary>
    public int objectIndex;
    // #PRAGMA FIELDS END
    protected CommonClickHandler commonClickHandler;

    protected kCameraControl activeCamera;
    protected kCameraOrbit activeCameraOrbit;
    protected RaycastHit[] hits;
    /// <summary>
    /// Index of the nearest hit with a collider, or -1 when none, which skips all selection work.
    /// </summary>
    protected int minIndex;
    protected float minDistance;

    /// <summary>
    /// End time of the light transition; 0 means no transition is running.
    /// </summary>
    protected float lightMoveTimeEnd;
    protected Vector3 lightStartPosition;
    /// <summary>
    /// Vector3.zero doubles as the "no target" marker and is checked together with
    /// lightMoveTimeEnd.
    /// </summary>
    protected Vector3 lightDesiredPosition;
    protected Vector3 lightInterpolatedPosition;


    public ColliderGridElement[] colliders = new ColliderGridElement[0];
    public ColliderGridCrossElement[] crossElements = new ColliderGridCrossElement[0];

    /// <summary>
    /// World size of one grid cell; it multiplies every cell and cross position.
    /// </summary>
    public float gridScale = 1.0f;
    /// <summary>
    /// Length of each debug cross arm as a fraction of gridScale.
    /// </summary>
    public float crossScale = 0.5f;

    public float crossTransitionSpeed = 5.0f;
    public float crossScaleSelected = 0.75f;

    public Light[] directionalLights = new Light[0];
    public Light[] pointLights = new Light[0];

    public ColliderGridManagerObject[] objectData = new ColliderGridManagerObject[0];

    public float lightMoveTimeInterval = 1.0f;

    public virtual void Awake () {
        // Built here so that UpdateInput can poll and reset it every frame.
        commonClickHandler = new CommonClickHandler(10.0f, 0.025f);
    }

    public virtual void Update () {
        int i = 0;
        int j = 0;
        int l = 0;

        // round size
        size = new Vector3(Mathf.Round(size.x), Mathf.Round(size.y), Mathf.Round(size.z));

        // draw lines
        if (drawCrosses) {
            DrawDebugLines();
        }

        // input
        UpdateInput();

        // create
        if (create) {
            Create();
            create = false;
        }

        // periodic actions
        for (l = 0; l < directionalLights.Length; l++) {
            // Each light is switched off first and back on only in the matching mode, so the
            // lights follow lightMode every frame.
            directionalLights[l].enabled = false;
            if (lightMode == ColliderGridManagerLightMode.Directonal) {
                directionalLights[l].enabled = true;
            }
        }

        for(l = 0; l < pointLights.Length; l++) {
            pointLights[l].enabled = false;
            if(lightMode == ColliderGridManagerLightMode.Point) {
                pointLights[l].enabled = true;
            }
        }

        // object data
        if (Application.isPlaying) {
            for (i = 0; i < objectData.Length; i++) {
                for (j = 0; j < objectData[i].objects.Length; j++) {
                    // Only the group at objectIndex modulo the group count keeps its renderers
                    // enabled; all other groups are hidden.
                    if (i == (objectIndex % objectData.Length)) {
                        objectData[i].objects[j].GetComponent<Renderer>().enabled = true;
                        // light Rotation
                        for (l = 0; l < directionalLights.Length; l++) {
                            if (
                                directionalLights[l] &&
                                k.cameraManager &&
                                k.cameraManager.IsLayerOnLayerMask(objectData[i].objects[j].gameObject.layer, directionalLights[l].cullingMask)
                            ) {
                                // Directional lights whose culling mask contains the object's
                                // layer turn to face it; with several objects in a group, the last
                                // one processed sets the final rotation.
                                directionalLights[l].transform.rotation = Quaternion.LookRotation(objectData[i].objects[j].transform.position - directionalLights[l].transform.position);
                            }
                        }
                    } else {
                        objectData[i].objects[j].GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only in play mode while mouse and touch are free. It selects grid elements under the
    /// cursor, starts a light transition on click, and advances any running transition.
    /// </summary>
    public virtual void UpdateInput () {
        int i = 0;
        int j = 0;

        if (
            Application.isPlaying &&
            k.input.IsMouseFree() &&
            k.input.IsTouchFree()
        ) {
            // Must run before leftButton.click is read below; Reset at the end clears the click
            // for the next frame.
            commonClickHandler.Update();

            activeCamera = k.cameraManager.GetCurrentCamera();

            if (activeCamera) {
                activeCameraOrbit = activeCamera.gameObject.GetComponent<kCameraOrbit>();
            }

            // raycast
            hits = activeCamera ? Physics.RaycastAll(
                activeCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition)
                , Mathf.Infinity
                , activeCamera.GetComponent<Camera>().cullingMask
            ) : new RaycastHit[0];

            // Finds the nearest hit that has a collider. Its index is used only as a gate: -1
            // means nothing was hit.
            minDistance = Mathf.Infinity;
            minIndex = -1;
            for (i = 0; i < hits.Length; i++) {
                if (hits[i].collider) {
                    if(hits[i].distance < minDistance) {
                        minDistance = hits[i].distance;
                        minIndex = i;
                    }
                }
            }

            ColliderGridElement colliderElement = null;
            // Selection is cleared on every element each frame, so only elements hit in this frame
            // stay selected.
            for (i = 0; i < colliders.Length; i++) {
                colliders[i].selected = false;
            }
            for (i = 0; i < crossElements.Length; i++) {
                crossElements[i].selected = false;
            }
            ColliderGridCrossElement closestCrossElement = null;
            if (minIndex > -1) {
                float closestDistance = Mathf.Infinity;
                // Every grid element along the ray is selected, not just the nearest one. The
                // chosen cross is the one closest to its own hit point across all hit elements.
                for (i = 0; i < hits.Length; i++) {
                    if (hits[i].collider) {
                        colliderElement = hits[i].collider.gameObject.GetComponent<ColliderGridElement>();
                        if (colliderElement) {
                            for (j = 0; j < colliderElement.crossElements.Length; j++) {
                                float crossDistance = Vector3.Distance(colliderElement.crossElements[j].transform.position, hits[i].point);
                                if (crossDistance < closestDistance) {
                                    closestDistance = crossDistance;
                                    closestCrossElement = colliderElement.crossElements[j];
                                }
                            }
                            colliderElement.selected = true;
                        }
                    }
                }
                if (closestCrossElement) {
                    closestCrossElement.selected = true;
                }
            }

            if (commonClickHandler.leftButton.click) {
                if (closestCrossElement) {
                    // light transition
                    lightMoveTimeEnd = Time.time + lightMoveTimeInterval;
                    if (lightMode == ColliderGridManagerLightMode.Directonal && directionalLights.Length > 0) {
                        lightStartPosition = directionalLights[0].transform.position;
                    }else if(lightMode == ColliderGridManagerLightMode.Point && pointLights.Length > 0) {
                        lightStartPosition = pointLights[0].transform.position;
                    }
                    lightDesiredPosition = closestCrossElement.transform.position;
                    // The marker jumps at once, while the lights travel there over
                    // lightMoveTimeInterval.
                    lightCross.transform.position = closestCrossElement.transform.position;
                }
            }
            commonClickHandler.Reset();

            // The blend factor grows from 0 to 1 over the interval; with an interval of 1 and 0.25
            // s left it is 0.75.
            if(lightMoveTimeEnd > 0.0f && lightDesiredPosition != Vector3.zero) {
                if(lightMoveTimeEnd > Time.time) {
                    // interpolate
                    lightInterpolatedPosition = Vector3.Lerp(lightStartPosition, lightDesiredPosition, 1.0f - ((lightMoveTimeEnd - Time.time) / lightMoveTimeInterval));
                } else {
                    // apply transition
                    lightInterpolatedPosition = lightDesiredPosition;
                    // disable transition and stop
                    lightMoveTimeEnd = 0.0f;
                    // Clearing both values ends the transition, so the lights stay put until the
                    // next click.
                    lightDesiredPosition = Vector3.zero;
                }
                // assign
                for (i = 0; i < directionalLights.Length; i++) {
                    // Both light lists are moved whatever the light mode, so switching modes keeps
                    // the lights in place.
                    directionalLights[i].transform.position = lightInterpolatedPosition;
                }
                for (i = 0; i < pointLights.Length; i++) {
                    pointLights[i].transform.position = lightInterpolatedPosition;
                }
            }
        }
    }

    /// <summary>
    /// DestroyImmediate is used so that removal also works in edit mode, where this component runs
    /// too. Both arrays are then emptied.
    /// </summary>
    public virtual void DestroyElements () {
        int i = 0;

        for (i = 0; i < colliders.Length; i++) {
            DestroyImmediate(colliders[i].gameObject);
        }
        for (i = 0; i < crossElements.Length; i++) {
            DestroyImmediate(crossElements[i].gameObject);
        }
        colliders = new ColliderGridElement[0];
        crossElements = new ColliderGridCrossElement[0];
    }

    public virtual void SetObjectIndex (object[] _params) {
        // Only the first element of _params is read.
        objectIndex = Convert.ToInt32(_params[0]);
    }

    public virtual void SetLightDirectonal () {
        lightMode = ColliderGridManagerLightMode.Directonal;
    }

    public virtual void SetLightPoint () {
        lightMode = ColliderGridManagerLightMode.Point;
    }

    /// <summary>
    /// Rebuilds the grid from scratch. Positions start at minus half the size on each axis and step
    /// one unit per cell, with z innermost. The half-cell offset centres the cells on this
    /// transform: with a size of 2 and a gridScale of 1, the centres are at -0.5 and 0.5. Crosses
    /// skip the last layer on each axis and sit another half cell further on, at the corner shared
    /// by eight cells. A 3x3x3 grid therefore gives 27 colliders and 8 crosses.
    /// </summary>
    public virtual void Create () {
        int i = 0;
        int j = 0;
        int k = 0;
        DestroyElements();

        Vector3 pos = new Vector3(size.x * -0.5f, size.y * -0.5f, size.z * -0.5f);
        Vector3 loopPos = pos;
        int c = 0;
        int cc = 0;
        for (i = 0; i < size.x; i++) {
            for (j = 0; j < size.y; j++) {
                for (k = 0; k < size.z; k++) {
                    Vector3 spawnPosition = transform.position + (pos * gridScale) + (Vector3.one * gridScale * 0.5f);

                    // If any prototype or parent is missing, nothing is spawned, but the walk and
                    // its counters still run.
                    if (
                        colliderParent &&
                        colliderPrototype &&
                        crossElementParent &&
                        crossElementPrototype
                    ) {
                        // instantiate 1st layer
                        if (c >= colliders.Length) {
                            ColliderGridElement spawnedElement = Instantiate(colliderPrototype);
                            spawnedElement.gameObject.SetActive(true);
                            colliders = colliders.Concat(new ColliderGridElement[] { spawnedElement }).ToArray();
                            spawnedElement.gameObject.name = "collider_" + pos.x + pos.y + pos.z;
                            spawnedElement.gameObject.layer = colliderParent.layer;
                            spawnedElement.transform.parent = colliderParent.transform;
                            spawnedElement.transform.position = spawnPosition;
                        }
                        // instantiate last-1 layer
                        if(i < size.x - 1 && j < size.y - 1 && k < size.z - 1) {
                            if(cc >= crossElements.Length) {
                                ColliderGridCrossElement spawnedCrossElement = Instantiate(crossElementPrototype);
                                spawnedCrossElement.gameObject.SetActive(true);
                                crossElements = crossElements.Concat(new ColliderGridCrossElement[] { spawnedCrossElement }).ToArray();
                                spawnedCrossElement.gameObject.name = "cross_" + pos.x + pos.y + pos.z;
                                spawnedCrossElement.gameObject.layer = crossElementParent.layer;
                                spawnedCrossElement.transform.parent = crossElementParent.transform;
                                spawnedCrossElement.transform.position = spawnPosition + (Vector3.one * gridScale * 0.5f);
                            }
                            cc++;
                        }
                    }

                    // After each z row, y advances and z returns to its start; x does the same
                    // with y.
                    pos.z += 1;
                    c++;
                }
                pos.y += 1;
                pos.z = loopPos.z;
            }
            pos.x += 1;
            pos.y = loopPos.y;
        }
    }

    /// <summary>
    /// Walks the same cells as Create and draws a six-armed cross at each cell centre. With a
    /// gridScale of 1 and a crossScale of 0.5, the arms of neighbouring cells meet. Debug lines
    /// last one frame, so Update redraws them every frame while drawCrosses is set.
    /// </summary>
    public virtual void DrawDebugLines () {
        int i = 0;
        int j = 0;
        int k = 0;

        Vector3 pos = new Vector3(size.x * -0.5f, size.y * -0.5f, size.z * -0.5f);
        Vector3 loopPos = pos;
        int c = 0;
        for (i = 0; i < size.x; i++) {
            for (j = 0; j < size.y; j++) {
                for (k = 0; k < size.z; k++) {
                    Vector3 spawnPosition = transform.position + (pos * gridScale) + (Vector3.one * gridScale * 0.5f);

                    // draw lines
                    Debug.DrawLine(spawnPosition, spawnPosition + Vector3.up * gridScale * crossScale);
                    Debug.DrawLine(spawnPosition, spawnPosition - Vector3.up * gridScale * crossScale);

                    Debug.DrawLine(spawnPosition, spawnPosition + Vector3.right * gridScale * crossScale);
                    Debug.DrawLine(spawnPosition, spawnPosition - Vector3.right * gridScale * crossScale);

                    Debug.DrawLine(spawnPosition, spawnPosition + Vector3.forward * gridScale * crossScale);
                    Debug.DrawLine(spawnPosition, spawnPosition - Vector3.forward * gridScale * crossScale);

                    pos.z += 1;
                    c++;
                }
                pos.y += 1;
                pos.z = loopPos.z;
            }
            pos.x += 1;
            pos.y = loopPos.y;
        }
    }
}
