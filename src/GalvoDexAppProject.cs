/*
 * A project card bound to a GalvoDex3DContainer. Update calls InitProject once, on the first frame
 * the container is non-empty and skipInit is false. InitProject shows the gift icon for free items
 * and sets the played and favorite icons from the controller's sets, keyed "sceneId#lexikonID".
 * For special cards it also loads the full image. Play runs a coroutine that chooses how to open
 * the 3D scene from the offline mode and connection type. Details, favorite and share actions go
 * through the static app registry, and most of them do nothing while the manager is loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppProject : MonoBehaviour{

    [HideInInspector]
    public string additionalProperties;
	/// <summary>
	/// Keeps Update from calling InitProject more than once for this component.
	/// </summary>
	private bool projectInitialized = false;
    public RawImage thumbnail;
    public GalvoDex3DContainer container;
    public Text title;
    public Text description;
    public RawImage mainImage;
    public bool hasDetails = true;
    public bool mobileNet = true;
    public GameObject play;
    public GameObject played;
    public GameObject giftImage;
    public Image favImage;
    public GameObject center;
    public float centerTreshold;
    public bool initComplete = false;
    public bool isSpecial = false;
    public bool skipInit = false;

    private bool checkingInternetConnection = false;
    public bool runningPlayCheck = false;


    // Use this for initialization
    public virtual void Awake () {
        // Only when no thumbnail is assigned, the first direct child named "thumbnail" is used; if
        // none exists, the field stays null.
        if (thumbnail == null) {
			for (int i = 0; i < transform.childCount; i++)
			{
				
				if (transform.GetChild(i).gameObject.name == "thumbnail") {
					thumbnail = transform.GetChild (i).gameObject.GetComponent<RawImage>();
					return;
				}
			}
        }
    }

    /// <summary>
    /// Sets the image.
    /// </summary>
    public virtual void SetImage() {
        // Passing null changes nothing, since the overload acts only on a non-null image.
        SetImage(null);
    }

    /// <summary>
    /// Sets the image.
    /// </summary>
    /// <param name="img">Image.</param>
    public virtual void SetImage(Texture2D img) {
        // A non-null img only enables the update. The container's own images win, in the order
        // icon, small, full, and img is shown only when the container has none of them.
        if (img != null) {
            if (container.iconImage != null) {
                mainImage.texture = container.iconImage;
            } else if (container.smallImage != null) {
                mainImage.texture = container.smallImage;
            } else if (container.fullImage != null) {
                mainImage.texture = container.fullImage;
            } else {
                mainImage.texture = img;
            }
        }
    }
    
    public virtual void Update () {
        if (projectInitialized == false && !container.IsNullOrEmpty() && skipInit == false) {
            projectInitialized = true;
            InitProject();
        }
    }
    
    public virtual void Play() {	
        StartCoroutine(Play3DScene());
    }

    /// <summary>
    /// Guarded by runningPlayCheck, which is set before the first yield, so a second Play during
    /// the checks only logs. The loading background is awaited before the Play loading state is
    /// set.
    /// </summary>
    private System.Collections.IEnumerator Play3DScene()
    {
        if (runningPlayCheck == false)
        {
            runningPlayCheck = true;
            yield return StartCoroutine(app.loading.SetBackgroundImmediate(false));
            app.manager.SetLoading ("Play");
            if (app.offline.IsOfflineModeActivated() == false) {
                if (app.server.internet.IsMobileAndPlay() || app.server.internet.IsWifi()) {
                    // Category MOZ skips the access check: the loading state is cleared and the
                    // scene is loaded directly.
                    if (container.category != CatType.MOZ) {
                        yield return StartCoroutine(app.access.CheckSceneAccessForGalvodexApp (this.container));
                    } else {
                        if (app.manager.IsLoading("Play")) {
                            app.manager.SetLoading(false, "Play");
                        }

                        StartCoroutine(app.manager.Load3D(this.container));
                    }
                } else if (app.server.internet.IsMobile()) {
                    if (app.manager.IsLoading("Play")) {
                        app.manager.SetLoading(false, "Play");
                    }
                    app.server.ShowNetDialog(this.container);
                } else {
                    RenderSharp.Debug.Log(app.server.internet.internetType.ToString());
                    app.manager.SetLoading(false, "Play");
                }
            } else if (app.offline.IsOfflineModeActivated()) {
                if (app.offline.HasAccess(this.container)) {
                    StartCoroutine(app.manager.Load3D (this.container));
                } else {
                    app.utilities.PopToast("offline_expired", 3);
                }
                app.manager.SetLoading(false, "Play");
            } else {
                app.manager.SetLoading(false, "Play");
                yield return StartCoroutine(app.loading.WaitForLoadingPanel());
            }
			
            // Cleared only when the checks finish, so a new Play is accepted only after that.
            runningPlayCheck = false;
            Resources.UnloadUnusedAssets();
        } else {
            RenderSharp.Debug.Log("Check already running");
        }
    }

    public virtual void SetProjectTexts(){	
        m3DStatic.RevereseTextAlignment(title);
        m3DStatic.RevereseTextAlignment(description);
        // RTL text is converted to fit each Text's rect width. LTR text is trimmed with dots to
        // fit its rect.
        if (app.language.isRTL) {
            GUIStyle style =  m3DStatic.GetDefaultStyle(description);

            title.text = kConverter.TextToRTL(container.title,title.rectTransform.rect.width, style); 
            description.text = kConverter.TextToRTL(container.description,description.rectTransform.rect.width, style); 
        } else {
			title.text = m3DStatic.FitTextToRectWithDots(container.title, title);
			description.text = m3DStatic.FitTextToRectWithDots(container.description, description);
        }	
    }

    public virtual void InitProject() {
        if (!skipInit) {
            if (container.isFree) {
                giftImage.SetActive(true);
            }
            
            SetPlayed();
            SetFavorites();
            // Runs as a separate coroutine, so initComplete becomes true before a special card's
            // image has finished loading.
            StartCoroutine(this.SetSpecial());

            initComplete = true;
        }
    }

    /// <summary>
    /// Loads the full image only if the container lacks one, then shows it as the main image. Cards
    /// that are not special are left unchanged.
    /// </summary>
    public virtual IEnumerator SetSpecial() {
        if (isSpecial) {
            if (!this.container.fullImage) {
                yield return StartCoroutine(app.model.LoadImage(this.container, this, ImageType.full));
            }
			
            this.mainImage.texture = this.container.fullImage;
        }
    }

    public virtual void SetPlayed() {
        // Shows "played" only if the container exists, has a title, a controller is set, and both
        // ids are non-empty with their key in played. For example, sceneId "12" and lexikonID "7"
        // give the key "12#7". Otherwise "play" is shown.
        if (container != null && container.title != "" && app.controller && app.controller.played.Contains(container.sceneId + "#" + container.lexikonID) && container.sceneId!= "" && container.lexikonID != "" ) {
            play.SetActive(false);
            played.SetActive(true);
        } else {
            play.SetActive(true);
            played.SetActive(false);
        }
    }

    public virtual void SetFavorites() {
		// With either id empty the icon colour is left unchanged. Otherwise it is orange for a
		// favorite and grey if not.
		if ( container.sceneId != "" && container.lexikonID != ""){
			if (app.controller.favorites.Contains (container.sceneId + "#" + container.lexikonID)) {
				favImage.color = new Color32 (252, 154, 38, 255);
			} else {
				favImage.color = new Color32 (164, 164, 164, 255);
			}
		}
    }

    /// <summary>
    /// Toggles the favorite, removing by key or adding the container, then refreshes the icon.
    /// Ignored while the manager is loading.
    /// </summary>
    public virtual void Favorites() {
        if (!app.manager.IsLoading()){
			if (app.controller.favorites.Contains (container.sceneId + "#" + container.lexikonID)) {
				app.controller.RemoveFavorite (container.sceneId + "#" + container.lexikonID);
			} else {
				app.controller.AddFavorite (container);
			}
			SetFavorites ();
		}
    }

    public virtual void CallDetailsSetup() {
        if (hasDetails == true && !app.manager.IsLoading()) {
            DetailsSetup();
        }
    }

    public virtual void DetailsSetup() {
		// Online, details start loading. Offline, the offline dialog appears only if offline mode
		// is on; otherwise nothing happens.
		if (app.server.internet.online) {
			app.details.CallDetailsLoading (this.container);

		} else {
			if (app.offline.IsOfflineModeActivated()) { 
				app.offline.ShowOfflineDialog();
			}
		}
    }

	public virtual void CallSuggestionDetailsSetup() {
		SuggestionDetailsSetup ();
	}

	/// <summary>
	/// Unlike CallDetailsSetup, this checks neither hasDetails, the loading state nor the
	/// connection.
	/// </summary>
	public virtual void SuggestionDetailsSetup(){
		StartCoroutine(app.details.StartDetailsLoading(this.container));
	}

    public virtual void SetShare() {
		if (!app.manager.IsLoading()){
			// The shared link is the server URL plus "/languageId/extraItemName", for example base
			// + "/en/item". Ignored while the manager is loading.
			NativeShareOnPlatforms.Share(app.server.CreateUrl()+"/"+app.manager.languageId+"/"+container.extraItemName,"valdatroShare");
		}
    }
}
