/*
 * Builds and drives a toolbar window for a drawing tool. InitializeHierarchy creates the row of
 * icon buttons and separators, Initialize registers them and fixes their sibling order, and
 * OnButtonClick routes each click to k.drawTool, to k.control or to one of two pop-up panels, one
 * for colour and one for line width. Update runs every frame: it pushes selection changes to the
 * button icons, mirrors draw, undo and redo availability onto button states, raises the window
 * while a player window is visible, and drives visibility from kGlobals.screenshot. Selections are
 * stored as indices and applied lazily: the setters only change brushColorIndex or lineWidthIndex,
 * and Update applies a change once by comparing it with the last applied value.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LitJson;
using Debug=RenderSharp.Debug;

/// <summary>
/// Toolbar window whose buttons and pop-up panels are wired to the draw tool; the drag,
/// pointer-enter, pointer-exit and click handler interfaces it implements only forward to the base
/// window.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowDrawTool : GUIHierarchyWindow, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler{
	/// <summary>
	/// Separator images in creation order. InitializeHierarchy appends two per call, and Initialize
	/// places entries 0 and 1 as dividers after the line button and after the delete button.
	/// </summary>
	public GUIHierarchyImage[] separators = new GUIHierarchyImage[0];
	/// <summary>
	/// Extra height added below the toolbar while a player window is visible; Update copies it into
	/// panelBottomOffset.
	/// </summary>
	public float playerWindowOffset = 40f;
	public float panelOffsetChangeSpeed = 1f;
	
	#region Default variables

		#region Layout
		public GUIHierarchyElement horizontalWrapper;
		public GUIHierarchyElement panelWrapper;
		public GUIHierarchyButton pencilButton;
		public GUIHierarchyButton colorButton;
		public GUIHierarchyButton lineButton;
		public GUIHierarchyButton undoButton;
		public GUIHierarchyButton redoButton;
		public GUIHierarchyButton screenshotButton;
		public GUIHierarchyButton deleteButton;
		public GUIHierarchyButton toolCloseButton;
		/// <summary>
		/// Selected colour index. Update uses it to look up k.drawTool.colors, so it must be a
		/// valid index there. Writing it only schedules the change, which Update applies on its
		/// next run.
		/// </summary>
		public int brushColorIndex;
		/// <summary>
		/// Selected line width index; SetBrushSize maps 0–4 to one of the line width icons.
		/// </summary>
		public int lineWidthIndex;
		public GUIHierarchyWindowDrawToolPanel colorPanel;
		public GUIHierarchyWindowDrawToolPanel linePanel;
		/// <summary>
		/// Indices last applied to the button icons. InitializeHierarchy sets both to -1, so the
		/// first Update always sees a difference and applies the starting indices.
		/// </summary>
		protected int lastBrushColorIndex;
		protected int lastLineWidthIndex;
		#endregion

		#region Custom variables
		protected kDrawTool drawTool;
		#endregion

	#endregion

	#region virtual functions

		public override void Awake ()
		{
			base.Awake ();
			// These are set after base.Awake so they replace whatever defaults the base assigns,
			// making the toolbar a non-scrolling, non-closable panel with no alignment adjustment.
			verticalOffset              = -1;
			adjustWindowAlignment       = false;
			scrollableContent           = false;
			closable                    = false;
			windowType                  = WindowType.Panel;
		}

		public override void Start ()
		{
			base.Start ();
		}

		#region Custom Defaults
		/// <summary>
		/// Forwards to the layout default only when one is assigned; UpdateAutoLayout makes the
		/// same call on every auto-layout pass.
		/// </summary>
		public virtual void ResetDrawToolImage(){
			if(layoutDefault != null){
				layoutDefault.ResetDrawToolImage();
			}
		}
		#endregion

		#region Custom Content
		/// <summary>
		/// Scratch reference reused by the player-window scan in Update, so every pass overwrites
		/// it; after the loop it holds whatever the last checked window returned.
		/// </summary>
		public GUIHierarchyWindowPlayer temporaryPlayerWindow;
		/// <summary>
		/// Recomputed from false every Update. It becomes true only while some player window is
		/// shown, its visibility is above 0.001 and the layout's window wrapper canvas group alpha
		/// is above 0.
		/// </summary>
		public bool playerWindowVisible = false;
		public float panelBottomOffset = 0;

		public override void Update ()
		{
			int i = 0;
			base.Update ();

			// Each colour change is applied once. For example, after SetBrushColorByColorIndex(3),
			// this branch tints the colour button with k.drawTool.colors[3] and records 3, so
			// later frames skip it.
			if(brushColorIndex != lastBrushColorIndex){
				SetBrushColor(k.drawTool.colors[brushColorIndex]);
				lastBrushColorIndex = brushColorIndex;
			}

			// Width changes follow the same pattern: after SetBrushSizeByLineWidthIndex(2), this
			// calls SetBrushSize(2) once, swapping the line button icon to the width-50 image.
			if(lineWidthIndex != lastLineWidthIndex){
				SetBrushSize(lineWidthIndex);
				lastLineWidthIndex = lineWidthIndex;
			}

			// The pencil, redo and undo buttons mirror the draw tool each frame. SetActiveState
			// runs only when the shown state differs, so the log lines fire only on an actual
			// change.
			if(pencilButton != null && pencilButton.GetActiveState() != k.drawTool.GetDrawMode()){
				pencilButton.SetActiveState(k.drawTool.GetDrawMode());
			}

			if(redoButton != null && redoButton.GetActiveState() != k.drawTool.IsRedoAvailable()){
				redoButton.SetActiveState(k.drawTool.IsRedoAvailable());
				Debug.Log(gameObject.name + " - redoButton.SetActiveState(k.drawTool.IsRedoAvailable());");
			}

			if(undoButton != null && undoButton.GetActiveState() != k.drawTool.IsUndoAvailable()){
				undoButton.SetActiveState(k.drawTool.IsUndoAvailable());
				Debug.Log(gameObject.name + " - undoButton.SetActiveState(k.drawTool.IsUndoAvailable());");
			}

			playerWindowVisible = false;
			// Scans every window in the layout for a player window component. The break stops at
			// the first one that qualifies, and the flag stays false when none does.
			for(i = 0; i < layoutDefault.guiHierarchyWindows.Length; i++){
				temporaryPlayerWindow = layoutDefault.guiHierarchyWindows[i].gameObject.GetComponent<GUIHierarchyWindowPlayer>();
				if(temporaryPlayerWindow != null && temporaryPlayerWindow.IsWindowShown()){
					playerWindowVisible |= temporaryPlayerWindow.visibility > 0.001f && layoutDefault.windowWrapperCanvasGroup.alpha > 0f;
					if(playerWindowVisible){
						break;
					}
				}
			}
			// With the default offset of 40, a visible player window makes the preferred height
			// the extended element's preferred height plus 40; otherwise nothing is added.
			if(playerWindowVisible){
				panelBottomOffset = playerWindowOffset;
			} else {
				panelBottomOffset = 0f;
			}
			
			layoutElement.preferredHeight = guiHierarchyExtendedLayoutElement.preferredHeight + panelBottomOffset;

			// Whether the screenshot button is present follows kGlobals.screenshotVisible, toggled
			// only when its active state differs; its highlighted state follows
			// kGlobals.screenshot every frame.
			if(screenshotButton != null){
				if(screenshotButton.gameObject.activeSelf && !kGlobals.screenshotVisible){
					screenshotButton.gameObject.SetActive(false);
				}
				if(!screenshotButton.gameObject.activeSelf && kGlobals.screenshotVisible){
					screenshotButton.gameObject.SetActive(true);
				}
				screenshotButton.SetActiveState(kGlobals.screenshot);
			}
			
			// Drives visibility to 0 while kGlobals.screenshot is set and back to 1 once it
			// clears. The exact comparisons flip only the settled values 1 and 0, so a visibility
			// part way between them is left unchanged.
			if(kGlobals.screenshot && visibility == 1f){
				visibility = 0f;
			}
			if(!kGlobals.screenshot && visibility == 0f){
				visibility = 1f;
			}
		}

		public override void Show ()
		{
			base.Show ();
		}

		public override void Hide ()
		{
			// Hiding the toolbar also hides both pop-up panels, so neither is left showing without
			// it.
			base.Hide ();
			colorPanel.Hide();
			linePanel.Hide();
		}

		public override void UpdateSprite ()
		{
			base.UpdateSprite ();
		}

		public override bool InitializationRequirementsMet(){
			// Initialization waits until manager exists, because the hierarchy builds its elements
			// through manager, and it runs only once.
			return !initialized && manager != null;
		}
		/// <summary>
		/// Initialize may run only when the base allows it and the requirements above hold.
		/// </summary>
		public override bool ReadyToInitialize(){
			return InitializationAllowed() && InitializationRequirementsMet();
		}

		/// <summary>
		/// Registers every toolbar element with the hierarchy, then records the left-to-right
		/// order: pencil, color, line, first separator, undo, redo, screenshot, delete, second
		/// separator, close.
		/// </summary>
		public override void Initialize(){
			int i = 0;
			base.Initialize();
			
			AddHierarchyElement(horizontalWrapper);
			AddHierarchyElement(panelWrapper);
			AddHierarchyElement(pencilButton);
			AddHierarchyElement(colorButton);
			AddHierarchyElement(lineButton);
			AddHierarchyElement(undoButton);
			AddHierarchyElement(redoButton);
			AddHierarchyElement(screenshotButton);
			AddHierarchyElement(deleteButton);
			AddHierarchyElement(toolCloseButton);

			// Every separator is registered, including extra ones appended by repeated
			// InitializeHierarchy calls, but only the first two enter the order below.
			for(i = 0; i < separators.Length; i++){
				AddHierarchyElement(separators[i]);
			}

			// The order is built by appending one element at a time. Optional entries (the two
			// separators and the screenshot button) are skipped when absent, so the remaining
			// buttons keep their relative order.
			GUIHierarchyElementRectTransformOrder sibling         = new GUIHierarchyElementRectTransformOrder();
			
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{pencilButton}).ToArray();
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{colorButton}).ToArray();
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{lineButton}).ToArray();
			if(separators.Length > 0){
				sibling.elements    = sibling.elements.Concat(new GUIHierarchyElement[]{separators[0]}).ToArray();
			}
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{undoButton}).ToArray();
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{redoButton}).ToArray();
			if(screenshotButton != null){
				sibling.elements    = sibling.elements.Concat(new GUIHierarchyElement[]{screenshotButton}).ToArray();
			}
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{deleteButton}).ToArray();
			if(separators.Length > 1){
				sibling.elements    = sibling.elements.Concat(new GUIHierarchyElement[]{separators[1]}).ToArray();
			}
			sibling.elements        = sibling.elements.Concat(new GUIHierarchyElement[]{toolCloseButton}).ToArray();
			
			// Passes the order to the base as a RectTransform order. It differs from the creation
			// order in InitializeHierarchy, where the screenshot button is created before undo and
			// redo.
			AddRectTransformOrder(sibling);
		}
		
		public override void InitializeCustomWindow ()
		{
			base.InitializeCustomWindow ();

			// Looks up the kDrawTool component on the custom window and hands it a reference back
			// to this toolbar; nothing is linked when either is missing.
			if(customWindow != null){
				drawTool = customWindow.gameObject.GetComponent<kDrawTool>();
				if(drawTool != null){
					drawTool.SetGUIHierarchyDrawTool(this);
				}
			}
		}

		public override void GetElementImageSettings ()
		{
			base.GetElementImageSettings ();

			// Replaces the image ids chosen by the base with the submenu header, body and footer
			// images.
			headerImageId   = "GUI Submenu Top";
			bodyImageId     = "GUI Submenu Body";
			footerImageId   = "GUI Submenu Bottom";
		}

		public override void SetupContentWrapperPadding ()
		{
			// Zero padding on all sides; the base setup is not called, so its padding is never
			// applied.
			contentWrapperPadding               = new RectOffset(0, 0, 0, 0);
		}
	
		public override void SetupCoreLayoutGroupSettings ()
		{
			// Builds fresh settings for all three sections without calling the base. Each
			// RectOffset is left, right, top, bottom, and only the footer's fixPadding has a
			// bottom value.
			headerLayoutGroupSettings                       = new GUIHierarchyElementLayoutGroupSettings();
			headerLayoutGroupSettings.padding               = new RectOffset(5, 5, 7, 2);
			headerLayoutGroupSettings.fixPadding            = new RectOffset(0, 4, 0, 0);
			headerLayoutGroupSettings.paddingMirror         = true;
			
			bodyLayoutGroupSettings                         = new GUIHierarchyElementLayoutGroupSettings();
			bodyLayoutGroupSettings.padding                 = new RectOffset(5, 5, 0, 0);
			bodyLayoutGroupSettings.fixPadding              = new RectOffset(0, 4, 0, 0);
			bodyLayoutGroupSettings.paddingMirror           = true;
			
			footerLayoutGroupSettings                       = new GUIHierarchyElementLayoutGroupSettings();
			footerLayoutGroupSettings.padding               = new RectOffset(5, 5, 5, 5);
			footerLayoutGroupSettings.fixPadding            = new RectOffset(0, 4, 0, 4);
			footerLayoutGroupSettings.paddingMirror         = true;
		}
		#endregion

		#region Hierarchy

		public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault){
			layoutDefault = _layoutDefault;
		}
		public virtual GUIHierarchyLayoutDefault GetLayoutDefault(){
			return layoutDefault;
		}

		/// <summary>
		/// Stores a pop-up panel under its type and stamps that type onto it; any other type is
		/// ignored and leaves both panel fields unchanged.
		/// </summary>
		public virtual void SetGUIHierarchyDrawToolPanel(GUIHierarchyWindowDrawToolPanel newGUIHierarchyDrawToolPanel, GUIHierarchyWindowDrawToolPanelType type){
			switch(type){
			case GUIHierarchyWindowDrawToolPanelType.Color:
				colorPanel = newGUIHierarchyDrawToolPanel;
				colorPanel.type = type;
				break;
			case GUIHierarchyWindowDrawToolPanelType.Line:
				linePanel = newGUIHierarchyDrawToolPanel;
				linePanel.type = type;
				linePanel.SetBrushSizeByLineWidthIndex(1); // 25 Default
				break;
			}
		}
		
		public override void InitializeHierarchy ()
		{
			base.InitializeHierarchy ();

			horizontalAlign             = HorizontalAlign.Center;
			verticalAlign               = VerticalAlign.Bottom;

			// The header is reduced to a fixed 6-unit strip.
			header.layoutElementSettings                            = header.GetBaseLayoutElement();
			header.layoutElementSettings.minHeight                  = 6f;
			header.layoutElementSettings.preferredHeight            = 6f;
			header.SetLayoutElement(header.layoutElementSettings);
			
			bodyContent.layoutGroupSettings                         = new GUIHierarchyElementLayoutGroupSettings();
			// The top and bottom padding of -4 lets the body content reach 4 units beyond the body
			// vertically on each side, with 8 units of padding on the left.
			bodyContent.layoutGroupSettings.padding                 = new RectOffset(8, 0, -4, -4);
			bodyContent.layoutGroupSettings.paddingMirror           = true;
			bodyContent.layoutGroupSettings.childForceExpandWidth   = true;
			bodyContent.SetVerticalLayoutGroup(bodyContent.layoutGroupSettings);
			
			// An existing wrapper is reused, and a missing one is created under the content
			// wrapper. Either way it becomes a centred horizontal row with flexible width 1,
			// filling the width available.
			if(horizontalWrapper == null){
				horizontalWrapper               = manager.CreateGUIHierarchyElement("horizontalWrapper", contentWrapper.rectTransform);
			}
			horizontalWrapper.layoutGroupSettings                   = new GUIHierarchyElementLayoutGroupSettings();
			horizontalWrapper.layoutGroupSettings.childAlignment    = TextAnchor.MiddleCenter;
			horizontalWrapper.layoutGroupSettings.childAlignmentMirror = true;
			horizontalWrapper.SetHorizontalLayoutGroup(horizontalWrapper.layoutGroupSettings);
			horizontalWrapper.layoutElementSettings                 = new GUIHierarchyElementLayoutElementSettings();
			horizontalWrapper.layoutElementSettings.flexibleWidth   = 1f;
			horizontalWrapper.SetLayoutElement(horizontalWrapper.layoutElementSettings);

			#region Custom Hierarchy
			// The panel wrapper is parented to the window's own RectTransform, not the content
			// wrapper, and ignores layout, so it takes no part in the toolbar's size.
			if(panelWrapper == null){
				panelWrapper                    = manager.CreateGUIHierarchyElement("panelWrapper", rectTransform);
			}
			panelWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.UpperLeft, Vector2.zero);
			panelWrapper.layoutElementSettings                      = new GUIHierarchyElementLayoutElementSettings();
			panelWrapper.layoutElementSettings.ignoreLayout         = true;
			panelWrapper.SetLayoutElement(panelWrapper.layoutElementSettings);
			
			// Unlike the two wrappers, the buttons are created anew on every call and parented to
			// the horizontal row in the order written here.
			pencilButton                        = CreateDrawToolButton("button_0_pencil", "GUI Draw Pencil",           horizontalWrapper.transform);
			colorButton                         = CreateDrawToolButton("button_1_color", "GUI Draw Color",             horizontalWrapper.transform);
			lineButton                          = CreateDrawToolButton("button_2_line", "GUI Draw Line Width 25",      horizontalWrapper.transform);
			// The name suffix uses the current separator count, so a first call names the two
			// separators button_3_separator0 and button_8_separator1.
			separators                          = separators.Concat(new GUIHierarchyImage[]{CreateDrawToolSeparator("button_3_separator"+separators.Length, "GUI Draw Separator")}).ToArray();
			screenshotButton                    = CreateDrawToolButton("button_4_screenshot", "GUI Draw Screenshot",   horizontalWrapper.transform);
			undoButton                          = CreateDrawToolButton("button_5_undo", "GUI Draw Undo",               horizontalWrapper.transform);
			redoButton                          = CreateDrawToolButton("button_6_redo", "GUI Draw Redo",               horizontalWrapper.transform);
			deleteButton                        = CreateDrawToolButton("button_7_delete", "GUI Draw Delete",           horizontalWrapper.transform);
			separators                          = separators.Concat(new GUIHierarchyImage[]{CreateDrawToolSeparator("button_8_separator"+separators.Length, "GUI Draw Separator")}).ToArray();
			toolCloseButton                     = CreateDrawToolButton("button_9_toolClose", "GUI Draw Close",         horizontalWrapper.transform);
			
			// The -1 sentinels force the next Update to apply colour index 1 and width index 1,
			// which is the width-25 icon the line button was created with.
			lastBrushColorIndex                 = -1;
			lastLineWidthIndex                  = -1;
			SetBrushColorByColorIndex(1);
			SetBrushSizeByLineWidthIndex(1);
			#endregion
		}
		
		public virtual GUIHierarchyButton CreateDrawToolButton(string name, string imageId, Transform parent){
			// The default icon size is 36 by 36, matching the separator height.
			return CreateDrawToolButton(name, imageId, parent, new Vector2(36f, 36f));
		}
		public virtual GUIHierarchyButton CreateDrawToolButton(string name, string imageId, Transform parent, Vector2 size){
			GUIHierarchyButton button                               = null;
			
			// Creates the button with the given image id and makes this window's GameObject its
			// click callback object; OnButtonClick later identifies the clicked button by
			// comparing references with the stored fields.
			button                                                  = manager.CreateGUIHierarchyButton(name, parent, "", imageId);
			button.SetClickCallbackObject(gameObject);
			
			// Empty settings give the button and its icon padding default horizontal layouts; only
			// the icon receives the preferred size.
			button.layoutGroupSettings                              = new GUIHierarchyElementLayoutGroupSettings();
			button.SetHorizontalLayoutGroup(button.layoutGroupSettings);
			
			button.iconPadding.layoutGroupSettings                  = new GUIHierarchyElementLayoutGroupSettings();
			button.iconPadding.layoutGroupSettings.padding          = new RectOffset(0, 0, 0, 0);
			button.iconPadding.layoutGroupSettings.paddingMirror    = true;
			button.iconPadding.SetHorizontalLayoutGroup(button.iconPadding.layoutGroupSettings);
			
			button.icon.layoutElementSettings                       = new GUIHierarchyElementLayoutElementSettings();
			button.icon.layoutElementSettings.preferredWidth        = size.x;
			button.icon.layoutElementSettings.preferredHeight       = size.y;
			button.icon.SetLayoutElement(button.icon.layoutElementSettings);
			
			return button;
		}
		public virtual GUIHierarchyImage CreateDrawToolSeparator(string name, string imageId){
			// Separators go straight into the horizontal row, 2 wide and 36 tall, so they line up
			// with default-sized buttons.
			GUIHierarchyImage separator                             = manager.CreateGUIHierarchyImage(name, horizontalWrapper.transform, imageId);
			separator.layoutGroupSettings                           = new GUIHierarchyElementLayoutGroupSettings();
			separator.SetHorizontalLayoutGroup(separator.layoutGroupSettings);
			separator.layoutElementSettings                         = new GUIHierarchyElementLayoutElementSettings();
			separator.layoutElementSettings.preferredWidth          = 2f;
			separator.layoutElementSettings.preferredHeight         = 36f;
			separator.SetLayoutElement(separator.layoutElementSettings);
			return separator;
		}
		#endregion

		#region Manager
		public override void SetManager ()
		{
			// This override and the auto-layout and content overrides below only forward to the
			// base, except UpdateAutoLayout.
			base.SetManager ();
		}
		#endregion

		#region AutoLayout
		public override void SetupAutoLayout ()
		{
			base.SetupAutoLayout ();
		}
		
		public override void UpdateAutoLayout ()
		{
			base.UpdateAutoLayout ();
			// After the base pass, every auto-layout update asks the layout default to reset the
			// draw tool image when one is set.
			if(layoutDefault != null){
				layoutDefault.ResetDrawToolImage();
			}
		}
		public override void LateUpdateAutoLayout ()
		{
			base.LateUpdateAutoLayout ();
		}
		public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
		{
			base.ForceUpdateAutoLayout (changeType);
		}
		public override void UpdateLayoutOrientation ()
		{
			base.UpdateLayoutOrientation ();
		}
		public override void UpdateAnimationStates ()
		{
			base.UpdateAnimationStates ();
		}
		#endregion

		#region Content
		public override void StartContentChange ()
		{
			base.StartContentChange ();
		}
		public override void DoContentChange ()
		{
			base.DoContentChange ();
		}
		public override void EndContentChange ()
		{
			base.EndContentChange ();
		}
		#endregion

		#region Functions

		//----ColorMenu
		public virtual void SetBrushColorByColorIndex(int _id){
			// Only records the index; Update applies the colour on its next run.
			brushColorIndex             = _id;
		}

		public virtual void SetBrushColor(Color _color){
			// Tints the colour button's icon, and does nothing if the button, icon or image is
			// missing.
			if(colorButton != null && colorButton.icon != null && colorButton.icon.image != null){
				colorButton.icon.image.color = _color;
			}
		}

		//----LineMenu
		public virtual void SetBrushSize(int _id){
			// Maps index 0–4 to the icon ids for widths 15, 25, 50, 75 and 100; for example, index
			// 3 gives "GUI Draw Line Width 75". Any other index adds no suffix, so the lookup uses
			// the prefix alone.
			string imageDataId              = "GUI Draw Line Width ";
			switch (_id){
			case 0:
				imageDataId                 += "15";
				break;
			case 1:
				imageDataId                 += "25";
				break;
			case 2:
				imageDataId                 += "50";
				break;
			case 3:
				imageDataId                 += "75";
				break;
			case 4:
				imageDataId                 += "100";
				break;
			}
			lineButton.icon.SetImageData(manager.GetImageData(imageDataId));
			lineButton.SetActiveState(true);
		}
		
		public virtual void SetBrushSizeByLineWidthIndex(int _id){
			// Like the colour setter, this only stores the index for Update.
			lineWidthIndex             = _id;
		}
		#endregion
		
		#region Inputstates
		public override void OnButtonClick (object[] _params)
		{
			int i = 0;
			base.OnButtonClick (_params);
			
			// _params must hold the pointer event at index 0 and the clicked button at index 1;
			// the casts throw if the types differ.
			PointerEventData eventData = (PointerEventData)_params[0];
			GUIHierarchyButton button = (GUIHierarchyButton)_params[1];
			
			// Each check is a separate if rather than an else-if, so the clicked button is tested
			// against every toolbar field.
			if(button == pencilButton) {
				Debug.Log(gameObject.name + " - if(button == pencilButton){");
				k.drawTool.DoSettingDrawMode(!k.drawTool.GetDrawMode());
			}
			if(button == undoButton) {
				Debug.Log(gameObject.name + " - if(button == undoButton){");
				k.drawTool.DoUndo();
			}
			if(button == redoButton) {
				Debug.Log(gameObject.name + " - if(button == redoButton){");
				k.drawTool.DoRedo();
			}
			if(button == colorButton) {
				Debug.Log(gameObject.name + " - if(button == colorButton){");
				if(colorPanel != null){
					if(!colorPanel.IsWindowShown()){
						colorPanel.Show();
					} else {
						colorPanel.Hide();
					}
				}
			}
			if(button == lineButton) {
				Debug.Log(gameObject.name + " - if(button == lineButton){");
				if(linePanel != null){
					if(!linePanel.IsWindowShown()){
						linePanel.Show();
					} else {
						linePanel.Hide();
					}
				}
			}
			if(button == screenshotButton) {
				Debug.Log(gameObject.name + " - if(button == screenshotButton){");
				// The routine returned by k.drawTool runs as a coroutine on this window, so it
				// stops if this GameObject is deactivated or destroyed.
				StartCoroutine(k.drawTool.DoScreenShot());
			}
			if(button == toolCloseButton) {
				Debug.Log(gameObject.name + " - if(button == toolCloseButton){");
				k.control.SetDrawing(false);
			}
			if(button == deleteButton) {
				Debug.Log(gameObject.name + " - if(button == deleteButton){");
				k.drawTool.DeleteAll(false);
			}
			
			// A click on a colour swatch passes the swatch's array position to the draw tool as
			// the colour index; swatch 2 selects index 2.
			if(colorPanel != null){
				for(i = 0; i < colorPanel.buttons.Length; i++){
					if(button == colorPanel.buttons[i]){
						k.drawTool.SetBrushColorByColorIndex(i);
						break;
					}
				}
			}
			// For width, the index is also stored on the line panel, so the panel's own selection
			// follows the click.
			if(linePanel != null){
				for(i = 0; i < linePanel.buttons.Length; i++){
					if(button == linePanel.buttons[i]){
						linePanel.SetBrushSizeByLineWidthIndex(i);
						k.drawTool.SetBrushSizeByLineWidthIndex(i);
						break;
					}
				}
			}
			
			// Any click other than the colour button closes an open colour panel, and the same
			// holds for the line panel. Picking a swatch or width therefore closes its panel,
			// while the panel's own button keeps the toggle above.
			if(button != colorButton && colorPanel != null && colorPanel.IsWindowShown()){
				colorPanel.Hide();
			}
			
			if(button != lineButton && linePanel != null && linePanel.IsWindowShown()){
				linePanel.Hide();
			}
		}

		public override void OnDrag(PointerEventData eventData)
		{
			// Drag and pointer events only forward to the base window.
			base.OnDrag(eventData);
		}
		
		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter (eventData);
		}
		
		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit (eventData);
		}
		public override void OnPointerClick(PointerEventData eventData)
		{
			base.OnPointerClick (eventData);
		}
		#endregion
	#endregion
}
