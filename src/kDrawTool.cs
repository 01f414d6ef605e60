/*
 * Lets the user draw freehand strokes over the scene and manages the drawing toolbar. Update turns
 * pointer positions into points on the y = 0 plane through drawingCamera, smooths them with a
 * four-entry ring buffer, and hands pairs of keypoints to DrawSection, which grows one quad-strip
 * mesh per stroke, with dot objects covering the start and sharp corners. Each new stroke and each
 * hide-all is pushed onto an undo stack; undo and redo only toggle objects active. OnGUI lays out
 * a fading toolbar with color and line-width sub-panels, mirrored for right-to-left layouts.
 * Turning draw mode on outside fullscreen is queued until OnControlBarHide.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class kDrawTool : kGUIBase {
	private Color brushColor = Color.black;
	/// <summary>
	/// Set through SetBrushSizeByLineWidthIndex as (index + 1) * 0.5, so 0.5 to 2.5 for five sizes;
	/// it is the stroke width and the dot scale.
	/// </summary>
	private float brushSize = 1.0f;
	private Vector2 keypointDistance;
	private Camera drawingCamera;
	/// <summary>
	/// DrawSection ends the current stroke once its mesh holds more than this many vertices; each
	/// section adds two or four.
	/// </summary>
	private int maxLineVertexCount = 20000;
	private DrawToolLineRendererStruct line;
	private Vector3 mousePos;
	/// <summary>
	/// Grows by 0.03 with each new stroke, so every stroke sits further along y than the ones
	/// before it.
	/// </summary>
	private float depthOffset;
	private GameObject penTipDot;
	private bool activeDrawMode;
	private bool drawingNow;
	/// <summary>
	/// Up to maxMousePosStackSize recent pointer positions, averaged by GetSmoothMousePos; the
	/// pointer is only used once the buffer is full.
	/// </summary>
	private Vector3[] mousePosStack;
	private int mousePosStackPointer;
	private int maxMousePosStackSize = 4 ;
	/// <summary>
	/// strokes and strokeMeshes are appended together in Update, so their last entries always
	/// belong to the stroke being drawn.
	/// </summary>
	private GameObject[] strokes = new GameObject[0];
	private GameObject[] dots = new GameObject[0];
	private Mesh[] strokeMeshes = new Mesh[0];
	private Vector3 p1, p2;
	/// <summary>
	/// Angle in degrees between consecutive segments above which DrawSection starts a new vertex
	/// pair and places a corner dot.
	/// </summary>
	private float lineBreakLimit = 30f;
	private Vector3 oldLineDirection;
	private float lineAngle;
	public Transform dotPrefab;
	[HideInInspector]
	public Transform sectionPrefab;
	[HideInInspector]
	public GameObject planePrefab;
	public Color[] colors;
	public float brushSpacing = 0.25f;
	private int colorsRowNumber = 3;
	private int colorsColumnNumber = 5;
	/// <summary>
	/// Used only to build skin texture names; the position in this array is the line-width index
	/// that maps to brushSize.
	/// </summary>
	private string[] lineWidthSizes = new string[] { "15", "25", "50", "75", "100" };
	private Texture2D[] lineWidthTextures = new Texture2D[0];
	private Texture2D[] lineWidthTexturesActive = new Texture2D[0];
	private Texture2D[] lineWidthPanelTextures = new Texture2D[0];
	private Texture2D[] lineWidthPanelTexturesActive = new Texture2D[0];
	private Texture2D pencilTextureEnabled;
	private Texture2D pencilTextureDisabled;
	private Texture2D colorTexture;
	private Texture2D paletteColorTexture;
	private Texture2D undoTextureEnabled;
	private Texture2D undoTextureDisabled;
	private Texture2D redoTextureEnabled;
	private Texture2D redoTextureDisabled;
	private Texture2D closeTextureEnabled;
	private Texture2D closeTextureDisabled;
	private Texture2D deleteTextureEnabled;
	private Texture2D deleteTextureDisabled;
	private Texture2D screenshotTextureEnabled;
	private Texture2D screenshotTextureDisabled;
	private Texture2D selectionTexture;
	private Texture2D separatorTexture;
	[Range(0f, 1f)]
	private float currentAlpha;
	private bool visible;
	/// <summary>
	/// Start values only; OnGUI recomputes the position every call and the size from the laid-out
	/// content on Repaint.
	/// </summary>
	private Rect toolBarRect = new Rect(300, 300, 275, 44);
	[HideInInspector]
	public GUIStyle backgroundStyle = new GUIStyle();
	[HideInInspector]
	public GUIStyle iconStyle = new GUIStyle();
	[HideInInspector]
	public GUIStyle paletteBackgroundStyle = new GUIStyle();
	[HideInInspector]
	public GUIStyle paletteIconStyle = new GUIStyle();
	[HideInInspector]
	public GUIStyle lineWidthBackgroundStyle = new GUIStyle();
	[HideInInspector]
	public GUIStyle lineWidthIconStyle = new GUIStyle();
	/// <summary>
	/// Placed directly above the toolbar; OnGUI and IsDrawingOutsideToolbarRect build the same
	/// rectangle from it.
	/// </summary>
	private Rect colorPanelRect = new Rect(0, 0, 188, 107);
	private Rect colorIconRect;
	private Rect lineWidthPanelRect = new Rect(0, 0, 144, 44);
	private Rect lineWidthIconRect;
	private DrawToolSubPanelType subPanelType;
	/// <summary>
	/// Entries below positionInUndoStack are applied; entries from that position to the end can be
	/// redone.
	/// </summary>
	private DrawToolUndoStackEntity[] undoStack = new DrawToolUndoStackEntity[0];
	private GUIFadingState fadingState;
	private int positionInUndoStack;
	public float fadeSpeed = 1.0f;
	private bool hasVisiblePlayer;
	private bool hasScreenshot;
	private bool takingScreenshot;
	private Color tempColor;
	protected GUIHierarchyWindowDrawTool guiHierarchyDrawTool;

	/// <summary>
	/// Picks the first palette color as the default brush, takes the Camera on this GameObject as
	/// drawingCamera and disables it in VR headset mode.
	/// </summary>
	public virtual void Start() {
		if (k.events) {
			k.events.AddToReceivers(this.gameObject, MessageSendingMethod.Broadcast, false);
		}
		if (colors.Length > 0) {
			brushColor = colors[0];
		}
		name = name.Replace("(Clone)", "");
		if (drawingCamera == null) {
			drawingCamera = GetComponent<Camera>();
			if (drawingCamera != null) {
				drawingCamera.depth = 0.002f;
				if (kGlobals.vrHeadsetMode) {
					drawingCamera.enabled = false;
				}
			}
		}
		
		// GameObject.Find gets only the last path segment, so any active object with that name is
		// deactivated.
		string[] vrHelpPath = "Prefabs/VrHelp/VrHelpUI".Split(new char[] { '/' });
		GameObject vrHelpGameObject = GameObject.Find(vrHelpPath[vrHelpPath.Length - 1]);
		if (vrHelpGameObject) {
			vrHelpGameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Uses Input.mousePosition even when touch input drives the drawing.
	/// </summary>
	public virtual bool IsDrawingInsideScreenRect()
	{
		var screenRect = new Rect(0, 0, Screen.width, Screen.height);
		return screenRect.Contains(Input.mousePosition);
	}

	/// <summary>
	/// Returns false when the pointer is over the open sub-panel, the current page, the control bar
	/// or k.toolBar.
	/// </summary>
	public virtual bool IsDrawingOutsideToolbarRect()
	{
		var outside = true;
		if (visible) {
			if (subPanelType == DrawToolSubPanelType.Color) {
				// Input has its origin at the bottom left and GUI rects at the top left, so y is
				// flipped before testing against the panel rect.
				var mousePos = kUtils.ReverseY(Input.mousePosition);
				var cPR = new Rect(k.data.IsRightToLeft() ? toolBarRect.xMin + toolBarRect.width - colorPanelRect.width : toolBarRect.xMin, toolBarRect.yMin - colorPanelRect.height, colorPanelRect.width, colorPanelRect.height);
				if (cPR.Contains(mousePos))
				{
					outside = false;
				}
			}
			if (subPanelType == DrawToolSubPanelType.LineWidth) {
				var mousePos = kUtils.ReverseY(Input.mousePosition);
				var cPR = new Rect(k.data.IsRightToLeft() ? toolBarRect.xMin + toolBarRect.width - lineWidthPanelRect.width : toolBarRect.xMin, toolBarRect.yMin - lineWidthPanelRect.height, lineWidthPanelRect.width, lineWidthPanelRect.height);
				if (cPR.Contains(mousePos))
				{
					outside = false;
				}
			}
		}
		if (k.pageManager && k.pageManager.GetCurrentPage()) {
			if (k.pageManager.GetCurrentPage().IsMouseOverPage() || k.pageManager.GetCurrentPage().IsTouchOverPage())
			{
				outside = false;
			}
		}
		if (k.controlBar) {
			if (k.controlBar.IsMouseOverBar() || k.controlBar.IsTouchOverBar())
			{
				outside = false;
			}
		}
		if (k.toolBar) {
			if (k.toolBar.IsMouseOverBar() || k.toolBar.IsTouchOverBar())
			{
				outside = false;
			}
		}
		return outside;
	}

	private bool buttonHeldDown = false;
	private bool inputIsFree = false;

	private kCameraControl currentCamera;
	private kCameraOrbit currentOrbitCamera;
	
	private GameObject newStroke;
	private MeshFilter strokeMF;
	private Mesh strokeMesh;
	private Material material;
	
	private Vector3 smoothMousePos;

	private bool queuedDrawMode;

	// Update is called once per frame
	public virtual void Update() {
		// drawingCamera follows activeDrawMode every frame; Start must have found a Camera,
		// because it is used here unchecked.
		drawingCamera.enabled = activeDrawMode;
		// A queued request is dropped once draw mode has actually become active.
		if (queuedDrawMode && activeDrawMode) {
			queuedDrawMode = false;
		}

		if (k.service != null) {
			if (k.service.UsingOnGUI()) {
				// With OnGUI in use, the free-input check also gets the GUI and GUIElement
				// exclusion flags.
				inputIsFree = k.input.IsMouseFree(FreeExclude.Text2D, FreeExclude.Text3D, FreeExclude.GUI, FreeExclude.GUIElement) && k.input.IsTouchFree(FreeExclude.Text2D, FreeExclude.Text3D, FreeExclude.GUI, FreeExclude.GUIElement);
			} else {
				inputIsFree = k.input.IsMouseFree(FreeExclude.Text2D, FreeExclude.Text3D) && k.input.IsTouchFree(FreeExclude.Text2D, FreeExclude.Text3D);
			}
		}
		
		// drawingNow keeps a stroke going even after the pointer moves over UI that would make
		// input not free.
		if (activeDrawMode && k.input != null && (inputIsFree || drawingNow) && !kGlobals.screenshot) {
			// TRANSLATE SCREEN POSITION INTO WORLD POSITION
			mousePos = Input.mousePosition;
			if (Input.touchCount > 0) {
				mousePos = Input.GetTouch(0).position;
			}
			mousePos = drawingCamera.ScreenToWorldPoint ( new Vector3 (mousePos.x, mousePos.y, 0f) );
			// All keypoints are flattened onto y = 0; height comes only from the stroke's position
			// and depthOffset.
			mousePos.y = 0f;
			
			// For example, brushSize 1.0 and brushSpacing 0.25 add a keypoint only after the
			// smoothed point moves more than 0.25 units.
			float minimumActiveDistance = brushSize * brushSpacing;

			// A new stroke starts on the first held frame with the pointer on screen and not over
			// the toolbar, panels, page or bars.
			if (!buttonHeldDown && Input.GetMouseButton(0) && IsDrawingInsideScreenRect() && IsDrawingOutsideToolbarRect() && !kGlobals.screenshot) {
				buttonHeldDown = true;

				drawingNow = true;

				// ADD NEW LINE
				newStroke = new GameObject("newStroke", typeof(MeshRenderer));
				newStroke.layer = 31;
				strokeMF = newStroke.AddComponent<MeshFilter>();
				strokeMesh = new Mesh();
				strokeMeshes = strokeMeshes.Concat(new Mesh[]{strokeMesh}).ToArray();
				
				strokes = strokes.Concat(new GameObject[]{newStroke}).ToArray();

				newStroke.transform.parent = transform;
				// The stroke is placed at depthOffset before the increment, so dots created
				// afterwards sit 0.03 further along y than their stroke.
				newStroke.transform.position = newStroke.transform.position + ( transform.position + new Vector3(0f, depthOffset, 0f) );
				depthOffset += 0.03f;

				// SET MATERIAL
				material = new Material(Shader.Find("Hidden/SYDALIO | DrawTool/Line"));
				material.color = brushColor;
				newStroke.GetComponent<Renderer>().material = material;
				
				strokeMF.sharedMesh = strokeMesh;
				
				line = new DrawToolLineRendererStruct();
				// The first keypoint is the raw pointer position, because the smoothing buffer is
				// still empty.
				line.keypoints = line.keypoints.Concat(new Vector3[]{mousePos}).ToArray();

				// The entry holds the stroke and two dots at the start point; RegisterUndo moves
				// positionInUndoStack past it, which DrawSection relies on to find this entry.
				RegisterUndo(new GameObject[]{newStroke, DrawDot(mousePos), DrawDot(mousePos)}, DrawToolDrawingEventType.strokeCreated);

				// The second dot becomes the pen tip and follows the pointer, so it ends up
				// capping the end of the stroke.
				penTipDot = dots[dots.Length - 1];
			}
			
			else if (drawingNow && Input.GetMouseButton(0) && !kGlobals.screenshot) {
				buttonHeldDown = true;
				
				// GetSmoothMousePos is always preceded by RecordMousePos here, so the buffer holds
				// at least one point when averaged.
				RecordMousePos(mousePos);
				smoothMousePos = GetSmoothMousePos();
				
				// FIRST SET DISTANCE FROM THE LAST SET KEYPOINT
				float lastKeypointDistance = 0f;
				if (line.keypoints.Length > 0) {
					lastKeypointDistance = Vector3.Distance(line.keypoints[line.keypoints.Length - 1], smoothMousePos);
				}
				
				// ADD NEW POINTS TO LINE
				if (lastKeypointDistance > minimumActiveDistance) {
					line.keypoints = line.keypoints.Concat(new Vector3[]{smoothMousePos}).ToArray();
					DrawSection();
				}
				
				penTipDot.transform.position = transform.position + smoothMousePos + new Vector3(0f, depthOffset, 0f);
			}
			
			else if (drawingNow && Input.GetMouseButtonUp(0)) {
				buttonHeldDown = false;

				drawingNow = false;

				ResetSmoothMousePos();
			}
		} else {
			// Leaving draw mode, losing free input or starting a screenshot drops any stroke in
			// progress.
			drawingNow = false;
			
			ResetSmoothMousePos();

			buttonHeldDown = false;
		}
	}

	/// <summary>
	/// Averages the buffered points; e.g. (0,0,0), (1,0,0), (2,0,0) and (3,0,0) give (1.5,0,0), so
	/// the result trails the pointer.
	/// </summary>
	public virtual Vector3 GetSmoothMousePos()
	{
		var avgMousePos = new Vector3();
		foreach(var i in mousePosStack)
		{
			avgMousePos += i;
		}
		return avgMousePos / mousePosStack.Length;
	}
	
	public virtual void ResetSmoothMousePos()
	{
		mousePosStack = new Vector3[0];
		mousePosStackPointer = 0;
	}
	
	/// <summary>
	/// Appends until four points are held, then overwrites in ring order: the fifth write goes to
	/// index 0, the sixth to 1, and so on.
	/// </summary>
	public virtual void RecordMousePos(Vector3 mousePos)
	{
		if (mousePosStack == null)
		{
			mousePosStack = new Vector3[0];
			mousePosStackPointer = 0;
		}
		if (mousePosStack.Length < maxMousePosStackSize)
		{
			mousePosStack = mousePosStack.Concat(new Vector3[]{mousePos}).ToArray();
		}
		else
		{
			if (mousePosStackPointer >= maxMousePosStackSize)
			{
				mousePosStackPointer = 0;
			}
			mousePosStack[mousePosStackPointer] = mousePos;
			mousePosStackPointer++;
		}
	}
	
	/// <summary>
	/// Places a dot at p relative to this transform at the current depthOffset, tinted and scaled
	/// to the brush, and appends it to dots.
	/// </summary>
	public virtual GameObject DrawDot( Vector3 p ) {
		Transform newDot = Instantiate(dotPrefab, transform.position + p + new Vector3(0f, depthOffset, 0f), Quaternion.identity) as Transform;
		newDot.GetComponent<Renderer>().material.color = brushColor;
		newDot.parent = transform;
		newDot.localScale = new Vector3(brushSize, brushSize, brushSize);
		newDot.gameObject.layer = 31;
		dots = dots.Concat(new GameObject[]{newDot.gameObject}).ToArray();
		return newDot.gameObject;
	}

	/// <summary>
	/// Adds one quad between the last two keypoints, half a brush width to each side. For p1
	/// (0,0,0), p2 (1,0,0) and brushSize 1, the perpendicular is (0,0,1) and the vertices are
	/// p1±(0,0,0.5) and p2∓(0,0,0.5).
	/// </summary>
	public virtual void DrawSection() {
		p1 = line.keypoints[line.keypoints.Length - 2];
		p2 = line.keypoints[line.keypoints.Length - 1];

		Vector3 p1p2direction = (p2 - p1).normalized;
		Vector3 p1p2perpendicular = Vector3.Cross(p1p2direction, Vector3.up).normalized;
		
		Mesh thisMesh = strokeMeshes[strokeMeshes.Length - 1];
		
		// CAN'T HANDLE LINES BIGGER THAN 65535 VERTICES!
		if (thisMesh.vertices.Length > maxLineVertexCount) {
			// Stopping here ends the stroke; a dot at p1 is added to the current undo entry so it
			// hides with the stroke.
			drawingNow = false;
			undoStack[positionInUndoStack - 1].registeredObjects = undoStack[positionInUndoStack - 1].registeredObjects.Concat(new GameObject[]{DrawDot(p1)}).ToArray();
			return;
		}
		
		// IF LINE GETS INTO A NEW DIRECTION ALLOW A BREAKING CORNER
		lineAngle = Vector3.Angle(oldLineDirection, p1p2direction);
		
		// ADD NEW VERTICES (LEFT, RIGHT MID ...)
		if (line.keypoints.Length < 3 || lineAngle > lineBreakLimit) {
			thisMesh.vertices = thisMesh.vertices.Concat(new Vector3[]{p1 + p1p2perpendicular * brushSize * 0.5f}).ToArray();
			thisMesh.vertices = thisMesh.vertices.Concat(new Vector3[]{p1 - p1p2perpendicular * brushSize * 0.5f}).ToArray();
		} else {
			thisMesh.vertices[thisMesh.vertices.Length - 2] = Vector3.Lerp(thisMesh.vertices[thisMesh.vertices.Length - 2], p1 + p1p2perpendicular * brushSize * 0.5f, 0.5f);
			thisMesh.vertices[thisMesh.vertices.Length - 1] = Vector3.Lerp(thisMesh.vertices[thisMesh.vertices.Length - 1], p1 - p1p2perpendicular * brushSize * 0.5f, 0.5f);
		}
		thisMesh.vertices = thisMesh.vertices.Concat(new Vector3[]{p2 - p1p2perpendicular * brushSize * 0.5f}).ToArray();
		thisMesh.vertices = thisMesh.vertices.Concat(new Vector3[]{p2 + p1p2perpendicular * brushSize * 0.5f}).ToArray();
		
		// ADD NEW TRIANGLES
		int numberOfVertices = thisMesh.vertices.Length;				
		
		// With four fresh vertices n-4..n-1 the triangles are (n-2,n-3,n-4) and (n-1,n-2,n-4);
		// e.g. for n = 4, (2,1,0) and (3,2,0).
		if (line.keypoints.Length < 3 || lineAngle > lineBreakLimit) {
			thisMesh.triangles = thisMesh.triangles.Concat(new int[]{numberOfVertices - 2, numberOfVertices - 3, numberOfVertices - 4, numberOfVertices - 1, numberOfVertices - 2, numberOfVertices - 4}).ToArray();
		} else {
			thisMesh.triangles = thisMesh.triangles.Concat(new int[]{numberOfVertices - 4, numberOfVertices - 3, numberOfVertices - 2, numberOfVertices - 1, numberOfVertices - 2, numberOfVertices - 3}).ToArray();
		}

		if (lineAngle > lineBreakLimit) {
			// A dot at the corner covers the gap between the two vertex pairs and joins the
			// stroke's undo entry so undo hides it too.
			undoStack[positionInUndoStack - 1].registeredObjects = undoStack[positionInUndoStack - 1].registeredObjects.Concat(new GameObject[]{DrawDot(p1)}).ToArray();		
		}
		
		oldLineDirection = p1p2direction;
		
		// SET THIS MESH
		strokes[strokes.Length - 1].GetComponent<MeshFilter>().sharedMesh = thisMesh;
	}

	/// <summary>
	/// Tints the icon with the brush color; the rect is read only on Repaint because GetLastRect
	/// has no real layout during other events.
	/// </summary>
	public virtual void DrawColorIcon() {
		var originalColor = GUI.contentColor;
		var contentStyle = new GUIStyle();
		GUI.contentColor = brushColor;
		if (GUILayout.Button(colorTexture, iconStyle)) {
			ShowColorIconsPanel();
		}
		if (Event.current.type == EventType.Repaint) {
			colorIconRect = GUILayoutUtility.GetLastRect();
		}
		GUI.contentColor = originalColor;
	}

	/// <summary>
	/// Lays out a 3 by 5 grid where cell (row, column) shows colors[row * 5 + column], e.g. row 1,
	/// column 2 is index 7; cells past the palette get flexible space.
	/// </summary>
	public virtual void DrawColorIcons() {
		var row = 0;
		var column = 0;
		GUILayout.BeginHorizontal();
		var originalColor = GUI.contentColor;
		GUILayout.BeginVertical();
		for (row = 0; row < colorsRowNumber; row++)
		{
			GUILayout.BeginHorizontal();
			for (column = 0; column < colorsColumnNumber; column++)
			{
				var i = row * colorsColumnNumber + column;
				if (colors.Length > i) {
					GUI.contentColor = colors[i];
					if (GUILayout.Button(paletteColorTexture, paletteIconStyle)) {
						// Picking a color also closes the sub-panel.
						SetBrushColorByColorIndex(i);
						if (subPanelType != DrawToolSubPanelType.None) {
							subPanelType = DrawToolSubPanelType.None;
						}
					}
				} else {
					//layout empty space
					GUILayout.FlexibleSpace();
				}
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUI.contentColor = originalColor;
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Clicking the same icon again closes its panel; opening one panel replaces the other.
	/// </summary>
	public virtual void ShowColorIconsPanel() {
		if (subPanelType == DrawToolSubPanelType.Color) {
			subPanelType = DrawToolSubPanelType.None;
		} else {
			subPanelType = DrawToolSubPanelType.Color;
		}
	}

	public virtual void DrawLineWidthIcon()
	{
		// Inverts the size formula: brushSize 0.5 gives index 0, 1.0 gives 1, 2.5 gives 4.
		if (GUILayout.Button(lineWidthTexturesActive[Mathf.FloorToInt((brushSize * 2) - 1)], iconStyle))
		{
			ShowLineWidthIconsPanel ();
		}
		if (Event.current.type == EventType.Repaint) {
			lineWidthIconRect = GUILayoutUtility.GetLastRect();
		}
	}
	
	public virtual void DrawLineWidthIcons()
	{
		var i = 0;
		GUILayout.BeginHorizontal();
		for (i = 0; i < lineWidthPanelTextures.Length; i++)
		{
			// In right-to-left layouts icons are drawn in reverse order. Both the highlight and
			// the click use the reversed index li.
			var li = k.data.IsRightToLeft() ? lineWidthPanelTextures.Length - 1 - i : i;
			// The exact comparison matches when brushSize was set through
			// SetBrushSizeByLineWidthIndex, which uses the same formula; e.g. li 2 is highlighted
			// at 1.5.
			if (GUILayout.Button(brushSize == (li + 1) * 0.5f ? lineWidthPanelTexturesActive[li] : lineWidthPanelTextures[li], lineWidthIconStyle))
			{
				SetBrushSizeByLineWidthIndex(li);
				if (subPanelType != DrawToolSubPanelType.None) {
					subPanelType = DrawToolSubPanelType.None;
				}
			}
		}
		GUILayout.EndHorizontal();
	}

	public virtual void ShowLineWidthIconsPanel()
	{
		if (subPanelType == DrawToolSubPanelType.LineWidth)
		{
			subPanelType = DrawToolSubPanelType.None;
		}
		else
		{
			subPanelType = DrawToolSubPanelType.LineWidth;
		}
	}

	/// <summary>
	/// Shown only when kGlobals.telrilia is set and UseScreenshot has been called.
	/// </summary>
	public virtual void DrawScreenshotIcon() {
		if (kGlobals.telrilia) {
			if (hasScreenshot) {
				if (GUILayout.Button(screenshotTextureDisabled, iconStyle)) {
					StartCoroutine(DoScreenShot());
				}
			}
		}
	}

	/// <summary>
	/// Hides the toolbar but keeps draw mode and the strokes, waits three frames, then requests the
	/// screenshot; OnScreenshotTaken shows the toolbar again.
	/// </summary>
	public virtual System.Collections.IEnumerator DoScreenShot() {
		takingScreenshot = true;
		SetVisible(false, true);
		yield return StartCoroutine(kUtils.WaitFrames(3));
		k.control.SetScreenshot(true);
	}

	public virtual void DrawPencilIcon() {
		// Turning off goes straight to DoSettingDrawMode and leaves fullscreen as it is; turning
		// on goes through SetDrawMode.
		if (GUILayout.Button(activeDrawMode ? pencilTextureEnabled : pencilTextureDisabled, iconStyle)) {
			if (activeDrawMode) {
				DoSettingDrawMode(false);
			} else {
				SetDrawMode(true);
			}
		}
	}

	public virtual bool IsTakingScreenshot() {
		return takingScreenshot;
	}

	public virtual bool GetDrawMode() {
		return activeDrawMode;
	}

	public virtual bool GetQueuedDrawMode() {
		return queuedDrawMode;
	}

	/// <summary>
	/// Completes a switch queued by SetDrawMode; it only ever switches draw mode on.
	/// </summary>
	public virtual void OnControlBarHide() {
		if (queuedDrawMode) {
			queuedDrawMode = false;
			DoSettingDrawMode(true);
		}
	}

	/// <summary>
	/// In fullscreen the mode switches at once. Otherwise the switch is queued and fullscreen is
	/// requested; OnControlBarHide applies the queued mode later. The queued path switches to true
	/// only, so turning off outside fullscreen goes through DoSettingDrawMode(false).
	/// </summary>
	public virtual void SetDrawMode(bool _state) {
		if (kGlobals.fullScreen) {
			if (k.menuButtonBar) {
				if (_state) {
					// In fullscreen the bars, windows and page are hidden immediately, because the
					// mode changes in the same call.
					k.menuButtonBar.HideImmediate();
					k.windowManager.HideActiveWindowsForDrawing();
					k.pageManager.HidePageImmediate();
				} else {
					k.menuButtonBar.Show();
				}
			}
			DoSettingDrawMode(_state);
		} else {
			// Outside fullscreen, fullscreen is requested and the mode change waits for
			// OnControlBarHide.
			queuedDrawMode = true;
			if (k.control) {
				k.control.SetFullScreen(_state);
			}
			if (k.menuButtonBar) {
				if (_state) {
					k.menuButtonBar.Hide();
					k.windowManager.HideActiveWindowsForDrawing();
					k.pageManager.HidePageImmediate();
				} else {
					k.menuButtonBar.Show();
				}
			}
		}
	}

	/// <summary>
	/// Overload that passes true for _freeze.
	/// </summary>
	public virtual void DoSettingDrawMode(bool _state) {
		DoSettingDrawMode(_state, true);
	}

	/// <summary>
	/// Nothing changes without k.cameraManager. The orbit component lookup is cached and repeated
	/// only when the current camera's transform differs.
	/// </summary>
	public virtual void DoSettingDrawMode(bool _state, bool _freeze) {
		if (k.cameraManager != null) {
			currentCamera = k.cameraManager.GetCurrentCamera ();
			if (currentCamera != null) {
				if (currentOrbitCamera == null || currentOrbitCamera.transform != currentCamera.transform) {
					currentOrbitCamera = currentCamera.gameObject.GetComponent<kCameraOrbit> ();
				}
			}
			if (activeDrawMode != _state) {
				activeDrawMode = _state;
				if (activeDrawMode) {
					if (currentCamera != null) {
						// Freezing keeps the camera still while the pointer draws.
						currentCamera.freezed = true;
					}
					if (k.events) {
						k.events.DoDrawToolPencilClick(true);
					}
				} else {
					if (currentCamera != null) {
						// UPDATE ORBIT CAMERA VECTOR
						if (currentOrbitCamera != null) {
							// Lets the orbit camera take over its current position before it is
							// unfrozen.
							currentOrbitCamera.UpdateDesiredVariables ();
						}
						currentCamera.freezed = false;
					}
					if (k.events) {
						k.events.DoDrawToolPencilClick(false);
					}
					// Hiding first registers an allDeleted entry, which CleanUpAndEmptyUndoStack
					// then discards together with the strokes.
					DeleteAll(false);
					CleanUpAndEmptyUndoStack();
				}
			}
		}
	}

	public virtual bool IsRedoAvailable() {
		return positionInUndoStack < undoStack.Length;
	}

	public virtual bool IsUndoAvailable() {
		return positionInUndoStack > 0;
	}

	public virtual void DrawUndoIcon() {
		// In right-to-left layouts this button shows the redo artwork, matching the reversed
		// toolbar order; the action is still undo.
		if (GUILayout.Button(IsUndoAvailable() ? k.data.IsRightToLeft() ? redoTextureEnabled : undoTextureEnabled : k.data.IsRightToLeft() ? redoTextureDisabled : undoTextureDisabled, iconStyle)) {
			DoUndo();
		}
	}

	public virtual void DrawRedoIcon() {
		if (GUILayout.Button(IsRedoAvailable() ? k.data.IsRightToLeft() ? undoTextureEnabled : redoTextureEnabled : k.data.IsRightToLeft() ? undoTextureDisabled : redoTextureDisabled, iconStyle)) {
			DoRedo();
		}
	}

	public virtual void DrawDeleteIcon() {
		// Hides every visible stroke and dot as one undoable step.
		if (GUILayout.Button(deleteTextureDisabled, iconStyle)) {
			DeleteAll(false);
		}
	}

	public virtual void DrawCloseIcon() {
		if (GUILayout.Button(closeTextureDisabled, iconStyle)) {
			k.control.SetDrawing(false);
		}
	}

	public virtual void DrawSeparator() {
		GUILayout.Box(separatorTexture, iconStyle);
	}

	/// <summary>
	/// Draws nothing unless k.service uses OnGUI. Alpha moves by fadeSpeed per second and the fade
	/// ends once it reaches 0 or 1.
	/// </summary>
	public virtual void OnGUI() {
		if (k.service != null && k.service.UsingOnGUI()) {

			// SET FADING ALPHA
			if (fadingState == GUIFadingState.FadingIn) {
				currentAlpha = Mathf.Clamp01(currentAlpha + fadeSpeed * Time.deltaTime);
			}

			if (fadingState == GUIFadingState.FadingOut) {
				currentAlpha = Mathf.Clamp01(currentAlpha - fadeSpeed * Time.deltaTime);
			}
			
			if (currentAlpha == 0f || currentAlpha == 1f) {
				fadingState = GUIFadingState.None;
			}

			if (visible) {
				tempColor = GUI.color;
				// In VR the toolbar is drawn fully transparent.
				tempColor.a = kGlobals.vr ? 0f : currentAlpha;
				GUI.color = tempColor;
				int w = (int)toolBarRect.width;
				int h = (int)toolBarRect.height;
				// Centered in kScreen.rect unless wider than it; e.g. left 0, width 1024 and
				// toolbar width 275 give x = 374.
				int x = (int)(toolBarRect.width > kScreen.rect.width ? kScreen.rect.left : (kScreen.rect.left + kScreen.rect.width * 0.5f - toolBarRect.width * 0.5f));
				// Rises 1.11 toolbar heights above the bottom, or 2.25 with a visible player; e.g.
				// bottom 768 and height 44 give y = 719, or 669.
				int y = (int)(kScreen.rect.bottom - toolBarRect.height * (hasVisiblePlayer ? 2.25f : 1.11f));
				toolBarRect = new Rect(x, y, w, h);
				GUILayout.BeginArea(toolBarRect, backgroundStyle);
				GUILayout.BeginHorizontal();
				
				// TOP: TOOL | PENCIL
				GUILayout.BeginHorizontal();
				// Right-to-left layouts get the same buttons in reverse order.
				if (k.data.IsRightToLeft())
				{
					DrawCloseIcon();
					DrawSeparator();
					DrawDeleteIcon();
					DrawRedoIcon();
					DrawUndoIcon();
					DrawScreenshotIcon();
					DrawSeparator();
					DrawLineWidthIcon();
					DrawColorIcon();
					DrawPencilIcon ();
				}
				else
				{
					DrawPencilIcon ();
					DrawColorIcon();
					DrawLineWidthIcon();
					DrawSeparator();
					DrawScreenshotIcon();
					DrawUndoIcon();
					DrawRedoIcon();
					DrawDeleteIcon();
					DrawSeparator();
					DrawCloseIcon();
				}
				
				GUILayout.EndHorizontal();
				// The measured size is used for the next layout, so the first frame uses the 275
				// by 44 start size.
				if (Event.current.type == EventType.Repaint) {
					toolBarRect.width = GUILayoutUtility.GetLastRect().width + backgroundStyle.padding.horizontal;
					toolBarRect.height = GUILayoutUtility.GetLastRect().height + backgroundStyle.padding.vertical;
				}
				
				GUILayout.FlexibleSpace();
				
				GUILayout.EndHorizontal();
				GUILayout.EndArea();

				if (subPanelType != DrawToolSubPanelType.None) {
					if (subPanelType == DrawToolSubPanelType.Color) {
						// Right-to-left aligns the panel with the toolbar's right edge, otherwise
						// with its left edge.
						GUILayout.BeginArea (new Rect(k.data.IsRightToLeft() ? toolBarRect.xMin + toolBarRect.width - colorPanelRect.width : toolBarRect.xMin, toolBarRect.yMin - colorPanelRect.height, colorPanelRect.width, colorPanelRect.height), paletteBackgroundStyle);
						GUILayout.BeginHorizontal();
						GUILayout.BeginHorizontal();
						DrawColorIcons();
						GUILayout.EndHorizontal();
						if (Event.current.type == EventType.Repaint) {
							colorPanelRect.width = GUILayoutUtility.GetLastRect().width + paletteBackgroundStyle.padding.horizontal;
							colorPanelRect.height = GUILayoutUtility.GetLastRect().height + paletteBackgroundStyle.padding.vertical;
						}
						GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal();
						GUILayout.EndArea();
					} else {
						GUILayout.BeginArea (new Rect(k.data.IsRightToLeft() ? toolBarRect.xMin + toolBarRect.width - lineWidthPanelRect.width : toolBarRect.xMin, toolBarRect.yMin - lineWidthPanelRect.height, lineWidthPanelRect.width, lineWidthPanelRect.height), lineWidthBackgroundStyle);
						GUILayout.BeginHorizontal();
						GUILayout.BeginHorizontal();
						DrawLineWidthIcons();
						GUILayout.EndHorizontal();
						if (Event.current.type == EventType.Repaint) {
							// Position values copied here are not used, because BeginArea builds
							// its rect from the toolbar each time.
							lineWidthPanelRect = GUILayoutUtility.GetLastRect();
							lineWidthPanelRect.width = GUILayoutUtility.GetLastRect().width + lineWidthBackgroundStyle.padding.horizontal;
							lineWidthPanelRect.height = GUILayoutUtility.GetLastRect().height + lineWidthBackgroundStyle.padding.vertical;
						}
						GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal();
						GUILayout.EndArea();
					}
				}
				
				tempColor = GUI.color;
				// Restores full alpha so GUI drawn after this is not faded.
				tempColor.a = 1f;
				GUI.color = tempColor;
			}
		}
	}

	public virtual void SetBrushSize(float size)
	{
		brushSize = size;
	}
	
	/// <summary>
	/// Index 0 gives 0.5 and index 4 gives 2.5; the hierarchy tool gets the same index.
	/// </summary>
	public virtual void SetBrushSizeByLineWidthIndex(int _id)
	{
		SetBrushSize((_id + 1) * 0.5f);
		if (guiHierarchyDrawTool) {
			guiHierarchyDrawTool.SetBrushSizeByLineWidthIndex(_id);
		}
	}
	
	public virtual void SetBrushColor(Color _color)
	{
		brushColor = _color;
		if (guiHierarchyDrawTool) {
			guiHierarchyDrawTool.SetBrushColor(_color);
		}
	}
	
	/// <summary>
	/// An out-of-range index leaves the color unchanged but is still forwarded.
	/// </summary>
	public virtual void SetBrushColorByColorIndex(int _id) {
		if (colors.Length > _id) {
			brushColor = colors[_id];
		}
		if (guiHierarchyDrawTool) {
			guiHierarchyDrawTool.SetBrushColorByColorIndex(_id);
		}
	}

	/// <summary>
	/// Keeps only the entries below positionInUndoStack; e.g. with five entries and position 3,
	/// indices 0 to 2 remain.
	/// </summary>
	public virtual void RemoveUnnecessaryUndoItems() {
		// REMOVE UNNECESSARY ITEMS FROM UNDO-STACK
		// THAT WOULD BE ITEMS AFTER THE CURRENT POINTER POSITION
		if (undoStack.Length > positionInUndoStack) {
			var tempArray = new DrawToolUndoStackEntity[0];
			for (int i = 0; i < positionInUndoStack; i++) {
				tempArray = tempArray.Concat(new DrawToolUndoStackEntity[]{undoStack[i]}).ToArray();
			}
			undoStack = tempArray;
		}
	}

	public virtual void RegisterUndo(GameObject[] o, DrawToolDrawingEventType e) {
		// Incremented before truncating, so one undone slot survives; e.g. length 3, position 1
		// becomes position 2, indices 0 and 1 are kept, and the else branch overwrites index 1
		// with the new entry.
		positionInUndoStack++;

		RemoveUnnecessaryUndoItems();
		
		// DON'T ALLOW TO SAVE DUPLICATES IN A ROW AT THE END OF THE LIST AGAIN
		if (e == DrawToolDrawingEventType.allDeleted && undoStack.Length > 0 && undoStack[undoStack.Length - 1].registeredEvent == DrawToolDrawingEventType.allDeleted) {
			return;
		}

		if (positionInUndoStack > undoStack.Length) {
			undoStack = undoStack.Concat(new DrawToolUndoStackEntity[]{new DrawToolUndoStackEntity(o, e)}).ToArray();
		} else {
			undoStack[positionInUndoStack - 1] = new DrawToolUndoStackEntity(o, e);
			
			for (int i = positionInUndoStack; i < undoStack.Length; i++) {
				undoStack[i] = null;
			}
		}
	}

	/// <summary>
	/// Destroys the stroke objects, clears the stroke list and empties the undo history.
	/// </summary>
	public virtual void CleanUpAndEmptyUndoStack() {
		foreach (GameObject stroke in strokes) {
			DestroyImmediate(stroke);
		}

		strokes = new GameObject[0];
		positionInUndoStack = 0;
		undoStack = new DrawToolUndoStackEntity[0];
	}

	/// <summary>
	/// Undoing a stroke hides it and its dots; undoing a hide-all reactivates what it hid. The
	/// hierarchy image is reset even when there is nothing to undo.
	/// </summary>
	public virtual void DoUndo() {
		if (positionInUndoStack > 0) {
			positionInUndoStack--;

			if (undoStack[positionInUndoStack].registeredEvent == DrawToolDrawingEventType.strokeCreated) {
				foreach(var o in undoStack[positionInUndoStack].registeredObjects) {
					o.SetActive(false);
				}
			}
			else if (undoStack[positionInUndoStack].registeredEvent == DrawToolDrawingEventType.allDeleted) {
				foreach(var o in undoStack[positionInUndoStack].registeredObjects) {
					o.SetActive(true);
				}
			}
		}

		if (guiHierarchyDrawTool != null) {
			guiHierarchyDrawTool.ResetDrawToolImage();
		}
	}

	/// <summary>
	/// Mirrors DoUndo on the entry at positionInUndoStack, then moves past it.
	/// </summary>
	public virtual void DoRedo() {
		if (positionInUndoStack < undoStack.Length) {
			if (undoStack[positionInUndoStack].registeredEvent == DrawToolDrawingEventType.strokeCreated) {
				foreach (var o in undoStack[positionInUndoStack].registeredObjects) {
					o.SetActive(true);
				}
			}
			else if (undoStack[positionInUndoStack].registeredEvent == DrawToolDrawingEventType.allDeleted) {
				foreach (var o in undoStack[positionInUndoStack].registeredObjects) {
					o.SetActive(false);
				}
			}
			positionInUndoStack++;
		}

		if (guiHierarchyDrawTool != null) {
			guiHierarchyDrawTool.ResetDrawToolImage();
		}
	}

	/// <summary>
	/// With p true, strokes, dots and meshes are destroyed and the lists emptied without an undo
	/// entry. With p false, active objects are hidden and one allDeleted entry is registered, so a
	/// single undo brings them all back.
	/// </summary>
	public virtual void DeleteAll(bool p) {
		var allDeletedMeshes = new GameObject[0];

		foreach(var stroke in strokes) {
			if (p) {
				stroke.GetComponent<MeshFilter>().mesh = null;
				stroke.GetComponent<MeshFilter>().sharedMesh = null;
				DestroyImmediate(stroke);
			} else {
				// Objects already hidden by undo are skipped, so undoing the hide-all does not
				// bring them back.
				if (stroke.activeSelf) {
					allDeletedMeshes = allDeletedMeshes.Concat(new GameObject[]{stroke}).ToArray();
					stroke.SetActive(false);
				}
			}
		}

		foreach(var dot in dots) {
			if (p) {
				dot.GetComponent<MeshFilter>().mesh = null;
				dot.GetComponent<MeshFilter>().sharedMesh = null;
				DestroyImmediate(dot);
			} else {
				if (dot.activeSelf) {
					allDeletedMeshes = allDeletedMeshes.Concat(new GameObject[]{dot}).ToArray();
					dot.SetActive(false);
				}
			}
		}

		if (p) {
			for(int i = 0; i < strokeMeshes.Length; i++) {
				strokeMeshes[i].Clear();
				DestroyImmediate(strokeMeshes[i]);
			}
			strokeMeshes = new Mesh[0];
			strokes = new GameObject[0];
			dots = new GameObject[0];
		}

		if (allDeletedMeshes.Length > 0) {
			RegisterUndo(allDeletedMeshes, DrawToolDrawingEventType.allDeleted);
		}

		if (guiHierarchyDrawTool != null) {
			guiHierarchyDrawTool.ResetDrawToolImage();
		}
	}
	
	/// <summary>
	/// Destroys everything, resets undo, leaves draw mode and fullscreen.
	/// </summary>
	public virtual void Close() {
		DeleteAll(true);
		CleanUpAndEmptyUndoStack();
		DoSettingDrawMode(false);
		if (k.control) {
			k.control.SetFullScreen(false);
		}
		if (guiHierarchyDrawTool != null) {
			guiHierarchyDrawTool.ResetDrawToolImage();
		}
	}
	
	/// <summary>
	/// In fullscreen the toolbar appears at full alpha at once; otherwise it fades in from the
	/// current alpha. Draw mode is requested in both cases.
	/// </summary>
	public virtual void Show() {
		if (kGlobals.fullScreen) {
			if (k.popupMenu) {
				k.popupMenu.HideImmediate();
			}
			currentAlpha = 1f;
		} else if (k.popupMenu) {
			k.popupMenu.Hide();
		}
		fadingState = GUIFadingState.FadingIn;
		visible = true;
		
		SetDrawMode(true);

		if (guiHierarchyDrawTool != null) {
			guiHierarchyDrawTool.Show();
		}
	}
	
	/// <summary>
	/// visible is cleared at once, so OnGUI stops drawing the toolbar, and Close discards all
	/// strokes.
	/// </summary>
	public virtual void Hide() {
		fadingState = GUIFadingState.FadingOut;
		visible = false;
		Close();

		if (guiHierarchyDrawTool != null) {
			guiHierarchyDrawTool.Hide();
		}
	}
	
	public virtual void SetVisible(bool _visible, bool _keepEnabled) {
		visible = _visible;
		// KEEP IN DRAW MODE WHEN NEEDED
		if (!visible && !_keepEnabled) {
			SetDrawMode(false);
		}
	}

	public virtual void SetVisible(bool _visible) { SetVisible(_visible, false); }
	
	public virtual bool GetVisible() {
		return visible;
	}
	
	/// <summary>
	/// A visible player raises the toolbar in OnGUI from 1.11 to 2.25 toolbar heights above the
	/// bottom.
	/// </summary>
	public virtual void SetHasVisiblePlayer(bool _visible) {
		hasVisiblePlayer = _visible;
	}
	
	public virtual void UseScreenshot() {
		hasScreenshot = true;
	}

	public virtual void OnDisable () {
	}
	
	public virtual void OnDestroy () {
	}
	
	/// <summary>
	/// Texture names are built from the size strings, e.g. "GUI Draw Line Width 25 Enable". Missing
	/// textures are skipped, so an array can end up shorter than lineWidthSizes and its indices
	/// shift.
	/// </summary>
	public virtual void UpdateIconsAndStyles()
	{
		var i = 0;
		Texture2D texture = null;

		lineWidthTextures = new Texture2D[0];
		lineWidthTexturesActive = new Texture2D[0];
		lineWidthPanelTextures = new Texture2D[0];
		lineWidthPanelTexturesActive = new Texture2D[0];
		for (i = 0; i < lineWidthSizes.Length; i++)
		{
			texture = k.skinManager.LoadTextureFromSkin("GUI Draw Line Width " + lineWidthSizes[i] + " Disable");
			if (texture != null) {
				lineWidthTextures = lineWidthTextures.Concat(new Texture2D[]{texture}).ToArray();
			}
			texture = k.skinManager.LoadTextureFromSkin("GUI Draw Line Width " + lineWidthSizes[i] + " Enable");
			if (texture != null) {
				lineWidthTexturesActive = lineWidthTexturesActive.Concat(new Texture2D[]{texture}).ToArray();
			}
			texture = k.skinManager.LoadTextureFromSkin("GUI Draw Line Width Panel " + lineWidthSizes[i] + " Disable");
			if (texture != null) {
				lineWidthPanelTextures = lineWidthPanelTextures.Concat(new Texture2D[]{texture}).ToArray();
			}
			texture = k.skinManager.LoadTextureFromSkin("GUI Draw Line Width Panel " + lineWidthSizes[i] + " Enable");
			if (texture != null) {
				lineWidthPanelTexturesActive = lineWidthPanelTexturesActive.Concat(new Texture2D[]{texture}).ToArray();
			}
		}

		colorTexture = k.skinManager.LoadTextureFromSkin("GUI Draw Color");
		paletteColorTexture = k.skinManager.LoadTextureFromSkin("GUI Draw Palette Color");
		selectionTexture = k.skinManager.LoadTextureFromSkin("GUI Draw Selection");
		separatorTexture = k.skinManager.LoadTextureFromSkin("GUI Draw Separator");
		undoTextureEnabled = k.skinManager.LoadTextureFromSkin("GUI Draw Undo Disable");
		undoTextureDisabled = k.skinManager.LoadTextureFromSkin("GUI Draw Undo Inactive Disable");
		redoTextureEnabled = k.skinManager.LoadTextureFromSkin("GUI Draw Redo Disable");
		redoTextureDisabled = k.skinManager.LoadTextureFromSkin("GUI Draw Redo Inactive Disable");
		closeTextureDisabled = k.skinManager.LoadTextureFromSkin("GUI Draw Close Disable");
		deleteTextureDisabled = k.skinManager.LoadTextureFromSkin("GUI Draw Delete Disable");
		pencilTextureEnabled = k.skinManager.LoadTextureFromSkin("GUI Draw Pencil Enable");
		pencilTextureDisabled = k.skinManager.LoadTextureFromSkin("GUI Draw Pencil Disable");
		screenshotTextureEnabled = k.skinManager.LoadTextureFromSkin("GUI Draw Screenshot Enable");
		screenshotTextureDisabled = k.skinManager.LoadTextureFromSkin("GUI Draw Screenshot Disable");

		// The styles come from the skin that is current at call time; OnSkinChanged calls this
		// method again.
		iconStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Draw Tool Icon");

		backgroundStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Draw Tool Background");
		
		paletteIconStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Draw Tool Palette Icon");
		
		paletteBackgroundStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Draw Tool Palette Background");
		
		lineWidthIconStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Draw Tool Line Width Icon");
		
		lineWidthBackgroundStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Draw Tool Line Width Background");
	}

	public virtual void SetGUIHierarchyDrawTool(GUIHierarchyWindowDrawTool _guiHierarchyDrawTool)
	{
		guiHierarchyDrawTool = _guiHierarchyDrawTool;
	}

	public virtual void OnSkinChanged() {
		UpdateIconsAndStyles();
	}

	public virtual void OnBeforeCameraChange(object[] _params) {
		// _params[0] is the outgoing camera; it is unfrozen only while drawing.
		var oldCamera = _params[0] as kCameraControl;
		if (activeDrawMode) {
			oldCamera.freezed = false;
		}
	}

	public virtual void OnCameraChanged(object[] _params) {
		// _params[1] is the incoming camera, frozen so drawing continues without camera movement.
		var newCamera = _params[1] as kCameraControl;
		if (activeDrawMode) {
			newCamera.freezed = true;
		}
	}

	public virtual void OnScreenshotTaken(object[] _params) {
		// Shows the toolbar again only after a screenshot started by DoScreenShot.
		if (hasScreenshot) {
			if (takingScreenshot) {
				takingScreenshot = false;
				SetVisible(true);
			}
		}
	}

	public Camera GetCameraComponent() {
		return drawingCamera;
	}
}
