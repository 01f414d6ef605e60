/*
 * Edit-mode setup tool that, for each data entry whose update flag is ticked, builds a second
 * orbit camera for a manual view and links camera-transition events between the main camera and
 * that copy. Update acts only when the application is not playing, and clears each flag after a
 * single UpdateData call. UpdateData creates the manual camera, its targets, the pan target and
 * the manual parent only when they are missing, so rerunning it reuses them. The click-handler
 * events and the cameraFrom lists, however, are appended to on every run.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
internal class SoldarelManualEditorData
{
    /// <summary>
    /// Per-camera setup; manualCamera and manualParentTransform are filled in by UpdateData.
    /// </summary>
    public Transform carParent;
    public kCameraOrbit camera;
    public kCameraOrbit manualCamera;
    public TemplateEventCamera goManual;
    public TemplateEventCamera goBack;
    public ColliderClickHandler colliderClickHandler;
    public Transform manualParentTransform;

    /// <summary>
    /// Inspector toggle: set it to true to run UpdateData once for this entry in edit mode.
    /// </summary>
    public bool update = false;
}

[System.Serializable]
[ExecuteInEditMode]
internal class SoldarelManualEditor : MonoBehaviour
{
    public GameObject manualPrototype;
    public TemplateEvent manualOn;
    public TemplateEvent manualOff;
    public TemplateEvent backToExcercise;
    public ColliderClickHandler colliderClickHandler;
    public Transform cameraTransform;
    public Transform targetTransform;
    public Transform panTargetTransform;
    public Transform manualParentTransform;
    public Transform manualPivotTransform;
    public Transform manualTransform;
    public Renderer manualRenderer;
    public Collider manualCollider;
    public kText2D closeManualText;

    public SoldarelManualEditorData[] data = new SoldarelManualEditorData[0];

    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        if(!Application.isPlaying)
        {
            for(var i = 0; i < data.Length; i++)
            {
                if(data[i].update)
                {
                    UpdateData (data [i]);
                    data [i].update = false;
                }
            }
        }
    }

    public void UpdateData (SoldarelManualEditorData data)
    {
        // Everything depends on the main camera; cameraTransform, targetTransform,
        // panTargetTransform, goManual and goBack are then used without null checks, so they must
        // be assigned.
        if(data.camera != null)
        {
            if(closeManualText != null)
            {
                // Anchors the close text to the bottom right, offset by 15 and 65.
                closeManualText.fixedHorzAlign = HorizontalAlign.Right;
                closeManualText.fixedVertAlign = VerticalAlign.Bottom;
                closeManualText.fixedOffset = new Vector2(15f, 65f);
                closeManualText.visible = true;
            }

            if(colliderClickHandler != null && backToExcercise != null)
            {
                // Adds a click entry that calls StartEvent on the backToExcercise object.
                ColliderClickHandlerMessageData newClickHandler = new ColliderClickHandlerMessageData();
                newClickHandler.gameObject = backToExcercise.gameObject;
                newClickHandler.functionName = "StartEvent";

                colliderClickHandler.onClickEvents = colliderClickHandler.onClickEvents.Concat(new ColliderClickHandlerMessageData[]{
                    newClickHandler
                }).ToArray();
            }

            if(data.manualCamera == null)
            {
                // The target and the zoom target are two separate copies of the main target. Only
                // the camera and the target are then reparented to match the originals; the zoom
                // target stays where Instantiate placed it.
                data.manualCamera = GameObject.Instantiate (data.camera.gameObject).GetComponent <kCameraOrbit> ();
                data.manualCamera.GetComponent <Camera> ().fieldOfView = 42f;
                data.manualCamera.target = GameObject.Instantiate (data.camera.target.gameObject).GetComponent<Transform> ();
                data.manualCamera.zoomTarget = GameObject.Instantiate (data.camera.target.gameObject).GetComponent<Transform> ();
                data.manualCamera.zoomTarget.gameObject.AddComponent <ZoomTargetManager> ();
                data.manualCamera.transform.SetParent (data.camera.transform.parent);

                data.manualCamera.target.SetParent (data.camera.target.parent);
                data.manualCamera.name = data.camera.name + "_manual";
                data.manualCamera.target.name = data.camera.name + "_manual_target";
                data.manualCamera.zoomTarget.name = data.camera.name + "_manual_target_zoom";
                // Cleared so the block further down creates a fresh pan target instead of sharing
                // the main camera's.
                data.manualCamera.panTarget = null;
            }

            // Realigns the prototype with the car parent on every run, not only the first.
            if(data.carParent != null && manualPrototype != null)
            {
                manualPrototype.transform.position = data.carParent.position;
                manualPrototype.transform.rotation = data.carParent.rotation;
            }

            // The manual collider and renderer are switched on and the layer is set just for the
            // Instantiate call, then switched off again afterwards.
            if(data.carParent != null && data.manualParentTransform == null && manualPrototype != null)
            {
                manualTransform.gameObject.layer = gameObject.layer;
                manualCollider.enabled = true;
                manualRenderer.enabled = true;
                data.manualParentTransform = GameObject.Instantiate (manualParentTransform.gameObject).GetComponent <Transform> ();
                data.manualParentTransform.transform.position = manualParentTransform.position;
                data.manualParentTransform.rotation = manualParentTransform.rotation;
                data.manualParentTransform.name = data.camera.name + "_manual_parent";
                data.manualParentTransform.SetParent (transform);
                manualCollider.enabled = false;
                manualRenderer.enabled = false;
            }

            // Fixed manual-view limits: zoom 40 to 90, orbit from -10 to 10 on both axes, orbit
            // speeds of 7 and 4, and a pan radius of 20.
            data.camera.resetOnChange = false;
            data.manualCamera.panRadius = 20f;

            data.manualCamera.zoomPositionMinimum = 40f;
            data.manualCamera.zoomPositionMaximum = 90f;
            
            data.manualCamera.transform.position = cameraTransform.position;
            data.manualCamera.target.position = targetTransform.position;

            data.manualCamera.orbitMinimumX = -10f;
            data.manualCamera.orbitMaximumX = 10f;

            data.manualCamera.orbitMinimumY = -10f;
            data.manualCamera.orbitMaximumY = 10f;

            data.manualCamera.orbitSpeedX = 7f;
            data.manualCamera.orbitSpeedY = 4f;

            if(data.manualCamera.panTarget == null)
            {
                // Copies the pan target object and names it after the manual target with a "_pan"
                // suffix.
                data.manualCamera.panTarget = GameObject.Instantiate (panTargetTransform).GetComponent<Transform> ();
                data.manualCamera.panTarget.SetParent (data.manualCamera.transform.parent);
                data.manualCamera.panTarget.name = data.manualCamera.target.name + "_pan";
            }

            data.manualCamera.panTarget.position = panTargetTransform.position;
            data.manualCamera.panTarget.rotation = panTargetTransform.rotation;

            data.manualCamera.panSpeed = 1f;

            // goManual goes from the main camera to the manual camera, and goBack does the
            // reverse; the Concat adds one more source camera on every run.
            data.goManual.cameraFrom = data.goManual.cameraFrom.Concat (new Camera[]{ data.camera.GetComponent<Camera> () }).ToArray ();
            data.goManual.cameraTo = data.manualCamera.GetComponent <Camera> ();

            data.goBack.cameraFrom = data.goBack.cameraFrom.Concat (new Camera[]{ data.manualCamera.GetComponent<Camera> () }).ToArray ();
            data.goBack.cameraTo = data.camera.GetComponent <Camera> ();
        }
    }
}
