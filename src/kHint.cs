/*
 * Shows one tooltip-style hint at a time. It fades the hint in and out by lerping an alpha in
 * Update, and draws it in OnGUI through the overridable Content method. Show either hands the hint
 * to a hierarchy hint object or runs a local state machine: it hides other enabled hints, or
 * starts a switch, and queues the new content in switchToHintStruct until the fade-out ends.
 * SetHint prepares wrapped and unwrapped text and measures its width. CalcRect then places the box
 * below or above its parent text and clamps it to kScreen.rect. Event listeners hide the hint on
 * language, screen, camera and pointer changes.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[AddComponentMenu ("Teltatix Assets NG/Base Classes/Hint")]
public class kHint : kGUIBase {
	
	public HintPixelCorrectionStruct pixelCorrection = new HintPixelCorrectionStruct();
	
	//my vars
	protected float currentAlpha;					// used in OnGUI as GUI.color.a
	/// <summary>
	/// Fade rate: with speed 15 at 60 fps, each frame moves alpha 25% of the remaining way. From 0
	/// it passes 0.98 after 14 frames (1 - 0.75^14 ≈ 0.982).
	/// </summary>
	public float speed = 15.0f;							// used in OnGUI and Update as: Time.deltaTime * speed
	protected GUIFadingState fadingState;			// it's fadding or not or else
	protected HintStruct hint;						// YOUR HINT WITH YOUR CONTENT!
	protected float currentTime;						// keep counting this in Update (Time.deltaTime)
	protected float startTime;						// hint fade in startTime
	protected bool isSwitching;						// are we switching hint contents?
	protected HintStruct switchToHintStruct = new HintStruct();		// new hint content when switching
	protected GUIHierarchyHint guiHierarchyHint;
	protected InputInterface inputInterface;		// button interactions and more..
	
	//OnGui vars
	private Color tempColor;
	private RectOffset virtualScreenRectOffset;
	/// <summary>
	/// Set by CalcRect when the hint must shrink to fit the space beside its text; OnDisable
	/// restores 9999.
	/// </summary>
	protected int maxHeight = 9999;
	protected HintSizeType hintSizeType = HintSizeType.LowerNormal;
	
	private Rect hintRect;
	private Rect textRect;
	private int upperSpace;
	private int lowerSpace;
	private RectOffset rectOffset;
	private RectOffset textRectOffset;
	#region basic methods
	public virtual void Awake(){ // override
		SetEnabled(false);
	}
	
	public virtual void Update(){ // override
		// Auto-hide only runs for hints with a positive uptime and only while fully shown.
		// ResetUptimeTimer zeroes startTime, so the elapsed time is just currentTime.
		if(hint.uptime > 0){
			if(fadingState == GUIFadingState.None){
				currentTime += Time.deltaTime;
				
				if(currentTime - startTime >= hint.uptime){
					Hide();
				}
			}
		}
		
		if(fadingState != GUIFadingState.None){
			switch(fadingState){
				case GUIFadingState.FadingIn:
					currentAlpha = Mathf.Lerp(currentAlpha, 1, Time.deltaTime * speed);
					// Lerp never reaches its target, so values past 0.98 (and below 0.02 on
					// fade-out) are snapped to end the fade.
					if(currentAlpha > 0.98f){
						fadingState = GUIFadingState.None;
						currentAlpha = 1;
					}
					break;
				case GUIFadingState.FadingOut:
					currentAlpha = Mathf.Lerp(currentAlpha, 0, Time.deltaTime * speed);
					if(currentAlpha < 0.02f){
						// The pending switch is copied to locals before HideImmediate, so it
						// survives if disabling runs OnDisable, which clears both fields.
						bool isSwitchingTo = isSwitching;
						HintStruct tmpHint = switchToHintStruct;
						HideImmediate();
						if(k.service.UsingOnGUI()){
							if(isSwitchingTo){
								Show(tmpHint);
							}
						}
					}
					break;
			}
		}
	}
	#endregion
	#region custom methods
	public virtual void Show(HintStruct _hint){ // override
		// Hierarchy mode: this component never fades itself. It only picks a width and delegates.
		// The width comes from the parent text's hintMaxWidth, and the default constant is used
		// when that is 0 or there is no text parent.
		if(guiHierarchyHint != null){ // this is a hierarchy tooltip
			SetHint(_hint);
			float maxWidth = 0;
			if(hint != null && hint.parent != null){
				if(hint.IsParentText2D()){
					maxWidth = (hint.parent as kText2D).hintMaxWidth;
				}
				else if(hint.IsParentText3D()){
					maxWidth = (hint.parent as kText3D).hintMaxWidth;
				}
			}
			
			if(maxWidth == 0){
				maxWidth = kConstants.HINT_DEFAULT_WIDTH;
			}
			
			_hint.wrappedMaxWidth = maxWidth;
			guiHierarchyHint.ShowAndSetWidth(maxWidth, _hint);
			return;
		}
		
		// Local mode has three cases: other hints are visible, this hint is visible, or nothing is
		// visible. Only the last one starts a fade-in here.
		kHint[] activeHints = GetAllEnabledHints();
		
		// Other hints are asked to fade out and the new content is queued. It is shown later by
		// OnHintHide once no other hint is enabled.
		if (activeHints.Length > 0) { // we have a hint or more!
			foreach(kHint iHint in activeHints) {
				iHint.Hide();
			}
			
			switchToHintStruct = _hint;
			isSwitching = true;
			return;
		}
		else { // no hint being displayed yet..
			if (enabled) { // this hint is already shown..
				// Showing the same parent's hint again acts as a toggle and fades it out. A
				// different parent queues the new content, and Update shows it when this fade-out
				// reaches alpha 0.
				if (hint.parent == _hint.parent) { // if we try to preview the previewed, just hide it!
					Hide();
					return;
				}
				else { // its another hint..
					switchToHintStruct = _hint;
					isSwitching = true;
					Hide();
					return;
				}
			}
			else { // this one is not shown
				SetHint(_hint);
			}
		}
		
		// Fresh start: alpha from 0, any pending switch dropped, uptime timer restarted before
		// enabling.
		currentAlpha = 0;
		
		fadingState = GUIFadingState.FadingIn;
		isSwitching = false;
		switchToHintStruct = null;
		ResetUptimeTimer();
		SetEnabled(true);
	}
	
	public virtual void SetGUIHierarchyHint(GUIHierarchyHint _guiHierarchyHint){
		guiHierarchyHint = _guiHierarchyHint;
	}
	
	public virtual void SetInputInterface(InputInterface _inputInterface){
		inputInterface = _inputInterface;
	}
	
	public virtual void Hide(){ // override
		// Only an enabled hint starts fading. The hierarchy hint is told to hide either way.
		if(enabled){
			fadingState = GUIFadingState.FadingOut;
		}
		if(guiHierarchyHint != null){
			guiHierarchyHint.Hide();
		}
	}
	
	public virtual void HideImmediate(){ // override
		// No fade: the component is disabled at once and the hint data is reset and dropped.
		SetEnabled(false);
		if(hint != null){
			hint.ResetData();
			hint = null;
		}
	}
	
	public virtual void ResetUptimeTimer(){ // override (incase we have some other timer vars)
		startTime = 0;
		currentTime = 0;
	}
	
	public virtual HintStruct GetHint(){
		return hint;
	}
	#endregion
	/// <summary>
	/// Fills textNowrap and textWrapped on the hint, converting to right-to-left form when the
	/// hint's language is RTL. The "Hint" style from the matching skin is used to wrap the text to
	/// hint.maxWidth. Wrapping only happens when maxWidth &gt; 0 and that style exists; otherwise
	/// the wrapped text equals the unwrapped one.
	/// </summary>
	protected virtual void SetHint(HintStruct _hint){ // override
		hint = _hint;
		// correct the string on Text owners with multiple languageModes 
		
		bool rtl = kService.data.IsRightToLeft(hint.languageMode);
		GUIStyle style = (rtl ? kSkinManager.skin.skinRTL : kSkinManager.skin.skinLTR).GetStyle("Hint");
		
		// Secondary language mode on a 2D or 3D text parent is passed to WordWrap, on the LTR path
		// only.
		bool secondary = false;
		if(hint.IsParentText2D() && (hint.parent as kText2D).GetLanguageMode() == TextLanguageMode.Secondary){
			secondary = true;
		}
		
		if(hint.IsParentText3D() && (hint.parent as kText3D).GetLanguageMode() == TextLanguageMode.Secondary){
			secondary = true;
		}
		
		if(rtl){
			hint.textNowrap = kConverter.TextToRTL(hint.GetRawText(), hint.parent);
			
			if(hint.maxWidth > 0 && style != null){
				hint.textWrapped = kConverter.TextToRTL(hint.GetRawText(), hint.maxWidth, style, hint.parent);
			}
			else{
				hint.textWrapped = hint.textNowrap;
			}
		}
		else{
			hint.textNowrap = hint.GetRawText();
			if(hint.maxWidth > 0 && style != null){
				hint.textWrapped = kConverter.WordWrap(hint.GetRawText(), hint.maxWidth, style, secondary);
			}
			else{
				hint.textWrapped = hint.textNowrap;
			}
		}
		
		// wordWrap is turned off so CalcSize measures the longest line as a single line.
		// Afterwards it is set to true for LTR and false for RTL.
		style.wordWrap = false;
		string longestLine = kUtils.GetLongestLine(hint.textWrapped);
		Vector2 size = style.CalcSize(new GUIContent(longestLine));
		hint.wrappedMaxWidth = size.x + 2; // 2 for sure :)
		style.wordWrap = rtl ? false : true;
	}
	
	
	#region compare hints to know if ours is the first or not
	/// <summary>
	/// Scans every kHint in the scene and collects the enabled ones other than this one, so the
	/// result is empty when only this hint is active.
	/// </summary>
	public virtual kHint[] GetAllEnabledHints () {
		kHint[] result = new kHint[]{};
		kHint[] allHints = FindObjectsOfType<kHint>();
		foreach(kHint iHint in allHints) {
			if(iHint != this && iHint.enabled) {
				result = result.Concat(new kHint[]{iHint}).ToArray();
			}
		}
		
		return result;
	}
	#endregion
	public virtual void OnGUI(){ // override
		// Draws only while a hint is set and the service reports OnGUI rendering. The skin follows
		// the hint's text direction.
		if(hint != null && k.service.UsingOnGUI()){
			bool rtl = k.data.IsRightToLeft(hint.languageMode);
			GUI.skin = rtl ? kSkinManager.skin.skinRTL : kSkinManager.skin.skinLTR;
			
			GUI.depth = kConstants.GUI_DEPTH_HINT;
			
			// GUI.color alpha carries the fade into everything Content draws, and it is restored
			// to 1 afterwards so later GUI is not faded.
			tempColor = GUI.color;
			tempColor.a = currentAlpha;
			GUI.color = tempColor;
			
			Content(rtl);
			
			tempColor = GUI.color;
			tempColor.a = 1f;
			GUI.color = tempColor;
		}
	}
	
	/// <summary>
	/// Empty here; subclasses draw the hint body.
	/// </summary>
	protected virtual void Content(bool isRTL){ // override
	}
	
	/// <summary>
	/// Converts a rect into distances from each screen edge. Example on 1920x1080 with rect
	/// (100,200,300,50), top-down: top 200, bottom 1080-250=830, left 100, right 1920-400=1520.
	/// Bottom-up swaps top and bottom.
	/// </summary>
	public virtual RectOffset GetRectOffset(Rect rect, bool bottomUpCoordinates) {
		RectOffset value = new RectOffset(0, 0, 0,0);
		if(bottomUpCoordinates) {
			value.top = Mathf.FloorToInt(Screen.height - (rect.y + rect.height));
			value.bottom = Mathf.FloorToInt(rect.y);
		}
		else {
			value.top = Mathf.FloorToInt(rect.y);
			value.bottom = Mathf.FloorToInt(Screen.height - (rect.y + rect.height));
		}
		value.left = Mathf.FloorToInt(rect.x);
		value.right = Mathf.FloorToInt(Screen.width - (rect.x + rect.width));
		
		
		return value;
	}
	
	/// <summary>
	/// Inverse of GetRectOffset: rebuilds x, y, width and height from the four edge distances.
	/// </summary>
	public virtual Rect GetRect(RectOffset rectOffset, bool bottomUpCoordinates) {
		Rect value = new Rect(0, 0, 0, 0);
		
		if(bottomUpCoordinates) {
			value.y = rectOffset.bottom;
		}
		else {
			value.y = rectOffset.top;
		}
		value.height = (Screen.height - (rectOffset.top + rectOffset.bottom));
		value.x = rectOffset.left;
		value.width = (Screen.width - (rectOffset.left + rectOffset.right));
		return value;
	}
	
	public virtual string PrintRectData(Rect rect) {
		return "Rect(" + rect.x + " , " + rect.y + " , " + rect.width + " , " + rect.height + ")";
	}
	
	public virtual string PrintRectData(RectOffset rectOffset) {
		return "RectOffset(" + rectOffset.left + " , " + rectOffset.right + " , " + rectOffset.top + " , " + rectOffset.bottom + ")";
	}
	
	protected virtual Rect CalcRect(Vector2 size, bool isRTL) {
		Rect textRect = new Rect();
		bool hasBG = false;
		Vector2 pixelCorrectionVector = new Vector2();
		// Height is capped by the text hint's maxHeight, which an earlier minimized placement may
		// have lowered.
		Rect hintRect = new Rect(0, 0, size.x, (k.textHint.maxHeight < size.y ? k.textHint.maxHeight : size.y) );

		if(hint.parent != null){
			if(hint.IsParentText2D()){
				textRect = kUtils.ReverseY((hint.parent as kText2D).GetScreenRect());
				hasBG = (hint.parent as kText2D).IsBackgroundVisible();
				pixelCorrectionVector = pixelCorrection.bgText2D;
			}
			else if(hint.IsParentText3D()){
				textRect = kUtils.ReverseY((hint.parent as kText3D).GetScreenRect());
				hasBG = (hint.parent as kText3D).IsBackgroundVisible();
				pixelCorrectionVector = pixelCorrection.bgText3D;
			}
		}
		else{
			hintRect.x = hint.position.x;
			hintRect.y = kScreen.rect.top + hint.position.y;
			return hintRect;
		}

		return CalcRect(hintRect, isRTL, textRect, hasBG, pixelCorrectionVector, false);
	}
	
	/// <summary>
	/// Works in edge offsets throughout. First it aligns the hint to the text's left edge (or right
	/// edge when RTL) plus a pixel correction. The correction depends on whether the text draws a
	/// background. Then it picks a side, clamps to the virtual screen, and converts back to a Rect.
	/// </summary>
	public virtual Rect CalcRect(Rect _hintRect, bool isRTL, Rect _textRect, bool hasBackground, Vector2 pixelCorrectionVector, bool bottomUpCoordinates) {
		
		textRect = _textRect;
		hintRect = _hintRect;
		
		rectOffset = GetRectOffset(hintRect, bottomUpCoordinates);	
		textRectOffset = GetRectOffset(textRect, bottomUpCoordinates);
		// The virtual screen is kScreen.rect expressed as margins from the real screen edges.
		virtualScreenRectOffset = new RectOffset(kScreen.rect.left, Screen.width - kScreen.rect.right, kScreen.rect.top, Screen.height - kScreen.rect.bottom);
		
		if(hasBackground) {
			if(isRTL) {
				rectOffset.left = Mathf.FloorToInt(textRectOffset.left - hintRect.width + textRect.width - pixelCorrectionVector.x);
			}
			else {
				rectOffset.left = Mathf.FloorToInt(textRectOffset.left + pixelCorrectionVector.x);
			}
			rectOffset.top = Mathf.FloorToInt(textRectOffset.top + pixelCorrectionVector.y);
		}
		else {
			if(isRTL) {
				rectOffset.left = Mathf.FloorToInt(textRectOffset.left - hintRect.width + textRect.width - pixelCorrection.text2D.x);
			}
			else {
				rectOffset.left = Mathf.FloorToInt(textRectOffset.left + pixelCorrection.text2D.x);
			}
			rectOffset.top = Mathf.FloorToInt(textRectOffset.top + pixelCorrection.text2D.y);
		}
		
		rectOffset.right = Mathf.FloorToInt(Screen.width - (rectOffset.left + hintRect.width));
		rectOffset.bottom = Mathf.FloorToInt(Screen.width - (rectOffset.top + hintRect.height));
		
		// Free space between the text and the virtual screen edge above and below it. Example:
		// text bottom offset 100 and virtual bottom margin 20 give lowerSpace 80.
		upperSpace = textRectOffset.top - virtualScreenRectOffset.top;
		lowerSpace = textRectOffset.bottom - virtualScreenRectOffset.bottom;
		
		// Preference order: below if the hint fits, else above if it fits, else the larger side
		// with the hint's height cut to that space. Example: lowerSpace 80, upperSpace 500 and
		// height 120 choose UpperNormal.
		if(lowerSpace > hintRect.height) {
			hintSizeType = HintSizeType.LowerNormal;
			
			rectOffset.top = Mathf.FloorToInt(textRectOffset.top + textRect.height);
			rectOffset.bottom = Mathf.FloorToInt(Screen.height - (rectOffset.top + hintRect.height));
		}
		else if(upperSpace > hintRect.height) {
			hintSizeType = HintSizeType.UpperNormal;
			
			// Bottom offset of the text plus its height is the distance from the screen bottom to
			// the text's top edge, so the hint sits right above the text.
			rectOffset.bottom = Mathf.FloorToInt(textRectOffset.bottom + textRect.height);
			rectOffset.top = Mathf.FloorToInt(Screen.height - (rectOffset.bottom + hintRect.height));
		}
		else if(lowerSpace > upperSpace) {
			hintSizeType = HintSizeType.LowerMinimized;
			// temporary max dimensions
			maxHeight = lowerSpace;
			
			hintRect.height = lowerSpace;
			rectOffset.top = Mathf.FloorToInt(textRectOffset.top + textRect.height);
			rectOffset.bottom = Mathf.FloorToInt(Screen.height - (rectOffset.top + hintRect.height));
		}
		else {
			hintSizeType = HintSizeType.UpperMinimized;
			// temporary max dimensions
			maxHeight = upperSpace;
			
			hintRect.height = upperSpace;
			rectOffset.bottom = Mathf.FloorToInt(textRectOffset.bottom + textRect.height);
			rectOffset.top = Mathf.FloorToInt(Screen.height - (rectOffset.bottom + hintRect.height));
		}
		
		// Horizontal and vertical clamps each fix only one side: left is checked before right, top
		// before bottom.
		if(rectOffset.left < virtualScreenRectOffset.left) {
			rectOffset.left = Mathf.FloorToInt(virtualScreenRectOffset.left);
			rectOffset.right = Mathf.FloorToInt(Screen.width - (rectOffset.left + hintRect.width));
		}
		else if(rectOffset.right < virtualScreenRectOffset.right) {
			rectOffset.right = Mathf.FloorToInt(virtualScreenRectOffset.right);
			rectOffset.left = Mathf.FloorToInt(Screen.width - (rectOffset.right + hintRect.width));
		}
		
		if(rectOffset.top < virtualScreenRectOffset.top) {
			rectOffset.top = Mathf.FloorToInt(virtualScreenRectOffset.top);
			rectOffset.bottom = Mathf.FloorToInt(Screen.height - (rectOffset.top + hintRect.height));
		}
		else if(rectOffset.bottom < virtualScreenRectOffset.bottom) {
			rectOffset.bottom = Mathf.FloorToInt(virtualScreenRectOffset.bottom);
			rectOffset.top = Mathf.FloorToInt(Screen.height - (rectOffset.bottom + hintRect.height));
		}
		
		hintRect = GetRect(rectOffset, bottomUpCoordinates);
		return hintRect;
	}
	
	public virtual void OnDisable(){ // override
		// Restores all fade, timer and switch state so the next Show starts clean.
		maxHeight = 9999;
		fadingState 		= GUIFadingState.None;
		
		ResetUptimeTimer();	// uptime
		currentAlpha 		= 0;			// on GUI alpha
		isSwitching 		= false;
		switchToHintStruct 	= null;				// we might be in a switch-mode
	}
	
	
	#region EVENTLISTENERS
	public virtual void OnLanguageChanged(object[] _params){ // override
		if(enabled){
			HideImmediate();
		}
	}
	
	public virtual void OnSecondaryLanguageChanged(object[] _params){ // override
		if(enabled){
			HideImmediate();
		}
	}
	
	public virtual void OnScreenResize(object[] _params){ // override
		// A screen resize is ignored while the export window holds the hint locked.
		if(enabled && !k.windowExerciseExport.IsHintLocked()){
			HideImmediate();
		}
	}
	
	public virtual void OnScreenOrientationChanged(object[] _params) { // override
		if(enabled){
			HideImmediate();
		}
	}
	
	public virtual void OnBeforeCameraChange(object[] _params) { // override
		if(enabled){
			HideImmediate();
		}
	}

	public virtual void OnClickedAnywhere(object[] _params){ // override
		// Fades out on a click unless the pointer or touch is over the hint, any 2D or 3D text, or
		// the control bar icons.
		if(k.service.UsingOnGUI() && enabled && !k.textHint.IsMouseOverTextHint() && !k.textHint.IsTouchOverTextHint() && !k.input.IsTouchOverText2D() && !k.input.IsTouchOverText3D() && !k.controlBar.IsTouchOverIcons()){
			Hide();
		}
	}
	public virtual void OnPointerMoved(object[] _params){ // override
		if(k.service.UsingOnGUI() && enabled && !k.textHint.IsMouseOverTextHint() && !k.textHint.IsTouchOverTextHint()){
			Hide();
		}
	}
	
	public virtual void OnText2DClick(object[] _params){ // override
		object owner = _params[0];
		TextRegion region = (TextRegion)_params[1];
		
		// Clicks on a text's hint region keep the hint. Any other region fades it out.
		if(region != TextRegion.Hint && enabled){
			Hide();
		}
	}
	
	public virtual void OnText3DClick(object[] _params){ // override
		object owner = _params[0];
		TextRegion _region = (TextRegion)_params[1];
		
		if(_region != TextRegion.Hint && enabled){
			Hide();
		}
	}
	
	/// <summary>
	/// Completes a queued switch. When a different hint finishes hiding and no other hint is still
	/// enabled, the pending content is shown.
	/// </summary>
	public virtual void OnHintHide(object[] _params){ // override
		HintStruct hintStruct = _params[0] as HintStruct;

		if (isSwitching && switchToHintStruct != null && hintStruct != switchToHintStruct) {
			if (GetAllEnabledHints ().Length == 0) {
				Show (switchToHintStruct);
			}
		}
	}
	#endregion
}
