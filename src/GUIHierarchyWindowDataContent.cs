/*
 * Shows a window's data entries as a two-column list of rows, with one row for each entry in
 * contentData.data, and sizes both columns so they line up. InitializeHierarchy sets up a vertical
 * layout and a size fitter. It then calls CreateData, which builds a row for each entry and pushes
 * the entries into their rows through UpdateLabels. arrangeColumns works as a frame countdown that
 * Update reads. Positive values tick down once per frame. At zero, the columns are arranged once
 * every row has measured its text, and the value then returns to -1. ArrangeColumns ends by
 * widening the window data's width to fit both columns.
 */
using System.Linq;
using UnityEngine;
[System.Serializable]
public class GUIHierarchyWindowDataContent : GUIHierarchyWindowContent {
  public GUIHierarchyWindowDataRow[] rows = new GUIHierarchyWindowDataRow[0];
  public GUIHierarchyWindowContentStruct contentData = new GUIHierarchyWindowContentStruct();
  /// <summary>
  /// -1 means idle, a positive value counts frames down, and 0 means arrange now or keep waiting
  /// for the rows to be measured. Label refreshes from Update run only while this is negative.
  /// </summary>
  public int arrangeColumns = -1;
  public bool updateLabels;
  /// <summary>
  /// Copied into arrangeColumns by UpdateLabels and SetContentActive. At its default of -1, that
  /// copy cancels any pending arrangement unless a later line sets the countdown again.
  /// </summary>
  protected int arrangeColumnsDelay = -1;
  protected int dataIndex;
  protected GUIHierarchyWindowDataStruct[] dataBuffer = new GUIHierarchyWindowDataStruct[0];
  protected GUIHierarchyWindowData guiHierarchyWindowData;
  /// <summary>
  /// Raised once all rows have measured widths. Nothing in this class clears it, so later arrange
  /// requests run as soon as the countdown reaches zero.
  /// </summary>
  protected bool rowsInitialized;
  protected float maximumLeftColumnWidth;
  protected float maximumRightColumnWidth;
  protected GUIHierarchyLabelLayoutElement tempBaseLayoutElement;
  protected GUIHierarchyLabelLayoutElement[] leftBaseLayoutElements = new GUIHierarchyLabelLayoutElement[0];
  protected GUIHierarchyLabelLayoutElement[] rightBaseLayoutElements = new GUIHierarchyLabelLayoutElement[0];
  protected float horizontalPadding;
  protected float leftLabelPadding;
  protected float rightLabelPadding;
  /// <summary>
  /// -1 is idle. Update lowers it each frame and raises updateLabels when it hits 0.
  /// </summary>
  protected int updateLabelsCountdown = -1;
  public override void Awake() {
    base.Awake();
  }
  public override void Start() {
    base.Start();
  }
  public override void Update() {
    var i = 0;
    base.Update();
    // Example: InitializeHierarchy sets 2. The first Update makes it 1, the second makes it 0 and
    // raises updateLabels, and the third makes it -1 so nothing fires again.
    if (updateLabelsCountdown >= 0) { updateLabelsCountdown--; }
    if (updateLabelsCountdown == 0) { updateLabels = true; }
    if (updateLabels) {
      // The refresh is held back while an arrangement is pending, so updateLabels stays raised
      // until arrangeColumns is back at -1.
      if (arrangeColumns < 0) {
        UpdateLabels();
        updateLabels = false;
      }
    }
    // Columns are arranged only after every row with text has a measured width. Arranging
    // earlier would size the columns from zero widths.
    if (arrangeColumns == 0 && initialized) {
      if (rowsInitialized) {
        ArrangeColumns();
        arrangeColumns = -1;
      } else if (rows.Length > 0) {
        // A row counts as ready when it is initialized and either both labels are empty or at
        // least one label already has a positive preferred width. Example: with 3 rows and one
        // text row still at width 0, rowsReady is 2, so the check repeats next frame.
        int rowsReady = 0;
        for (i = 0; i < rows.Length; i++) {
          if (rows[i].IsInitialized() == true) {
            if (rows[i].itemLeftLabel.label.GetText() != "" || rows[i].itemRightLabel.label.GetText() != "") {
              if (rows[i].itemLeftLabel.labelLayoutElement.preferredWidth > 0 || rows[i].itemRightLabel.labelLayoutElement.preferredWidth > 0) {
                rowsReady++;
              }
            } else {
              rowsReady++;
            }
          }
        }
        if (rowsReady == rows.Length) {
          rowsInitialized = true;
        }
      } else {
        // With no rows there is nothing to arrange, so the countdown goes idle.
        arrangeColumns = -1;
      }
    }
    // The decrement follows the zero check, so a value of 2 leads to arrangement on the third
    // Update.
    if (arrangeColumns > 0) { arrangeColumns--; }
  }
  /// <summary>
  /// Shows every existing row first, so rows hidden by an earlier, shorter data set come back. It
  /// then hides rows beyond the data length or appends missing ones. Rows are never destroyed, only
  /// hidden.
  /// </summary>
  public virtual void UpdateLabels() {
    int i = 0;
    for (i = 0; i < rows.Length; i++) {
      ShowRow(i);
    }
    // Rows beyond the data length are hidden, and missing rows are added.
    if (rows.Length != contentData.data.Length) {
      if (rows.Length > contentData.data.Length) {
        for (i = contentData.data.Length; i < rows.Length; i++) {
          HideRow(i);
        }
      } else if (rows.Length < contentData.data.Length) {
        for (i = rows.Length; i < contentData.data.Length; i++) {
          AddRow(i);
        }
      }
    }
    // Rows past the data length keep their old data and stay hidden, but they still refresh their
    // labels.
    for (i = 0; i < rows.Length; i++) {
      if (i < contentData.data.Length) {
        rows[i].data = contentData.data[i];
      }
      rows[i].UpdateLabels();
    }
    arrangeColumns = arrangeColumnsDelay;
  }
  public override void SetContentActive() {
    base.SetContentActive();
    arrangeColumns = arrangeColumnsDelay;
    // ForceUpdateAutoLayout sets arrangeColumns to 2, which overrides the delay copied just above.
    ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType.None);
    guiHierarchyWindow.SetTitle(contentData.title, contentData.rawTitle);
  }
  public override bool InitializationRequirementsMet() {
    // Initialization happens only once.
    return (initialized == false);
  }
  public override bool ReadyToInitialize() {
    return (InitializationAllowed() == true && InitializationRequirementsMet() == true);
  }
  public override void Initialize() {
    base.Initialize();
    int i = 0;
    for (i = 0; i < rows.Length; i++) {
      // Registers rows that existed before initialization. CreateRow registers rows it builds
      // itself.
      AddHierarchyElement(rows[i]);
    }
  }
  public override void InitializeHierarchy() {
    base.InitializeHierarchy();
    layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    // The left and right padding of 10 are also added to the window width in ArrangeColumns.
    layoutGroupSettings.padding = new RectOffset(10, 10, 0, 5);
    layoutGroupSettings.paddingMirror = true;
    layoutGroupSettings.childForceExpandWidth = false;
    SetVerticalLayoutGroup(layoutGroupSettings);
    contentSizeFitter = gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
    contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
    contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
    CreateData();
    // Refreshes the labels again two frames later, once the new rows have had a layout pass.
    updateLabelsCountdown = 2;
  }
  public virtual void CreateData() {
    int i = 0;
    for (i = 0; i < contentData.data.Length; i++) {
      AddRow(i);
    }
    UpdateLabels();
    // Set after UpdateLabels, because UpdateLabels overwrites arrangeColumns with the delay value.
    arrangeColumns = 2;
  }
  public virtual void ShowRow(int index) {
    if (rows[index].gameObject.activeSelf == false) {
      rows[index].gameObject.SetActive(true);
    }
  }
  public virtual void HideRow(int index) {
    if (rows[index].gameObject.activeSelf == true) {
      rows[index].gameObject.SetActive(false);
    }
  }
  public virtual void AddRow(int index) {
    // Appends, so index should equal rows.Length for the row's name and data to match its
    // position. UpdateLabels and CreateData call it in that order.
    rows = rows.Concat(new GUIHierarchyWindowDataRow[] { CreateRow("row_" + index, rectTransform, index) }).ToArray();
  }
  public virtual GUIHierarchyWindowDataRow CreateRow(string name, Transform parent, int index) {
    // The row is wired to the manager, the window data, this content and its data entry, and
    // registered, before its Initialize runs.
    GUIHierarchyWindowDataRow guiHierarchyWindowDataRow = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyWindowDataRow>();
    guiHierarchyWindowDataRow.SetManager(manager);
    guiHierarchyWindowDataRow.SetGUIHierarchyWindowData(guiHierarchyWindowData);
    guiHierarchyWindowDataRow.SetGUIHierarchyWindowDataContent(this);
    guiHierarchyWindowDataRow.data = contentData.data[index];
    AddHierarchyElement(guiHierarchyWindowDataRow);
    guiHierarchyWindowDataRow.Initialize();
    return guiHierarchyWindowDataRow;
  }
  public override void SetManager(GUIHierarchyManager _manager) {
    manager = _manager;
    SetManager();
  }
  public override void SetManager() {
    base.SetManager();
  }
  public virtual void SetGUIHierarchyWindowData(GUIHierarchyWindowData _guiHierarchyWindowData) {
    // Passes the reference on to existing rows. Rows created later receive it in CreateRow.
    guiHierarchyWindowData = _guiHierarchyWindowData;
    int i = 0;
    for (i = 0; i < rows.Length; i++) {
      rows[i].SetGUIHierarchyWindowData(_guiHierarchyWindowData);
    }
  }
  public override void SetupAutoLayout() {
    base.SetupAutoLayout();
  }
  public override void UpdateAutoLayout() {
    base.UpdateAutoLayout();
  }
  public override void LateUpdateAutoLayout() {
    base.LateUpdateAutoLayout();
  }
  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
    // Any forced layout restarts a two-frame countdown to rearrange the columns.
    arrangeColumns = 2;
  }
  public override void UpdateLayoutOrientation() {
    base.UpdateLayoutOrientation();
  }
  public virtual void SetArrangeColumns(int _arrangeColumns) {
    arrangeColumns = _arrangeColumns;
  }
  /// <summary>
  /// Works in two passes over the rows. The first collects each row's left and right label layout
  /// elements and tracks the widest preferred width per column. The second gives each two-column
  /// cell a minimum of its own label width plus padding and a preferred width of the column maximum
  /// plus padding. Example: left widths 40 and 70 with padding 8 give both cells a preferred width
  /// of 78, and minimums of 48 and 78.
  /// </summary>
  public virtual void ArrangeColumns() {
    int i = 0;
    maximumLeftColumnWidth = 0;
    maximumRightColumnWidth = 0;
    leftBaseLayoutElements = new GUIHierarchyLabelLayoutElement[0];
    rightBaseLayoutElements = new GUIHierarchyLabelLayoutElement[0];
    for (i = 0; i < rows.Length; i++) {
      rows[i].itemLeftLabel.UpdateLabelLayoutElement();
      rows[i].itemRightLabel.UpdateLabelLayoutElement();
    }
    for (i = 0; i < rows.Length; i++) {
      if (rows[i] != null) {
        // A left label joins the column sizing only when the row's right element is active, so
        // single-cell rows do not widen the column.
        if (rows[i].itemLeftElement && rows[i].itemRightElement.gameObject.activeSelf) {
          tempBaseLayoutElement = rows[i].itemLeftLabel.labelLayoutElement;
          leftBaseLayoutElements = leftBaseLayoutElements.Concat(new GUIHierarchyLabelLayoutElement[] { tempBaseLayoutElement }).ToArray();
          if (tempBaseLayoutElement.preferredWidth > maximumLeftColumnWidth) {
            maximumLeftColumnWidth = tempBaseLayoutElement.preferredWidth;
          }
        } else {
          // An empty placeholder keeps these arrays indexed the same as rows.
          leftBaseLayoutElements = leftBaseLayoutElements.Concat(new GUIHierarchyLabelLayoutElement[] { new GUIHierarchyLabelLayoutElement() }).ToArray();
        }

        if (rows[i].itemRightElement && rows[i].itemLeftElement.gameObject.activeSelf) {
          tempBaseLayoutElement = rows[i].itemRightLabel.labelLayoutElement;
          rightBaseLayoutElements = rightBaseLayoutElements.Concat(new GUIHierarchyLabelLayoutElement[] { tempBaseLayoutElement }).ToArray();
          if (tempBaseLayoutElement.preferredWidth > maximumRightColumnWidth) {
            maximumRightColumnWidth = tempBaseLayoutElement.preferredWidth;
          }
        } else {
          rightBaseLayoutElements = rightBaseLayoutElements.Concat(new GUIHierarchyLabelLayoutElement[] { new GUIHierarchyLabelLayoutElement() }).ToArray();
        }
      }
    }
    float baseRowWidth = 0f;
    float rightrowWidth = 0f;
    for (i = 0; i < rows.Length; i++) {
      if (rows[i] != null) {
        if (rows[i].itemLeftElement != null && i < leftBaseLayoutElements.Length) {
          if (leftBaseLayoutElements[i] != null) {
            leftLabelPadding = rows[i].itemLeftElement.layoutGroupSettings.padding.left + rows[i].itemLeftElement.layoutGroupSettings.padding.right;
            rows[i].itemLeftElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            baseRowWidth = maximumLeftColumnWidth + leftLabelPadding;

            if (rows[i].itemRightElement.gameObject.activeSelf) {
              rows[i].itemLeftElement.layoutElementSettings.minWidth = leftBaseLayoutElements[i].preferredWidth + leftLabelPadding;
              rows[i].itemLeftElement.layoutElementSettings.preferredWidth = baseRowWidth;
              // Both cells take the taller label height so the row stays level.
              rows[i].itemLeftElement.layoutElementSettings.preferredHeight = Mathf.Max(rows[i].itemLeftLabel.text.preferredHeight, rows[i].itemRightLabel.text.preferredHeight);
            } else {
              // Cells of single-cell rows get -1 for their sizes.
              rows[i].itemLeftElement.layoutElementSettings.minWidth = -1;
              rows[i].itemLeftElement.layoutElementSettings.preferredWidth = -1;
              rows[i].itemLeftElement.layoutElementSettings.minHeight = -1;
              rows[i].itemLeftElement.layoutElementSettings.preferredHeight = -1;
            }
            rows[i].itemLeftElement.SetLayoutElement(rows[i].itemLeftElement.layoutElementSettings);
          }
        }
        if (rows[i].itemRightElement && i < rightBaseLayoutElements.Length) {
          if (rightBaseLayoutElements[i] != null) {
            rightLabelPadding = rows[i].itemRightElement.layoutGroupSettings.padding.left + rows[i].itemRightElement.layoutGroupSettings.padding.right;
            rightrowWidth = maximumRightColumnWidth + rightLabelPadding;

            rows[i].itemRightElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            if (rows[i].itemLeftElement.gameObject.activeSelf) {
              rows[i].itemRightElement.layoutElementSettings.minWidth = rightBaseLayoutElements[i].preferredWidth + rightLabelPadding;


              rows[i].itemRightElement.layoutElementSettings.preferredWidth = rightrowWidth;
              rows[i].itemRightElement.layoutElementSettings.preferredHeight = Mathf.Max(rows[i].itemLeftLabel.text.preferredHeight, rows[i].itemRightLabel.text.preferredHeight);
            } else {
              rows[i].itemRightElement.layoutElementSettings.minWidth = -1;
              rows[i].itemRightElement.layoutElementSettings.preferredWidth = -1;
              rows[i].itemRightElement.layoutElementSettings.minHeight = -1;
              rows[i].itemRightElement.layoutElementSettings.preferredHeight = -1;
            }
            rows[i].itemRightElement.SetLayoutElement(rows[i].itemRightElement.layoutElementSettings);
          }
        }
      }
      // Sizes are rounded up to whole units.
      rows[i].itemLeftElement.layoutElementSettings.preferredWidth = Mathf.Ceil(rows[i].itemLeftElement.layoutElementSettings.preferredWidth);
      rows[i].itemLeftElement.layoutElementSettings.preferredHeight = Mathf.Ceil(rows[i].itemLeftElement.layoutElementSettings.preferredHeight);
      rows[i].itemRightElement.layoutElementSettings.preferredWidth = Mathf.Ceil(rows[i].itemRightElement.layoutElementSettings.preferredWidth);
      rows[i].itemRightElement.layoutElementSettings.preferredHeight = Mathf.Ceil(rows[i].itemRightElement.layoutElementSettings.preferredHeight);
    }
    if (guiHierarchyWindowData != null) {
      // The width only grows. It adds the last computed column widths, 14, and this content's left
      // and right padding. Example: 78 + 108 + 14 + 20 = 220, so a width of 200 becomes 220.
      guiHierarchyWindowData.width = Mathf.FloorToInt(Mathf.Max(guiHierarchyWindowData.width, baseRowWidth + rightrowWidth + 14f + layoutGroupSettings.padding.left + layoutGroupSettings.padding.right));
    }
  }
}
