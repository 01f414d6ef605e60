/*
 * Shows one info item inside a window as a vertical stack: an optional header button between two
 * thin separator images, an optional image and an optional text label. InitializeHierarchy builds
 * these widgets from itemData. UpdateDataItem later swaps in new data, refreshes the labels and
 * creates the image on demand. Update runs every frame and keeps visibility in step with the data:
 * when the item is closed, clicking a closable header hides the text and image wrappers, and
 * UpdateHeaderButton applies that state. The text and image sizes come from maxWidth, which is
 * derived from the window info's width and padding, and each widget is registered with the window
 * content so that it takes part in it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowInfoDataItem : GUIHierarchyElement
{
  /// <summary>
  /// One-shot request flag: the next Update calls UpdateDataItems once and then clears it.
  /// </summary>
  public bool updateDataItems;
  public WindowInfoItemData itemData;
  public GUIHierarchyWindowInfo guiHierarchyWindowInfo;
  public GUIHierarchyButton headerButton;
  public GUIHierarchyElement textLabelWrapper;
  public GUIHierarchyLabel textLabel;
  public GUIHierarchyElement imageElementWrapper;
  public GUIHierarchyImage imageElement;
  public GUIHierarchyImage upperSeparator;
  public GUIHierarchyImage lowerSeparator;
  /// <summary>
  /// Null until SetWindowContent is called, so InitializeHierarchy and CreateImageElement register
  /// widgets here only if it was set before they ran.
  /// </summary>
  protected GUIHierarchyWindowContent hierarchyWindowContent;
  /// <summary>
  /// Horizontal room for the text or image: window width minus the body's and the wrapper's left
  /// and right padding. It stays 0 when no window info with a body is available.
  /// </summary>
  protected float maxWidth;
  protected bool headerVisible;
  protected bool labelVisible;
  /// <summary>
  /// Set in UpdateDataItem and read by UpdateHeaderButton, so the header and text wrapper stay
  /// hidden until UpdateDataItem has run at least once.
  /// </summary>
  protected bool hasTextLabel;
  protected bool hasHeaderLabel;
  protected bool hasImage;
  /// <summary>
  /// hasImage as of the last rebuild; Update compares the two to spot an image appearing or
  /// disappearing.
  /// </summary>
  protected bool lastHasImage;

  public override void Awake() => base.Awake();

  public override void Start() => base.Start();

  public override void Update()
  {
    base.Update();
    // The header is synced only when one was built; the close-icon holder is shown exactly when
    // the data says the item is closable.
    if (this.itemData != null && (Object) this.headerButton != (Object) null)
    {
      this.UpdateHeaderButton();
      if (this.itemData.closable != ((Component) this.headerButton.iconPadding).gameObject.activeSelf)
        ((Component) this.headerButton.iconPadding).gameObject.SetActive(this.itemData.closable);
    }
    if (this.updateDataItems)
    {
      this.UpdateDataItems();
      this.updateDataItems = false;
    }
    // Rebuilds only when image presence flips. For example, an image assigned after initialisation
    // makes UpdateDataItem create the image element, and UpdateHeaderButton then shows its
    // wrapper.
    this.hasImage = (Object) this.itemData.imageData.image != (Object) null;
    if (this.hasImage == this.lastHasImage)
      return;
    this.UpdateDataItem(this.itemData);
    this.UpdateHeaderButton();
    this.lastHasImage = this.hasImage;
  }

  /// <summary>
  /// Initialisation is allowed only once, before initialized is set.
  /// </summary>
  public override bool InitializationRequirementsMet() => !this.initialized;

  public override bool ReadyToInitialize()
  {
    return this.InitializationAllowed() && this.InitializationRequirementsMet();
  }

  public override void Initialize() => base.Initialize();

  public override void InitializeHierarchy()
  {
    base.InitializeHierarchy();
    // childForceExpandWidth makes the separators, header and wrappers all span this element's full
    // width.
    this.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    this.layoutGroupSettings.childForceExpandWidth = true;
    this.SetVerticalLayoutGroup(this.layoutGroupSettings);
    // The header, both separators and their registration exist only when headerData has non-empty
    // text; without them headerButton stays null and Update skips header syncing.
    if (this.itemData.headerData != null && !(this.itemData.headerData.text == ""))
    {
      // Existing separators are reused. A 1-unit minimum height, flexible width and a MinSize
      // vertical fitter give a thin line across the full width.
      if ((Object) this.upperSeparator == (Object) null)
        this.upperSeparator = this.manager.CreateGUIHierarchyImage("upperSeparator", this.transform, "GUI Help Link");
      this.upperSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
      this.upperSeparator.layoutElementSettings.minHeight = 1f;
      this.upperSeparator.layoutElementSettings.flexibleWidth = 1f;
      this.upperSeparator.SetLayoutElement(this.upperSeparator.layoutElementSettings);
      this.upperSeparator.contentSizeFitter = ((Component) this.upperSeparator).gameObject.AddComponent<ContentSizeFitter>();
      this.upperSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
      this.upperSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
      this.headerButton = this.manager.CreateGUIHierarchyButton("headerButton", (Transform) this.rectTransform, "GUI Window Button Highlight", "GUI Text Game Window Button Compact");
      this.headerButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
      // The header icon's preferred size is fixed at 26 by 26.
      this.headerButton.icon.layoutElementSettings.preferredWidth = 26f;
      this.headerButton.icon.layoutElementSettings.preferredHeight = 26f;
      this.headerButton.icon.SetLayoutElement(this.headerButton.icon.layoutElementSettings);
      // The close-icon holder ignores layout, so it sits over the button instead of taking space.
      // Its child is aligned middle-right with 4 units of right padding, and it is active only
      // when closable.
      if ((Object) this.headerButton.iconPadding != (Object) null)
      {
        this.headerButton.iconPadding.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        this.headerButton.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        this.headerButton.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 4, 0, 0);
        this.headerButton.iconPadding.layoutGroupSettings.paddingMirror = true;
        this.headerButton.iconPadding.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        this.headerButton.iconPadding.layoutGroupSettings.childAlignmentMirror = true;
        this.headerButton.iconPadding.SetHorizontalLayoutGroup(this.headerButton.iconPadding.layoutGroupSettings);
        this.headerButton.iconPadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        this.headerButton.iconPadding.layoutElementSettings.ignoreLayout = true;
        this.headerButton.iconPadding.SetLayoutElement(this.headerButton.iconPadding.layoutElementSettings);
        // An existing ContentSizeFitter on the holder is looked up before one is added, so
        // repeated setup does not stack components.
        if ((Object) this.headerButton.iconPadding.contentSizeFitter == (Object) null)
        {
          this.headerButton.iconPadding.contentSizeFitter = ((Component) this.headerButton.iconPadding).gameObject.GetComponent<ContentSizeFitter>();
          if ((Object) this.headerButton.iconPadding.contentSizeFitter == (Object) null)
            this.headerButton.iconPadding.contentSizeFitter = ((Component) this.headerButton.iconPadding).gameObject.AddComponent<ContentSizeFitter>();
        }
        this.headerButton.iconPadding.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
        this.headerButton.iconPadding.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        ((Component) this.headerButton.iconPadding).gameObject.SetActive(this.itemData.closable);
      }
      // Registers this GameObject as the click target; OnButtonClick below checks which button
      // sent the click.
      this.headerButton.SetClickCallbackObject(this.gameObject);
      // The header label's GameObject is named after the header text, and it shares the header
      // data's label object so later text updates flow through.
      this.headerButton.label = this.manager.CreateGUIHierarchyLabel("textLabel_" + this.itemData.headerData.label.GetText(), (Transform) this.headerButton.rectTransform, "label");
      this.headerButton.label.label = this.itemData.headerData.label;
      this.headerButton.label.fontData.alignment = TextAnchor.MiddleCenter;
      this.headerButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
      // The button's horizontal layout pads 10 left and right and 5 top and bottom around the
      // centred label.
      this.headerButton.layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
      this.headerButton.layoutGroupSettings.paddingMirror = true;
      this.headerButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
      this.headerButton.layoutGroupSettings.childAlignmentMirror = true;
      this.headerButton.SetHorizontalLayoutGroup(this.headerButton.layoutGroupSettings);
      if ((Object) this.lowerSeparator == (Object) null)
        this.lowerSeparator = this.manager.CreateGUIHierarchyImage("lowerSeparator", this.transform, "GUI Help Link");
      this.lowerSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
      this.lowerSeparator.layoutElementSettings.minHeight = 1f;
      this.lowerSeparator.layoutElementSettings.flexibleWidth = 1f;
      this.lowerSeparator.SetLayoutElement(this.lowerSeparator.layoutElementSettings);
      this.lowerSeparator.contentSizeFitter = ((Component) this.lowerSeparator).gameObject.AddComponent<ContentSizeFitter>();
      this.lowerSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
      this.lowerSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
      // Registration happens here only if the window content is already known; SetWindowContent
      // covers the later case and skips anything already included.
      if ((Object) this.hierarchyWindowContent != (Object) null)
      {
        this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.upperSeparator);
        this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.headerButton);
        this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.lowerSeparator);
      }
    }
    // The image element is built only when an image exists now; UpdateDataItem creates it later if
    // an image arrives.
    if (this.itemData.imageData != null && (Object) this.itemData.imageData.image != (Object) null)
      this.CreateImageElement();
    // Without text data the method returns here, leaving textLabelWrapper and textLabel null.
    if (this.itemData.textData == null || this.itemData.textData.label == null)
      return;
    // The wrapper pads 4 left and right and 5 top and bottom, and starts hidden if the item is
    // already closed.
    this.textLabelWrapper = this.manager.CreateGUIHierarchyElement("textLabelWrapper", this.transform);
    this.textLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    this.textLabelWrapper.layoutGroupSettings.padding = new RectOffset(4, 4, 5, 5);
    this.textLabelWrapper.layoutGroupSettings.paddingMirror = true;
    this.textLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
    this.textLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
    this.textLabelWrapper.SetHorizontalLayoutGroup(this.textLabelWrapper.layoutGroupSettings);
    ((Component) this.textLabelWrapper).gameObject.SetActive(!this.itemData.closed);
    this.textLabel = this.manager.CreateGUIHierarchyLabel("textLabel_" + this.itemData.textData.label.GetText(), (Transform) this.textLabelWrapper.rectTransform, "label");
    if ((Object) this.hierarchyWindowContent != (Object) null)
      this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.textLabel);
    // Example: window width 300, body padding 8 and 8, wrapper padding 4 and 4 gives maxWidth 300
    // − 16 − 8 = 276. This overwrites any value set by CreateImageElement.
    if ((Object) this.guiHierarchyWindowInfo != (Object) null && (Object) this.guiHierarchyWindowInfo.body != (Object) null && (Object) this.guiHierarchyWindowInfo.body != (Object) null)
      this.maxWidth = this.guiHierarchyWindowInfo.width - this.guiHierarchyWindowInfo.body.layoutGroupSettings.padding.left - this.guiHierarchyWindowInfo.body.layoutGroupSettings.padding.right - this.textLabelWrapper.layoutGroupSettings.padding.left - this.textLabelWrapper.layoutGroupSettings.padding.right;
    this.textLabel.label = this.itemData.textData.label;
    this.textLabel.fontData.alignment = TextAnchor.MiddleCenter;
  }

  public void CreateImageElement()
  {
    // The image sits in a wrapper padded by 4 on every side, centred, and is registered with the
    // window content if that is known.
    this.imageElementWrapper = this.manager.CreateGUIHierarchyElement("imageElementWrapper", this.rectTransform);
    this.imageElementWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    this.imageElementWrapper.layoutGroupSettings.padding = new RectOffset(4, 4, 4, 4);
    this.imageElementWrapper.layoutGroupSettings.paddingMirror = true;
    this.imageElementWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
    this.imageElementWrapper.layoutGroupSettings.childAlignmentMirror = true;
    this.imageElementWrapper.SetHorizontalLayoutGroup(this.imageElementWrapper.layoutGroupSettings);
    this.imageElement = this.manager.CreateGUIHierarchyImage("imageElement", (Transform) this.imageElementWrapper.rectTransform, "");
    if ((Object) this.hierarchyWindowContent != (Object) null)
      this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.imageElement);
    // maxWidth is recomputed with the image wrapper's padding, which is the same 4+4 as the text
    // wrapper's horizontal padding.
    if ((Object) this.guiHierarchyWindowInfo != (Object) null && (Object) this.guiHierarchyWindowInfo.body != (Object) null && (Object) this.guiHierarchyWindowInfo.body != (Object) null)
      this.maxWidth = this.guiHierarchyWindowInfo.width - this.guiHierarchyWindowInfo.body.layoutGroupSettings.padding.left - this.guiHierarchyWindowInfo.body.layoutGroupSettings.padding.right - this.imageElementWrapper.layoutGroupSettings.padding.left - this.imageElementWrapper.layoutGroupSettings.padding.right;
    this.imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    // Width is the scaled image width capped at maxWidth, and height keeps the aspect ratio.
    // Example: a 512×256 image at scale 1 with maxWidth 276 gives width 276 and height 256 ×
    // 276/512 = 138.
    this.imageElement.layoutElementSettings.preferredWidth = Mathf.Min(this.maxWidth, (float) (this.itemData.imageData.image.width * this.itemData.imageData.scale));
    this.imageElement.layoutElementSettings.preferredHeight = (float) this.itemData.imageData.image.height * (this.imageElement.layoutElementSettings.preferredWidth / (float) this.itemData.imageData.image.width);
    this.imageElement.SetLayoutElement(this.imageElement.layoutElementSettings);
    // RenderTextures are shown as raw images; any other texture is cast to Texture2D and turned
    // into a sprite by the manager.
    if (this.itemData.imageData.image.GetType() != typeof (RenderTexture))
      this.imageElement.image.sprite = this.manager.CreateSprite((Texture2D) this.itemData.imageData.image);
    else
      this.imageElement.SetRawImage(this.itemData.imageData.image);
    this.imageElement.DoUpdateSprite();
    ((Component) this.imageElementWrapper).gameObject.SetActive(!this.itemData.closed);
  }

  /// <summary>
  /// Empty hook for subclasses, triggered once per updateDataItems request from Update.
  /// </summary>
  public virtual void UpdateDataItems()
  {
  }

  /// <summary>
  /// Replaces the item's data and pushes the new header and text into the existing labels. It
  /// recomputes the visibility flags and refreshes the image, creating it if needed. Widgets
  /// missing from initialisation, other than the image, are not created here.
  /// </summary>
  public virtual void UpdateDataItem(WindowInfoItemData _itemData)
  {
    this.itemData = _itemData;
    // With null data the widgets keep showing the previous content.
    if (this.itemData == null)
      return;
    if ((Object) this.headerButton != (Object) null && this.itemData.headerData != null)
    {
      this.headerButton.label.label = this.itemData.headerData.label;
      this.headerButton.label.UpdateText();
    }
    if ((Object) this.textLabel != (Object) null && this.itemData.textData != null)
    {
      this.textLabel.label = this.itemData.textData.label;
      this.textLabel.UpdateText();
    }
    // These flags decide in UpdateHeaderButton whether the header, the separators and the text
    // wrapper are shown.
    this.hasTextLabel = (Object) this.textLabel != (Object) null && this.textLabel.label.HasText();
    this.hasHeaderLabel = (Object) this.headerButton != (Object) null && this.headerButton.label.label.HasText();
    if (this.itemData.imageData == null || !((Object) this.itemData.imageData.image != (Object) null))
      return;
    // The image element is created lazily when an image first appears after initialisation.
    if ((Object) this.imageElement == (Object) null)
      this.CreateImageElement();
    if (!((Object) this.imageElement != (Object) null))
      return;
    if (this.itemData.imageData.image.GetType() != typeof (RenderTexture))
      this.imageElement.image.sprite = this.manager.CreateSprite((Texture2D) this.itemData.imageData.image);
    else
      this.imageElement.SetRawImage(this.itemData.imageData.image);
    // The maxWidth cap is applied only when a positive width was computed; otherwise the scaled
    // image width is used uncapped. Height then follows the aspect ratio as in CreateImageElement.
    if (this.maxWidth > 0f)
      this.imageElement.layoutElementSettings.preferredWidth = Mathf.Min(this.maxWidth, (float) (this.itemData.imageData.image.width * this.itemData.imageData.scale));
    else
      this.imageElement.layoutElementSettings.preferredWidth = this.itemData.imageData.image.width * this.itemData.imageData.scale;
    this.imageElement.layoutElementSettings.preferredHeight = (float) this.itemData.imageData.image.height * (this.imageElement.layoutElementSettings.preferredWidth / (float) this.itemData.imageData.image.width);
    this.imageElement.SetLayoutElement(this.imageElement.layoutElementSettings);
    this.imageElement.DoUpdateSprite();
  }

  public virtual void SetGUIHierarchyWindowInfo(GUIHierarchyWindowInfo _guiHierarchyWindowInfo)
  {
    this.guiHierarchyWindowInfo = _guiHierarchyWindowInfo;
  }

  public override void SetManager(GUIHierarchyManager _manager)
  {
    this.manager = _manager;
    this.SetManager();
  }

  public override void SetManager() => base.SetManager();

  /// <summary>
  /// Registers the header, separators, text label and image with the window content, skipping any
  /// it already includes, so calling this after InitializeHierarchy does not add duplicates.
  /// </summary>
  public virtual void SetWindowContent(GUIHierarchyWindowContent _hierarchyWindowContent)
  {
    this.hierarchyWindowContent = _hierarchyWindowContent;
    if (!this.hierarchyWindowContent.HierarchyGraphicIncluded((GUIHierarchyGraphic) this.headerButton))
      this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.headerButton);
    if (!this.hierarchyWindowContent.HierarchyGraphicIncluded((GUIHierarchyGraphic) this.upperSeparator))
      this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.upperSeparator);
    if (!this.hierarchyWindowContent.HierarchyGraphicIncluded((GUIHierarchyGraphic) this.lowerSeparator))
      this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.lowerSeparator);
    if (!this.hierarchyWindowContent.HierarchyGraphicIncluded((GUIHierarchyGraphic) this.textLabel))
      this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.textLabel);
    if (this.hierarchyWindowContent.HierarchyGraphicIncluded((GUIHierarchyGraphic) this.imageElement))
      return;
    this.hierarchyWindowContent.AddHierarchyGraphic((GUIHierarchyGraphic) this.imageElement);
  }

  public override void SetupAutoLayout() => base.SetupAutoLayout();

  public override void UpdateAutoLayout() => base.UpdateAutoLayout();

  public override void LateUpdateAutoLayout() => base.LateUpdateAutoLayout();

  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
  {
    base.ForceUpdateAutoLayout(changeType);
  }

  public override void UpdateLayoutOrientation() => base.UpdateLayoutOrientation();

  /// <summary>
  /// _params[0] is the pointer event and _params[1] the button that was clicked. Only this item's
  /// own header toggles, and only when the data marks it closable.
  /// </summary>
  public virtual void OnButtonClick(object[] _params)
  {
    PointerEventData pointerEventData = (PointerEventData) _params[0];
    GUIHierarchyButton guiHierarchyButton = (GUIHierarchyButton) _params[1];
    if ((Object) this.headerButton != (Object) guiHierarchyButton || !this.itemData.closable)
      return;
    this.SwitchHeaderButton();
  }

  /// <summary>
  /// Applies itemData.closed and the visibility flags to the widgets. The header and both
  /// separators are shown or hidden together by hasHeaderLabel, and the icon swaps between the
  /// "Full" image when closed and the "Compact" image when open. SetActive is called only when the
  /// current state differs.
  /// </summary>
  public virtual void UpdateHeaderButton()
  {
    this.headerButton.SetActiveState(this.itemData.closed);
    if ((Object) this.headerButton != (Object) null && ((Component) this.headerButton).gameObject.activeSelf != this.hasHeaderLabel)
    {
      ((Component) this.headerButton).gameObject.SetActive(this.hasHeaderLabel);
      ((Component) this.upperSeparator).gameObject.SetActive(this.hasHeaderLabel);
      ((Component) this.lowerSeparator).gameObject.SetActive(this.hasHeaderLabel);
    }
    if (this.itemData.closed)
    {
      if ((Object) this.headerButton.icon != (Object) null)
        this.headerButton.icon.SetImageData(this.manager.imageDataManager.GetImageData("GUI Text Game Window Button Full"));
    }
    else if ((Object) this.headerButton.icon != (Object) null)
      this.headerButton.icon.SetImageData(this.manager.imageDataManager.GetImageData("GUI Text Game Window Button Compact"));
    // Closed hides both wrappers. Open shows the text wrapper only if there is text (hasTextLabel)
    // and the image wrapper only if an image exists (hasImage).
    if (this.itemData.closed)
    {
      if ((Object) this.textLabelWrapper != (Object) null && ((Component) this.textLabelWrapper).gameObject.activeSelf)
        ((Component) this.textLabelWrapper).gameObject.SetActive(false);
      if ((Object) this.imageElementWrapper == (Object) null || !((Component) this.imageElementWrapper).gameObject.activeSelf)
        return;
      ((Component) this.imageElementWrapper).gameObject.SetActive(false);
    }
    else
    {
      if ((Object) this.textLabelWrapper != (Object) null && ((Component) this.textLabelWrapper).gameObject.activeSelf != this.hasTextLabel)
        ((Component) this.textLabelWrapper).gameObject.SetActive(this.hasTextLabel);
      if (!((Object) this.imageElementWrapper != (Object) null) || ((Component) this.imageElementWrapper).gameObject.activeSelf == this.hasImage)
        return;
      ((Component) this.imageElementWrapper).gameObject.SetActive(this.hasImage);
    }
  }

  /// <summary>
  /// Flips closed on the shared itemData and reapplies visibility at once, without waiting for the
  /// next Update.
  /// </summary>
  public virtual void SwitchHeaderButton()
  {
    this.itemData.closed = !this.itemData.closed;
    this.UpdateHeaderButton();
  }
}
