/*
 * Lays out and switches a set of recon photos, each record pairing a full-screen GUITexture image,
 * an optional thumbnail GUITexture and a camera. When the screen size changes, UpdateReconPhotos
 * recomputes the shared thumbnailHeight, has every click handler resize its thumbnail from it, and
 * scales each image to cover the screen, centred. Click handlers report thumbnail clicks back
 * through ThumbnailClick, and SelectPhoto then shows just that photo's image at half alpha,
 * switches to its camera by name and stops the alpha slider. The slider reads photos and
 * activeIndex to fade the active image. Setting addReconImage in the inspector builds a new
 * photo's GameObjects on the next Update.
 */
using UnityEngine;
using System;
using System.Linq;

/// @cond
[Serializable]
[ExecuteInEditMode]
public class ReconPhotos : MonoBehaviour
{
	public static string version = "1.0.3";
	
	[HideInInspector]
	public string additionalProperties;
	
	/// <summary>
	/// AddReconImage grows this array by copying it with one new record appended.
	/// </summary>
	public PhotoData[] photos = new PhotoData[ 0 ];
	/// <summary>
	/// Gap as a fraction of screen height; times kGlobals.skinSize it gives the gap in pixels,
	/// which the click handlers also compute the same way.
	/// </summary>
	public float thumbnailGapInNormal = 0.02f;
	public bool addReconImage = false;
	public ReconEditorData editor = new ReconEditorData ();
	
	private CameraLinkManager cameraLinkManager;
	private ReconPhotosAlphaSlider alphaSlider;
	/// <summary>
	/// Filled only in Awake, so handlers created later are not updated by UpdateReconPhotos until
	/// Awake runs again.
	/// </summary>
	private ReconPhotosClickHandler[] reconPhotos = new ReconPhotosClickHandler[ 0 ];
	/// <summary>
	/// Starts at zero, so the first Update on a non-empty screen always runs the layout.
	/// </summary>
	private Vector2 lastScreenSize;

	private int vScreenHeight;
	private Rect tempRect;
	private Color tempColor;
	private kCameraFixed reconCam;

	/// <summary>
	/// The slider fades the image at this index.
	/// </summary>
	public int activeIndex;
	/// <summary>
	/// Click handlers copy this in UpdatePixelInset to place their thumbnails.
	/// </summary>
	public Vector2 screenSize;
	public int thumbnailHeight;

    
    private Vector2 middlePointPixels;

	public virtual void Awake ()
	{
		// Only found at play time; in edit mode alphaSlider stays null and its calls below are
		// skipped.
		if (Application.isPlaying) {
			alphaSlider = FindObjectOfType (typeof(ReconPhotosAlphaSlider)) as ReconPhotosAlphaSlider;
			cameraLinkManager = FindObjectOfType (typeof(CameraLinkManager)) as CameraLinkManager;
		}
		
		reconPhotos = FindObjectsOfType<ReconPhotosClickHandler> ();
		
		foreach (var photo in photos) {
			if (photo.thumbnail) {
				photo.thumbnail.transform.position = Vector3.forward;
			}
		}
	}
	
	public virtual void Update ()
	{
		if (lastScreenSize.x != Screen.width || lastScreenSize.y != Screen.height) {
			UpdateReconPhotos ();
			lastScreenSize.x = Screen.width;
			lastScreenSize.y = Screen.height;
		}
		
        // Works as an inspector button: it is cleared after one photo is added so each tick adds
        // exactly one.
        if (addReconImage)
        {
            Debug.Log ("Recon image Add");
            AddReconImage ();
            addReconImage = false;
        }
	}

	public virtual void UpdateReconPhotos ()
	{
		int i = 0;
		float aspectRatio = 0;
    
		screenSize.x = Screen.width;
		screenSize.y = Screen.height;

		// Vertical space left for the thumbnail column once the control bar and toolbar heights
		// are removed.
		vScreenHeight = Mathf.FloorToInt (Screen.height - k.controlBar.GetRect ().height - k.toolBar.GetRect ().height);
		thumbnailHeight = Mathf.FloorToInt (0.114754096f * Screen.height);
			
        if (Application.isPlaying)
        {
		    // If n thumbnails plus gaps overflow, the height is cut so that n heights plus n+1
		    // gaps fill the space: with gap 20, vScreenHeight 900 and 8 photos, height =
		    // floor(900/8 - 20 - 20/8) = 90, and 8·90 + 9·20 = 900.
		    if ((thumbnailHeight + (((thumbnailGapInNormal * Screen.height) * kGlobals.skinSize))) * photos.Length > vScreenHeight) {
			    Debug.Log (thumbnailHeight + (((thumbnailGapInNormal * Screen.height) * kGlobals.skinSize))  + "__" + vScreenHeight);
				thumbnailHeight = Mathf.FloorToInt (vScreenHeight * 1.0f / photos.Length - (((thumbnailGapInNormal * Screen.height) * kGlobals.skinSize)) - (((thumbnailGapInNormal * Screen.height) * kGlobals.skinSize)/photos.Length));
            }
        }
		
		// Runs after thumbnailHeight is final, because UpdatePixelInset reads it.
		for (i = 0; i < reconPhotos.Length; i++) {
			reconPhotos[i].UpdatePixelInset ();
		}
		
		for (i = 0; i < photos.Length; i++) {
			if (photos[i].image) {
				aspectRatio = photos[i].image.texture.width * 1f / photos[i].image.texture.height;
				
				// First fit the image to the screen height at its texture aspect ratio.
				tempRect = photos[i].image.pixelInset;
				tempRect.height = screenSize.y;
				tempRect.width = screenSize.y * aspectRatio;
				tempRect.y = 0;
				tempRect.x = 0;
				photos[i].image.pixelInset = tempRect;
				
				// Too narrow: fit to width instead and move down by half the overflow, e.g. a 4:3
				// image on 1920×1080 becomes 1920×1440 with y = -180; otherwise a 2:1 image
				// becomes 2160 wide with x = -120.
				if (photos[i].image.pixelInset.width < screenSize.x) {
					tempRect = photos[i].image.pixelInset;
					tempRect.width = screenSize.x;
					tempRect.height = screenSize.x / aspectRatio;
					tempRect.y -= (tempRect.height - screenSize.y) * 0.5f;
					photos[i].image.pixelInset = tempRect;
				} else {
					tempRect = photos[i].image.pixelInset;
					tempRect.x -= (photos[i].image.pixelInset.width - screenSize.x) * 0.5f;
					photos[i].image.pixelInset = tempRect;
				}
			}
		}
	}
	
	public virtual void EnableReconPhotos ()
	{
		int i = 0;
    
		for (i = 0; i < photos.Length; i++) {
			// All images are hidden here; SelectPhoto then shows only the first.
			photos[i].image.enabled = false;
			if (photos[i].thumbnail) {
				photos[i].thumbnail.enabled = true;
			}
		}
		
		activeIndex = 0;
		
		SelectPhoto (activeIndex);
		
		if (alphaSlider) {
			alphaSlider.Show ();
		}
	}
	
	public virtual void DisableReconPhotos ()
	{
		int i = 0;
    
		for (i = 0; i < photos.Length; i++) {
			photos[i].image.enabled = false;
			if (photos[i].thumbnail) {
				photos[i].thumbnail.enabled = false;
			}
		}
		
		if (alphaSlider) {
			alphaSlider.Hide ();
		}
	}
	
	public virtual void ThumbnailClick (GUITexture _guiTexture)
	{
		int i = 0;
    
		for (i = 0; i < photos.Length; i++) {
			// The loop does not break, so if one thumbnail appears in several records the last
			// match is selected.
			if (photos[i].thumbnail && (photos[i].thumbnail == _guiTexture)) {
				SelectPhoto (i);
			}
		}
	}
	
	public virtual void SelectPhoto (int index)
	{
		int i = 0;
		
		activeIndex = index;
    
		for (i = 0; i < photos.Length; i++) {
			// Alpha 0.5 is the slider's starting value, 0.5 - 0 / (2 · fadeLength).
			if (i == index) {
				photos[i].image.enabled = true;
				tempColor = photos[i].image.color;
				tempColor.a = 0.5f;
				photos[i].image.color = tempColor;
				
				k.cameraManager.Switch (photos[i].camera.name);
			} else {
				photos[i].image.enabled = false;
			}
		}
		
		if (alphaSlider) {
			alphaSlider.Stop ();
		}
	}
	
	public virtual void OnDrawGizmos ()
	{
		int i = 0;
		int j = 0;
		
		if (editor.drawGizmos) {
			for (i = 0; i < photos.Length; i++) {
				if (photos[i].camera.enabled) {
					// Photo points and object transforms are paired by index; entries beyond the
					// shorter array are skipped.
					for (j = 0; j < photos[i].gizmos.photoGizmoPositions.Length && j < photos[i].gizmos.objectGizmoPositions.Length; j++) {
						Gizmos.color = editor.gizmoColor;
						tempColor = Gizmos.color;
						tempColor.a = 0.5f;
						Gizmos.color = tempColor;
					
						// Photo gizmo positions are camera screen coordinates, projected onto the
						// near clip plane and joined by a line to their object.
						Vector3 screenPosition = photos[i].camera.ScreenToWorldPoint (new Vector3 (photos[i].gizmos.photoGizmoPositions[j].x, photos[i].gizmos.photoGizmoPositions[j].y, photos[i].camera.nearClipPlane));
						Gizmos.DrawSphere (screenPosition, editor.photoGizmoSize);
					
						Gizmos.DrawCube (photos[i].gizmos.objectGizmoPositions[j].position, Vector3.one * editor.objectGizmoSize);
		
						Gizmos.color = editor.gizmoColor;
						Gizmos.DrawLine (screenPosition, photos[i].gizmos.objectGizmoPositions[j].position);
					}
				}
			}
		}
	}

    private void AddReconImage ()
    {
        // Reuses the existing parent by name or creates one with zero scale.
        var guiParent = GameObject.Find ("GUI_fenykepek");

        if (!(bool)guiParent) {
            guiParent = new GameObject ("GUI_fenykepek");
            guiParent.transform.localScale = Vector3.zero;
        }

        var newPhoto = new PhotoData ();
        photos = photos.Concat (new [] { newPhoto }).ToArray ();

        // photos.Length already counts the new record, so names carry its 1-based position.
        var imageGo = new GameObject ("Gui_texture" + photos.Length);
        imageGo.AddComponent<GUITexture> ();
        imageGo.GetComponent<GUITexture> ().enabled = false;
        imageGo.transform.localScale = Vector3.zero;
        imageGo.transform.parent = guiParent.transform;

        var thumbnailGo = new GameObject ("Gui_texture_" + photos.Length + "_tumbnail");
        thumbnailGo.AddComponent<GUITexture> ();
        thumbnailGo.GetComponent<GUITexture> ().enabled = false;
        thumbnailGo.AddComponent<ReconPhotosClickHandler> ();
        thumbnailGo.transform.localScale = Vector3.zero;
        thumbnailGo.transform.parent = guiParent.transform;
        
        var cameraGo = new GameObject ("camera_recon" + photos.Length); ;
        cameraGo.AddComponent<Camera> ();
        cameraGo.AddComponent<GUILayer> ();
        cameraGo.AddComponent<kCameraFixed> ();
        cameraGo.transform.parent = guiParent.transform;

        var camTargetGo = new GameObject ("camera_recon" + photos.Length + "_target");
        camTargetGo.transform.parent = guiParent.transform;
        
        cameraGo.GetComponent<kCameraControl>().target = camTargetGo.transform;
        newPhoto.image = imageGo.GetComponent<GUITexture> ();
        newPhoto.thumbnail = thumbnailGo.GetComponent<GUITexture> ();
        newPhoto.camera = cameraGo.GetComponent<Camera> ();
    }
    
    public virtual void OnReady ()
	{
		foreach (var photo in photos) {
			// Each call adds another 10; cameras with higher depth draw later, over lower ones.
			photo.camera.depth = photo.camera.depth + 10;
		}
	}

    public virtual void OnSkinChanged ()
	{
		UpdateReconPhotos ();
	}
	
	public virtual void OnScreenOrientationChanged (object[] _params)
	{
		UpdateReconPhotos ();
	}
}
/// @endcond
