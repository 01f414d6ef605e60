/*
 * Keeps the list of image data entries that GUI elements look up by id, each holding sprite state
 * structs for left-to-right and right-to-left layouts. Entries are child GameObjects created by
 * the AddImageData, AddNewSprite and composite-icon paths and appended to imageData. GetImageData
 * resolves ids through a hashtable cache with a case-insensitive linear fallback, and in play mode
 * it records each result in usedImageData. The manager set through SetManager is pushed to every
 * entry, and AddImageData needs it to build sprites. Update turns inspector booleans into one-shot
 * actions: composite icon creation and the unused report while playing, and border checks and
 * sprite import in edit mode.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using LitJson;
using Debug = RenderSharp.Debug;

[Serializable()]
[ExecuteInEditMode]
public class GUIHierarchyImageDataManager : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Manager id; AddNewSprite strips a "(id) " prefix built from it off sprite names.
	/// </summary>
	public string id;
	/// <summary>
	/// Inspector drop slot: in edit mode Update turns an assigned sprite into a new entry and then
	/// clears the field.
	/// </summary>
	public Sprite addNewSprite;
	/// <summary>
	/// One-shot flag read by Update in edit mode and reset after the border report is logged.
	/// </summary>
	public bool printVisualBorderInconsistency;
	/// <summary>
	/// All entries. Each addition builds a new array with Concat, so a reference to the old array
	/// does not see new entries.
	/// </summary>
	public GUIHierarchyImageData[] imageData = new GUIHierarchyImageData[0];
	/// <summary>
	/// One-shot flag read by Update in play mode and reset after the unused-entry list is logged.
	/// </summary>
	public bool printUnusedImageData;
	/// <summary>
	/// Distinct entries handed out by GetImageData while playing, compared by reference in
	/// IsImageDataInArray.
	/// </summary>
	public GUIHierarchyImageData[] usedImageData = new GUIHierarchyImageData[0];
	/// <summary>
	/// Divisor that GetImageSize applies to the stored pixel size.
	/// </summary>
	public float imageScale = 1.0f;
	/// <summary>
	/// Request flag for CreateCompositeImageData while playing. Update clears it before the call
	/// and a failed attempt sets it again, so the attempt repeats every frame until both default
	/// icons exist.
	/// </summary>
	public bool createCompositeImageData;

	/// <summary>
	/// Cache from exact id to entry. InitIdTable rebuilds it, and GetImageData creates it lazily
	/// and adds entries found by its fallback scan in play mode.
	/// </summary>
	private Hashtable idTable;

	protected GUIHierarchyManager manager;
	protected GUIHierarchyImageData newImageData;
	private GUIHierarchyImageData iconImageData;
	private GUIHierarchyImageData iconNarratedImageData;
	private GUIHierarchyImageData flagIconImageData;
	private GUIHierarchyImageData flagIconNarratedImageData;
	/// <summary>
	/// Marker searched for in entry ids; the text after it is taken as the language id.
	/// </summary>
	private string languageIdStartPosToken = "Icon flag_";
	private int languageIdStartPos;
	private string languageId;
	/// <summary>
	/// Set after a successful composite pass, so Update never runs the pass again.
	/// </summary>
	private bool compositeImageDataCreated;

	public virtual void Awake(){
		if(Application.isPlaying){

		} else {
		}
	}

	/// <summary>
	/// Takes the first "GUI Submenu Icon Default" and "GUI Submenu Icon Default Narrated" entries.
	/// For every entry whose id contains the marker, it appends two composites that pair each
	/// default's LTR normal state with that entry's LTR normal state. For example, an id "Icon
	/// flag_de" yields language id "de" and new entries "GUI Submenu Icon Default de" and "GUI
	/// Submenu Icon Default Narrated de".
	/// </summary>
	public virtual void CreateCompositeImageData(){
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				if(iconImageData == null && imageData[i].id == "GUI Submenu Icon Default"){
					iconImageData = imageData[i];
				}
				if(iconNarratedImageData == null && imageData[i].id == "GUI Submenu Icon Default Narrated"){
					iconNarratedImageData = imageData[i];
				}
			}
		}
		if(iconImageData != null && iconNarratedImageData != null){
			// imageData.Length is read on every pass, so the loop also visits the entries it
			// appends.
			for(var i = 0; i < imageData.Length; i++){
				if(imageData[i] != null){
					languageIdStartPos = imageData[i].id.IndexOf(languageIdStartPosToken);
					if(languageIdStartPos > -1){
						languageId = imageData[i].id.Substring(languageIdStartPos + languageIdStartPosToken.Length);
						// Appending leaves earlier indices in place, so imageData[i] is still the
						// flag entry when the next line builds the narrated composite.
						imageData = imageData.Concat(new GUIHierarchyImageData[]{ CreateImageData(iconImageData, imageData[i], iconImageData.id + " " + languageId) }).ToArray();
						imageData = imageData.Concat(new GUIHierarchyImageData[]{ CreateImageData(iconNarratedImageData, imageData[i], iconNarratedImageData.id + " " + languageId) }).ToArray();
					}
				}
			}
			compositeImageDataCreated = true;
			// Rebuilds the cache so that exact-id lookups find the new composites.
			InitIdTable();
		} else {
			createCompositeImageData = true;
		}
	}

	/// <summary>
	/// Both struct overloads forward their enabled and disabled icons to the texture overload.
	/// </summary>
	public virtual GUIHierarchyImageData AddImageData(ControlIconStruct controlIconStruct, string imageDataObjName){
		return AddImageData(controlIconStruct.iconEnabled, controlIconStruct.iconDisabled, imageDataObjName);
	}

	public virtual GUIHierarchyImageData AddImageData(ControlButtonStruct controlButtonStruct, string imageDataObjName){
		return AddImageData(controlButtonStruct.iconEnabled, controlButtonStruct.iconDisabled, imageDataObjName);
	}

	/// <summary>
	/// LTR normal shows the disabled icon and LTR active shows the enabled one, each turned into a
	/// sprite by the manager, so SetManager must have run first. RTL is initialised but given no
	/// sprites.
	/// </summary>
	public virtual GUIHierarchyImageData AddImageData(Texture2D iconEnabled, Texture2D iconDisabled, string imageDataObjName){
		var imageDataGameObject = new GameObject(imageDataObjName);
		imageDataGameObject.transform.parent = transform;
		var imageData = imageDataGameObject.AddComponent<GUIHierarchyImageData>();

		imageData.id = imageDataObjName;
		imageData.ltr = new GUIHierarchyImageDataStruct();
		imageData.ltr.InitStruct();
		imageData.ltr.normal = new GUIHierarchyImageSpriteStruct(manager.CreateSprite(iconDisabled));
		imageData.ltr.active = new GUIHierarchyImageSpriteStruct(manager.CreateSprite(iconEnabled));
		
		imageData.rtl = new GUIHierarchyImageDataStruct();
		imageData.rtl.InitStruct();
		
		imageData.SetManager(manager);

		this.imageData = this.imageData.Concat(new GUIHierarchyImageData[]{ imageData }).ToArray();

		return imageData;
	}

	/// <summary>
	/// Unlike the AddImageData methods, this does not append the result to imageData; the caller
	/// adds it. Normal comes from the first entry's LTR normal state and active from the second
	/// entry's LTR normal state.
	/// </summary>
	public virtual GUIHierarchyImageData CreateImageData(GUIHierarchyImageData imageDataNormal, GUIHierarchyImageData imageDataActive, string imageDataObjName){
		var imageDataGameObject = new GameObject(imageDataObjName);
		imageDataGameObject.transform.parent = transform;
		var imageData = imageDataGameObject.AddComponent<GUIHierarchyImageData>();

		imageData.id = imageDataObjName;
		imageData.ltr = new GUIHierarchyImageDataStruct();
		imageData.ltr.InitStruct();
		imageData.ltr.normal = imageDataNormal.ltr.normal;
		imageData.ltr.active = imageDataActive.ltr.normal;
		
		imageData.rtl = new GUIHierarchyImageDataStruct();
		imageData.rtl.InitStruct();
		
		imageData.SetManager(manager);

		return imageData;
	}

	/// <summary>
	/// Walks every non-null entry, then its RTL and LTR structs, then each of their four states,
	/// filling texture and size in place through the sprite overload.
	/// </summary>
	public virtual void CorrectImageData(){
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				CorrectImageData(imageData[i]);
			}
		}
	}

	public virtual void CorrectImageData(GUIHierarchyImageData imageData){
		if(imageData.rtl != null)CorrectImageData(imageData.rtl, imageData);
		if(imageData.ltr != null)CorrectImageData(imageData.ltr, imageData);
	}

	public virtual void CorrectImageData(GUIHierarchyImageDataStruct imageData, GUIHierarchyImageData imageDataObject){
		if(imageData.normal != null)CorrectImageData(imageData.normal, imageDataObject);
		if(imageData.active != null)CorrectImageData(imageData.active, imageDataObject);
		if(imageData.hoverNormal != null)CorrectImageData(imageData.hoverNormal, imageDataObject);
		if(imageData.hoverActive != null)CorrectImageData(imageData.hoverActive, imageDataObject);
	}

	/// <summary>
	/// A sprite overrides the texture. Width and height are taken from the sprite's rectangle, or
	/// the texture without a sprite, only while they are zero or negative, so sizes that were
	/// already set are kept.
	/// </summary>
	public virtual void CorrectImageData(GUIHierarchyImageSpriteStruct imageData, GUIHierarchyImageData imageDataObject){
		if(imageData.sprite){
			imageData.texture = imageData.sprite.texture;
		}
		if(imageData.texture){
			if(imageData.width <= 0){
				// Sprite rectangles are float, so a width of 31.6 becomes 32; a texture without a
				// sprite gives its full pixel width.
				imageData.width = imageData.sprite ? Mathf.RoundToInt(imageData.sprite.rect.width) : imageData.texture.width;
			}
			if(imageData.height <= 0){
				imageData.height = imageData.sprite ? Mathf.RoundToInt(imageData.sprite.rect.height) : imageData.texture.height;
			}
		}
	}

	public virtual void Start(){
		if(!Application.isPlaying){
			// Runs only in the editor, so textures and sizes are filled in for entries edited
			// there.
			CorrectImageData();
		}
	}

	public virtual void Update(){
		if(Application.isPlaying){
			// compositeImageDataCreated stops the pass after one success, even if the flag is
			// ticked again in the inspector.
			if(!compositeImageDataCreated && createCompositeImageData){
				createCompositeImageData = false;
				CreateCompositeImageData();
			}
			if(printUnusedImageData){
				PrintUnusedImageData();
				printUnusedImageData = false;
			}
		} else if(!Application.isPlaying){
			if(printVisualBorderInconsistency){
				PrintVisualBorderInconsistency();
				printVisualBorderInconsistency = false;
			}
			// The entry is created once and the field cleared, so the next frame does not repeat
			// it.
			if(addNewSprite){
				AddNewSprite(addNewSprite);
				addNewSprite = null;
			}
		}
	}

	public virtual GUIHierarchyImageData AddNewSprite(Sprite sprite){
		return AddNewSprite("", sprite);
	}

	public virtual GUIHierarchyImageData AddNewSprite(string id, Sprite spriteDisabled){
		return AddNewSprite(id, spriteDisabled, null);
	}

	/// <summary>
	/// With an empty id, the id comes from the disabled sprite's name minus a "(manager id) "
	/// prefix, then a " Disabled" or else " Disable" suffix is removed. For manager id "Main" and
	/// sprite "(Main) Close Disabled", the id becomes "Close". The enabled sprite, which is null
	/// from the shorter overloads, goes to LTR active, and CorrectImageData then fills in textures
	/// and sizes.
	/// </summary>
	public virtual GUIHierarchyImageData AddNewSprite(string _id, Sprite spriteDisabled, Sprite spriteEnabled){
		var id = _id;
		if(id == ""){
			id = spriteDisabled.name;
			if(id.IndexOf("(" + this.id + ") ") > -1){
				id = id.Replace("(" + this.id + ") ", "");
			}
		}
		// Disabled is tested first because Disable is a prefix of it: removing " Disable" from
		// "Close Disabled" would leave "Closed".
		if(id.IndexOf("Disabled") > -1){
			id = id.Replace(" Disabled", "");
			spriteDisabled.name.Replace(" Disabled", " Enabled");
		} else if(id.IndexOf("Disable") > -1){
			id = id.Replace(" Disable", "");
			spriteDisabled.name.Replace(" Disable", " Enable");
		}

		var imageDataGameObject = new GameObject(id);
		imageDataGameObject.transform.parent = transform;
		var imageData = imageDataGameObject.AddComponent<GUIHierarchyImageData>();
		
		imageData.id = id;
		imageData.ltr = new GUIHierarchyImageDataStruct();
		imageData.ltr.InitStruct();
		imageData.ltr.normal = new GUIHierarchyImageSpriteStruct();
		imageData.ltr.normal.sprite = spriteDisabled;
		imageData.ltr.active = new GUIHierarchyImageSpriteStruct();
		imageData.ltr.active.sprite = spriteEnabled;
		
		imageData.rtl = new GUIHierarchyImageDataStruct();
		imageData.rtl.InitStruct();
		
		imageData.SetManager(manager);
		
		CorrectImageData(imageData);

		this.imageData = this.imageData.Concat(new GUIHierarchyImageData[]{ imageData }).ToArray();

		return imageData;
	}

	/// <summary>
	/// Logs one report covering all entries, listing each entry that has mismatches with its RTL
	/// and LTR lines; an empty report becomes "all consistent!". Missing RTL and LTR structs, and
	/// missing states inside them, are filled with new objects, so the check changes the data.
	/// </summary>
	public virtual void PrintVisualBorderInconsistency(){
		var print = "";
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				if(imageData[i].rtl == null){
					imageData[i].rtl = new GUIHierarchyImageDataStruct();
				}
				var rtlInconsistencies = PrintVisualBorderInconsistency(imageData[i].rtl);
				
				var ltrInconsistencies = PrintVisualBorderInconsistency(imageData[i].ltr);

				if(imageData[i].ltr == null){
					imageData[i].ltr = new GUIHierarchyImageDataStruct();
				}
				
				if(rtlInconsistencies != "" || ltrInconsistencies != ""){
					print += imageData[i].id + ":\n";
					if(rtlInconsistencies != ""){
						print += "\t" + "RTL:" + "\n";
						print += rtlInconsistencies;
					}
					if(ltrInconsistencies != ""){
						print += "\t" + "LTR:" + "\n";
						print += ltrInconsistencies;
					}
				}
			}
		}
		if(print == ""){
			print = "all consistent!";
		}
		Debug.Log(print);
	}

	/// <summary>
	/// Compares the normal state's visual border against active, hoverNormal and hoverActive,
	/// adding one line per mismatch. For normal (4,4,4,4) and active (4,4,2,2) the line reads "
	/// normal: RectOffset(4, 4, 4, 4) active: RectOffset(4, 4, 2, 2)". A null struct gives an empty
	/// string.
	/// </summary>
	public virtual string PrintVisualBorderInconsistency(GUIHierarchyImageDataStruct imageDataStruct){
		var print = "";
		if(imageDataStruct != null){
			if(imageDataStruct.normal == null){
				imageDataStruct.normal = new GUIHierarchyImageSpriteStruct();
			}
			if(imageDataStruct.active == null){
				imageDataStruct.active = new GUIHierarchyImageSpriteStruct();
			}
			if(imageDataStruct.hoverNormal == null){
				imageDataStruct.hoverNormal = new GUIHierarchyImageSpriteStruct();
			}
			if(imageDataStruct.hoverActive == null){
				imageDataStruct.hoverActive = new GUIHierarchyImageSpriteStruct();
			}

			if(!RectoffsetEquals(imageDataStruct.normal, imageDataStruct.active)){
				print += " normal: " + RectOffsetToString(imageDataStruct.normal.visualBorder);
				print += " active: " + RectOffsetToString(imageDataStruct.active.visualBorder);
				print += "\n";
			}
			if(!RectoffsetEquals(imageDataStruct.normal, imageDataStruct.hoverNormal)){
				print += " normal: " + RectOffsetToString(imageDataStruct.normal.visualBorder);
				print += " hoverNormal: " + RectOffsetToString(imageDataStruct.hoverNormal.visualBorder);
				print += "\n";
			}
			if(!RectoffsetEquals(imageDataStruct.normal, imageDataStruct.hoverActive)){
				print += " normal: " + RectOffsetToString(imageDataStruct.normal.visualBorder);
				print += " hoverActive: " + RectOffsetToString(imageDataStruct.hoverActive.visualBorder);
				print += "\n";
			}
		}
		return print;
	}

	public virtual string RectOffsetToString(RectOffset rectOffset){
		return "RectOffset(" + rectOffset.left + ", " + rectOffset.right + ", " + rectOffset.top + ", " + rectOffset.bottom + ")";
	}

	/// <summary>
	/// A pair where either side lacks a sprite counts as equal, so only states with sprites on both
	/// sides can be reported.
	/// </summary>
	public virtual bool RectoffsetEquals(GUIHierarchyImageSpriteStruct spriteStruct1, GUIHierarchyImageSpriteStruct spriteStruct2){
		if(!spriteStruct1.sprite || !spriteStruct2.sprite){
			return true;
		}
		if(spriteStruct1.visualBorder.left == spriteStruct2.visualBorder.left
			&& spriteStruct1.visualBorder.right == spriteStruct2.visualBorder.right
			&& spriteStruct1.visualBorder.top == spriteStruct2.visualBorder.top
			&& spriteStruct1.visualBorder.bottom == spriteStruct2.visualBorder.bottom){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts a new table, so removed entries drop out. With duplicate ids the later entry wins,
	/// and null slots are logged with their index.
	/// </summary>
	public virtual void InitIdTable(){
		idTable = new Hashtable();
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				idTable[imageData[i].id] = imageData[i];
			} else {
				Debug.Log("imageData[" + i + "] - MISSING!");
			}
		}
	}

	public virtual void Clear(){
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				// DestroyImmediate also removes the child objects in edit mode, where Destroy
				// would not act immediately.
				DestroyImmediate(imageData[i].gameObject);
			}
		}
		imageData = new GUIHierarchyImageData[0];
	}

	/// <summary>
	/// Creates a bare entry at the manager's local origin with only its id and manager set; ltr and
	/// rtl are not assigned here.
	/// </summary>
	public virtual GUIHierarchyImageData AddImageData(string id){
		var imageDataGameObject = new GameObject(id);
		imageDataGameObject.transform.parent = transform;
		imageDataGameObject.transform.localPosition = Vector3.zero;
		var imageData = imageDataGameObject.AddComponent<GUIHierarchyImageData>();
		imageData.id = id;
		imageData.SetManager(manager);
		this.imageData = this.imageData.Concat(new GUIHierarchyImageData[]{ imageData }).ToArray();
		return imageData;
	}

	/// <summary>
	/// Returns null when no entry matches the id.
	/// </summary>
	public virtual RectOffset GetVisualBorder(string id){
		var image = GetImageData(id);
		if(image){
			return image.GetVisualBorder();
		}
		return null;
	}

	/// <summary>
	/// Size comes from the LTR normal state only, divided by imageScale, so width 64 with
	/// imageScale 2 gives 32. The + 0f forces float division. An unknown id or a missing state
	/// gives Vector2.zero.
	/// </summary>
	public virtual Vector2 GetImageSize(string id){
		var image = GetImageData(id);
		if(image){
			if(image.ltr != null){
				if(image.ltr.normal != null){
					return new Vector2((image.ltr.normal.width + 0f) / imageScale, (image.ltr.normal.height + 0f) / imageScale);
				}
			}
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Keeps usedImageData free of duplicates by reference.
	/// </summary>
	public virtual void AddUsedImageData(GUIHierarchyImageData imageData){
		if(!IsImageDataInArray(imageData, usedImageData)){
			usedImageData = usedImageData.Concat(new GUIHierarchyImageData[]{ imageData }).ToArray();
		}
	}

	public virtual void PrintUnusedImageData(){
		Debug.Log(CollectUnusedImageData());
	}

	/// <summary>
	/// Lists, one per line, the ids of non-null entries never returned by GetImageData during play;
	/// the result is empty when all were used.
	/// </summary>
	public virtual string CollectUnusedImageData(){
		var print = "";
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				if(!IsImageDataInArray(imageData[i], usedImageData)){
					print += imageData[i].id + "\n";
				}
			}
		}
		return print;
	}

	public virtual bool IsImageDataInArray(GUIHierarchyImageData imageData, GUIHierarchyImageData[] array){
		for(var i = 0; i < array.Length; i++){
			if(array[i] == imageData){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Exact-id cache hits return directly. On a miss every entry is scanned case-insensitively and
	/// the last match wins. In play mode the match is cached under its own id, so a lookup with
	/// different casing scans again each time, and each result is recorded as used.
	/// </summary>
	public virtual GUIHierarchyImageData GetImageData(string id){
		var i = 0;
		GUIHierarchyImageData soughtImageData = null;

		if(idTable == null){
			idTable = new Hashtable();
		}
		
		if(idTable != null && id != null && id != "" && idTable.ContainsKey(id)){
			soughtImageData = (GUIHierarchyImageData)idTable[id];
		}

		if(soughtImageData == null){
			for(i = 0; i < imageData.Length; i++){
				if(imageData[i] != null && imageData[i].id.ToLower() == id.ToLower()){
					if(Application.isPlaying){
						idTable[imageData[i].id] = imageData[i];
					}
					soughtImageData = imageData[i];
				}
			}
		}
		if(Application.isPlaying){
			AddUsedImageData(soughtImageData);
		}
		return soughtImageData;
	}

	public virtual void SetManager(GUIHierarchyManager _manager){
		manager = _manager;
		SetManager();
	}

	/// <summary>
	/// Pushes the stored manager to every non-null entry; entries added later get it from the Add
	/// methods.
	/// </summary>
	public virtual void SetManager(){
		for(var i = 0; i < imageData.Length; i++){
			if(imageData[i] != null){
				imageData[i].SetManager(manager);
			}
		}
	}
}
