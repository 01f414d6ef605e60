/*
 * Keeps a registry of the scene's 2D texts, 3D texts and lines, and drives their text mode,
 * selection, language, per-camera activation and screenshot visibility. Awake collects the scene
 * objects, links each line into its base text and creates a disabled helper camera; Start creates
 * a shared selection overlay; Initialize then applies the mode and loads text content, fonts and
 * textures. Each LateUpdate turns single-finger touches into a click or double click, hit-tests 2D
 * GUI elements before raycasting 3D colliders, and recomputes line end offsets. Content comes from
 * JSON or XML through the GetTextData overloads, which return an empty TextData when a key is
 * missing. The current 2D or 3D selection is shared state that ClearSelected empties before each
 * new selection and each mode change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using LitJson;
using Debug = RenderSharp.Debug;

[AddComponentMenu("Teltatix Assets NG/Service/System/TextManager")]
[Serializable]
public class kTextManager : kAsset {

	/// <summary>
	/// Texture set for 2D texts, loaded by UpdateTextures; its selected-background texture is also
	/// given to the shared selection overlay.
	/// </summary>
	[HideInInspector]
	public TextResourcesStruct text2DResources = new TextResourcesStruct();

	/// <summary>
	/// Texture set for 3D texts, loaded with Load3DTextures in UpdateTextures.
	/// </summary>
	[HideInInspector]
	public TextResourcesStruct text3DResources = new TextResourcesStruct();
	
	/// <summary>
	/// Registry of 2D texts, first filled in Awake and then kept by the Add/Remove reference
	/// methods; many loops below dereference entries directly, so a destroyed text should be
	/// removed from here.
	/// </summary>
	[HideInInspector]
	public kText2D[] text2Ds = new kText2D[0];
	
	[HideInInspector]
	public kText3D[] text3Ds = new kText3D[0];
	
	/// <summary>
	/// Every line found in Awake; UpdateActiveLines filters this into activeLines, which is the set
	/// whose offsets are recomputed each frame.
	/// </summary>
	[HideInInspector]
	public kLine[] lines = new kLine[0];

	[HideInInspector]
	public Color screenshotLineColor = new Color(0f, 0f, 0f, 1f);

	[HideInInspector]
	public Color screenshotTextColor = new Color(0f, 0f, 0f, 1f);
	
	/// <summary>
	/// Can be changed from the inspector at runtime: LateUpdate compares it with lastTextMode and
	/// applies a change through SetTextMode.
	/// </summary>
	public TextMode textMode;
	/// <summary>
	/// Seconds. A second touch within this time of the first counts as a double click, and a single
	/// click is only fired once this time has passed without a second touch.
	/// </summary>
	public float clickDelay = 0.3f;
	/// <summary>
	/// Pixel tolerance for a touch to still count as a click; Awake overwrites it through
	/// SetClickDistance, so an inspector value does not persist.
	/// </summary>
	public float clickDistance = 10f;
	/// <summary>
	/// Renderers switched on and off together with the texts by ActivateObjects and
	/// DeactivateObjects.
	/// </summary>
	public Renderer[] objectsAsText = new Renderer[0];
	/// <summary>
	/// When true, LateUpdate recomputes every active line's base offset each frame.
	/// </summary>
	public bool dynamicLineOffset = true;
	/// <summary>
	/// Lines listed here never enter activeLines, so their offsets are left as they are.
	/// </summary>
	public kLine[] excludedLines = new kLine[0];
	public float fadeSpeed = 5f;
	/// <summary>
	/// Replaced in Awake by 14/14/6/6; CalculateLineOffset scales it by the skin size and uses it
	/// as padding for 2D texts that have a background.
	/// </summary>
	public RectOffset backgroundRectOffset;
	
	/// <summary>
	/// Negative insets for 3D texts with 2D behaviour; because CalculateLineOffset subtracts
	/// padding, a value of -6 lengthens the distance to the edge by 6 pixels instead of shortening
	/// it.
	/// </summary>
	private RectOffset backgroundRectOffset3D;
	private Vector2 clickPosition = Vector2.zero;
	/// <summary>
	/// Screen point where the pending click started; clicks and double clicks are dispatched at
	/// this point, and IsMouseOverText3D also reads it.
	/// </summary>
	private Vector2 touchBeganPosition = Vector2.zero;
	private Vector2 touchEndedPosition = Vector2.zero;
	/// <summary>
	/// clicked means one tap is waiting for either the delay to expire or a second tap;
	/// doubleClicked means that second tap arrived.
	/// </summary>
	private bool clicked;
	private bool doubleClicked;
	/// <summary>
	/// Time.time of the first tap; a second tap does not update it, so the double-click window is
	/// measured from the first tap.
	/// </summary>
	private float clickTime;
	/// <summary>
	/// The mode last applied; SetTextMode writes it back into textMode when Game mode cannot be
	/// played.
	/// </summary>
	private TextMode lastTextMode;
	/// <summary>
	/// The selection setters clear both fields before setting one, so at most one of the 2D and 3D
	/// selection is set at a time through them.
	/// </summary>
	private kText2D selectedText2D;
	private kText3D selectedText3D;
	/// <summary>
	/// One overlay shared by all 2D texts and handed out through GetGUISelectionComponent.
	/// </summary>
	private GUITexture guiSelectionComponent;
	/// <summary>
	/// Filtered copy of lines rebuilt by UpdateActiveLines; only these lines get offsets from
	/// CalculateLineOffset.
	/// </summary>
	private kLine[] activeLines = new kLine[0];
	/// <summary>
	/// Last value seen of kGlobals.texts; starting as false, the first frame in which texts are on
	/// triggers a rebuild of activeLines.
	/// </summary>
	private bool globalTextState;
	/// <summary>
	/// Guards SetScreenshotColors so a second call cannot overwrite the stored visibility before
	/// SetOriginalColors restores it and clears the flag.
	/// </summary>
	private bool hasScreenshotColors;
	/// <summary>
	/// Built by UpdateOrderForOverlapFade and returned as is by GetText2DOrderForOverlapFade.
	/// </summary>
	private kText2D[] text2DOrderForOverlapFade;
	/// <summary>
	/// Latch that keeps one held Ctrl+C from copying again on each repeated key-down event.
	/// </summary>
	private bool textCopiedToClipboard;
	/// <summary>
	/// Cleared at the end of every LateUpdate, so GetText2DPositionCamera syncs the helper camera
	/// at most once per frame and only when asked.
	/// </summary>
	private bool text2DPositionCameraUpdated;
	private Camera text2DPositionCamera;
	/// <summary>
	/// Scratch cache written by several methods, so its value is only meaningful directly after the
	/// call that set it.
	/// </summary>
	private kCameraControl currentCamera;
	private Text2DStickAreaManager text2DStickAreaManager;
	private TransitionStruct currentTransition;
	private kText2D[] activeText2Ds;

	// in CalculateLineOffset
	float worldDistance;
	/// <summary>
	/// Kept as fields and reused on every call; after UpdateLineOffsets they hold the values of the
	/// last line processed.
	/// </summary>
	float lineAngle;
	float virtualDistance;
	float virtualOffset;
	float pixelDistanceToEdge;
	float distanceToEdgeScale;
	float angleCam;
	float angleLine;
	float angleText;
	float angleUnknown;
	float textDistance;
	float centerPointDistance;
	Vector3 centerPointDirection;
	Vector3 centerPoint;
	Vector3 intersectionPoint;
	Vector3 tempVector;

	/// <summary>
	/// Filled by UpdateTextTransitions; when either list is non-empty, DeactivateText2Ds and
	/// DeactivateText3Ds turn off only the texts in the deactivate list.
	/// </summary>
	private kText2D[] text2DstoActivate;
	private kText2D[] text2DstoDeactivate;
	private kText3D[] text3DstoActivate;
	private kText3D[] text3DstoDeactivate;
	/// <summary>
	/// Per-text scratch flags reset at the start of each iteration in UpdateTextTransitions.
	/// </summary>
	private bool seenByFromCamera;
	private bool seenByToCamera;
	private bool addTextToActivate;
	private bool addTextToDeactivate;

	/// <summary>
	/// Collects the scene objects, then builds the helpers; UpdateLineReferences runs last because
	/// it walks the freshly filled lines array.
	/// </summary>
	public virtual void Awake(){
		// Overrides any inspector value.
		backgroundRectOffset = new RectOffset(14, 14, 6, 6);
		backgroundRectOffset3D = new RectOffset(-6, -6, -2, -2);
		lastTextMode = textMode;
		// FindObjectsOfType returns only active objects, so a text that is inactive at this point
		// must be registered later through AddText2DReference or AddText3DReference.
		text2Ds = FindObjectsOfType<kText2D>();
		text3Ds = FindObjectsOfType<kText3D>();
		lines = FindObjectsOfType<kLine>();
		// Scales the click tolerance to the current screen height.
		SetClickDistance();
		CreateText2DPositionCamera();
		// Reuses an existing stick-area manager on this GameObject and adds one only when none
		// exists.
		text2DStickAreaManager = gameObject.GetComponent<Text2DStickAreaManager>();
		if(text2DStickAreaManager == null){
			text2DStickAreaManager = gameObject.AddComponent<Text2DStickAreaManager>();
		}
		UpdateLineReferences();
	}

	/// <summary>
	/// For each line whose base object carries a kText2D, makes sure that text's lines array holds
	/// the line: nothing changes if it is already there, otherwise an empty slot is filled before
	/// the array is grown. Calling it again therefore adds no duplicates.
	/// </summary>
	public void UpdateLineReferences(){
	
		int i = 0;
		int j = 0;
		kText2D t2d;
		bool exists = false;
		bool added = false;
		
		for(i = 0; i < lines.Length; i++){
		
			if(lines[i].lineBase.gameObject != null){
			
				t2d = lines[i].lineBase.gameObject.GetComponent<kText2D>();
				
				if(t2d != null){
				
					exists = false;
					
					for(j = 0; j < t2d.lines.Length; j++){
					
						// Compares by reference, so the same line is never listed twice in one
						// text.
						if(t2d.lines[j] == lines[i]){
					
							exists = true;
							break;
							
						}
					
					}
					
					if(!exists){
					
						added = false;
						
						for(j = 0; j < t2d.lines.Length; j++){
						
							if(t2d.lines[j] == null){
						
								t2d.lines[j] = lines[i];
								
								added = true;
								
							}
						
						}
						
						if(!added){
						
							// No empty slot was found, so the array grows by one, for example from
							// length 2 to 3 with the new line last.
							t2d.lines = t2d.lines.Concat(new kLine[]{lines[i]}).ToArray();
						
						}
					
					}
				
				}
			
			}
		
		}
		
	}

	/// <summary>
	/// Copies field of view and culling mask from the current camera's Camera, and position and
	/// rotation from GetCurrentPosition and GetCurrentRotation rather than from its transform, into
	/// the helper camera, then marks it synced for this frame.
	/// </summary>
	public virtual void UpdateText2DPositionCamera(){
	
		currentCamera = k.cameraManager.GetCurrentCamera();
	
		text2DPositionCamera.fieldOfView = currentCamera.GetComponent<Camera>().fieldOfView;
		text2DPositionCamera.cullingMask = currentCamera.GetComponent<Camera>().cullingMask;
		text2DPositionCamera.transform.position = currentCamera.GetCurrentPosition();
		text2DPositionCamera.transform.rotation = currentCamera.GetCurrentRotation();
		text2DPositionCameraUpdated = true;
		
	}

	public virtual void CreateText2DPositionCamera(){
	
		// Disabled, so it does not render by itself; it is registered with k.temporary.
		text2DPositionCamera = (new GameObject("text2DPositionCamera")).AddComponent<Camera>();
		text2DPositionCamera.enabled = false;
		k.temporary.Attach(text2DPositionCamera.gameObject);
	
	}

	/// <summary>
	/// Syncs the helper camera lazily on the first request in a frame; later requests in the same
	/// frame return it unchanged until LateUpdate clears the flag.
	/// </summary>
	public virtual Camera GetText2DPositionCamera(){
	
		if(!text2DPositionCameraUpdated){
		
			UpdateText2DPositionCamera();
		
		}
	
		return text2DPositionCamera;
	
	}
	
	public virtual void Start () {
		CreateGUISelectionComponent();
	}

	public virtual void FixedUpdate () {
	}
	
	/// <summary>
	/// Ctrl+C copy. It only acts while a text is selected or a hint is available. A visible hint is
	/// copied first; otherwise, unless the info page is open with its own selected text, the
	/// selected 2D text and then the selected 3D text are copied, but never on the export page.
	/// </summary>
	public virtual void OnGUI(){
		
		if(selectedText2D != null || selectedText3D != null || k.textHint.GetHint() != null){
		
			Event e = Event.current;
			
			if(e != null && e.type == EventType.KeyDown && e.control){
			
				if(e.keyCode == KeyCode.C){
				
					// The flag is cleared by the next event that is not a Ctrl key-down, or by a
					// Ctrl key-down of another key, so a held key copies only once.
					if(!textCopiedToClipboard){
					
						textCopiedToClipboard = true;
					
						if(k.textHint.enabled){
						
							kUtils.CopyTextToClipboard(k.textHint.GetHint().textNowrap);
						
						}else if(k.pageManager.GetCurrentPage() != k.infoPage || (k.pageManager.GetCurrentPage() == k.infoPage && k.infoPage.GetSelectedText() == "")){
						
							if(k.pageManager.GetCurrentPage() != k.exportPage && selectedText2D != null){
						
								// Right-to-left data is copied as raw text; other text has its
								// line breaks turned into spaces, for example "a\nb" becomes "a
								// b".
								kUtils.CopyTextToClipboard(k.data.IsRightToLeft() ? selectedText2D.GetRawText() : selectedText2D.text.Replace("\n", " "));
						
							}else if(k.pageManager.GetCurrentPage() != k.exportPage && selectedText3D != null){
						
								kUtils.CopyTextToClipboard(k.data.IsRightToLeft() ? selectedText3D.GetRawText() : selectedText3D.GetTextMesh().text.Replace("\n", " "));
						
							}
						
						}
					
					}
				
				}else{
				
					textCopiedToClipboard = false;
				
				}
				
			}else{
			
				textCopiedToClipboard = false;
			
			}
			
		}
		
	}
	
	public virtual void LateUpdate () {
	
		// Picks up a mode change made in the inspector.
		if(lastTextMode != textMode){
		
			SetTextMode(textMode);
		
		}
		
		// Only single-finger touches that pass the IsTouchFree check with these exclusions drive
		// the click state below.
		if(Input.touchCount == 1 && kService.input.IsTouchFree(new FreeExclude[]{FreeExclude.GUIElement, FreeExclude.Text2D, FreeExclude.Text3D, FreeExclude.ZoomBar, FreeExclude.ContrastBar})){
		
			Touch ti = Input.GetTouch(0);
			
			if(ti.phase == TouchPhase.Began){
			
				// A new touch while a click is pending marks a double-click candidate; the first
				// touch's position and time are kept, and only the end position is updated.
				if(clicked){
				
					clicked = false;
					doubleClicked = true;
					touchEndedPosition = ti.position;
				
				}else{
				
					clicked = true;
					doubleClicked = false;
					touchBeganPosition = ti.position;
					touchEndedPosition = ti.position;
					clickTime = Time.time;
				
				}
			
			}else if(ti.phase == TouchPhase.Moved){
			
				touchEndedPosition = ti.position;
				
				// Moving beyond clickDistance from the start point makes it a drag, which cancels
				// both the click and the double click.
				if(Vector2.Distance(touchBeganPosition, touchEndedPosition) >= clickDistance){
				
					clicked = false;
					doubleClicked = false;
				
				}
			
			}else if(ti.phase == TouchPhase.Ended){
			
				touchEndedPosition = ti.position;
				
				if(Vector2.Distance(touchBeganPosition, touchEndedPosition) >= clickDistance){
				
					clicked = false;
					doubleClicked = false;
				
				}
				
			}	
		
		}
		
		float distance = 0f;
		
		// Decides after the touch handling. Example with clickDelay 0.3: taps at 1.0 s and 1.2 s
		// give a double click because 0.2 ≤ 0.3; a single tap at 1.0 s fires as a click in the
		// first frame after 1.3 s, provided the touch stayed within clickDistance.
		if(clicked || doubleClicked){
					
			distance = Vector2.Distance(touchBeganPosition, touchEndedPosition);
			
			// Both branches dispatch at touchBeganPosition, the start of the first touch, not at
			// the point where it ended.
			if(doubleClicked && distance < clickDistance && Time.time - clickTime <= clickDelay){
			
				clicked = false;
				doubleClicked = false;
				DoDoubleClick(touchBeganPosition);
			
			}else if(distance < clickDistance && Time.time - clickTime > clickDelay){
			
				clicked = false;
				doubleClicked = false;
				DoClick(touchBeganPosition);
				
			}
			
		}
		
		if(dynamicLineOffset){

			// Runs after click handling, so each frame's offsets reflect the current camera pose.
			UpdateLineOffsets();

		}
		
		// Forces the next GetText2DPositionCamera call, in the next frame, to sync the helper
		// camera again.
		text2DPositionCameraUpdated = false;
		
	}
	
	/// <summary>
	/// Re-queries the scene rather than reading text2Ds, then runs a pairwise exchange pass. A pair
	/// is swapped when the earlier text is nearer than a visible later one, or is itself invisible,
	/// and only if the earlier text is no more opaque. Example: A at 5 units and B at 8 units, both
	/// visible with alpha 1, become B, A, so farther texts move forward and invisible ones move
	/// back.
	/// </summary>
	public virtual void UpdateOrderForOverlapFade(){

		text2DOrderForOverlapFade = FindObjectsOfType<kText2D>();
		
		for(int i = 0; i < text2DOrderForOverlapFade.Length - 1; i++){
		
			for(int j = i + 1; j < text2DOrderForOverlapFade.Length; j++){

				if(GetText2DDistanceFromCamera(text2DOrderForOverlapFade[i]) < GetText2DDistanceFromCamera(text2DOrderForOverlapFade[j]) && text2DOrderForOverlapFade[j].visible || !text2DOrderForOverlapFade[i].visible){

					if(text2DOrderForOverlapFade[i].textColor.a <= text2DOrderForOverlapFade[j].textColor.a){
								
						kText2D tmp = text2DOrderForOverlapFade[i];
							
						text2DOrderForOverlapFade[i] = text2DOrderForOverlapFade[j];
							
						text2DOrderForOverlapFade[j] = tmp;
							
					}
							
				}

			}
		
		} 	
		
	}

	/// <summary>
	/// Measures from the stuck position when the text is stuck, and to the current camera's
	/// transform position; it also overwrites currentCamera.
	/// </summary>
	public virtual float GetText2DDistanceFromCamera(kText2D t){
	
		Vector3 textPosition = t.transform.position;
	
		if(t.IsStuck()){
		
			textPosition = t.GetStuckPosition();
		
		}
	
		currentCamera = k.cameraManager.GetCurrentCamera();

		return Vector3.Distance(textPosition, currentCamera.transform.position);
	
	}
	
	/// <summary>
	/// Rebuilds the list from lines, keeping lines whose own GameObject is active (activeSelf,
	/// which ignores the parents) and which are not listed in excludedLines.
	/// </summary>
	public virtual void UpdateActiveLines(){
	
		int i = 0;
		
		activeLines = new kLine[0];
		
		for(i = 0; i < lines.Length; i++){
		
			if(lines[i].gameObject.activeSelf && Array.IndexOf(excludedLines, lines[i]) < 0){
					
				activeLines = activeLines.Concat(new kLine[]{lines[i]}).ToArray();
					
			}
		
		}
		
	}
	
	/// <summary>
	/// Linear search using Unity's object equality; an empty array gives false.
	/// </summary>
	public virtual bool IsLineInArray(kLine line, kLine[] array){
	
		for(int i = 0; i < array.Length; i++){
		
			if(line == array[i]){
			
				return true;
			
			}
		
		}
		
		return false;
	
	}
	
	/// <summary>
	/// Refreshes activeLines only when the global texts switch flips, then computes offsets for
	/// each active line while texts are on.
	/// </summary>
	public virtual void UpdateLineOffsets(){
	
		int i = 0;
		
		if(globalTextState != kGlobals.texts){
		
			UpdateActiveLines();
		
			globalTextState = kGlobals.texts;
		
		}
		
		if(kGlobals.texts){
			for(i = 0; i < activeLines.Length; i++){
				
				CalculateLineOffset(activeLines[i]);
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Sets line.lineBase.offset (zero or negative, in world units along the line from the text) so
	/// that the line appears to end at the edge of the text's screen rectangle instead of at its
	/// centre. First it finds what fraction of the on-screen line lies inside the rectangle. Then
	/// it converts that fraction back into a world distance along the line by solving the
	/// camera–text–line triangle.
	/// </summary>
	private void CalculateLineOffset(kLine line){
	
		Rect r = new Rect(0f, 0f, 0f, 0f);
		
		float rw = 0f;
		float rh = 0f;
	
		// Unity's bool conversion is false for a destroyed line, so such lines are skipped.
		if(line){
			
			if(line.gameObject.activeSelf){

				kCameraControl cam = k.cameraManager.GetCurrentCamera();
					
				if(line.lineBase.gameObject){
						
					kText2D t2d = line.lineBase.gameObject.GetComponent<kText2D>();
					kText3D t3d = line.lineBase.gameObject.GetComponent<kText3D>();
					TextMesh tm = line.lineBase.gameObject.GetComponent<TextMesh>();
			
					// Only texts with a screen-space rectangle take part: a kText2D, or a kText3D
					// with 2D behaviour.
					if(t2d || (t3d && t3d.Has2DBehavior())){
					
						GUITexture bg = null;
					
						if(t2d){
					
							bg = t2d.GetGUIBackgroundComponent();
						
						}
					
						if(bg || (t3d && t3d.Has2DBehavior())){
						
							// The 3D text's rectangle is measured by projecting two opposite
							// corners of its box collider to screen space; the absolute
							// differences give a width and height, and the rectangle is centred on
							// the origin.
							if(t3d && t3d.Has2DBehavior()){
							
								if(tm && tm.GetComponent<BoxCollider>()){
								
									tempVector = 
									cam.GetComponent<Camera>().WorldToScreenPoint(
									
										t3d.transform.position + 
										t3d.transform.TransformVector(tm.GetComponent<BoxCollider>().size * 0.5f)
									
									) - 
									
									cam.GetComponent<Camera>().WorldToScreenPoint(
										
										t3d.transform.position + 
										t3d.transform.TransformVector(-tm.GetComponent<BoxCollider>().size * 0.5f)
										
									);
									
									// Absolute values, because the corner projections can come out
									// in either order depending on rotation.
									tempVector = new Vector3(Mathf.Abs(tempVector.x), Mathf.Abs(tempVector.y), Mathf.Abs(tempVector.z));
								
									r = new Rect(tempVector.x * -0.5f, tempVector.y * -0.5f, tempVector.x, tempVector.y);
								
								}
							
							}else if(k.service.UsingOnGUI()){
							
								// In OnGUI mode the background's pixelInset gives the rectangle;
								// only the absolute values of its x and y are used below, as half
								// extents.
								if(bg){
							
									r = bg.pixelInset;
								
								}
							
							}else{
							
								// Re-centres the screen rectangle on the origin so x and y become
								// minus half the size, for example a width of 120 gives x = -60.
								r = t2d.GetScreenRect();
							
								r.x = r.width * -0.5f;
							
								r.y = r.height * -0.5f;
							
							}
							
                            // Despite the names these are world positions: the line's tip and its
                            // base text.
                            Vector3 screenLine = line.transform.position;
                            Vector3 screenText = line.lineBase.gameObject.transform.position;
							
							worldDistance = Vector3.Distance(screenLine, screenText);
							lineAngle = Vector3.Angle(cam.transform.position - screenLine, screenText - screenLine);
							// The part of the line that lies across the view ray from the tip:
							// worldDistance times the sine of the angle. Example: 2 units at 30°
							// gives 1.
							virtualDistance = worldDistance * Mathf.Sin(lineAngle * Mathf.PI / 180f);
							
							Vector3 r1 = cam.GetComponent<Camera>().WorldToScreenPoint(screenLine);
							Vector3 r2 = cam.GetComponent<Camera>().WorldToScreenPoint(screenText);
							
							RectOffset padding = null;
							
							if(t2d && t2d.background){
							
								padding = new RectOffset(0, 0, 0, 0);
							
								// Background padding scales with the skin; with skinSize 1.5, left
								// becomes 21 and top becomes 9.
								padding.left = (int)((Convert.ToSingle(backgroundRectOffset.left) * kGlobals.skinSize));
								padding.right = (int)((Convert.ToSingle(backgroundRectOffset.right) * kGlobals.skinSize));
								padding.top = (int)((Convert.ToSingle(backgroundRectOffset.top) * kGlobals.skinSize));
								padding.bottom = (int)((Convert.ToSingle(backgroundRectOffset.bottom) * kGlobals.skinSize));
							
							}else{
							
								padding = new RectOffset(0, 0, 0, 0);
							
							}
							
							// For a 3D text that has a background or is selected, the 3D offsets
							// replace the 2D padding.
							if(t3d && t3d.Has2DBehavior()){
							
								if(t3d.background || t3d.GetSelectedState() != TextSelectedState.None){
								
									padding = backgroundRectOffset3D;
								
								}
							
							}
							
							float differenceX = 0f;
							float differenceY = 0f;
							
							// Screen-space spans of the line; together they give its slope.
							rw = Mathf.Abs(r1.x - r2.x);
							rh = Mathf.Abs(r1.y - r2.y);
							
							//** adjust according to aspect ratio

							if(r1.x > r2.x){
							
								// When the tip is right of the text, the ray leaves the rectangle
								// through its right side, so the right padding applies; otherwise
								// the left padding does.
								differenceX = Mathf.Abs(r.x) - padding.right;
							
							}else{
								
								differenceX = Mathf.Abs(r.x) - padding.left;
								
							}
							
							// By similar triangles, the vertical rise over that horizontal run. A
							// screen-vertical line (rw 0) drives this estimate to infinity or NaN,
							// and the Mathf.Min below then discards it.
							differenceY = (differenceX / rw) * rh;
							
							pixelDistanceToEdge = Mathf.Sqrt(differenceX * differenceX + differenceY * differenceY);
							
							// The same estimate with the axes swapped, for where the ray crosses
							// the top or bottom edge.
							rw = Mathf.Abs(r1.y - r2.y);
							rh = Mathf.Abs(r1.x - r2.x);

							if(r1.y > r2.y){
							
								differenceY = Mathf.Abs(r.y) - padding.top;
							
							}else{
								
								differenceY = Mathf.Abs(r.y) - padding.bottom;
								
							}
							
							differenceX = (differenceY / rw) * rh;
							
							// The nearer edge crossing wins. Example: half size 100×30, no
							// padding, line vector (300, 100). The side edge gives √(100²+33.3²) ≈
							// 105.4 and the top edge gives √(30²+90²) ≈ 94.9, so 94.9 is used.
							pixelDistanceToEdge = Mathf.Min(pixelDistanceToEdge, Mathf.Sqrt(differenceY * differenceY + differenceX * differenceX));
							
							// The fraction of the on-screen line that is hidden under the
							// rectangle; in that example 94.9 / 316.2 ≈ 0.3.
							distanceToEdgeScale = pixelDistanceToEdge / Vector2.Distance(r1, r2);
							
							// Applies the same fraction to the cross-view world length.
							virtualOffset = virtualDistance * distanceToEdgeScale;
							
							//**apply offset
							angleLine = Vector3.Angle(cam.transform.position - screenLine, screenText - screenLine);
							angleText = Vector3.Angle(cam.transform.position - screenText, screenLine - screenText);
							// The along-view component, worldDistance times the cosine of the tip
							// angle, found with Pythagoras from the cross-view part.
							centerPointDistance = Mathf.Sqrt(Mathf.Pow(worldDistance, 2f) - Mathf.Pow(virtualDistance, 2f));
							
							// Decides whether centerPoint lies towards or away from the camera
							// along the ray through the tip, by comparing the base angles at the
							// tip and at the text.
							if(angleLine < angleText){
							
								centerPointDirection = (cam.transform.position - screenLine).normalized;
							
							}else{
							
								centerPointDirection = (screenLine - cam.transform.position).normalized;
							
							}
							
							centerPoint = screenLine + (centerPointDirection * centerPointDistance);
							
							// Steps virtualOffset from the text towards centerPoint, giving the
							// world point that should project onto the rectangle's edge.
							intersectionPoint = (screenText + ((centerPoint - screenText).normalized * virtualOffset));
							
							// Triangle camera–text–P, where P is the point on the line hit by the
							// camera ray through intersectionPoint: angleCam is the angle at the
							// camera, angleText the angle at the text, and angleUnknown the
							// remaining angle at P.
							angleCam = Vector3.Angle(intersectionPoint - cam.transform.position, screenText - cam.transform.position);
							angleUnknown = 180f - angleCam - (angleText);
							textDistance = Vector3.Distance(screenText, cam.transform.position);
							
							// Law of sines: the text-to-P side equals textDistance · sin(angleCam)
							// / sin(angleUnknown). It is negated so the offset runs from the text
							// towards the tip.
							line.lineBase.offset = (Mathf.Sin(angleCam * Mathf.PI / 180f) * (textDistance / Mathf.Sin(angleUnknown * Mathf.PI / 180f))) * -1f;
							
							// A positive result, which occurs when angleUnknown exceeds 180° and
							// its sine turns negative, is clamped to 0.
							if(line.lineBase.offset > 0f){
								
								//**max offset
								line.lineBase.offset = 0f;
							
							}
						
						}
					
					}
					
				}
			
			}else{
			
				// A line found inactive means activeLines is out of date, so it is rebuilt.
				UpdateActiveLines();
			
			}
			
		}
		
	}
	
	/// <summary>
	/// Runs its body once, guarded by initialized. The mode is applied through SetTextModeText2D
	/// and SetTextModeText3D rather than SetTextMode, so no text game starts and no mode-changed
	/// event fires. Content, fonts and textures are loaded after that.
	/// </summary>
	public override void Initialize () {
	
		base.Initialize();

		if(!initialized){

			//data/menu
			SetTextModeText2D(textMode);
			SetTextModeText3D(textMode);
			lastTextMode = textMode;
		
			UpdateTexts();
			UpdateFonts();
			UpdateTextures();
			
			//onScreen Rect workaround
			if(!k.service.UsingOnGUI()){
			
				for(int i = 0; i < text2Ds.Length; i++){
				
					if(text2Ds[i] != null && text2Ds[i].GetGUITextComponent() != null){
					
						text2Ds[i].GetGUITextComponent().transform.parent.gameObject.SetActive(false);
					
					}
				
				}
			
			}
			
			initialized = true;
			
		}
	
	}
	
	/// <summary>
	/// Does nothing if the text is already registered.
	/// </summary>
	public virtual void AddText2DReference(kText2D text2D){
		
		if(Array.IndexOf(text2Ds, text2D) < 0){
		
			text2Ds = text2Ds.Concat(new kText2D[]{text2D}).ToArray();
		
		}
		
	}
	
	/// <summary>
	/// Rebuilds the array without every entry equal to text2D; a text that is not registered leaves
	/// the contents unchanged.
	/// </summary>
	public virtual void RemoveText2DReference(kText2D text2D){
		
		kText2D[] newText2Ds = new kText2D[0];
		
		for(int i = 0; i < text2Ds.Length; i++){
		
			if(text2D != text2Ds[i]){
			
				newText2Ds = newText2Ds.Concat(new kText2D[]{text2Ds[i]}).ToArray();
			
			}
		
		}
		
		text2Ds = newText2Ds;
		
	}
	
	public virtual void AddText3DReference(kText3D text3D){
	
		if(Array.IndexOf(text3Ds, text3D) < 0){
	
			text3Ds = text3Ds.Concat(new kText3D[]{text3D}).ToArray();
	
		}
	
	}
	
	public virtual void RemoveText3DReference(kText3D text3D){
		
		kText3D[] newText3Ds = new kText3D[0];
		
		for(int i = 0; i < text3Ds.Length; i++){
		
			if(text3D != text3Ds[i]){
			
				newText3Ds = newText3Ds.Concat(new kText3D[]{text3Ds[i]}).ToArray();
			
			}
		
		}
		
		text3Ds = newText3Ds;
		
	}
	
	public virtual void AddLineReference(kLine line){
	
		if(Array.IndexOf(lines, line) < 0){
	
			lines = lines.Concat(new kLine[]{line}).ToArray();
	
		}
	
	}
	
	public virtual void RemoveLineReference(kLine line){
		
		kLine[] newLines = new kLine[0];
		
		for(int i = 0; i < lines.Length; i++){
		
			if(line != lines[i]){
			
				newLines = newLines.Concat(new kLine[]{lines[i]}).ToArray();
			
			}
		
		}
		
		lines = newLines;
		
	}

	/// <summary>
	/// Reads texts[group][id]. Any exception, such as a missing key or a wrong node type, is logged
	/// as a warning and an empty TextData is returned; null JSON returns an empty TextData without
	/// a warning.
	/// </summary>
	public virtual TextData GetTextData(JsonData jsonData, string dataGroupId, string dataId){
	
		TextData textData = new TextData();
	
		if(jsonData != null){
		
			try{
			
				textData.JsonToObject(jsonData["texts"][dataGroupId][dataId]);
				
			}catch(Exception){
				
				Debug.LogWarning(kLogMessages.WRN_TEXT_DATA_MISSINGKEY + " (" + dataGroupId + "/" + dataId + ")", this);
				
			}
			
		}
		
		return textData;
	
	}

	/// <summary>
	/// Same as the keyed version, but picks the entry by position within the group.
	/// </summary>
	public virtual TextData GetTextData(JsonData jsonData, string dataGroupId, int dataIndex){
	
		TextData textData = new TextData();
	
		if(jsonData != null){
		
			try{
		
				textData.JsonToObject(jsonData["texts"][dataGroupId][dataIndex]);
				
			}catch(Exception){
				
				Debug.LogWarning(kLogMessages.WRN_TEXT_DATA_MISSINGKEY + " (" + dataGroupId + "/" + dataIndex + ")", this);
			
			}
			
		}
		
		return textData;
	
	}

	/// <summary>
	/// Reads texts[id] directly, with no group level.
	/// </summary>
	public virtual TextData GetTextData(JsonData jsonData, string dataId){
	
		TextData textData = new TextData();
		
		if(jsonData != null){
		
			try{
			
				textData.JsonToObject(jsonData["texts"][dataId]);
				
			}catch(Exception){
				
				Debug.LogWarning(kLogMessages.WRN_TEXT_DATA_MISSINGKEY + " (" + dataId + ")", this);
			
			}
			
		}
		
		return textData;
	
	}

	/// <summary>
	/// Reads texts by position, with no group level.
	/// </summary>
	public virtual TextData GetTextData(JsonData jsonData, int dataIndex){
	
		TextData textData = new TextData();
		
		if(jsonData != null){
		
			try{
			
				textData.JsonToObject(jsonData["texts"][dataIndex]);
				
			}catch(Exception){
				
				Debug.LogWarning(kLogMessages.WRN_TEXT_DATA_MISSINGKEY + " (" + dataIndex + ")", this);
			
			}
		
		}
		
		return textData;
	
	}

	/// <summary>
	/// Chooses the lookup from which arguments are set: with a group, the id is used if non-empty,
	/// otherwise the index; without a group, the same choice applies at the top level. Example:
	/// group empty and id "title" reads texts["title"]; all strings empty reads texts[dataIndex].
	/// </summary>
	public virtual TextData GetTextData(JsonData jsonData, string dataGroupId, string dataId, int dataIndex){
	
		TextData textData = null;
		
		if(!kUtils.StringEmpty(dataGroupId)){
		
			if(!kUtils.StringEmpty(dataId)){
			
				textData = GetTextData(jsonData, dataGroupId, dataId);
			
			}else{
			
				textData = GetTextData(jsonData, dataGroupId, dataIndex);
			
			}
		
		}else if(!kUtils.StringEmpty(dataId)){
		
			textData = GetTextData(jsonData, dataId);
		
		}else{
			
			textData = GetTextData(jsonData, dataIndex);
		
		}
		
		if(textData == null){
		
			textData = new TextData();
		
		}
		
		return textData;
	
	}
	
	/// <summary>
	/// Reads children[parentIndex].children[childIndex]; an index out of range is caught and logged
	/// as a missing attribute, and an empty TextData is returned.
	/// </summary>
	public virtual TextData GetTextData(XMLNode xmlNode, int parentIndex, int childIndex){
	
		TextData textData = new TextData();
		
		if(xmlNode != null){

			try{

				textData.XMLToObject(xmlNode.children[parentIndex].children[childIndex]);
			
			}catch(Exception){
				
				Debug.LogWarning(kLogMessages.WRN_TEXT_DATA_MISSINGATTR + " (" + parentIndex + ", " + childIndex + ")", this);

			}
		
		}
	
		return textData;
	
	}
	
	/// <summary>
	/// Reads the translation_id attribute from the primary language XML at the given indexes, and
	/// returns an empty string when any level or the attribute is missing. The update methods call
	/// it with the XML indexes even for JSON texts.
	/// </summary>
	public virtual string GetTranslationId(int parentIndex, int childIndex){
		
		string translationId = "";
		
		if(kData.language.dataXML != null){
		
			XMLNode xmlParentNode = kData.language.dataXML;
			
			if(xmlParentNode != null){
			
				if(xmlParentNode.children.Length > parentIndex){
				
					XMLNode xmlChildNode = xmlParentNode.children[parentIndex];
					
					if(xmlChildNode != null){
					
						if(xmlChildNode.children.Length > childIndex){
						
							XMLNode xmlNode = xmlChildNode.children[childIndex];
							
							if(xmlNode.HasAttribute("translation_id")){
							
								translationId = xmlNode.attributes["translation_id"];
							
							}
						
						}
					
					}
				
				}
			
			}
		
		}
		
		return translationId;
		
	}
	
	/// <summary>
	/// False only for a grey whose three channels are equal and all below 0.51. Examples: (0.5,
	/// 0.5, 0.5) is false, (0.6, 0.6, 0.6) is true and (0.2, 0.3, 0.2) is true.
	/// </summary>
	public virtual bool IsBackgroundColored(Color bgColor){
	
		return bgColor.r >= 0.51f || bgColor.g >= 0.51f || bgColor.b >= 0.51f || bgColor.r != bgColor.g || (bgColor.r != bgColor.b || bgColor.b != bgColor.g);
	
	}

	public virtual void ClearTexts(){

		ClearText2DTexts();
		ClearText3DTexts();
	
	}

	public virtual void UpdateTexts(){
	
		UpdateText2DTexts();
		UpdateText3DTexts();
		
	}

	public virtual GUITexture GetGUISelectionComponent(){
	
		return guiSelectionComponent;
	
	}
	
	/// <summary>
	/// Texts receive the floored size while control and the event receive the raw value, for
	/// example 2.7 gives texts 2 and the event 2.7.
	/// </summary>
	public virtual void SetRelativeFontSize(float relativeFontSize){
	
		foreach(kText2D t2d in text2Ds){
		
			t2d.SetRelativeFontSize(Mathf.FloorToInt(relativeFontSize));
		
		}
		
		foreach(kText3D t3d in text3Ds){
		
			t3d.SetRelativeFontSize(Mathf.FloorToInt(relativeFontSize));
		
		}
		
		k.control.SetFontSize(relativeFontSize, SenderType.Value);
		k.events.DoRelativeFontSizeChanged(relativeFontSize);
	
	}

	/// <summary>
	/// Refuses Game mode when the game cannot play, and then writes lastTextMode back into textMode
	/// so LateUpdate does not retry every frame. Leaving or re-entering Game with resetTextGame
	/// stops the running game; the new mode is applied to all texts, content is reloaded, Game is
	/// started again, and control and events are notified.
	/// </summary>
	public virtual void SetTextMode(TextMode _textMode, bool resetTextGame){
	
		if(_textMode == TextMode.Game && !k.textGame.CanPlay()){
		
			textMode = lastTextMode;
		
			return;
		
		}
	
		if(lastTextMode == TextMode.Game && resetTextGame){
		
			k.textGame.Stop(false);
		
		}
	
		SetTextModeText2D(_textMode);
		SetTextModeText3D(_textMode);
		textMode = _textMode;
		lastTextMode = _textMode;
		
		UpdateTexts();
		
		// If both the old and the new mode are Game, this stops and then restarts the game.
		if(_textMode == TextMode.Game && k.textGame.CanPlay() && resetTextGame){
		
			k.textGame.Play();
		
		}
		
		k.control.SetTextMode(_textMode, SenderType.Value);
		k.events.DoTextModeChanged(_textMode);

	}

	/// <summary>
	/// The default path resets the text game; OnSkinChanged uses the overload with false to avoid
	/// that.
	/// </summary>
	public virtual void SetTextMode(TextMode _textMode){
	
		SetTextMode(_textMode, true);
	
	}

	/// <summary>
	/// Returns the first active registered text that owns the element as any of its six GUI parts,
	/// or null.
	/// </summary>
	public virtual kText2D GetText2DByGUIElement(GUIElement guiElement){
		
		kText2D t2d = null;
		
		if(guiElement){
		
			foreach(kText2D t in text2Ds){

				if(t.gameObject.activeInHierarchy){

					if(guiElement == t.GetGUITextComponent() || guiElement == t.GetGUIBackgroundComponent() || guiElement == t.GetGUISelectionComponent() || guiElement == t.GetGUIFlagComponent() || guiElement == t.GetGUIHintComponent() || guiElement == t.GetGUILinkComponent()){
					
						t2d = t;
						break;
					
					}
				
				}
				
			}
		
		}
		
		return t2d; 
	
	}

	/// <summary>
	/// First match in registry order; inactive texts are included.
	/// </summary>
	public virtual kText2D GetText2DByTranslationId(string _translationId){
	
		kText2D t2d = null;
		
		foreach(kText2D t in text2Ds){
		
			if(kUtils.StringsEqual(t.GetTranslationId(), _translationId)){
			
				t2d = t;
				break;
			
			}
			
		}
	
		return t2d;
	
	}

	public virtual kText3D GetText3DByTranslationId(string _translationId){
	
		kText3D t3d = null;
		
		foreach(kText3D t in text3Ds){
		
			if(kUtils.StringsEqual(t.GetTranslationId(), _translationId)){
			
				t3d = t;
				break;
			
			}
			
		}
	
		return t3d;
	
	}

	/// <summary>
	/// Matches the text's own collider or the collider of its flag, hint or link object; inactive
	/// texts are skipped.
	/// </summary>
	public virtual kText3D GetText3DByCollider(Collider _collider){
		
		kText3D t3d = null;
		
		if(_collider){
		
			foreach(kText3D t in text3Ds){

				if(t.gameObject.activeInHierarchy){

					GameObject flag = t.GetFlagObject();
					GameObject hint = t.GetHintObject();
					GameObject link = t.GetLinkObject();

					if(_collider == t.GetComponent<Collider>() || (flag != null && _collider == flag.GetComponent<Collider>()) || (hint != null && _collider == hint.GetComponent<Collider>()) || (link != null && _collider == link.GetComponent<Collider>())){

						t3d = t;
						break;

					}

				}
			
			}
					
		}
		
		return t3d;
	
	}
	
	/// <summary>
	/// Matches by type name, so any component whose type name contains "Text2D" counts; IsText3D
	/// uses a type check instead.
	/// </summary>
	public virtual bool IsText2D(Component component){
	
		bool b = false;
		
		if(component != null && component.GetType().ToString().IndexOf("Text2D") > -1){
		
			b = true;
		
		}
	
		return b;
	
	}
	
	public virtual bool IsText3D(Component component){
	
		return component != null && component is kText3D;
	
	}
	
	public virtual void ClearSelected(){
	
		ClearSelectedText2D();
		ClearSelectedText3D();
	
	}
	
	/// <summary>
	/// Trims and lower-cases the input; anything other than the two extra modes maps to Common, for
	/// example " ExtraHidden " gives ExtraHidden and "game" gives Common.
	/// </summary>
	public virtual TextMode TextModeStringToEnum(string modeString){
	
		TextMode modeEnum = TextMode.Common;
		
		if(modeString.Trim().ToLower() == "extravisible"){
		
			modeEnum = TextMode.ExtraVisible;
		
		}
		
		if(modeString.Trim().ToLower() == "extrahidden"){
		
			modeEnum = TextMode.ExtraHidden;
		
		}
	
		return modeEnum;
	
	}
	
	/// <summary>
	/// Modes other than the two extra ones, Game included, come out as "common".
	/// </summary>
	public virtual string TextModeEnumToString(TextMode modeEnum){
	
		string modeString = "common";
		
		switch(modeEnum){
		
			case TextMode.ExtraVisible:
				modeString = "extravisible";
			break;
			
			case TextMode.ExtraHidden:
				modeString = "extrahidden";
			break;
			
			default:
				modeString = "common";
			break;
		
		}
		
		return modeString;
	
	}
	
	public virtual void DeactivateTexts(){
	
		DeactivateTexts(false);
		
	}
	
	public virtual void DeactivateTexts(bool setImmediately){
	
		DeactivateText2Ds(setImmediately);
		DeactivateText3Ds(setImmediately);
	
	}
	
	public virtual void DeactivateText2Ds(){
	
		DeactivateText2Ds(false);
		
	}
	
	/// <summary>
	/// If a transition has set either list, only texts in the deactivate list are turned off, so
	/// texts seen by both cameras stay on; otherwise every registered text is turned off.
	/// </summary>
	public virtual void DeactivateText2Ds(bool setImmediately){

		int i = 0;
		
		if((text2DstoActivate != null && text2DstoActivate.Length > 0) || (text2DstoDeactivate != null && text2DstoDeactivate.Length > 0)){
		
			for(i = 0; i < text2Ds.Length; i++){
			
				if(IsText2DInArray(text2Ds[i], text2DstoDeactivate)){
				
					text2Ds[i].SetActive(false, setImmediately);
				
				}
				
			}
			
		}else{
		
			for(i = 0; i < text2Ds.Length; i++){
		
				text2Ds[i].SetActive(false, setImmediately);
			
			}
		
		}

	}
	
	/// <summary>
	/// Sorts each text by whether its layer is in the culling mask of the old and the new camera:
	/// seen only by the old one means deactivate, seen only by the new one means activate, and seen
	/// by both or neither means no list. Example: a text on a layer both cameras render lands in
	/// neither list.
	/// </summary>
	public virtual void UpdateTextTransitions(kCameraControl fromCamera, kCameraControl toCamera, CameraChangeMethod changeMethod, FlyingStruct flyingStruct, FadingStruct fadingStruct){
	
		text2DstoActivate = new kText2D[0];
		text2DstoDeactivate = new kText2D[0];
		
		foreach(kText2D t in text2Ds){
		
			addTextToDeactivate = false;
			addTextToActivate = false;
			seenByFromCamera = false;
			seenByToCamera = false;
			
			if(kUtils.IsLayerInLayerMask(t.gameObject.layer, fromCamera.GetComponent<Camera>().cullingMask)){
			
				seenByFromCamera = true;
			
			}
			
			if(kUtils.IsLayerInLayerMask(t.gameObject.layer, toCamera.GetComponent<Camera>().cullingMask)){
			
				seenByToCamera = true;
			
			}
			
			if(seenByFromCamera && !seenByToCamera){
			
				addTextToDeactivate = true;
			
			}
			
			if(!seenByFromCamera && seenByToCamera){
			
				addTextToActivate = true;
			
			}
			
			if(addTextToActivate){
			
				text2DstoActivate = text2DstoActivate.Concat(new kText2D[]{t}).ToArray();
			
			}
			
			if(addTextToDeactivate){
			
				text2DstoDeactivate = text2DstoDeactivate.Concat(new kText2D[]{t}).ToArray();
			
			}
			
		}
		
		text3DstoActivate = new kText3D[0];
		text3DstoDeactivate = new kText3D[0];
		
		foreach(kText3D t in text3Ds){
		
			addTextToDeactivate = false;
			addTextToActivate = false;
			seenByFromCamera = false;
			seenByToCamera = false;
			
			if(kUtils.IsLayerInLayerMask(t.gameObject.layer, fromCamera.GetComponent<Camera>().cullingMask)){
			
				seenByFromCamera = true;
			
			}
			
			if(kUtils.IsLayerInLayerMask(t.gameObject.layer, toCamera.GetComponent<Camera>().cullingMask)){
			
				seenByToCamera = true;
			
			}
			
			if(seenByFromCamera && !seenByToCamera){
			
				addTextToDeactivate = true;
			
			}
			
			if(!seenByFromCamera && seenByToCamera){
			
				addTextToActivate = true;
			
			}
			
			if(addTextToActivate){
			
				text3DstoActivate = text3DstoActivate.Concat(new kText3D[]{t}).ToArray();
			
			}
			
			if(addTextToDeactivate){
			
				text3DstoDeactivate = text3DstoDeactivate.Concat(new kText3D[]{t}).ToArray();
			
			}
			
		}
	
	}
	
	public virtual void DeactivateText3Ds(){
	
		DeactivateText3Ds(false);
		
	}
	
	/// <summary>
	/// Same rule as DeactivateText2Ds, applied to the 3D registry.
	/// </summary>
	public virtual void DeactivateText3Ds(bool setImmediately){

		int i = 0;
		
		if((text3DstoActivate != null && text3DstoActivate.Length > 0) || (text3DstoDeactivate != null && text3DstoDeactivate.Length > 0)){
		
			for(i = 0; i < text3Ds.Length; i++){
			
				if(IsText3DInArray(text3Ds[i], text3DstoDeactivate)){
				
					text3Ds[i].SetActive(false, setImmediately);
				
				}
				
			}
			
		}else{
		
			for(i = 0; i < text3Ds.Length; i++){
		
				text3Ds[i].SetActive(false, setImmediately);
			
			}
		
		}

	}
	
	/// <summary>
	/// activeLines is rebuilt afterwards to match the new line states.
	/// </summary>
	public virtual void DeactivateLines(){

		foreach(kLine l in lines){
		
			l.SetActive(false);
		
		}
		
		UpdateActiveLines();
		
	}
	
	/// <summary>
	/// Disables only the renderers; their GameObjects stay active.
	/// </summary>
	public virtual void DeactivateObjects(){
	
		int i = 0;
		
		for(i = 0; i < objectsAsText.Length; i++){
		
			if(objectsAsText[i]){
			
				objectsAsText[i].enabled = false;
			
			}
		
		}
	
	}

	public virtual void ActivateTexts(){
	
		ActivateText2Ds();
		ActivateText3Ds();
	
	}
	
	public virtual void ActivateTexts(kCameraControl cam){
	
		ActivateTexts(cam, false);
	
	}
	
	public virtual void ActivateTexts(kCameraControl cam, bool setImmediately){
	
		ActivateText2Ds(cam, setImmediately);
		ActivateText3Ds(cam, setImmediately);
	
	}

	/// <summary>
	/// A layer-mask-change transition switches the texts without delay.
	/// </summary>
	public virtual void ActivateText2Ds(kCameraControl cam){
	
		bool setImmediately = false;
		
		TransitionStruct curTransition = k.cameraManager.GetCurrentTransition();
		
		if(curTransition != null){
		
			if(curTransition.transitionType == TransitionType.LayerMaskChange){
			
				setImmediately = true;
			
			}
		
		}
	
		ActivateText2Ds(cam, setImmediately);
	
	}

	/// <summary>
	/// Texts visible on the camera while texts are globally on are switched on if needed and
	/// recorded in activeText2Ds; all others are switched off. The list is rebuilt on every call.
	/// </summary>
	public virtual void ActivateText2Ds(kCameraControl cam, bool setImmediately){

		//**activate on camera

		activeText2Ds = new kText2D[0];

		foreach(kText2D t in text2Ds){
			
			if(t.IsVisibleOnCamera(cam) && kGlobals.texts == true){
			
				if(!t.gameObject.activeInHierarchy){
				
					t.SetActive(true, setImmediately);
				
				}
				
				activeText2Ds = activeText2Ds.Concat(new kText2D[]{t}).ToArray();

			}else{
			
				if(t.gameObject.activeInHierarchy){
				
					t.SetActive(false, setImmediately);
				
				}
			
			}
			
		}
	
	}

	public kText2D[] GetActiveText2Ds(){
	
		return activeText2Ds;
	
	}

	/// <summary>
	/// Uses the target camera of a running transition in preference to the current camera.
	/// </summary>
	public virtual void ActivateText2Ds(){
	
		currentCamera = k.cameraManager.GetCurrentCamera();
		
		currentTransition = k.cameraManager.GetCurrentTransition();
		
		if(currentTransition != null && currentTransition.toCamera != null){
		
			currentCamera = currentTransition.toCamera;
		
		}
		
		if(currentCamera){
		
			ActivateText2Ds(currentCamera);
		
		}
	
	}

	/// <summary>
	/// Same visibility rule as for 2D texts, but with the default SetActive and without keeping a
	/// list of active texts.
	/// </summary>
	public virtual void ActivateText3Ds(kCameraControl cam){

		//**activate on camera
		
		foreach(kText3D t in text3Ds){
		
			if(t.IsVisibleOnCamera(cam) && kGlobals.texts == true){
			
				if(!t.gameObject.activeInHierarchy){
				
					t.SetActive(true);
				
				}
			
			}else{
			
				if(t.gameObject.activeInHierarchy){
				
					t.SetActive(false);
				
				}
			
			}
			
		}

	}
	
	public virtual void ActivateText3Ds(kCameraControl cam, bool setImmediately){

		//**activate on camera
		
		foreach(kText3D t in text3Ds){
		
			if(t.IsVisibleOnCamera(cam) && kGlobals.texts == true){
			
				if(!t.gameObject.activeInHierarchy){
				
					t.SetActive(true, setImmediately);
				
				}
			
			}else{
			
				if(t.gameObject.activeInHierarchy){
				
					t.SetActive(false, setImmediately);
				
				}
			
			}
			
		}

	}

	/// <summary>
	/// Unlike ActivateText2Ds, this uses the current camera even during a transition.
	/// </summary>
	public virtual void ActivateText3Ds(){
	
		currentCamera = k.cameraManager.GetCurrentCamera();
		
		if(currentCamera){
		
			ActivateText3Ds(currentCamera);
		
		}
	
	}
	
	/// <summary>
	/// Lines follow the same visibility rule as texts, then activeLines is rebuilt.
	/// </summary>
	public virtual void ActivateLines(kCameraControl cam){
	
		foreach(kLine l in lines){
		
			if(l.IsVisibleOnCamera(cam) && kGlobals.texts == true){
					
				if(!l.gameObject.activeInHierarchy){
					
					l.SetActive(true);
					
				}
					
			}else{
					
				if(l.gameObject.activeInHierarchy){
					
					l.SetActive(false);
					
				}
					
			}
		
		}
		
		UpdateActiveLines();
	
	}
	
	public virtual void ActivateLines(){
	
		currentCamera = k.cameraManager.GetCurrentCamera();
		
		currentTransition = k.cameraManager.GetCurrentTransition();
		
		if(currentTransition != null && currentTransition.toCamera != null){
		
			currentCamera = currentTransition.toCamera;
		
		}
		
		if(currentCamera){
		
			ActivateLines(currentCamera);
		
		}
	
	}
	
	/// <summary>
	/// Only enables renderers whose layer the camera renders; this method never disables any.
	/// </summary>
	public virtual void ActivateObjects(kCameraControl cam){
	
		int i = 0;
		
		for(i = 0; i < objectsAsText.Length; i++){
		
			if(objectsAsText[i] && cam && kUtils.IsLayerInLayerMask(objectsAsText[i].gameObject.layer, cam.GetComponent<Camera>().cullingMask)){
			
				if(!objectsAsText[i].enabled){
				
					objectsAsText[i].enabled = true;
				
				}
			
			}
		
		}
	
	}
	
	public virtual void ActivateObjects(){
	
		currentCamera = kService.cameraManager.GetCurrentCamera();
		
		if(currentCamera){
		
			ActivateObjects(currentCamera);
		
		}
	
	}
	
	/// <summary>
	/// The first call stores visibility and hides content for the image type; calls made before
	/// SetOriginalColors are ignored. Text hides all 2D and 3D texts and their lines. Quiz hides
	/// every text and line. Screenshot, Hint and Info hide nothing, but they still set the flag and
	/// raise the event.
	/// </summary>
	public virtual void SetScreenshotColors(ImageDropType type){
	
		if(!hasScreenshotColors){
		
			hasScreenshotColors = true;
		
			switch(type){

				case ImageDropType.Screenshot:	
							
				break;
				
				case ImageDropType.Text:
				
					foreach(kText2D t in text2Ds){

						t.StoreVisible();
					
						t.visible = false;

						// The GUIText transform position is read as viewport coordinates, so 0 to
						// 1 on both axes means on screen.
						Vector3 viewportPos = t.GetGUITextComponent().transform.position;
					
						// For an on-screen, non-fixed text with alpha above 0.25, only lines whose
						// base is this text are hidden; otherwise every line in its array is
						// hidden.
						if(!t.isFixed && t.GetGUITextComponent().material.color.a > 0.25f && viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f){
										
							foreach(kLine l in t.lines){
											
								if(l && l.lineBase.gameObject == t.gameObject){
								
									l.StoreVisible();
									l.visible = false;
									
								}
													
							}
										
						}else{
					    
							foreach(kLine l in t.lines){
										
								if(l){
					    			
									l.StoreVisible();
									l.visible = false;
												
								}
										
							}
										
						}
					
					}

					foreach(kText3D t in text3Ds){
					
						t.StoreVisible();
						t.visible = false;
					
					}
				
				break;
				
				case ImageDropType.Hint:
				
				break;
				
				case ImageDropType.Info:
				
				break;
				
				case ImageDropType.Quiz:
				
					foreach(kText2D t in text2Ds){

						t.StoreVisible();
					
						t.visible = false;
					
					}

					foreach(kLine l in lines){
					
						l.StoreVisible();
					
						l.visible = false;
					
					}

					foreach(kText3D t in text3Ds){
					
						t.StoreVisible();
						
						t.visible = false;
					
					}
				
				break;
			
			}

			object[] p = new object[]{
				type,
				null
			};

			k.events.DoCustomEvent("OnScreenshotModeEnabled", p);
					
		}
		
	}
	
	/// <summary>
	/// Screenshot, Hint and Info reset text colours and backgrounds to their originals and recolour
	/// line renderers from peak and base; Text and Quiz restore the stored visibility using the
	/// same selection SetScreenshotColors used to hide them. Every call raises the disabled event
	/// and clears the guard.
	/// </summary>
	public virtual void SetOriginalColors(ImageDropType type){
	
		switch(type){

			case ImageDropType.Screenshot:
			case ImageDropType.Hint:
			case ImageDropType.Info:
			
				foreach(kText2D t in text2Ds){

					t.textColor = t.GetOriginalTextColor();
					t.background = t.GetOriginalBackground();
				
				}

				foreach(kLine l in lines){

					LineRenderer l2 = l.GetComponent<LineRenderer>();
					
					l2.startColor = l.linePeak.color;
					l2.endColor = l.lineBase.color;

					l.SetSymbolsColor(l.linePeak.color, l.lineBase.color);
				
				}
			
			break;
			
			case ImageDropType.Text:
			
				foreach(kText2D t in text2Ds){

					t.visible = t.GetStoredVisible();

					Vector3 viewportPos = t.GetGUITextComponent().transform.position;
				
					if(!t.isFixed && t.GetGUITextComponent().material.color.a > 0.25f && viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f){
					
						foreach(kLine l in t.lines){
						
							if(l && l.lineBase.gameObject == t.gameObject){
							
								l.visible = l.GetStoredVisible();
							
							}
						
						}
					
					}else{
					
						foreach(kLine l in t.lines){
						
							if(l){
							
								l.visible = l.GetStoredVisible();
							
							}
						
						}
					
					}
				
				}

				foreach(kText3D t in text3Ds){
				
					t.visible = t.GetStoredVisible();
				
				}
			
			break;
			
			case ImageDropType.Quiz:
			
				foreach(kText2D t in text2Ds){
				
					t.visible = t.GetStoredVisible();
				
				}

				foreach(kLine l in lines){
				
					l.visible = l.GetStoredVisible();
				
				}

				foreach(kText3D t in text3Ds){
				
					t.visible = t.GetStoredVisible();
				
				}
			
			break;
		
		}

		k.events.DoCustomEvent("OnScreenshotModeDisabled", new object[]{null});
		
		hasScreenshotColors = false;
	
	}
	
	public virtual void RemoveTextReference(kText2D textToRemove){
	
		RemoveTextReference(new kText2D[]{textToRemove});
	
	}
	
	/// <summary>
	/// Drops from the registry every text contained in textsToRemove.
	/// </summary>
	public virtual void RemoveTextReference(kText2D[] textsToRemove){
	
		kText2D[] newText2Ds = new kText2D[0];
		kText2D t = null;
		
		foreach(kText2D n in text2Ds){
		
			t = n;
		
			if(Array.IndexOf(textsToRemove, t) < 0){
			
				newText2Ds = newText2Ds.Concat(new kText2D[]{n}).ToArray();
			
			}
		
		}
		
		text2Ds = newText2Ds;
	
	}
	
	/// <summary>
	/// Scans the whole array rather than stopping at the first match; the result is the same.
	/// </summary>
	public virtual bool IsText2DInArray(kText2D text, kText2D[] array){
	
		bool found = false;
		
		foreach(kText2D t in array){
		
			if(t == text){
			
				found = true;
			
			}
		
		}
		
		return found;
	
	}
	
	public virtual void RemoveTextReference(kText3D textToRemove){
	
		RemoveTextReference(new kText3D[]{textToRemove});
	
	}
	
	public virtual void RemoveTextReference(kText3D[] textsToRemove){
	
		kText3D[] newText3Ds = new kText3D[0];
		kText3D t = null;
		
		foreach(kText3D n in text3Ds){
		
			t = n;
		
			if(Array.IndexOf(textsToRemove, t) < 0){
			
				newText3Ds = newText3Ds.Concat(new kText3D[]{n}).ToArray();
			
			}
		
		}
		
		text3Ds = newText3Ds;
	
	}
	
	public virtual bool IsText3DInArray(kText3D text, kText3D[] array){
	
		bool found = false;
		
		foreach(kText3D t in array){
		
			if(t == text){
			
				found = true;
			
			}
		
		}
		
		return found;
	
	}

	/// <summary>
	/// True when at least two texts are in view of the current camera, or when an in-view-layer 2D
	/// text has a hint. A 2D text counts if its layer is rendered, it is not fixed and its viewport
	/// position lies within 0 to 1; a 3D text counts if its layer is rendered and its projection
	/// lies within 0 to 1. The count is shared, so one 2D text plus one 3D text is enough.
	/// </summary>
	public virtual bool HasExerciseForTexts(){
	
		int i = 0;
		Vector3 viewportPos = new Vector3(0f, 0f, 0f);
		int dotCount = 0;
	
		kCameraControl cam = k.cameraManager.GetCurrentCamera();
		
		if(cam){

			int mask = cam.GetComponent<Camera>().cullingMask;
			
			for(i = 0; i < text2Ds.Length; i++){

				if(text2Ds[i] && text2Ds[i].GetGUITextComponent()){

					viewportPos = text2Ds[i].GetGUITextComponent().transform.position;

					bool found = false;

					// Layer bit test, for example layer 8 checks bit 256.
					if((mask & (1 << text2Ds[i].gameObject.layer)) != 0){

						if(!text2Ds[i].isFixed && viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f){
						
							dotCount++;
						
						}
					
						found = !kUtils.StringEmpty(text2Ds[i].hint);
					}
				
					if(dotCount > 1 || found){
					
						return true;
					
					}

				}
			
			}
			
			for(i = 0; i < text3Ds.Length; i++){

				if(text3Ds[i]){

					viewportPos = cam.GetComponent<Camera>().WorldToViewportPoint(text3Ds[i].transform.position);
					
					if((mask & (1 << text3Ds[i].gameObject.layer)) != 0 && viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f){
					
						dotCount++;
					
					}
					
					if(dotCount > 1){
					
						return true;
					
					}

				}
			
			}

		}
	
		return false;
	
	}

	public virtual kText2D[] GetText2DOrderForOverlapFade(){
	
		return text2DOrderForOverlapFade;
	
	}

	/// <summary>
	/// Clones the selection prefab from Resources, names it after this object, registers it as
	/// temporary, gives it the selected-background texture and leaves it hidden and inactive. An
	/// error is logged if the object or its GUITexture is missing.
	/// </summary>
	private void CreateGUISelectionComponent(){
	
		GameObject t2DSelection = Instantiate((GameObject)Resources.Load("Prefabs/Text2D/Text2D Selection", typeof(GameObject)));
		
		if(t2DSelection){
		
			t2DSelection.name = "Selection (" + gameObject.name + ")";
		
			kService.temporary.Attach(t2DSelection);
		
			guiSelectionComponent = t2DSelection.GetComponent<GUITexture>();
			
			guiSelectionComponent.texture = text2DResources.backgroundSelectedNormal;
			
			guiSelectionComponent.enabled = false;
			
			t2DSelection.SetActive(false);
		
		}
		
		if(!t2DSelection || !guiSelectionComponent){
		
			Debug.LogError(kLogMessages.ERR_TEXT2D_SELECTION_CREATE_FAILED, this);
		
		}

	}
	
	/// <summary>
	/// Hit-tests the current camera's GUILayer and maps the element to its owning text; flag, hint
	/// and link elements give their own regions, and any other part gives Text. With no hit, text2D
	/// stays null.
	/// </summary>
	private TextClickStruct HitTestText2D(Vector3 position){

		TextClickStruct tmpClickStruct = new TextClickStruct();

		kCameraControl cam = k.cameraManager.GetCurrentCamera();

		if(cam){

			GUILayer guiLayer = cam.GetComponent<GUILayer>();

			if(guiLayer){

				GUIElement element = guiLayer.HitTest(position);

				if(element){

					tmpClickStruct.text2D = GetText2DByGUIElement(element);

					if(tmpClickStruct.text2D != null){

						if(element == tmpClickStruct.text2D.GetGUIFlagComponent()){
							
							tmpClickStruct.region = TextRegion.Flag;

						}else if(element == tmpClickStruct.text2D.GetGUIHintComponent()){
								
							tmpClickStruct.region = TextRegion.Hint;

						}else if(element == tmpClickStruct.text2D.GetGUILinkComponent()){

							tmpClickStruct.region = TextRegion.Link;

						}else{
						
							//Text
							tmpClickStruct.region = TextRegion.Text;
						
						}
					
					}

				}

			}

		}

		return tmpClickStruct;

	}
	
	/// <summary>
	/// Tests the start point of the last touch, not a live pointer position.
	/// </summary>
	public virtual bool IsMouseOverText3D(){
	
		bool isOver = false;
		TextClickStruct tmpClickStruct = null;
		
		tmpClickStruct = RaycastText3D(touchBeganPosition);
		
		if(tmpClickStruct != null && tmpClickStruct.text3D != null){
		
			isOver = true;
		
		}
	
		return isOver;
	
	}
	
	/// <summary>
	/// Walks active 3D texts in registry order and tests the flag, hint, link and body colliders in
	/// that order along an infinite ray; the first hit found wins, which is not necessarily the
	/// nearest one.
	/// </summary>
	private TextClickStruct RaycastText3D(Vector3 position){
	
		RaycastHit hit = new RaycastHit();

		TextClickStruct tmpClickStruct = new TextClickStruct();

		kCameraControl cam = k.cameraManager.GetCurrentCamera();

		if(cam){

			Ray ray = cam.GetComponent<Camera>().ScreenPointToRay(position);
			
			bool clickFound = false;
			
			foreach(kText3D t in text3Ds){
			
				if(t.gameObject.activeInHierarchy){

					GameObject flag = t.GetFlagObject();
					
					if(!clickFound && flag && flag.GetComponent<Collider>() && (flag.GetComponent<Collider>() as BoxCollider).Raycast(ray, out hit, Mathf.Infinity)){

						tmpClickStruct.text3D = GetText3DByCollider(flag.GetComponent<Collider>());
						tmpClickStruct.region = TextRegion.Flag;
						clickFound = true;
						break;

					}

					GameObject hint = t.GetHintObject();
					
					if(!clickFound && hint && hint.GetComponent<Collider>() && (hint.GetComponent<Collider>() as BoxCollider).Raycast(ray, out hit, Mathf.Infinity)){
					     
						tmpClickStruct.text3D = GetText3DByCollider(hint.GetComponent<Collider>());
						tmpClickStruct.region = TextRegion.Hint;
						clickFound = true;
						break;
					
					}

					GameObject link = t.GetLinkObject();

					if(!clickFound && link && link.GetComponent<Collider>() && (link.GetComponent<Collider>() as BoxCollider).Raycast(ray, out hit, Mathf.Infinity)){

						tmpClickStruct.text3D = GetText3DByCollider(link.GetComponent<Collider>());
						tmpClickStruct.region = TextRegion.Link;
						clickFound = true;
						break;

					}
					
					if(!clickFound && t.GetComponent<Collider>() && (t.GetComponent<Collider>() as BoxCollider).Raycast(ray, out hit, Mathf.Infinity)){
					
						tmpClickStruct.text3D = t;
						tmpClickStruct.region = TextRegion.Text;
						clickFound = true;
						break;
						
					}
					
				}
			
			}
					
		}

		return tmpClickStruct;

	}
	
	/// <summary>
	/// A 2D hit is used only in OnGUI mode; otherwise the click falls through to the 3D raycast.
	/// </summary>
	public virtual void DoClick(Vector3 position){
	
		TextClickStruct clicked = null;
		
		clicked = HitTestText2D(position);
		
		if(k.service.UsingOnGUI() && clicked.text2D){
		
			DoText2DClick(clicked);
			
		}else{
		
			clicked = RaycastText3D(position);
			
			if(clicked.text3D){
			
				DoText3DClick(clicked);
				
			}
		
		}
	
	}
	
	/// <summary>
	/// Unlike DoClick, any 2D hit takes priority here regardless of OnGUI mode.
	/// </summary>
	private void DoDoubleClick(Vector3 position){
	
		TextClickStruct clicked = null;
		
		clicked = HitTestText2D(position);
		
		if(clicked.text2D){
		
			DoText2DDoubleClick(clicked);
			
		}else{
		
			clicked = RaycastText3D(position);
			
			if(clicked.text3D){
			
				DoText3DDoubleClick(clicked);
				
			}
		
		}
	
	}
	
	/// <summary>
	/// Text selects the text, or deselects it if it was already selected. Flag switches between the
	/// primary and secondary language and reloads text and hint from that language's data. Hint
	/// shows the hint through the text's custom hint if set, otherwise through the global one. Link
	/// opens the text's translation id. The click event fires for every region.
	/// </summary>
	public void DoText2DClick(TextClickStruct clicked){
	
		if(clicked.text2D){
		
			kText2D text2D = clicked.text2D;
			TextRegion region = clicked.region;
			
			switch(region){
			
				case TextRegion.Text:
				
					if(text2D.excludedFrom != TextModeExclusion.AllModes){
				
						SetSelectedText2D(text2D);
						
					}
				
				break;
				
				case TextRegion.Flag:
					
					TextLanguageMode languageMode = text2D.GetLanguageMode();
					TextData textData = null;
					
					if(languageMode == TextLanguageMode.Primary){
						
						text2D.SetLanguageMode(TextLanguageMode.Secondary);
						
						switch(text2D.dataType){
					
							case DataType.Json:
								textData = GetTextData(kData.secondaryLanguage.dbinit, text2D.jsonDataGroupId, text2D.jsonDataId, text2D.jsonDataIndex);
							break;
							
							case DataType.XML:
								textData = GetTextData(kData.secondaryLanguage.dataXML, text2D.xmlParentIndex, text2D.xmlChildIndex);
							break;
					
						}

					}else if(languageMode == TextLanguageMode.Secondary){
						
						text2D.SetLanguageMode(TextLanguageMode.Primary);
						
						switch(text2D.dataType){
					
							case DataType.Json:
								textData = GetTextData(kData.language.dbinit, text2D.jsonDataGroupId, text2D.jsonDataId, text2D.jsonDataIndex);
							break;
							
							case DataType.XML:
								textData = GetTextData(kData.language.dataXML, text2D.xmlParentIndex, text2D.xmlChildIndex);
							break;
					
						}

					}

					text2D.SetText(textData.text);
					text2D.SetHint(textData.hint);
				
				break;
				
				case TextRegion.Hint:
				
					if(!kUtils.StringEmpty(text2D.GetHint())){
						
						HintStruct hint = new HintStruct();

						hint.parent = text2D;
						
						// The shown hint text comes from the hint label's raw text.
						hint.SetRawText(text2D.GetHintLabel().GetRawText());
						hint.uptime = text2D.hintUptime;
						hint.maxWidth = text2D.hintMaxWidth;
						hint.languageMode = text2D.GetLanguageMode();

						if(text2D.customHint){
						
							text2D.customHint.Show(hint);
							
						}else{
						
							k.textHint.Show(hint);
						
						}
						
					}
				
				break;
				
				case TextRegion.Link:
				
					k.links.OpenLink(text2D.GetTranslationId());
				
				break;
				
			}

			k.events.DoText2DClick(text2D, clicked.region);
		
		}
	
	}
	
	/// <summary>
	/// Same handling as DoText2DClick, except the hint shown is the text's own hint field.
	/// </summary>
	public void DoText3DClick(TextClickStruct clicked){
	
		if(clicked.text3D){
		
			kText3D text3D = clicked.text3D;
			TextRegion region = clicked.region;
			
			switch(region){
			
				case TextRegion.Text:
					
					if(text3D.excludedFrom != TextModeExclusion.AllModes){
					
						SetSelectedText3D(text3D);
						
					}
					
				break;
				
				case TextRegion.Flag:
					
					TextLanguageMode languageMode = text3D.GetLanguageMode();
					TextData textData = null;
					
					if(languageMode == TextLanguageMode.Primary){
						
						text3D.SetLanguageMode(TextLanguageMode.Secondary);
						
						switch(text3D.dataType){
					
							case DataType.Json:
								textData = GetTextData(kData.secondaryLanguage.dbinit, text3D.jsonDataGroupId, text3D.jsonDataId, text3D.jsonDataIndex);
							break;
							
							case DataType.XML:
								textData = GetTextData(kData.secondaryLanguage.dataXML, text3D.xmlParentIndex, text3D.xmlChildIndex);
							break;
					
						}
						
					}else if(languageMode == TextLanguageMode.Secondary){
						
						text3D.SetLanguageMode(TextLanguageMode.Primary);
						
						switch(text3D.dataType){
					
							case DataType.Json:
								textData = GetTextData(kData.language.dbinit, text3D.jsonDataGroupId, text3D.jsonDataId, text3D.jsonDataIndex);
							break;
							
							case DataType.XML:
								textData = GetTextData(kData.language.dataXML, text3D.xmlParentIndex, text3D.xmlChildIndex);
							break;
					
						}
						
					}
					
					text3D.SetText(textData.text);
					text3D.SetHint(textData.hint);
					
				break;
				
				case TextRegion.Hint:
					
					if(!kUtils.StringEmpty(text3D.hint)){
						
						HintStruct hint = new HintStruct();
						
						hint.parent = text3D;
						
						hint.SetRawText(text3D.hint);
						hint.maxWidth = text3D.hintMaxWidth;
						hint.uptime = text3D.hintUptime;
						hint.languageMode = text3D.GetLanguageMode();

						if(text3D.customHint){
						
							text3D.customHint.Show(hint);
							
						}else{
						
							k.textHint.Show(hint);
						
						}
						
					}
					
				break;
				
				case TextRegion.Link:
					
					k.links.OpenLink(text3D.GetTranslationId());
					
				break;
				
			}

			k.events.DoText3DClick(text3D, clicked.region);
		
		}
	
	}
	
	/// <summary>
	/// Only in the two extra modes: toggles the text between hidden and visible. A revealed text is
	/// also selected unless it already is, because SetSelectedText2D would deselect a text that is
	/// already selected.
	/// </summary>
	public virtual void DoText2DDoubleClick(TextClickStruct clicked){
		
		if(clicked.text2D){
		
			kText2D text2D = clicked.text2D;
			TextRegion region = clicked.region;
			
			if(region == TextRegion.Text && text2D.excludedFrom != TextModeExclusion.AllModes){
					
				TextHiddenState hiddenState = text2D.GetHiddenState();
				
				if(textMode == TextMode.ExtraVisible || textMode == TextMode.ExtraHidden){
			
					if(hiddenState == TextHiddenState.Visible){
					
						text2D.SetHiddenState(TextHiddenState.Hidden);
						
					}else{
					
						text2D.SetHiddenState(TextHiddenState.Visible);

						if(text2D != selectedText2D){
						
							SetSelectedText2D(text2D);
						
						}
					
					}
				
				}

			}

			kService.events.DoText2DDoubleClick(clicked.text2D, clicked.region);
		
		}
	
	}
	
	/// <summary>
	/// As for 2D texts, and the collider is refreshed after the hidden state changes.
	/// </summary>
	private void DoText3DDoubleClick(TextClickStruct clicked){
		
		if(clicked.text3D){
		
			kText3D text3D = clicked.text3D;
			TextRegion region = clicked.region;
			
			if(region == TextRegion.Text && text3D.excludedFrom != TextModeExclusion.AllModes){
					
				TextHiddenState hiddenState = text3D.GetHiddenState();
				
				if(textMode == TextMode.ExtraVisible || textMode == TextMode.ExtraHidden){
			
					if(hiddenState == TextHiddenState.Visible){
					
						text3D.SetHiddenState(TextHiddenState.Hidden);
						
					}else{
					
						text3D.SetHiddenState(TextHiddenState.Visible);
					
						if(text3D != selectedText3D){
						
							SetSelectedText3D(text3D);
						
						}
					
					}
				
					text3D.UpdateCollider();
				
				}

			}

			k.events.DoText3DDoubleClick(clicked.text3D, clicked.region);
		
		}
	
	}
	
	/// <summary>
	/// Only texts loaded from the data file are blanked; hand-written texts keep their content.
	/// </summary>
	private void ClearText2DTexts(){
	
		foreach(kText2D t in text2Ds){
		
			if(t.loadFromDataFile){
				
				t.SetText("");
				t.SetHint("");
				
			}
		
		}
	
	}
	
	private void ClearText3DTexts(){
	
		foreach(kText3D t in text3Ds){
		
			if(t.loadFromDataFile){
				
				t.SetText("");
				t.SetHint("");
				
			}
		
		}
	
	}
	
	private void SkinSizeMultiplyText3D(){
	
		foreach(kText3D t in text3Ds){
		
			t.SkinSizeMultiply();
		
		}
	
	}
	
	private void SkinSizeMultiplyText2D(){
	
		foreach(kText2D t in text2Ds){
		
			t.SkinSizeMultiply();
		
		}
	
	}

	/// <summary>
	/// Reloads each data-file text and hint from the primary language and sets its translation id
	/// from the XML indexes, whatever its data type.
	/// </summary>
	private void UpdateText2DTexts(){
	
		foreach(kText2D t in text2Ds){
		
			if(t.loadFromDataFile){
				
				TextData newText = null;

				switch(t.dataType){
			
					case DataType.Json:
						newText = GetTextData(kData.language.dbinit, t.jsonDataGroupId, t.jsonDataId, t.jsonDataIndex);
					break;
					
					case DataType.XML:
						newText = GetTextData(kData.language.dataXML, t.xmlParentIndex, t.xmlChildIndex);
					break;
			
				}
					
				t.SetText(newText.text);
				t.SetHint(newText.hint);
				t.SetTranslationId(GetTranslationId(t.xmlParentIndex, t.xmlChildIndex));
				t.CheckLinks();
				
			}
		
		}
	
	}
	
	private void UpdateText3DTexts(){
	
		foreach(kText3D t in text3Ds){
		
			if(t.loadFromDataFile){
				
				TextData newText = null;

				switch(t.dataType){
			
					case DataType.Json:
						newText = GetTextData(kData.language.dbinit, t.jsonDataGroupId, t.jsonDataId, t.jsonDataIndex);
					break;
					
					case DataType.XML:
						newText = GetTextData(kData.language.dataXML, t.xmlParentIndex, t.xmlChildIndex);
					break;
			
				}
					
				t.SetText(newText.text);
				t.SetHint(newText.hint);
				t.SetTranslationId(GetTranslationId(t.xmlParentIndex, t.xmlChildIndex));
				t.CheckLinks();
				
			}
		
		}
	
	}
	
	/// <summary>
	/// Clears the selection first; texts excluded from all modes keep their current mode.
	/// </summary>
	private void SetTextModeText2D(TextMode _textMode){

		ClearSelected();
			
		foreach(kText2D t in text2Ds){
			
			if(t.excludedFrom != TextModeExclusion.AllModes){
			
				t.SetMode(_textMode);
				
			}
				
		}
			
	}
		
	private void SetTextModeText3D(TextMode _textMode){
			
		ClearSelected();
			
		foreach(kText3D t in text3Ds){
			
			if(t.excludedFrom != TextModeExclusion.AllModes){
			
				t.SetMode(_textMode);
				
			}
				
		}
		
	}

	/// <summary>
	/// Clicking the already selected text deselects it; ClearSelected also drops any 3D selection.
	/// Example: selecting A then A again leaves nothing selected, and selecting A then B leaves
	/// only B.
	/// </summary>
	private void SetSelectedText2D(kText2D text2D){

		kText2D lastSelectedText2D = selectedText2D;
		ClearSelected();

		if(text2D && text2D != lastSelectedText2D && text2D.excludedFrom != TextModeExclusion.AllModes){

			text2D.SetSelectedState(TextSelectedState.Normal);
			selectedText2D = text2D;

		}
		
	}
		
	private void SetSelectedText3D(kText3D text3D){

		kText3D lastSelectedText3D = selectedText3D;
		ClearSelected();

		if(text3D && text3D != lastSelectedText3D && text3D.excludedFrom != TextModeExclusion.AllModes){

			text3D.SetSelectedState(TextSelectedState.Normal);
			selectedText3D = text3D;

		}
			
	}

	public virtual kText2D GetSelectedText2D(){
	
		return selectedText2D;
	
	}
	
	public virtual kText3D GetSelectedText3D(){
	
		return selectedText3D;
	
	}
		
	private void ClearSelectedText2D(){
			
		if(selectedText2D){
				
			selectedText2D.SetSelectedState(TextSelectedState.None);
			selectedText2D = null;
				
		}
			
	}
		
	private void ClearSelectedText3D(){
			
		if(selectedText3D){
			
			selectedText3D.SetSelectedState(TextSelectedState.None);
			selectedText3D = null;
				
		}
			
	}		

	/// <summary>
	/// Puts every text back on the primary language.
	/// </summary>
	private void ResetLanguageMode(){
	
		foreach(kText2D t in text2Ds){
		
			t.SetLanguageMode(TextLanguageMode.Primary);
		
		}
		
		foreach(kText3D t in text3Ds){
		
			t.SetLanguageMode(TextLanguageMode.Primary);
		
		}
	
	}
	
	/// <summary>
	/// Loads the shared texture sets first, then each text refreshes its own textures.
	/// </summary>
	private void UpdateTextures(){
		
		text2DResources.Load2DTextures();
		text3DResources.Load3DTextures();
		
		foreach(kText2D t in text2Ds){
		
			t.UpdateTextures();
			
		}

		foreach(kText3D t in text3Ds){
		
			t.UpdateTextures();
			
		}
			
	}

	private void UpdateFonts(){
	
		foreach(kText2D t in text2Ds){
		
			t.UpdateFont();
			
		}
		
		foreach(kText3D t in text3Ds){
		
			t.UpdateFont();
			
		}
	
	}
	
	/// <summary>
	/// 10 pixels per 610 pixels of screen height, with a minimum of 10: a height of 1220 gives 20,
	/// and a height of 480 gives 7.87, which is raised to 10.
	/// </summary>
	private void SetClickDistance(){
	
		clickDistance = 10f * (Convert.ToSingle(Screen.height) / 610f);
		
		if(clickDistance < 10f){
		
			clickDistance = 10f;
			
		}
	
	}
	
	/// <summary>
	/// In Game mode the game is stopped before the reload and restarted after a one-second wait; in
	/// other modes the mode, textures and texts are just refreshed.
	/// </summary>
	public virtual IEnumerator OnLanguageChanged(object[] _params){
	
		if(textMode == TextMode.Game){
			
			k.textGame.Stop(true);
			
		}
	
		SetTextModeText2D(textMode);
		SetTextModeText3D(textMode);
		UpdateTextures();
		UpdateTexts();
		
		if(textMode == TextMode.Game){
			
			yield return new WaitForSeconds(1.0f);
			k.textGame.Play();
			
		}
	
	}

	/// <summary>
	/// Every text returns to the primary language; content is reloaded only in Common mode.
	/// </summary>
	public virtual void OnSecondaryLanguageChanged(object[] _params){
	
		ResetLanguageMode();
		
		if(textMode == TextMode.Common){
		
			UpdateTexts();
			
		}
	
	}

	/// <summary>
	/// Fonts, textures and mode are refreshed only after Initialize, and without resetting the
	/// game; the skin size multiply runs in every case.
	/// </summary>
	public virtual void OnSkinChanged(object[] _params){
	
		if(initialized){
		
			UpdateFonts();
			UpdateTextures();
			SetTextMode(textMode, false);
			
		}
		
		SkinSizeMultiplyText2D();
		SkinSizeMultiplyText3D();
		
	}

	/// <summary>
	/// _params[0] is the previous camera and _params[1] the new one. When they differ, data-file
	/// texts on layers the previous camera rendered have their text and hint reloaded from the
	/// primary language.
	/// </summary>
	public virtual void OnCameraChanged(object[] _params){
	
		currentCamera = k.cameraManager.GetCurrentCamera();
		
		kCameraControl lastCam = _params[0] as kCameraControl;
		kCameraControl curCam = _params[1] as kCameraControl;

		TextData textData = null;

		if(lastCam != curCam){

			foreach(kText2D t in k.textManager.text2Ds){

				if(lastCam && kUtils.IsLayerInLayerMask(t.gameObject.layer, lastCam.GetComponent<Camera>().cullingMask) && t.loadFromDataFile){
				
					textData = new TextData();

					switch(t.dataType){

						case DataType.Json:	
							textData = GetTextData(kData.language.dbinit, t.jsonDataGroupId, t.jsonDataId, t.jsonDataIndex);
						break;
						
						case DataType.XML:
							textData = GetTextData(kData.language.dataXML, t.xmlParentIndex, t.xmlChildIndex);
						break;

					}

					t.SetText(textData.text);
					t.SetHint(textData.hint);

				}

			}

			foreach(kText3D t in k.textManager.text3Ds){

				if(lastCam && kUtils.IsLayerInLayerMask(t.gameObject.layer, lastCam.GetComponent<Camera>().cullingMask) && t.loadFromDataFile){
				
					textData = new TextData();

					switch(t.dataType){

						case DataType.Json:	
							textData = GetTextData(kData.language.dbinit, t.jsonDataGroupId, t.jsonDataId, t.jsonDataIndex);
						break;
						
						case DataType.XML:
							textData = GetTextData(kData.language.dataXML, t.xmlParentIndex, t.xmlChildIndex);
						break;

					}

					t.SetText(textData.text);
					t.SetHint(textData.hint);

				}

			}

		}

	}

	/// <summary>
	/// The click tolerance depends on screen height, so it is recomputed here.
	/// </summary>
	public virtual void OnScreenResize(object[] _params){
	
		SetClickDistance();
	
	}
	
	public virtual void OnScreenOrientationChanged(object[] _params){
	
		SetClickDistance();
	
	}

	public virtual void OnReady(){

		UpdateTextures();
	
	}

}
