/*
 * Builds the related projects page. Once a manager exists and the related page data is
 * initialized, it creates one project button per related entry inside a vertical wrapper in the
 * scroll panel. Show refreshes the external images before the base page appears. Each project
 * button gets this page's game object as its click callback target, and OnButtonClick finds the
 * clicked project by its RectTransform. It then either runs an internal related action, sends a
 * lexicon open request in telrilia mode, or opens the project's url.
 * GUIHierarchyRelatedPageProjectData copies a related entry's fields into one flat serializable
 * record.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyRelatedPage : GUIHierarchyPage , IDragHandler {
  /// <summary>
  /// Grows by one element per related entry in InitializeHierarchy; the last element hides its end
  /// separator.
  /// </summary>
  public GUIHierarchyRelatedPageProject[] projects = new GUIHierarchyRelatedPageProject[] {};
  public GUIHierarchyElement projectsWrapper;

  public override void Awake () {
    base.Awake();
    
    // Set in Awake, before the base Start runs.
    pageId = "Related";
  }
  
	public override void Start () {
    base.Start();
  }

  public override void Update () {
    base.Update();
  }

  public override void UpdateHeaderSize () {
    base.UpdateHeaderSize();
  }

  public override void UpdateContentFading () {
    base.UpdateContentFading();
  }

  public override void UpdateVisibility () {
    base.UpdateVisibility();
  }

  public override void Show() {
    k.relatedPage.UpdateExternalImages();
    base.Show();
  }

  public override void Hide() {
    base.Hide();
  }

  public override void UpdateSprite () {
    base.UpdateSprite();
  }

	public override bool InitializationRequirementsMet () {
    // Waits for a manager and for the related page data to be initialized, because Initialize
    // reads the title and InitializeHierarchy reads the project list from that data.
    return !initialized && manager != null && k.relatedPage.IsInitialized();
  }

  public override bool ReadyToInitialize () {
    return InitializationAllowed() && InitializationRequirementsMet();
  }

  public override void Initialize () {
    base.Initialize();
    
    int i = 0;

    title.label = k.guiTextDataManager.relatedPage.title;

    // Registers the wrapper and every project that is already in the array.
    AddHierarchyElement(projectsWrapper);
    for (i = 0; i < projects.Length; i++) {
      AddHierarchyElement(projects[i]);
    }
  }

  public override void GetElementImageSettings () {
    base.GetElementImageSettings();
  }

  public override void InitializeHierarchy () {
    base.InitializeHierarchy();
    
    int i = 0;

    // The icon id is always set, but the image is only applied when an image data manager exists.
    if (icon) {
      icon.id = "GUI Tool Button Icon Related";
      if (manager.imageDataManager) {
        icon.SetImageData(manager.GetImageData(icon.id));
      }
    }

    if (!projectsWrapper) {
      projectsWrapper = manager.CreateGUIHierarchyElement("projectsWrapper", scrollPanel.scrollContentRect.contentWrapper.transform);
    }

    // The wrapper stacks projects vertically at full width, and its fitter grows the wrapper's
    // height to fit them.
    layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    layoutGroupSettings.childForceExpandWidth = true;
    projectsWrapper.SetVerticalLayoutGroup(layoutGroupSettings);
    projectsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
    contentSizeFitter = projectsWrapper.gameObject.AddComponent<ContentSizeFitter>();
    contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

    for (i = 0; i < k.guiTextDataManager.relatedPage.projects.Length; i ++) {
      // Each entry is appended under a name built from its id, so id "7" gives "project_7", and is
      // parented to the wrapper.
      projects = projects.Concat(
        new GUIHierarchyRelatedPageProject[]{
          CreateProject(k.guiTextDataManager.relatedPage.projects[i], "project_" + k.guiTextDataManager.relatedPage.projects[i].relatedStruct.id, projectsWrapper.rectTransform)
        }
      ).ToArray();
    }

    // Skipped when there are no entries, so an empty list does not index at -1.
    if (projects.Length > 0) {
      projects[projects.Length - 1].HideEndSeparator();
    }
    
    AddGraphicException(scrollPanel);

    AddGraphicException(scrollPanel.scrollBar, true);
  }

  public virtual GUIHierarchyRelatedPageProject CreateProject(GUIRelatedPageProjectData relatedPageProjectData, string name, Transform parent) {
    // The data is set before SetupGUIHierarchyButton and Initialize, so both run with it in place.
    // The page's game object becomes the click callback target, and the project's graphics join
    // the scroll panel only when a panel exists.
    GUIHierarchyRelatedPageProject project = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyRelatedPageProject>();
    project.relatedPageProjectData = relatedPageProjectData;
    project = (GUIHierarchyRelatedPageProject) manager.SetupGUIHierarchyButton(project, "", "");
    project.SetManager(manager);
    project.SetClickCallbackObject(gameObject);
    project.Initialize();
    if (scrollPanel != null) {
      AddGraphicsFromHierarchyElementList(scrollPanel, project);
    }

    return project;
  }

  public override void SetManager () {
    base.SetManager();
  }

  public override void SetupAutoLayout () {
    base.SetupAutoLayout();
  }

  public override void UpdateAutoLayout () {
    base.UpdateAutoLayout();
  }

  public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
  }

  public override void UpdateLayoutOrientation () {
    base.UpdateLayoutOrientation();
  }

  public override void UpdateAnimationStates () {
    base.UpdateAnimationStates();
  }

  public override void StartContentChange () {
    base.StartContentChange();
  }

  public override void DoContentChange () {
    base.DoContentChange();
  }

  public override void EndContentChange () {
    base.EndContentChange();
  }

  public override void SetTitle (string _title) {
    base.SetTitle(_title);
  }

  public override void SetTitle (string _title, string _rawTitle) {
    base.SetTitle(_title, _rawTitle);
  }

  public override void OnReady () {
    base.OnReady();
  }

  public override void OnLanguageChanged(object[] _params) {
    base.OnLanguageChanged(_params);
  }

  public override void OnDrag () {
    base.OnDrag();
  }
  
  public override void OnDrag (PointerEventData eventData) {
    base.OnDrag(eventData);
  }

  public override void OnButtonClick (object[] _params) {
    base.OnButtonClick(_params);

    // Expects the pointer event first and the sending button second.
    PointerEventData eventData = (PointerEventData) _params[0];
    GUIHierarchyButton sender = (GUIHierarchyButton) _params[1];

    if (sender != null) {
      for (int i = 0; i < projects.Length; i++) {
        // Projects are matched by RectTransform. The loop stops at the first match, and a sender
        // that matches no project is ignored.
        if (sender.rectTransform == projects[i].rectTransform) {
          if (projects[i].relatedPageProjectData.relatedStruct.type == RelatedType.InternalLink) {
            // Internal links use the galvodex request coroutine when that API is in use and
            // telrilia mode is off; otherwise they raise the related execute event.
            if (!kGlobals.telrilia && k.galvoDexSceneAccessManager.GetUsingGalvodexApi()) {
              object[] requestParams = new object[] {};
              requestParams = requestParams.Concat(new object[]{projects[i].relatedPageProjectData.relatedStruct}).ToArray();
              StartCoroutine(k.galvoDexSceneAccessManager.RequestOpenRelated(requestParams));
            } else {
              k.events.DoExecuteRelated(projects[i].relatedPageProjectData.relatedStruct);
            }
          } else if (kGlobals.telrilia) {
            k.telriLiaJsonInspector.AddLexiconItemOpenFunction(projects[i].relatedPageProjectData.relatedStruct.id, kData.language.id);
            k.service.SendMsgToTelriLia();
          } else {
            Application.OpenURL(k.dataSource.GetBaseUrl() + "/" + projects[i].relatedPageProjectData.relatedStruct.url);
          }
          break;
        }
      }
    }
  }
}

/// <summary>
/// Flat copy of one related entry's fields.
/// </summary>
[System.Serializable]
public class GUIHierarchyRelatedPageProjectData {
	public string id = "";
	public string category = "";
	public string title = "";
	public string description = "";
	public string url = "";
	public GUITextData label = new GUITextData(); // Main content
	public GUITextData descriptionLabel = new GUITextData(); // Description section
	public Texture2D texture; // Texture (Alternative to image)
	public Sprite image; // Image source
	public string imageUrl = "";

	/// <summary>
	/// Takes the image and both labels from the GUI data and every other field from its
	/// relatedStruct, including the texture from the struct's image.
	/// </summary>
	public GUIHierarchyRelatedPageProjectData(GUIRelatedPageProjectData guiRelatedPageProjectData) {
    image = guiRelatedPageProjectData.image;
    label = guiRelatedPageProjectData.label;
    descriptionLabel = guiRelatedPageProjectData.descriptionLabel;
    id = guiRelatedPageProjectData.relatedStruct.id;
		category = guiRelatedPageProjectData.relatedStruct.category;
		title = guiRelatedPageProjectData.relatedStruct.title;
		description = guiRelatedPageProjectData.relatedStruct.description;
		url = guiRelatedPageProjectData.relatedStruct.url;
    texture = guiRelatedPageProjectData.relatedStruct.image;
    imageUrl = guiRelatedPageProjectData.relatedStruct.imageUrl;
	}
	/// <summary>
	/// Built from the struct alone, so image stays unset and only texture carries a picture.
	/// </summary>
	public GUIHierarchyRelatedPageProjectData(RelatedStruct relatedStruct) {
    id = relatedStruct.id;
		category = relatedStruct.category;
		title = relatedStruct.title;
		description = relatedStruct.description;
		url = relatedStruct.url;
    label = relatedStruct.label;
		texture = relatedStruct.image;
    imageUrl = relatedStruct.imageUrl;
    label = relatedStruct.label;
    descriptionLabel = relatedStruct.descriptionLabel;
	}
}
