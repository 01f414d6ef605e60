/*
 * Drives a UI Text from a text data object and a font record, keeping layout sizes in step with
 * the rendered text. Each frame Update consumes one-shot flags for layout refresh, size
 * calculation and font reload, pushes text whenever the label state is Updated or RTLDone, and
 * advances any character-by-character transition. UpdateText copies font settings onto the Text
 * and then calls UpdateLabelLayoutElement, which may convert right-to-left text, measures it and
 * feeds widths to a LayoutElement and ContentSizeFitter. Font records are copied on assignment,
 * and the first one recorded is kept as the original for resets.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Linq;

[System.Serializable]
public class GUIHierarchyLabel : GUIHierarchyGraphic {

	public GUITextData label = new GUITextData();
	public GUIHierarchyLabelLayoutElement labelLayoutElement = new GUIHierarchyLabelLayoutElement();
	public Text text;
	public GUIFontDatabaseItem fontData;
	public bool updateLabelLayoutElement = false;
	public bool updateFontData = false;
	public GUIHierarchyElement textUpdateCallbackElement;

	protected string fixedLanguageId = "";

	protected float fixWidth = 0;
	protected float maxWidth = 0;
	/// <summary>
	/// Stored by SetMaxWidth and copied into labelLayoutElement.maxWidth only at the next
	/// UpdateLabelLayoutElement.
	/// </summary>
	protected float pendingLabelLayoutElementMaxWidth = 0;
	protected bool usingCustomFontData = false;


	protected GUIFontDatabaseItem originalFontData;
	protected Color tempColor;

	public string firstText;
	public string lastText;
	public string newText;

	/// <summary>
	/// Runs from 0 to 1 over a transition; UpdateTextTransition maps it onto an index in
	/// transitionStrings.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float transitionProgress = 0.0f;
	public bool transitionInProgress = false;
	public int transitionStringCount = 10;
	public int transitionStringIndex = 0;
	public string [] transitionStrings = new string[0];

	public bool makeLengthEven = false;

	protected bool needRTLUpdate = false;
	protected bool allowLayoutUpdate = false;
	
	public override void Awake () {
		base.Awake ();
	}

	public override void Start () {
		base.Start();
	}

	/// <summary>
	/// Each flag is cleared right after its work runs, so a request is served once; the text push
	/// comes before the transition step, so a transition frame written in the same frame replaces
	/// the freshly set text.
	/// </summary>
	public override void Update () {
		base.Update ();
		if(updateLabelLayoutElement){
			UpdateLabelLayoutElement();
			updateLabelLayoutElement = false;
		}
		
		if(labelLayoutElement.calculateSize){
			CalculateSize();
			labelLayoutElement.calculateSize = false;
		}

		if(label != null){
			if(label.state == GUITextDataState.Updated || label.state == GUITextDataState.RTLDone){
				UpdateText();
			}
		}

		UpdateTextTransition();

		if(updateFontData){
			UpdateFontData();
			updateFontData = false;
		}
	}

	public virtual void ResetColor(){
		fontData.color = originalFontData.color;
		UpdateText();
	}

	/// <summary>
	/// The first colour change records the current font data as the original so ResetColor can
	/// restore its colour.
	/// </summary>
	public virtual void SetNewColor(Color _color){
		if(fontData != null && originalFontData == null){
			SetOriginalFontData();
		}
		fontData.color = _color;
		UpdateText();
	}

	public virtual void SetOriginalFontData(){
		originalFontData = new GUIFontDatabaseItem(fontData);
	}

	public virtual void ResetFontData(){
		// A copy of the stored original is assigned, so later edits to fontData leave
		// originalFontData as it was recorded.
		fontData = new GUIFontDatabaseItem(originalFontData);
		UpdateText();
	}

	/// <summary>
	/// The argument is copied, so later edits here leave the caller's record alone; the font
	/// material is set and the original recorded only while no original exists yet.
	/// </summary>
	public virtual void SetFontData( GUIFontDatabaseItem _fontData ){

		fontData = new GUIFontDatabaseItem(_fontData);

		if(fontData != null && originalFontData == null){

			if(fontData.font != null){
				this.text.material = manager.fontMaterial;
			}
			SetOriginalFontData();
		}

		UpdateText();
	}

	/// <summary>
	/// Takes effect in CalculateSize at once, but reaches the layout element only on the next
	/// UpdateLabelLayoutElement.
	/// </summary>
	public virtual void SetMaxWidth( float _maxWidth ){
		pendingLabelLayoutElementMaxWidth = _maxWidth;
		maxWidth = _maxWidth;
	}

	public void SetFixWidth( float _fixWidth ){
		fixWidth = _fixWidth;
	}

	
	/// <summary>
	/// Measures the label text inside a box maxWidth wide and unbounded in height; the preferred
	/// width is capped at maxWidth, so a 340-wide line with maxWidth 300 reports 300 plus its
	/// wrapped height.
	/// </summary>
	public virtual void CalculateSize(){
		
		var settings = new TextGenerationSettings();
		settings.generationExtents = new Vector2(maxWidth, Mathf.Infinity);
		settings.pivot = Vector2.zero;
		settings.font = fontData.font;
		settings.fontSize = fontData.fontSize;
		settings.generateOutOfBounds = true;
		settings.color = fontData.color;
		settings.fontStyle = fontData.fontStyle;
		settings.horizontalOverflow = fontData.horizontalOverflow;
		settings.verticalOverflow = fontData.verticalOverflow;
		settings.richText = fontData.supportRichText;
		settings.textAnchor = fontData.alignment;
		settings.lineSpacing = fontData.lineSpacing;

		if(labelLayoutElement.textGenerator == null){
			labelLayoutElement.textGenerator = new TextGenerator();
		}

		labelLayoutElement.textGenerator.Populate( label.GetText(), settings );
		labelLayoutElement.preferredWidth = Mathf.Min(labelLayoutElement.textGenerator.GetPreferredWidth( label.GetText(), settings ), maxWidth);
		labelLayoutElement.preferredHeight = labelLayoutElement.textGenerator.GetPreferredHeight( label.GetText(), settings );
	}

	/// <summary>
	/// Returns true only while the label has not yet been initialized.
	/// </summary>
	public override bool InitializationRequirementsMet () {
	
		if( initialized ){
			return false;
		}
		return true;
	}

	public override bool ReadyToInitialize () {
		
		return InitializationAllowed() && InitializationRequirementsMet();
	}
	
	public override void Initialize () {
		base.Initialize();
		
	}

	public override void InitializeHierarchy(){
		base.InitializeHierarchy();
	}

	public virtual void SetFixedLanguageId( string _fixedLanguageId ){
		fixedLanguageId = _fixedLanguageId;
		UpdateFontData();
	}

	/// <summary>
	/// Nothing happens without a font record or with an empty id. Unless custom font data is in
	/// use, the record is reloaded from the font database by id as a fresh copy and its font picked
	/// by style and language, fixedLanguageId taking precedence over the global language id; the
	/// original record gets the same font so a later reset keeps the language.
	/// </summary>
	public virtual void UpdateFontData(){
		if(fontData != null){
			
			if(fontData.id != ""){
				if(!usingCustomFontData){

					if(fontData.id == null){
						Debug.Log(this.transform.parent.parent.name + "/" + this.transform.parent.name + "/" + this.transform.name + " - fontData.id == null");
					}

					this.fontData = new GUIFontDatabaseItem(manager.guiFontDatabase.GetFontData(fontData.id));
					
					if(fontData != null){

						if(fixedLanguageId == ""){
							this.fontData.font = manager.guiFontDatabase.GetFont(this.fontData.fontStyle, kGlobals.languageId);
						}
						else{
							this.fontData.font = manager.guiFontDatabase.GetFont(this.fontData.fontStyle, fixedLanguageId);
						}

						if(this.originalFontData != null){
							this.originalFontData.font = this.fontData.font;
						}
					}
				}
				
				UpdateText();
			}
		}
	}

	public virtual void MakeLengthEven(){
		makeLengthEven = true;
	}

	public virtual void UseCustomFontData(){
		usingCustomFontData = true;
	}

	public override void UpdateSprite () {
		base.UpdateSprite();
	}

	public override void SetManager(){
		base.SetManager();
	}

	public override void SetupAutoLayout () {
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout(){
		base.UpdateAutoLayout();
		UpdateText();
	}

	/// <summary>
	/// The index is progress times string count: with 10 strings and progress 0.35 string 3 is
	/// shown. Progress grows by frame time, so a transition lasts about one second; at 1 the index
	/// equals the count, nothing is written and the transition ends.
	/// </summary>
	public virtual void UpdateTextTransition(){

		if(transitionInProgress){

			transitionProgress = Mathf.Min(transitionProgress, 1.0f);

			transitionStringIndex = (int) (transitionProgress * transitionStrings.Length);
			
			if(transitionStringIndex < transitionStrings.Length){
				text.text = transitionStrings[transitionStringIndex].Trim();
			}

			if(transitionProgress < 1.0f){
				transitionProgress += Time.deltaTime;
			}
			else{
				transitionProgress = 0.0f;
				transitionInProgress = false;
			}
			
		}
	}

	/// <summary>
	/// Frames are built only when the shown text is non-empty and differs from the label's. The
	/// shorter text is padded with spaces, then frame i takes the first i+1 characters from the new
	/// text and the rest from the old: "ab" to "xyz" gives "xb ", "xy ", "xyz".
	/// </summary>
	public virtual void CreateTransitionStrings(){

		int i = 0;

		if( text.text.Length > 0 && text.text != label.text){

			if(testMode){
				RenderSharp.Debug.Log(this.gameObject.name + " " + text.text + " -> " + label.text );
			}

			transitionInProgress = true;

			firstText = text.text;
			lastText = label.text;

			while(firstText.Length < lastText.Length){
				firstText += " ";
			}

			while(firstText.Length > lastText.Length){
				lastText += " ";
			}

			transitionStrings = new string[0];

			if(firstText.Length == lastText.Length){
				for( i = 0; i < lastText.Length; i++ ){
					
					newText = lastText.Substring(0, i + 1);
					newText += firstText.Substring(i + 1, firstText.Length - i - 1);
					
					transitionStrings = transitionStrings.Concat(new string[] { newText } ).ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Does nothing unless the Text, manager, font data and label are all set.
	/// </summary>
	public virtual void UpdateText(){

		if(text != null && this.manager != null && this.fontData != null && this.label != null){
			text.text = label.GetText();

			if(text.text != null && text.text != ""){
				text.text = text.text.Trim();
				text.text = text.text.Replace("&nbsp;", " ");
			}

			if(fontData.font != null){
				
				text.font = fontData.font;
			}

			// Size is scaled by the skin size and truncated: 15 at 1.5 gives 22.
			text.fontSize = (int) (fontData.fontSize * manager.skinSize);

			// Only red, green and blue come from the font data; the Text keeps its current alpha.
			tempColor = text.color;
			tempColor.r = fontData.color.r;
			tempColor.g = fontData.color.g;
			tempColor.b = fontData.color.b;
			text.color = tempColor;

			// Bold in the font data is shown as Normal; other styles pass through.
			text.fontStyle = fontData.fontStyle == FontStyle.Bold ? FontStyle.Normal : fontData.fontStyle;
			text.horizontalOverflow = fontData.horizontalOverflow;

			text.verticalOverflow = fontData.verticalOverflow;
			text.supportRichText = fontData.supportRichText;

			if(manager.isRTL){
				text.alignment = MirrorTextAnchor(fontData.alignment);
			}
			else{
				text.alignment = fontData.alignment;
			}

			text.lineSpacing = fontData.lineSpacing;
			text.resizeTextForBestFit = fontData.resizeTextForBestFit;
			UpdateLabelLayoutElement();
			// The label state is reset only after UpdateLabelLayoutElement, which still reads
			// Updated or RTLDone.
			label.ResetState();
		}
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType){
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation () {
		base.UpdateLayoutOrientation();
	}

	/// <summary>
	/// In right-to-left mode, Updated text with non-empty raw text is converted first and RTLDone
	/// text is taken as ready; any other state leaves layout untouched. Outside that mode layout
	/// always proceeds.
	/// </summary>
	public virtual void UpdateLabelLayoutElement(){

		labelLayoutElement.maxWidth = pendingLabelLayoutElementMaxWidth;

		needRTLUpdate = false;
		allowLayoutUpdate = false;

		if(kService.data.IsRightToLeft()){
			if(label.state == GUITextDataState.Updated && label.GetRawText() != "" ){
				needRTLUpdate = true;
			}

			if(label.state == GUITextDataState.RTLDone){
				allowLayoutUpdate = true;
			}
		}
		else{
			allowLayoutUpdate = true;
		}

		if(needRTLUpdate){
			// A positive max width converts with wrapping to that width and the font's style; zero
			// converts without a width; a negative width only logs.
			if(labelLayoutElement.maxWidth > 0){
				k.converter.TextToRTL( label, labelLayoutElement.maxWidth, fontData.GetGUIStyle() );
				text.text = label.GetText().Trim();
				allowLayoutUpdate = true;
			}
			else if(labelLayoutElement.maxWidth == 0){
				k.converter.TextToRTL( label );
				text.text = label.GetText().Trim();
				allowLayoutUpdate = true;
			}
			else{
				RenderSharp.Debug.Log("labelLayoutElement.maxWidth < 0");
			}
		}

		if(allowLayoutUpdate){

			if(labelLayoutElement != null && text){	
				labelLayoutElement.minWidth = text.minWidth;
				labelLayoutElement.minHeight = text.minHeight;
				// Starts from the Text's own layout values rounded up; with a max width,
				// CalculateSize then replaces the preferred sizes with capped measured ones.
				labelLayoutElement.preferredWidth = Mathf.Ceil(text.preferredWidth);
				labelLayoutElement.preferredHeight = Mathf.Ceil(text.preferredHeight);
				labelLayoutElement.flexibleWidth = text.flexibleWidth;
				labelLayoutElement.flexibleHeight = text.flexibleHeight;

				if(labelLayoutElement.maxWidth > 0){
					CalculateSize();
				}

                // The preferred width is raised to at least the Text's rounded width capped by
                // maxWidth; with maxWidth 0 this bound is 0 and changes nothing.
                float pw = Mathf.Min( Mathf.Ceil(text.preferredWidth), labelLayoutElement.maxWidth);
                if (labelLayoutElement.preferredWidth < pw)
                {
                    labelLayoutElement.preferredWidth = pw;
                }
			}	
			// A fixed width overrides any measured width.
			if(fixWidth > 0){
				labelLayoutElement.preferredWidth = fixWidth;
			}

			// A width leaving a remainder when divided by 2 grows by one, so 101 becomes 102.
			if((labelLayoutElement.preferredWidth % 2) > 0){
				labelLayoutElement.preferredWidth ++;
			}	

		
			// Wrapped text with a width cap gets a LayoutElement and ContentSizeFitter, added on
			// first need, with min and preferred width set to the computed width.
			if(fontData.horizontalOverflow == HorizontalWrapMode.Wrap && labelLayoutElement.maxWidth > 0){


				if(layoutElement == null){
					layoutElement = this.gameObject.AddComponent<LayoutElement>();
				}

				layoutElement.minWidth = labelLayoutElement.preferredWidth;
				layoutElement.preferredWidth = labelLayoutElement.preferredWidth;
				layoutElement.enabled = true;


				if(contentSizeFitter == null){
					contentSizeFitter = this.gameObject.AddComponent<ContentSizeFitter>();
				}
				
				// When the width hit the cap and a minimum exists, the fitter sizes to the
				// minimum, otherwise to the preferred width; height is left unconstrained.
				if(labelLayoutElement.preferredWidth == labelLayoutElement.maxWidth && labelLayoutElement.minWidth > 0){
					contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
				}
				else{
					contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
				}

				contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
				contentSizeFitter.enabled = true;

				if(testMode){
					RenderSharp.Debug.Log(this.gameObject.name + " - UpdateLabelLayoutElement - " + label.text + " layoutElement.minWidth - " + layoutElement.minWidth + " layoutElement.preferredWidth - " + layoutElement.preferredWidth + " layoutElement.minHeight - " + layoutElement.minHeight + " layoutElement.preferredHeight - " + layoutElement.preferredHeight + " allowLayoutUpdate - " + allowLayoutUpdate.ToString() + " text.preferredWidth - " + text.preferredWidth);
				}
			}
			else if(makeLengthEven){
				// Otherwise a label marked by MakeLengthEven only passes its preferred width to a
				// LayoutElement.
				if(layoutElement == null){
					layoutElement = this.gameObject.AddComponent<LayoutElement>();
				}

				layoutElement.preferredWidth = labelLayoutElement.preferredWidth;
				layoutElement.enabled = true;
			}

			// The callback element is asked to redo its auto layout so it reflects the new text
			// size.
			if(textUpdateCallbackElement != null){
				textUpdateCallbackElement.SetUpdateAutoLayout(true);
			}
		}
	}

	public virtual void SetTextUpdateCallbackElement( GUIHierarchyElement _textUpdateCallbackElement ){
		textUpdateCallbackElement = _textUpdateCallbackElement;
	}

}
