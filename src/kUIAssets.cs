/*
 * Holds GUI text and per-page display data. GUITextData stores a text and a rawText together with
 * a GUITextDataState; each setter moves the state to Updated or RTLDone. It also caches wrapped
 * variants of the text per font size and width. The page classes build on it: related-page
 * projects are kept unique by id and get a sprite built lazily from their texture, while info-page
 * entries copy their source struct and label.
 */
using System;
using System.Linq;
using UnityEngine;
using LitJson;


/* GUI TEXT DATA HANDLING */

// language data struct
[Serializable]
public class GUITextLanguageData {
	public string id;								// languageCode
	public GUITextData label;						// label > text & rawText

	public GUITextLanguageData(){}
	public GUITextLanguageData(string _id, GUITextData _label) {
		id = _id;
		label = _label;
	}
}


[Serializable]
public class GUIWrappedTextData {
	public string text = "";
	public string rawText = "";   
    
    /// <summary>
    /// fontSize and width together form the cache key that GUITextData uses for lookups.
    /// </summary>
    public int fontSize;
    public int width;

	public GUIWrappedTextData(string _text, int _fontSize, int _width) {
		text = _text;
		fontSize = _fontSize;
		width = _width;
	}
}


[Serializable]
public class GUITextData {   
    public GUITextDataState state;
	public bool debugMode = false;	
	public string text = "";
	public string rawText = "";

	/// <summary>
	/// Cache of wrapped variants, cleared by SetNewText.
	/// </summary>
	public GUIWrappedTextData[] wrappedTextData = new GUIWrappedTextData[0];    

	public GUITextData(){}
	public GUITextData(string _text) {
		SetNewText(_text);
	}
    public GUITextData(GUITextData guiTextData) {
		Set(guiTextData);
	}
	
	public virtual void Set(GUITextData guiTextData){
		if (debugMode) Debug.Log("Set(GUITextData) " + guiTextData.text + " rawText: " + guiTextData.rawText);
		if (guiTextData != null) {
            text = guiTextData.text;
            rawText = guiTextData.rawText;
			
			SetRTLUpdated();
			
			// The array is new, but its entries are the same GUIWrappedTextData objects, so both
			// instances see later changes to an entry's text.
			wrappedTextData = new GUIWrappedTextData[0];   
			for (int i=0; i<guiTextData.wrappedTextData.Length; i++) {
				wrappedTextData = Enumerable.Concat(wrappedTextData, new [] { guiTextData.wrappedTextData[i] }).ToArray();
			} 
		}
	}

    // remove the available text
	public virtual void Reset(){
		if (debugMode) Debug.Log("Reset()");
		
		// Leaves state and wrappedTextData alone, so GetText(fontSize, width) can still return
		// cached text.
		text = "";
		rawText = "";
	}

    // check if there's any text
	public virtual bool HasText(){
		// A text of "..." counts as empty even when rawText is set: text "..." with rawText "abc"
		// returns false.
		return (text != "" && text != "...") || (rawText != "" && text != "...");
	}

	public virtual string GetText(){
		return text;
	}

	public virtual string GetText( int fontSize, int width ){
		for (int i=0; i<wrappedTextData.Length; i++) {
			if (wrappedTextData[i].fontSize == fontSize && wrappedTextData[i].width == width) {
				return wrappedTextData[i].text;
			}
		}
		
		// Falls back to the unwrapped text when no entry matches both values.
		return GetText();
	}

    // new translation
	public virtual void SetNewText(string _newText) {
		if (debugMode) Debug.Log("SetNewText " + _newText);
		
		wrappedTextData = new GUIWrappedTextData[0];
		
		// Right-to-left text is stored only as rawText, with text cleared; otherwise it is stored
		// only as text.
		bool isRightToLeft = k.data.IsRightToLeft();
		if (isRightToLeft) {
			SetText( "" , _newText );
        }
		else {
			SetText( _newText , "" );
        }
	}

	public virtual void SetText( string _text, int fontSize, int width) {
        if (debugMode) {
			Debug.Log("SetText " + _text + 
					  " fontSize: " + fontSize +
					  " width: " + width);
		}
		
		bool sizeExists = false;
		for (int i=0; i<wrappedTextData.Length; i++) {
			// Entries with width 0 or below never match, so each such call appends a new entry.
			if (wrappedTextData[i].fontSize == fontSize && 
				wrappedTextData[i].width == width && 
				width > 0) {

				wrappedTextData[i].text = _text;	
				
				sizeExists = true;				
			}
		}
		
		if (!sizeExists) {			
			wrappedTextData = Enumerable.Concat(wrappedTextData, new [] { new GUIWrappedTextData( _text , fontSize, width ) }).ToArray();			
		}
		
		// An empty _text still goes into the cache but leaves text and state unchanged.
		if (_text != "") {
			text = _text;
			SetRTLUpdated();
		}	
	}
	
	public virtual string GetRawText(){
		if (!string.IsNullOrEmpty(rawText)) {
			return rawText;
		}
		else {
			return text;
		}
	}
	
	public virtual void SetText(GUITextData _label){
		if (debugMode) Debug.Log("SetText (GUITextData)" + _label.GetText());
		// The order matters: SetText sets RTLDone, then a non-empty raw text moves the state back
		// to Updated.
		SetText(_label.GetText());
		
		SetRawText(_label.GetRawText());
	}
	
	// set text data
	public virtual void SetText(string _text) {
		if (debugMode) Debug.Log("SetText " + _text);
		
		// An empty string is ignored; otherwise the text counts as already processed for
		// right-to-left display.
		if (_text != "" ) {
			text = _text;
			SetRTLDone();
		}	
	}
		
	public virtual void SetRTLUpdated(){
		if (debugMode) Debug.Log(text + " - SetRTLUpdated");
		state = GUITextDataState.Updated;
	}
	public virtual void SetRTLProcessing(){
		if (debugMode) Debug.Log(text + " - SetRTLProcessing");
		state = GUITextDataState.RTLProcessing;
	}
	public virtual void SetRTLDone(){
		if (debugMode) Debug.Log(text + " - SetRTLDone");
		state = GUITextDataState.RTLDone;
	}

	// update the rawText
	public virtual void SetRawText(string _rawText) {
		if (debugMode) Debug.Log("SetRawText " + _rawText);
		
		if (_rawText != "") {
			rawText = _rawText;
			SetRTLUpdated();
		}	
	}
	
	public virtual void SetText(string _text, string _rawText){
		if (debugMode) Debug.Log("SetText " + _text + " " + _rawText);
		
		// When only one side is empty, both fields are still replaced, so the empty one is
		// cleared.
		if (_text != "" || _rawText != "") {
			text = _text;
			rawText = _rawText;
			SetRTLUpdated();
		}	
	}
	
	public virtual void SetState(GUITextDataState _state) {
        if (debugMode) Debug.Log("* " + text + " - SetState " + _state.ToString());
		state = _state;
	}
	
	public virtual void ResetState() {
		if (debugMode) Debug.Log(text + " - ResetState");
		state = GUITextDataState.None;
	}
}


[Serializable]
public class GUIPageTextData {
	public GUITextData title;

	public GUIPageTextData() {}
}




[Serializable]
public class GUIRelatedPageProjectData {
	public GUITextData					label 				= new GUITextData();
	public GUITextData					descriptionLabel 	= new GUITextData();
	public RelatedStruct 				relatedStruct;
	public Sprite 						image;
	
	public GUIRelatedPageProjectData(RelatedStruct _relatedStruct) {
		relatedStruct = _relatedStruct;
		label = new GUITextData();
		// label ends up as the same GUITextData object as relatedStruct.label, so UpdateProject's
		// SetNewText calls also change label.
		label = relatedStruct.label;
		
		descriptionLabel = new GUITextData();
		descriptionLabel = relatedStruct.descriptionLabel;
	}
	
	public virtual void UpdateSprite() {
		// The sprite is built only once, covering the whole texture with a centred pivot.
		if (image == null && relatedStruct.image != null) {
			image = Sprite.Create(relatedStruct.image, new Rect(0, 0, relatedStruct.image.width, relatedStruct.image.height), new Vector2( 0.5f , 0.5f ) );
		}
	}
}


[Serializable]
public class GUIRelatedPageTextData : GUIPageTextData {
	public GUIRelatedPageProjectData[]		projects 			= new GUIRelatedPageProjectData[0];
	
	public GUIRelatedPageTextData() {}

	public virtual void UpdateSprite() {
		foreach(GUIRelatedPageProjectData data in projects) {
			data.UpdateSprite();
		}
	}

	public virtual void UpdateProjectImage(RelatedStruct _struct) {
		for (int i=0; i<projects.Length; i++) {
			if (projects[i].relatedStruct.imageUrl == _struct.imageUrl) {
				// Only the first project with a matching imageUrl gets the texture; an existing
				// sprite is not rebuilt, because UpdateSprite only builds one while image is null.
				projects[i].relatedStruct.image = _struct.image;
				return;
			}
		}
	}
	
	public virtual void UpdateProject ( GUIRelatedPageProjectData _project, RelatedStruct _relatedStruct) {
		// The label is set from the title, and the description label from rawDescription, not
		// description.
		_project.relatedStruct.label.SetNewText(_relatedStruct.title);
		_project.relatedStruct.title = _relatedStruct.title;
		
		_project.relatedStruct.descriptionLabel.SetNewText(_relatedStruct.rawDescription);
		_project.relatedStruct.image = _relatedStruct.image;
		_project.relatedStruct.description = _relatedStruct.description;
		_project.relatedStruct.rawDescription = _relatedStruct.rawDescription;
	}

	public virtual void AddRelatedStruct(RelatedStruct _struct) {
		bool idExists = false;
		
		for (int i=0; i<projects.Length; i++) {
			// Projects stay unique by id: an existing one is updated in place, and a new one is
			// appended.
			if (projects[i].relatedStruct.id == _struct.id) {
				UpdateProject(projects[i], _struct);
				idExists = true;
				break;
			}				
		}
		
		if (!idExists) {			
			projects = Enumerable.Concat( projects, new [] { new GUIRelatedPageProjectData( _struct ) } ).ToArray();			
		}
	}
}


[Serializable]
public class GUIInfoPageTextInfoStructData {
    public string               id = "";
    public GUITextData			label = new GUITextData();
    public InfoStruct			infoStruct;
	public HTMLBlock[]			htmlBlocks = new HTMLBlock[0];
	
	public GUIInfoPageTextInfoStructData(InfoStruct _struct) {
		infoStruct = new InfoStruct( _struct );
		// The copy constructor gives this entry its own GUITextData, so later edits do not reach
		// _struct.label.
		label = new GUITextData( _struct.label );
        id = _struct.id;
	}
	
	public virtual void SetHtmlBlocks(HTMLBlock[] _htmlBlocks) {
        htmlBlocks = new HTMLBlock[0];
        // Stores a fresh array, so later changes to the caller's array do not affect it.
        htmlBlocks = Enumerable.Concat( htmlBlocks , _htmlBlocks ).ToArray();
    }
}
