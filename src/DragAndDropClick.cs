/*
 * Turns a child of a movable parent into a draggable item that has to be put back at one of
 * several target positions. Awake finds the LogicDragAndDrop, caches the mesh and x-ray renderers
 * along with each material's starting color, records the parent's current pose as both target and
 * start, and gives every child renderer a collider. Start builds the bounds. Update only acts
 * while a LogicDragAndDrop is set. In that case it fades colors for highlight or selection, moves
 * the parent toward the point given to Move, and turns it from its start rotation toward its
 * target rotation by how far it has travelled on screen.
 */
#region

using System.Linq;
using UnityEngine;

#endregion

[System.Serializable]
public class DragAndDropClick : MonoBehaviour
{
    /// <summary>
    /// Mirrors the enabled state that SetOcclusion gives to allColliders. Reset sets it to false
    /// but leaves the colliders as they are.
    /// </summary>
    public bool occlusion = true;

    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Runs parallel to meshRenderers: entry i holds the starting colors and materials of renderer
    /// i, slot by slot. GetReferences fills it.
    /// </summary>
    DragAndDropClickOriginalColorData[] meshOriginalColors = new DragAndDropClickOriginalColorData[0];
    public GameObject meshObject;

    Renderer[] meshRenderers = new Renderer[0];

    /// <summary>
    /// When xRayMaterial is unset, Hide and Show toggle these renderers. GetReferences moves this
    /// object under the grandparent, so it stays put while the parent is dragged.
    /// </summary>
    public GameObject xRayObject;

    Renderer[] xRayRenderers = new Renderer[0];

    /// <summary>
    /// If this is set, Hide swaps the mesh material for it instead of switching renderers off.
    /// </summary>
    public Material xRayMaterial;

    /// <summary>
    /// These are the parent's target world positions. Index 0 is the one used by the
    /// single-argument overloads. InPlace, the rotation progress and the hit plane all read from
    /// this array.
    /// </summary>
    Vector3[] originalPositions = new Vector3[0];
    Quaternion originalRotation = Quaternion.identity;
    /// <summary>
    /// Start rotation for the blend in Update. At progress 0 the parent uses this rotation, and at
    /// 1 it uses originalRotation.
    /// </summary>
    Quaternion randomRotation = Quaternion.identity;
    /// <summary>
    /// Update polls this flag. When it changes, Update starts a color fade and tells the inventory
    /// manager.
    /// </summary>
    public bool selected;
    /// <summary>
    /// One-shot request: the next Update calls Highlight and clears it.
    /// </summary>
    public bool highlight;

    /// <summary>
    /// Union of the child collider bounds. Its center is stored relative to the parent's world
    /// position.
    /// </summary>
    Bounds meshBounds;
    LogicDragAndDrop logic;

    float[] moveProgress = new float[0];

    /// <summary>
    /// Identity means "not computed yet", so GetHitPlaneRotation builds it lazily.
    /// </summary>
    Quaternion hitPlaneRotation = Quaternion.identity;
    bool rotateHitplane = true;

    Vector3 meshObjectScale = Vector3.zero;
    Vector3 meshObjectPosition = Vector3.zero;
    Vector3 meshObjectPositionOffset = Vector3.zero;
    /// <summary>
    /// Update sets the mesh's local position to meshObjectPosition + meshObjectPositionOffset *
    /// this scale every frame. For example, an offset of (0,1,0) with scale 0.5 lifts the mesh by
    /// 0.5.
    /// </summary>
    float meshObjectPositionOffsetScale = 1;

    bool allowMove = true;

    float inventoryScale = 1f;

    public virtual void Awake()
    {
        // Update needs logic for colors and movement, so Awake looks for one in the scene unless
        // SetLogicDragAndDrop already supplied it.
        if (!logic) logic = FindObjectOfType<LogicDragAndDrop>();
        if (GetComponent<Renderer>()) GetComponent<Renderer>().enabled = false;
        // GetReferences has to run before the mesh's base position is captured and before
        // colliders are added, because it caches the renderers and the parent's starting pose.
        GetReferences();
        if (meshObject != null)
        {
            // This base local position is what the offset in Update gets added to.
            meshObjectPosition = meshObject.transform.localPosition;
            meshObjectScale = meshObject.transform.localScale;
        }

        GetAllColliders();
    }

    public virtual void GetAllColliders()
    {
        // Gives every renderer child a collider first, so the collider search below also finds
        // those new colliders.
        AddColliderComponentToChildren();
        allColliders = new Collider[0];
        // Searches the whole hierarchy, so colliders on children that have no renderer are picked
        // up too.
        var colliders = colliderChildren = gameObject.GetComponentsInChildren<Collider>();
        foreach (var c in colliderChildren)
        {
            thisMeshColliderChild = c.gameObject.GetComponent<MeshCollider>();
            if (thisMeshColliderChild != null)
                if (!thisMeshColliderChild.convex)
                {
                    // Unity only allows trigger settings on convex mesh colliders. The collider is
                    // made convex briefly so isTrigger can be cleared, then set back to
                    // non-convex.
                    thisMeshColliderChild.convex = true;
                    thisMeshColliderChild.isTrigger = false;
                    thisMeshColliderChild.convex = false;
                }
                else
                {
                    thisMeshColliderChild.isTrigger = false;
                }


            // allColliders ends up with one entry for each collider found, in hierarchy order.
            allColliders = allColliders.Concat(new[] {c as Collider}).ToArray();
        }
    }

    public virtual void AddColliderComponentToChildren()
    {
        var renderers = rencererChildren = gameObject.GetComponentsInChildren<Renderer>();
        foreach (var c in rencererChildren)
        {
            thisColliderChild = c.gameObject.GetComponent<Collider>();
            // A MeshCollider is added only where the child has no collider of any kind.
            if (thisColliderChild == null) thisColliderChild = c.gameObject.AddComponent<MeshCollider>();
            (c as Renderer).enabled = false;
        }
    }

    /// <summary>
    /// Lets a caller inject the logic object. If this happens before Awake, Awake skips the scene
    /// search.
    /// </summary>
    public virtual void SetLogicDragAndDrop(LogicDragAndDrop _logic)
    {
        logic = _logic;
    }

    /// <summary>
    /// Bounds are built in Start rather than Awake, after the colliders have been added and
    /// SetDragAndDropHierarchy may have set the size factor.
    /// </summary>
    public virtual void Start()
    {
        meshBounds = CreateMeshBounds();
    }

    /// <summary>
    /// Puts the item back to its resting look: colliders keep their state, colors go back to the
    /// cached originals, and the parent returns to target 0 and the original rotation.
    /// </summary>
    public virtual void Reset()
    {
        occlusion = false;
        selected = false;
        selectionState = DragAndDropClickSelectionState.None;
        highlightState = DragAndDropClickHighlightState.None;
        ResetColors();
        HideXRayObject();
        ResetPosition();
        ResetRotation();
    }

    /// <summary>
    /// Writes the cached colors back slot by slot. This assumes each renderer still has as many
    /// materials as when GetReferences ran.
    /// </summary>
    public virtual void ResetColors()
    {
        int i = 0, j = 0;
        for (i = 0; i < meshRenderers.Length && i < meshOriginalColors.Length; i++)
        for (j = 0; j < meshRenderers[i].materials.Length; j++)
            meshRenderers[i].materials[j].color = meshOriginalColors[i].colors[j];
    }

    public virtual void SetDragAndDropInventoryManager(DragAndDropInventoryManager _dragAndDropInventoryManager)
    {
        dragAndDropInventoryManager = _dragAndDropInventoryManager;
    }

    public virtual float GetMeshObjectPositionOffsetScale()
    {
        return meshObjectPositionOffsetScale;
    }

    public virtual void SetMeshObjectPositionOffsetScale(float _meshObjectPositionOffsetScale)
    {
        meshObjectPositionOffsetScale = _meshObjectPositionOffsetScale;
    }

    public virtual Vector3 GetMeshObjectPositionOffset()
    {
        return meshObjectPositionOffset;
    }

    public virtual void SetMeshObjectPositionOffset(Vector3 _meshObjectPositionOffset)
    {
        meshObjectPositionOffset = _meshObjectPositionOffset;
    }

    public virtual bool GetRotateByNormal()
    {
        return rotateByNormal;
    }

    public virtual void SetRotateByNormal(bool _rotateByNormal)
    {
        SetRotateByNormal(_rotateByNormal, Vector3.zero);
    }

    /// <summary>
    /// Hands rotation over to Move's surface normal and rebuilds the hierarchy. First the parent is
    /// made a child of this transform so its local rotation can be set to eulerAngles relative to
    /// this object's orientation. Then this transform and the mesh become children of the parent
    /// again, keeping their world poses. With eulerAngles zero, the parent takes on this object's
    /// world rotation and this object's local rotation becomes identity. The target list is then
    /// reset to the parent's single current position.
    /// </summary>
    public virtual void SetRotateByNormal(bool _rotateByNormal, Vector3 eulerAngles)
    {
        rotateByNormal = _rotateByNormal;
        if (rotateByNormal)
        {
            var parentParent = transform.parent.parent;
            var parent = transform.parent;
            // Both scales are set to one before any reparenting, so SetParent keeps world poses
            // without carrying scale into the new local values.
            transform.localScale = Vector3.one;
            meshObject.transform.localScale = Vector3.one;
            meshObject.transform.SetParent(transform);
            transform.SetParent(parentParent);
            parent.SetParent(transform);
            parent.localRotation = Quaternion.Euler(eulerAngles);
            parent.SetParent(parentParent);
            transform.SetParent(parent);
            meshObject.transform.SetParent(parent);
            meshObjectPosition = meshObject.transform.localPosition;
            originalPosition = transform.parent.position;
            // Earlier targets are thrown away; only the parent's new position remains.
            originalPositions = new[] { transform.parent.position };
            originalRotation = transform.parent.rotation;
        }
    }

    public virtual float GetInventoryScale()
    {
        return inventoryScale;
    }

    /// <summary>
    /// Scales the parent, and with it the mesh and colliders under it, uniformly.
    /// </summary>
    public virtual void ApplyInventoryScale(bool doApply)
    {
        if (doApply)
        {
            transform.parent.localScale = Vector3.one * inventoryScale;
        }
        else
        {
            transform.parent.localScale = Vector3.one;
        }
    }

    public virtual void SetInventoryScale(float _inventoryScale)
    {
        inventoryScale = _inventoryScale;
    }

    /// <summary>
    /// Returns the largest half-size of the cached bounds times inventoryScale. For example,
    /// extents (0.5, 2, 1) at scale 0.5 give 1. Before Start, the bounds are still zero, so the
    /// result is 0.
    /// </summary>
    public virtual float GetInventorySize()
    {
        var max = GetMeshBounds().extents;
        return Mathf.Max(max.x * inventoryScale, max.y * inventoryScale, max.z * inventoryScale);
    }

    public virtual Vector3 GetInventoryPosition()
    {
        return inventoryPosition;
    }

    public virtual void SetInventoryPosition(Vector3 _inventoryPosition)
    {
        inventoryPosition = _inventoryPosition;
    }

    public virtual bool IsColliderInArray(Collider c, Collider[] array)
    {
        for (var i = 0; i < array.Length; i++)
            if (c == array[i])
                return true;
        return false;
    }

    /// <summary>
    /// Checks only the colliders gathered in GetAllColliders, so colliders added later are not
    /// matched.
    /// </summary>
    public virtual bool HasCollider(Collider _collider)
    {
        if (IsColliderInArray(_collider, allColliders)) return true;
        return false;
    }

    /// <summary>
    /// A click point of exactly Vector3.zero counts as not dragged, because zero is the cleared
    /// value.
    /// </summary>
    public virtual bool IsDragged()
    {
        return clickPoint != Vector3.zero;
    }
    
    bool inPlace = false;
    /// <summary>
    /// Unity's Vector3 equality allows only a tiny tolerance, so this is true only when the parent
    /// sits almost exactly on a target, for example after ResetPosition.
    /// </summary>
    public virtual bool InPlace()
    {
        int i = 0;
        inPlace = false;
        for (i = 0; i < originalPositions.Length; i++)
            if (transform.parent.position == originalPositions[i])
                inPlace = true;
        return inPlace;
    }

    public virtual void SetAllowMove(bool _allowMove)
    {
        allowMove = _allowMove;
    }
    
    Collider[] allColliders;

    public virtual void Update()
    {
        int i = 0, j = 0;


        // Without a logic object, only the mesh offset at the end of Update is applied.
        if (logic)
        {
            // Reacts to a change of selected whether it came from SetSelection or from a direct
            // field write. Each change starts a new fade from progress 0.
            if (selected != lastSelected)
            {
                selectionState = DragAndDropClickSelectionState.Progress;
                colorLerpProgress = 0;
                lastSelected = selected;
                if (dragAndDropInventoryManager != null)
                    dragAndDropInventoryManager.OnSelectionChange(this, selected);
            }

            if (highlight)
            {
                Highlight();
                highlight = false;
            }

            // highlight lerp
            if (highlightState != DragAndDropClickHighlightState.None)
            {
                // The factor grows by deltaTime times speed, and each frame moves the current
                // color that fraction of the way to the target. With highlightSpeed 2, each stage
                // lasts about half a second, and the color reaches its target as the factor passes
                // 1.
                colorLerpProgress += Time.deltaTime * logic.settings.highlightSpeed;
                if (highlightState == DragAndDropClickHighlightState.Highlight)
                {
                    for (i = 0; i < meshRenderers.Length && i < meshOriginalColors.Length; i++)
                    for (j = 0; j < meshRenderers[i].materials.Length; j++)
                        meshRenderers[i].materials[j].color = Color.Lerp(
                            meshRenderers[i].materials[j].color,
                            highlightColor,
                            colorLerpProgress
                        );

                    if (colorLerpProgress > 1f)
                    {
                        colorLerpProgress = 0;
                        highlightState = DragAndDropClickHighlightState.Normal;
                    }
                }

                // After tinting to highlightColor, the second stage fades back to the cached
                // originals before the highlight finishes.
                if (highlightState == DragAndDropClickHighlightState.Normal)
                {
                    for (i = 0; i < meshRenderers.Length && i < meshOriginalColors.Length; i++)
                    for (j = 0; j < meshRenderers[i].materials.Length; j++)
                        meshRenderers[i].materials[j].color = Color.Lerp(
                            meshRenderers[i].materials[j].color,
                            meshOriginalColors[i].colors[j],
                            colorLerpProgress
                        );

                    if (colorLerpProgress > 1f)
                    {
                        colorLerpProgress = 0;
                        highlightState = DragAndDropClickHighlightState.None;
                    }
                }
            }
            // selection lerp
            else if (selectionState == DragAndDropClickSelectionState.Progress)
            {
                colorLerpProgress += Time.deltaTime * logic.settings.selectionSpeed;

                // selected
                if (selected)
                {
                    // A clear selection color means no tint on selection. The fade still runs its
                    // course, so the state returns to None.
                    if (logic.settings.selectionColor != Color.clear)
                        for (i = 0; i < meshRenderers.Length && i < meshOriginalColors.Length; i++) for (j = 0; j < meshRenderers[i].materials.Length; j++) meshRenderers[i].materials[j].color = Color.Lerp(meshRenderers[i].materials[j].color, logic.settings.selectionColor, colorLerpProgress);
                }
                // not selected
                else
                {
                    for (i = 0; i < meshRenderers.Length && i < meshOriginalColors.Length; i++) for (j = 0; j < meshRenderers[i].materials.Length; j++) meshRenderers[i].materials[j].color = Color.Lerp(meshRenderers[i].materials[j].color, meshOriginalColors[i].colors[j], colorLerpProgress);
                }

                if (colorLerpProgress > 1f)
                {
                    colorLerpProgress = 0;
                    selectionState = DragAndDropClickSelectionState.None;
                }
            }

            // Movement and the rotation blend happen only while the item is selected, and
            // SetAllowMove can freeze them.
            if (selected && allowMove)
            {
                // Zero means no target; SetSelection clears it. The factor deltaTime *
                // itemMoveSpeed makes the parent slow down as it gets close.
                if (desiredPosition != Vector3.zero)
                {
                    transform.parent.position = Vector3.Lerp(transform.parent.position, desiredPosition,
                        Time.deltaTime * logic.settings.itemMoveSpeed);
                    Debug.DrawLine(transform.parent.position, desiredPosition, Color.red);
                }

                // These debug lines appear only in the Scene view: the path back to each target,
                // and the itemCorrectDistance radius around it.
                for (i = 0; i < originalPositions.Length; i++)
                {
                    fromTargetDirection = transform.parent.position - originalPositions[i];
                    Debug.DrawLine(transform.parent.position, originalPositions[i], Color.blue);
                    Debug.DrawLine(
                        originalPositions[i] + fromTargetDirection.normalized * logic.settings.itemCorrectDistance,
                        originalPositions[i], Color.white);
                }

                var totalDistance = 0f;
                var currentDistance = 0f;
                var _progress = 0f;
                moveProgress = new float[0];
                for (i = 0; i < originalPositions.Length; i++)
                {
                    usedOriginalPosition = originalPositions[i];
                    // Once a projected position has been set, it replaces every target in the
                    // measurement.
                    if (projectedOriginalPosition != Vector3.zero) usedOriginalPosition = projectedOriginalPosition;
                    usedCameraControl = logic.mainCamera;
                    // If logic has no main camera, k.cameraManager.GetCurrentCamera() supplies
                    // one.
                    if (usedCameraControl == null) usedCameraControl = k.cameraManager.GetCurrentCamera();
                    usedOriginalScreenPosition =
                        usedCameraControl.GetComponent<Camera>().WorldToScreenPoint(usedOriginalPosition);
                    randomScreenPosition =
                        usedCameraControl.GetComponent<Camera>().WorldToScreenPoint(randomPosition);
                    parentScreenPosition = usedCameraControl.GetComponent<Camera>()
                        .WorldToScreenPoint(transform.parent.position);
                    totalDistance = Vector3.Distance(usedOriginalScreenPosition, randomScreenPosition);
                    currentDistance = Vector3.Distance(usedOriginalScreenPosition, parentScreenPosition);
                    // Progress is measured on screen, not in world space. For example, a target at
                    // screen (100,100) and a start at (400,500) are 500 pixels apart. If the
                    // parent is at (250,300), it is 250 pixels from the target, giving a progress
                    // of 0.5.
                    moveProgress = moveProgress.Concat(new[] { 1 - currentDistance / totalDistance }).ToArray();
                    // The closest target wins: _progress keeps the largest value, starting from 0.
                    if (moveProgress[i] > _progress) _progress = moveProgress[i];
                }

                // With rotate-by-normal, Move sets the rotation directly, so this blend is
                // skipped. Otherwise the progress is clamped to 0..1, so overshooting the target
                // or moving away from it cannot take the rotation outside the range between the
                // two rotations.
                if (!rotateByNormal)
                    transform.parent.rotation = Quaternion.Lerp(randomRotation, originalRotation,
                        Mathf.Clamp(_progress, 0, 1));
            }
        }

        // This is applied every frame, even without logic, so offset changes show up right away.
        if (meshObject != null)
            meshObject.transform.localPosition = meshObjectPosition +
                                                 meshObjectPositionOffset * meshObjectPositionOffsetScale;
    }

    public virtual void SetDragAndDropHierarchy(DragAndDropHierarchy _dragAndDropHierarchy)
    {
        dragAndDropHierarchy = _dragAndDropHierarchy;
    }

    /// <summary>
    /// The size factor comes from the hierarchy when one is set and defaults to 1.
    /// </summary>
    public virtual Bounds CreateMeshBounds()
    {
        var _meshBoundsSize = 1f;
        if (dragAndDropHierarchy) _meshBoundsSize = dragAndDropHierarchy.meshBoundsSize;
        return CreateMeshBounds(_meshBoundsSize);
    }

    public virtual Bounds GetMeshBounds()
    {
        return meshBounds;
    }

    /// <summary>
    /// Builds new bounds at the given size on each call; the cached meshBounds is not changed.
    /// </summary>
    public virtual Bounds GetMeshBounds(float meshBoundsSize)
    {
        return CreateMeshBounds(meshBoundsSize);
    }

    public virtual Bounds CreateMeshBounds(float meshBoundsSize)
    {
        var bounds = new Bounds(Vector3.zero, Vector3.zero);
        var colliders = gameObject.GetComponentsInChildren<Collider>()
            .Select(x => x as Collider).ToArray();
        for (var i = 0; i < colliders.Length; i++)
        {
            var c = colliders[i];
            // Bounds centered at the world origin are treated as empty, so the next collider
            // replaces them instead of extending them.
            if (bounds.center == Vector3.zero) bounds = c.bounds;
            else bounds.Encapsulate(c.bounds);
        }

        // Only the extents are scaled. For example, extents (1,1,1) with size 1.2 become
        // (1.2,1.2,1.2) around the same center.
        bounds.extents = bounds.extents * meshBoundsSize;
        bounds.center = bounds.center - transform.parent.position;
        return bounds;
    }

    public virtual void SetProjectedOriginalPosition(Vector3 _projectedOriginalPosition)
    {
        projectedOriginalPosition = _projectedOriginalPosition;
    }

    public virtual void ResetHitPlaneRotation()
    {
        hitPlaneRotation = Quaternion.identity;
    }

    /// <summary>
    /// Points the plane's forward axis from the desired position toward target 0, with up toward
    /// the current camera. If the two positions coincide, the previous rotation stays.
    /// </summary>
    public virtual void UpdateHitPlaneRotation()
    {
        var forward = GetOriginalPosition() - GetDesiredPosition();
        if (forward != Vector3.zero)
        {
            var up = k.cameraManager.GetCurrentCamera().transform.position - GetDesiredPosition();
            hitPlaneRotation = Quaternion.LookRotation(forward, up);
        }
    }

    public virtual Quaternion GetHitPlaneRotation()
    {
        if (hitPlaneRotation == Quaternion.identity) UpdateHitPlaneRotation();
        return hitPlaneRotation;
    }

    public virtual void ResetPosition()
    {
        ResetPosition(0);
    }

    /// <summary>
    /// An index past the end is ignored and the parent stays where it is.
    /// </summary>
    public virtual void ResetPosition(int index)
    {
        if (index < originalPositions.Length)
            transform.parent.position = originalPositions[index];
    }

    public virtual void ResetRotation()
    {
        transform.parent.rotation = originalRotation;
    }

    /// <summary>
    /// Switching the colliders off lets clicks and raycasts pass through this item. It needs the
    /// array built in Awake.
    /// </summary>
    public virtual void SetOcclusion(bool _occlusion)
    {
        int i = 0;
        for (i = 0; i < allColliders.Length; i++)
            allColliders[i].enabled = _occlusion;

        occlusion = _occlusion;
    }

    public virtual bool GetOcclusion()
    {
        return occlusion;
    }

    public virtual DragAndDropClickPositionState GetPositionState()
    {
        return positionState;
    }

    public virtual void SetPositionState(DragAndDropClickPositionState _positionState)
    {
        positionState = _positionState;
    }

    public virtual void ShowXRayObject()
    {
        var i = 0;
        for (i = 0; i < xRayRenderers.Length; i++)
            xRayRenderers[i].enabled = true;
    }

    public virtual void HideXRayObject()
    {
        var i = 0;
        for (i = 0; i < xRayRenderers.Length; i++)
            xRayRenderers[i].enabled = false;
    }

    /// <summary>
    /// The desired position is cleared, so the parent stays where it is until the next Move. The
    /// time is recorded for GetSelectionTime.
    /// </summary>
    public virtual void SetSelection(bool _selected)
    {
        selected = _selected;
        selectionTime = Time.time;
        desiredPosition = Vector3.zero;
    }

    /// <summary>
    /// Sets only the first material of each renderer.
    /// </summary>
    public virtual void SetMeshColor(Color color)
    {
        var i = 0;
        for (i = 0; i < meshRenderers.Length; i++)
            meshRenderers[i].material.color = color;
    }

    public virtual void SetMeshVisible(bool visible)
    {
        var i = 0;
        for (i = 0; i < meshRenderers.Length; i++)
            meshRenderers[i].enabled = visible;
    }

    public virtual void Highlight()
    {
        if (logic) Highlight(logic.settings.highlightColor);
    }

    /// <summary>
    /// Restarts the two-stage highlight from progress 0 and cancels a selection fade that is still
    /// running.
    /// </summary>
    public virtual void Highlight(Color color)
    {
        highlightColor = color;
        colorLerpProgress = 0;
        highlightState = DragAndDropClickHighlightState.Highlight;
        selectionState = DragAndDropClickSelectionState.None;
    }
    
    /// <summary>
    /// With xRayMaterial set, only the first material slot of each renderer is swapped and the
    /// x-ray renderers are left alone. Without it, the mesh is hidden and the x-ray renderers are
    /// shown.
    /// </summary>
    public virtual void Hide()
    {
        int i = 0;
        if (xRayMaterial)
        {
            for (i = 0; i < meshRenderers.Length; i++)
                meshRenderers[i].material = xRayMaterial;
        }
        else
        {
            // hide mesh
            for (i = 0; i < meshRenderers.Length; i++)
                meshRenderers[i].enabled = false;

            // show xray mesh
            for (i = 0; i < xRayRenderers.Length; i++)
                xRayRenderers[i].enabled = true;
        }
    }

    /// <summary>
    /// Only stores the target; Update does the movement. The rotation from the normal is applied at
    /// once, facing the parent's forward axis along hitNormal.
    /// </summary>
    public virtual void Move(Vector3 to, Vector3 hitPoint, Vector3 hitNormal)
    {
        desiredPosition = to;

        if (rotateByNormal && hitNormal != Vector3.zero)
            transform.parent.rotation = Quaternion.LookRotation(hitNormal);
    }

    public virtual void Move(Vector3 to, Vector3 hitPoint)
    {
        Move(to, hitPoint, Vector3.zero);
    }

    public virtual void Move(Vector3 to)
    {
        Move(to, Vector3.zero);
    }

    /// <summary>
    /// Restores every cached material, relying on meshOriginalColors being parallel to
    /// meshRenderers.
    /// </summary>
    public virtual void Show()
    {
        var i = 0;
        if (xRayMaterial)
        {
            for (i = 0; i < meshRenderers.Length; i++)
                meshRenderers[i].materials = meshOriginalColors[i].meshOriginalMaterials;
        }
        else
        {
            // show mesh
            for (i = 0; i < meshRenderers.Length; i++)
                meshRenderers[i].enabled = true;

            // hide xray mesh
            for (i = 0; i < xRayRenderers.Length; i++)
                xRayRenderers[i].enabled = false;
        }
    }

    int meshLayer;

    /// <summary>
    /// Checks whether all renderers share meshObject's layer, using -1 when they are mixed. The
    /// layer is written only when it differs and _layer is not negative. For example, all renderers
    /// on 0 with _layer 5 are moved to 5, while _layer -1 changes nothing.
    /// </summary>
    public virtual void SetMeshLayer(int _layer)
    {
        int i = 0;
        meshLayer = meshObject.layer;
        for (i = 0; i < meshRenderers.Length; i++)
            if (meshLayer != meshRenderers[i].gameObject.layer)
            {
                meshLayer = -1;
                break;
            }

        if (meshLayer != _layer && _layer > -1)
        {
            for (i = 0; i < meshRenderers.Length; i++)
                meshRenderers[i].gameObject.layer = _layer;
            meshObject.layer = _layer;
        }
    }

    /// <summary>
    /// Rebuilds both renderer arrays from scratch, so calling it again does not add duplicates. It
    /// also records the parent's current pose as target 0 and as the start pose.
    /// </summary>
    public virtual void GetReferences()
    {
        int i;
        Renderer childRenderer = null;

        // mesh
        Component[] meshComponents;
        if (meshObject)
        {
            meshComponents = meshObject.GetComponentsInChildren<Renderer>();
            meshRenderers = new Renderer[0];
            meshOriginalColors = new DragAndDropClickOriginalColorData[0];
            foreach (var c in meshComponents)
            {
                childRenderer = (Renderer)c;
                var originalColorData = new DragAndDropClickOriginalColorData
                {
                    colors = new Color[0],
                    meshOriginalMaterials = new Material[0]
                };
                // Mesh children are put on this object's layer.
                childRenderer.gameObject.layer = gameObject.layer;
                meshRenderers = meshRenderers.Concat(new[] { childRenderer }).ToArray();
                Material[] originalMaterials = new Material[0];

                // In play mode the renderer's own material instances are cached. In the editor the
                // shared materials are used, so no instances are created in the scene.
                if (Application.isPlaying)
                    originalMaterials = childRenderer.materials;
                else
                    originalMaterials = childRenderer.sharedMaterials;
                if (originalMaterials != null)
                {
                    originalColorData.meshOriginalMaterials = originalColorData.meshOriginalMaterials
                        .Concat(originalMaterials).ToArray();
                    for (i = 0; i < originalMaterials.Length; i++)
                        originalColorData.colors =
                            originalColorData.colors.Concat(new[] { originalMaterials[i].color }).ToArray();
                }

                meshOriginalColors =
                    meshOriginalColors.Concat(new[] { originalColorData }).ToArray();
            }
        }

        // xray
        if (xRayObject)
        {
            meshComponents = xRayObject.GetComponentsInChildren<Renderer>();
            xRayRenderers = new Renderer[0];
            foreach (var c in meshComponents)
            {
                childRenderer = (Renderer)c;
                xRayRenderers = xRayRenderers.Concat(new[] { childRenderer }).ToArray();
            }
        }

        SetOriginalPosition(transform.parent.position);
        originalRotation = transform.parent.rotation;

        // The start pose is the same as the target until SetRandomTransform records the pose the
        // parent was moved to. Update measures progress and blends rotation from it.
        randomPosition = transform.parent.position;
        randomRotation = transform.parent.rotation;

        if (xRayObject) xRayObject.transform.parent = transform.parent.parent;
    }

    public virtual void SetRandomTransform()
    {
        randomPosition = transform.parent.position;
        randomRotation = transform.parent.rotation;
    }

    /// <summary>
    /// Without a target, this falls back to the parent's current position.
    /// </summary>
    public virtual Vector3 GetDesiredPosition()
    {
        if (desiredPosition != Vector3.zero)
            return desiredPosition;
        return transform.parent.position;
    }

    /// <summary>
    /// Copies every entry except the one at index. For example, [A,B,C] with index 1 becomes [A,C].
    /// An out-of-range index leaves the list unchanged.
    /// </summary>
    public virtual void RemoveOriginalPosition(int index)
    {
        int i = 0;
        Vector3[] _originalPositions = new Vector3[0];
        for (i = 0; i < GetOriginalPositionsLength(); i++)
            if (i != index)
                _originalPositions = _originalPositions.Concat(new[] { originalPositions[i] }).ToArray();

        originalPositions = new Vector3[0];
        for (i = 0; i < _originalPositions.Length; i++)
            originalPositions = originalPositions.Concat(new[] { _originalPositions[i] }).ToArray();
    }

    public virtual void SetOriginalPosition(Vector3 vector)
    {
        SetOriginalPosition(vector, 0);
    }

    public virtual void SetRotateHitplane(bool _rotateHitplane)
    {
        rotateHitplane = _rotateHitplane;
    }

    /// <summary>
    /// Only acts when rotateHitplane is set and there are one or two targets. With one target, the
    /// plane sits on it with its up axis toward the camera. With two, its forward axis runs from
    /// the first target to the second.
    /// </summary>
    public virtual void SetHitplaneTransform(Transform hitplaneTransform)
    {
        if (rotateHitplane)
        {
            if (originalPositions.Length == 1)
            {
                hitplaneTransform.position = originalPositions[0];
                hitplaneTransform.rotation = Quaternion.LookRotation(
                    k.cameraManager.GetCurrentCamera().transform.up,
                    k.cameraManager.GetCurrentCamera().transform.forward * -1f);
            }

            if (originalPositions.Length == 2)
            {
                hitplaneTransform.position = originalPositions[0];
                hitplaneTransform.rotation = Quaternion.LookRotation(originalPositions[1] - originalPositions[0],
                    k.cameraManager.GetCurrentCamera().transform.forward * -1f);
            }
        }
    }

    /// <summary>
    /// An index at or past the end appends instead, so index 5 on a one-entry list adds the value
    /// at index 1.
    /// </summary>
    public virtual void SetOriginalPosition(Vector3 vector, int index)
    {
        if (index < originalPositions.Length)
            originalPositions[index] = vector;
        else AddOriginalPosition(vector);
    }

    public virtual void AddOriginalPosition(Vector3 vector)
    {
        originalPositions = originalPositions.Concat(new[] { vector }).ToArray();
    }

    public virtual Vector3 GetOriginalPosition()
    {
        return GetOriginalPosition(0);
    }

    /// <summary>
    /// Returns Vector3.zero for an index past the end.
    /// </summary>
    public virtual Vector3 GetOriginalPosition(int index)
    {
        if (index < originalPositions.Length)
            return originalPositions[index];
        return Vector3.zero;
    }

    public virtual int GetOriginalPositionsLength()
    {
        return originalPositions.Length;
    }

    public virtual Quaternion GetOriginalRotation()
    {
        return originalRotation;
    }

    public virtual float GetSelectionTime()
    {
        return selectionTime;
    }

    public virtual void SetSelectionTime(float _selectionTime)
    {
        selectionTime = _selectionTime;
    }

    Color highlightColor;
    /// <summary>
    /// The highlight and selection fades share this factor; only one of them runs at a time.
    /// </summary>
    float colorLerpProgress;
    Transform parentObj;
    float selectionTime;
    Vector3 desiredPosition;
    Vector3 clickPoint;
    Vector3 originalPosition = new Vector3();
    Vector3 randomPosition = new Vector3();
    /// <summary>
    /// Zero means unset. Once set, Update measures progress against it instead of the targets.
    /// </summary>
    Vector3 projectedOriginalPosition = new Vector3();
    DragAndDropHierarchy dragAndDropHierarchy;
    bool lastSelected;

    DragAndDropClickPositionState positionState = DragAndDropClickPositionState.None;
    DragAndDropClickHighlightState highlightState = DragAndDropClickHighlightState.None;
    DragAndDropClickSelectionState selectionState = DragAndDropClickSelectionState.None;

    bool rotateByNormal;

    Vector3 inventoryPosition;
    DragAndDropInventoryManager dragAndDropInventoryManager;

    /// <summary>
    /// Per-call working values, overwritten every time the method using them runs.
    /// </summary>
    Component[] colliderChildren;
    MeshCollider thisMeshColliderChild;
    Collider thisColliderChild;
    Renderer thisRendererChild;

    Component[] rencererChildren;

    Vector3 usedOriginalPosition;
    Vector3 fromTargetDirection;
    kCameraControl usedCameraControl;
    Vector3 usedOriginalScreenPosition;
    Vector3 randomScreenPosition;
    Vector3 parentScreenPosition;

    public virtual Vector3 GetClickPoint()
    {
        return clickPoint;
    }

    public virtual void SetClickPoint(Vector3 _clickPoint)
    {
        clickPoint = _clickPoint;
    }

    /// <summary>
    /// Builds the bounds lazily if Start has not run yet or they came out with zero extents.
    /// </summary>
    public virtual Bounds GetBounds()
    {
        if (meshBounds.extents == Vector3.zero)
            meshBounds = CreateMeshBounds();
        return meshBounds;
    }

    // select gizmo
    public virtual void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + meshBounds.center, meshBounds.size);
    }
}
