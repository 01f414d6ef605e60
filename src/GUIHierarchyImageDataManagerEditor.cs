/*
 * Editor-time helper bound to a GUIHierarchyImageDataManager. In edit mode Update treats
 * updateReferences, pingOriginal and printMissingSprites as one-shot buttons, running the matching
 * method and then resetting the flag. UpdateReferences clears missingSprites, inconsistentSprites
 * and DEBUG, then passes each of the manager's entries through UpdateAssetPath for the four states
 * of both layout directions. PrintMissingSprites walks the same eight states per entry.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable()]
[ExecuteInEditMode]
public class GUIHierarchyImageDataManagerEditor : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
    public bool updateReferences;
	public GUIHierarchyImageDataManager guiHierarchyImageDataManager;
	public int originalIndex;
	public bool pingOriginal;
	public bool printMissingSprites;
	public string[] missingSprites = new string[0];
	public Sprite[] inconsistentSprites = new Sprite[0];
	public string DEBUG = "";

    public string referenceId = "Default200";

	protected string originalAssetPath;
	protected string updatedAssetPath;

	protected Sprite oldSprite;
	protected Sprite newSprite;
	protected Sprite createdSprite;

    public virtual void Awake(){
		if(Application.isPlaying){
			
		} else {
			
		}
	}

	public virtual void Start(){
		if(Application.isPlaying){
			
		} else {
			
		}
	}

    /// <summary>
    /// The result fields are cleared first so that each run starts fresh; nothing else happens
    /// without a linked manager.
    /// </summary>
    public virtual void UpdateReferences(){
		missingSprites = new string[0];
		inconsistentSprites = new Sprite[0];
		DEBUG = "";
		if(guiHierarchyImageDataManager){
			for(var i = 0; i < guiHierarchyImageDataManager.imageData.Length; i++){
				UpdateReferences(guiHierarchyImageDataManager.imageData[i]);
			}
		}
    }

    /// <summary>
    /// Null entries are skipped, but ltr and rtl must both be set, because their states are read
    /// without checks.
    /// </summary>
    public virtual void UpdateReferences(GUIHierarchyImageData imageData){
		if(imageData != null){
			UpdateAssetPath(imageData.ltr.normal);
			UpdateAssetPath(imageData.ltr.active);
			UpdateAssetPath(imageData.ltr.hoverNormal);
			UpdateAssetPath(imageData.ltr.hoverActive);
			UpdateAssetPath(imageData.rtl.normal);
			UpdateAssetPath(imageData.rtl.active);
			UpdateAssetPath(imageData.rtl.hoverNormal);
			UpdateAssetPath(imageData.rtl.hoverActive);
		}
    }

	public virtual void PingOriginal(){
		
	}
	
	public virtual void UpdateAssetPath(GUIHierarchyImageSpriteStruct imageSpriteStruct){

	}

	/// <summary>
	/// Entries are not null-checked here, so every slot in the manager's imageData must be filled.
	/// </summary>
	public virtual void PrintMissingSprites(){
		if(guiHierarchyImageDataManager != null){
			for(var i = 0; i < guiHierarchyImageDataManager.imageData.Length; i++){
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].rtl.normal);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].rtl.active);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].rtl.hoverNormal);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].rtl.hoverActive);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].ltr.normal);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].ltr.active);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].ltr.hoverNormal);
				PrintMissingSprites(guiHierarchyImageDataManager.imageData[i].ltr.hoverActive);
			}
		}
	}

	public virtual void PrintMissingSprites(GUIHierarchyImageSpriteStruct imageSpriteStruct){
		
	}

	public virtual void Update(){
		if(Application.isPlaying){
			
		} else {
			// Each flag is reset after its action, so ticking the box runs the action once.
			if(updateReferences){
				UpdateReferences();
				updateReferences = false;
			}
			if(pingOriginal){
				PingOriginal();
				pingOriginal = false;
			}
			if(printMissingSprites){
				PrintMissingSprites();
				printMissingSprites = false;
			}
		}
	}
}
