/*
 * Loads the scene's dbinit JSON, folds in extra configuration, then publishes it to kData.dbinit
 * and moves loading on to the language stage. Initialize starts the LoadDbinit coroutine, which
 * parses an optional passed-in dbinit string and reads the main dbinit from a bundled TextAsset or
 * a download, depending on the access mode. MergeAdditiveDbInit then overlays the additive files,
 * JSON objects and strings onto the main dbinit's settings and controls. EndInitialization either
 * merges the passed dbinit in or keeps the main one, fires any start-button action and finally
 * sets the language state. SetPassedDbinitString and SetLoaderFadeOutDelay must be called before
 * Initialize, because the Internal path can finish synchronously inside it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;


[System.Serializable]
public class DbInitData : kAsset {
	/// <summary>
	/// Main dbinit, after additive merging; null when parsing fails.
	/// </summary>
	private JsonData 	dbinit;
	/// <summary>
	/// Parsed from passedDbinitString; when present, MergeDbinit returns this object, and it
	/// becomes kData.dbinit.
	/// </summary>
	private JsonData 	passedDbinit;
	/// <summary>
	/// Rebuilt on every MergeAdditiveDbInit call: parsed files first, then the JsonData objects,
	/// then the strings, in array order.
	/// </summary>
	private JsonData[] 	allAdditiveDbInit;
	private float 		loaderFadeOutDelay;
    /// <summary>
    /// Set while additive data is merged and read only in EndInitialization, on the path without a
    /// passed dbinit.
    /// </summary>
    private bool        startButtonChanged = false;
	
	public DbInitDataEditorStruct editor = new DbInitDataEditorStruct();
	
	public TextAsset[] 				additiveDbInitFiles = new TextAsset[0];
	public JsonData[] 				additiveDbInitJsons = new JsonData[0];
	public string[]					additiveDbInitStrings = new string[0]; 
	
	private	string					passedDbinitString = "";

	public override void Initialize() {
		base.Initialize();
        StartCoroutine( LoadDbinit() );	
    }
	
	public virtual void Update(){
		
	}
	
	/// <summary>
	/// Read at the start of LoadDbinit, so it must be set before Initialize starts the coroutine.
	/// </summary>
	public virtual void SetPassedDbinitString( string jsonString ){
		passedDbinitString = jsonString;
	}
	
	private IEnumerator LoadDbinit() {
        k.dataSource.SetLoadingState( DataLoadingState.Dbinit );    
		
		IList langs = null;
		IList allowedLangs = null;
		
		// An empty string skips the passed dbinit entirely, and EndInitialization then keeps the
		// main dbinit as it is.
		if (!kUtils.StringEmpty(passedDbinitString)) {
			passedDbinit = GetDbinit( passedDbinitString );
			
			if (passedDbinit != null) {
                // langs is only a handle: Add appends to the JSON array itself, so with languages
                // ["en","sr"] the data becomes ["en","sr","sr_la"].
                langs = kJson.JsonContainsKey( passedDbinit , "settings/languages" ) ? passedDbinit["settings"]["languages"] : null;
                if (langs != null && langs.Contains("sr")){ 
                	langs.Add("sr_la");
                }
				if ( kJson.JsonContainsKey( passedDbinit , "settings/allowedLanguages" ) ) {
					if (passedDbinit["settings"]["allowedLanguages"].IsArray) {   
						allowedLangs = passedDbinit["settings"]["allowedLanguages"];
						if (allowedLangs.Contains("sr")){ 
		                	allowedLangs.Add("sr_la");
		                }
					}
				}
			}
			else {
				// Loading does not stop here; the main dbinit below is still loaded and sets its
				// own states.
				k.dataSource.SetLoadingState( DataLoadingState.Error );
				k.events.DoDataLoadError( "" );
			    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DBINIT, this);					
			}
		
		}
		
        DataAccessMode accessMode = k.dataSource.accessMode;

        switch ( accessMode ) {
            case DataAccessMode.Internal:               
				if ( k.dataSource.internalFiles.dbinit != null ) {            
					// GetDbinit returns null for bad JSON, and MergeAdditiveDbInit passes that
					// null straight through, so the null check below catches both.
					dbinit = GetDbinit( k.dataSource.internalFiles.dbinit.text );
					dbinit = MergeAdditiveDbInit( dbinit );
					
					if (dbinit != null) {
						langs = kJson.JsonContainsKey( dbinit , "settings/languages" ) ? dbinit["settings"]["languages"] : null;
						if (langs != null && langs.Contains("sr")){ 
		                	langs.Add("sr_la");
		                }
						if ( kJson.JsonContainsKey( dbinit , "settings/allowedLanguages" ) ) {
							if (dbinit["settings"]["allowedLanguages"].IsArray) {   
								allowedLangs = dbinit["settings"]["allowedLanguages"];
								if (allowedLangs.Contains("sr")){ 
				                	allowedLangs.Add("sr_la");
				                }
							}
						}
						else if ( kJson.JsonContainsKey( kData.service , "settings/allowedLanguages" ) ) {
							if (kData.service["settings"]["allowedLanguages"].IsArray) {   
								allowedLangs = kData.service["settings"]["allowedLanguages"];
								if (allowedLangs.Contains("sr")){ 
				                	allowedLangs.Add("sr_la");
				                }
							}
						}
						
						if ( kJson.JsonContainsKey( dbinit , "id" ) ) {
							k.data.SetSceneId( kJson.JsonToString(dbinit["id"]) );
						}
						
						// Runs synchronously in this mode, before the coroutine's first yield, so
						// it completes during Initialize.
						EndInitialization();
					}
					else {
						k.dataSource.SetLoadingState( DataLoadingState.Error );
						k.events.DoDataLoadError( "" );
					    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DBINIT, this);					
					}
				}
				else {
					k.dataSource.SetLoadingState( DataLoadingState.Error );
					k.events.DoDataLoadError( "" );
				    Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_DBINIT, this);						
				}
                break;

            case DataAccessMode.External:
				string fileUrl  = k.dataSource.GetFileUrl( k.dataSource.GetProjectRelativePath( "dbinit.txt" )  );  
                DownloadStruct www = k.downloadManager.CreateDownload( fileUrl );
                // Waits for the download; everything below runs on a later frame.
                yield return StartCoroutine( www.WaitForDownload() );
                if (string.IsNullOrEmpty(www.error)) {                    
                    dbinit = GetDbinit( www.text );
					dbinit = MergeAdditiveDbInit( dbinit );
					
					if (dbinit != null) {
						langs = kJson.JsonContainsKey( dbinit , "settings/languages" ) ? dbinit["settings"]["languages"] : null;
						if (langs != null && langs.Contains("sr")){ 
		                	langs.Add("sr_la");
		                }
		    			
						if ( kJson.JsonContainsKey( dbinit , "settings/allowedLanguages" ) ) {
							if (dbinit["settings"]["allowedLanguages"].IsArray) {  
								allowedLangs = dbinit["settings"]["allowedLanguages"];
								if (allowedLangs.Contains("sr")){ 
				                	allowedLangs.Add("sr_la");
				                }
							}
						}
						else if ( kJson.JsonContainsKey( kData.service , "settings/allowedLanguages" ) ) {
							if (kData.service["settings"]["allowedLanguages"].IsArray) {   
								allowedLangs = kData.service["settings"]["allowedLanguages"];
								if (allowedLangs.Contains("sr")){ 
				                	allowedLangs.Add("sr_la");
				                }
							}
						}
													
						if ( kJson.JsonContainsKey( dbinit , "id" ) ) {
							k.data.SetSceneId( kJson.JsonToString(dbinit["id"]) );
						}
                    	
						EndInitialization();
					}
					else {
						k.dataSource.SetLoadingState( DataLoadingState.Error );
						k.events.DoDataLoadError( fileUrl );
					    Debug.LogError(kLogMessages.ERR_DATA_FORMATERROR_DBINIT + " (" + fileUrl + ")" , this);					
					}
                }
                else {                    
					k.dataSource.SetLoadingState( DataLoadingState.Error );
					k.events.DoDataLoadError( fileUrl , www.error );
				    Debug.LogError(kLogMessages.ERR_DATA_LOADERROR_DBINIT + " (" + fileUrl + ")" , this);
					// Leaves the coroutine without calling EndInitialization, so the load ends in
					// the Error state.
					yield break; 
                } 						                
                break;
        }     
    }
	
	/// <summary>
	/// Rebuilds allAdditiveDbInit from three sources, skipping null or empty entries and logging
	/// any text that fails to parse. It then copies each top-level key of every additive "settings"
	/// and "controls" object into the matching object of dbinit. Sources are applied in order, so a
	/// later one overwrites an earlier one's key. A null dbinit is returned unchanged.
	/// </summary>
	protected virtual JsonData MergeAdditiveDbInit( JsonData dbinit ) {
		int i = 0;
		
		if (dbinit == null) {
			return dbinit;
		}
		
		allAdditiveDbInit = new JsonData[0];
		JsonData json = null;
		
		foreach(TextAsset _jsonTxt in additiveDbInitFiles) {
			if (_jsonTxt) {
				try {
					json = JsonMapper.ToObject<JsonData>(_jsonTxt.text);
					if (json != null) {
						allAdditiveDbInit = Enumerable.Concat(allAdditiveDbInit, new [] { json }).ToArray();
					}
				}
				catch (System.Exception error)
				{
				    Debug.Log("Érvénytelen Json formátum. MergeAdditiveDbInit");
				    Debug.Log(error);
				}
			}
		}
		
		foreach(JsonData _json in additiveDbInitJsons) {
			if (_json != null) {
				allAdditiveDbInit = Enumerable.Concat(allAdditiveDbInit, new [] { _json }).ToArray();
			}
		}
		
		foreach(string _jsonStr in additiveDbInitStrings) {
			if (!string.IsNullOrEmpty(_jsonStr)) {
				try {
					json = JsonMapper.ToObject<JsonData>(_jsonStr);
					if (json != null) {
						allAdditiveDbInit = Enumerable.Concat(allAdditiveDbInit, new [] { json }).ToArray();
					}
				}
				catch (System.Exception error)
				{
				    Debug.Log("Érvénytelen Json formátum. MergeAdditiveDbInit");
				    Debug.Log(error);
				}
			}
		}
		
		
		// Both objects are fetched once, so every additive entry writes into the same base
		// objects.
		JsonData controls = dbinit["controls"]; 
		JsonData settings = dbinit["settings"]; 
		
		for (i=0; i<allAdditiveDbInit.Length; i++) {
			if ( kJson.JsonContainsKey( allAdditiveDbInit[i] , "settings" ) ) {
				foreach (KeyValuePair<string, JsonData> kvp in allAdditiveDbInit[i]["settings"]) {
					// The whole dbinit is passed along so the startButton checks can look up
					// controlButtons and the current settings/startButton.
					MergeAdditiveJsonDataWithConditions( dbinit , settings, kvp );
	            }
			}
			
			if ( kJson.JsonContainsKey( allAdditiveDbInit[i] , "controls" ) ) {
				foreach (KeyValuePair<string, JsonData> kvp in allAdditiveDbInit[i]["controls"]) {
					MergeAdditiveJsonDataWithConditions( dbinit , controls, kvp );
	            }
			}		
		}
		
		return dbinit;
	}
	
    /// <summary>
    /// startButton goes through the checks listed below, whether it came from settings or controls;
    /// any other key is copied without checks.
    /// </summary>
    private void MergeAdditiveJsonDataWithConditions( JsonData dbinit , JsonData intoJson, KeyValuePair<string,JsonData> fromKvp ) {
		if (fromKvp.Key == "startButton") {
			// only change startButton if all of these conditions are true:
			// field type is string
			// it's not an empty string ""
			// there is such a button key in $.controlButtons
			// new startButton value is not same as the original
			if ( fromKvp.Value.IsString ) {
				string newStartButtonKey = kJson.JsonToString(fromKvp.Value);
				if (newStartButtonKey != "") {
					if ( kJson.JsonContainsKey( dbinit , "controlButtons/" + newStartButtonKey ) ) {
						// Compares against the current settings value, which earlier additive
						// entries may already have changed. Example: the base has "a" and an
						// additive gives "b", with controlButtons/b present, so it is written and
						// the flag set; a second additive giving "b" is then skipped.
						if ( !kJson.JsonContainsKey( dbinit , "settings/startButton") || kJson.JsonToString( kJson.JsonGetData( dbinit , "settings/startButton" ) ) != newStartButtonKey ) {
							startButtonChanged = true;
							MergeAdditiveJsonData(intoJson , fromKvp);
						}
					}	
				}			
			}
		}
		
		else {
			MergeAdditiveJsonData(intoJson , fromKvp);
		}
    }
    
    private void MergeAdditiveJsonData( JsonData intoJson , KeyValuePair<string,JsonData> fromKvp) {
        // Registers the key first when intoJson is an object, then assigns the value, replacing
        // any existing one.
        AddJsonDictionaryKey( intoJson , fromKvp.Key );
        intoJson[ fromKvp.Key ] = fromKvp.Value;
    }

	protected virtual void AddJsonDictionaryKey( JsonData json , string key) {
		if ( json.GetJsonType() == JsonType.Object && ! ( ( IDictionary ) json ).Contains(key) ) {
			( ( IDictionary ) json ).Add( key , null );
		}
    }

	/// <summary>
	/// Runs only when both dbinits exist. If the passed startButton is non-empty and differs from
	/// the main one, a Button action for the passed key is fired. Otherwise, in kids mode, it looks
	/// for a visible "narranim" control button. Either way the passed dbinit's startButton is then
	/// overwritten with the main one's, and the passed dbinit is returned. Without a main
	/// startButton, or a passed one, no action fires.
	/// </summary>
	protected virtual JsonData MergeDbinit( JsonData dbinit ) {
		TemplateEventActionData action = null;
		
		// merge startButton
		
		// if both dbinits have a startButton and the passed one differs, run the passed one,
		// then keep the original startButton entry in the passed dbinit
		if ( kJson.JsonContainsKey( dbinit , "settings/startButton" ) ) {
			 string dbinitStartButtonKey = kJson.JsonToString( kJson.JsonGetData( dbinit , "settings/startButton" ) );
			if ( kJson.JsonContainsKey( passedDbinit , "settings/startButton" ) ) {
				string passedDbinitStartButtonKey = kJson.JsonToString( kJson.JsonGetData( passedDbinit , "settings/startButton" ) );
				if (!kUtils.StringEmpty(passedDbinitStartButtonKey) && dbinitStartButtonKey != passedDbinitStartButtonKey) {					
					action = new TemplateEventActionData( TemplateEventActionType.Button , passedDbinitStartButtonKey );	
					k.events.DoCreateTemplateEventAction( null , action );	
				}
                else {
                    // SPECIAL KIDS OPTION IN RENDER PLAYER <------------------------------ KIDS
                    if (RenderPlayer.renderPlayer.GetKidsMode()) {
                        // look for a visible button that has narranim style and run it
                        string foundButtonKey = "";
                        if ( kJson.JsonContainsKey( dbinit , "controlButtons" ) ) {
                            try {
                                // Every match overwrites foundButtonKey, so the last visible
                                // narranim button in iteration order wins; any exception during
                                // the scan leaves whatever was found so far.
                                foreach(KeyValuePair<string, JsonData> kvp in dbinit["controlButtons"]) {
                                    string jsonItem = kvp.Key;
                                    JsonData jsonData = kvp.Value;

                                    if ( kJson.JsonContainsKey( jsonData , "style" ) ) {
                                        string style = kJson.JsonToString( kJson.JsonGetData( jsonData , "style" ) );
                                        bool visible = kJson.JsonToBoolean( kJson.JsonGetData( jsonData , "visible" ) );
                                                                            
                                        if (visible && kUtils.StringsEqual( style , "narranim" )) {
                                            foundButtonKey = jsonItem;
                                        }                             
                                    }
                                }
                            }
                            catch (System.Exception error)
                            {
                            }
                        }

                        if (!kUtils.StringEmpty(foundButtonKey)) {
                            // then send template event of button used
                            action = new TemplateEventActionData(TemplateEventActionType.Button, foundButtonKey);
                            k.events.DoCreateTemplateEventAction(null, action);	
                        }
                    }
                }                
				
				// Runs after any action has fired, so the stored startButton reflects the main
				// dbinit and not the one just run.
				passedDbinit = kJson.JsonSetData( passedDbinit , "settings/startButton" , dbinitStartButtonKey );
            }
		}
		
		return passedDbinit;
	}
	
    protected override void EndInitialization() {
		TemplateEventActionData action = null;
		
		// With a passed dbinit, MergeDbinit decides the start button and startButtonChanged is
		// ignored.
		if (dbinit != null && passedDbinit != null) {
		    kData.dbinit = MergeDbinit( dbinit );	
		}
		else {
			kData.dbinit = dbinit;
			
			// handle startbutton change
			if (startButtonChanged && kJson.JsonContainsKey( dbinit , "settings/startButton" )) {
	            // The key comes from the merged main dbinit and fires only if it names an entry in
	            // controlButtons.
	            string passedDbinitStartButtonKey = kJson.JsonToString( kJson.JsonGetData( dbinit , "settings/startButton" ) );
                if (!kUtils.StringEmpty(passedDbinitStartButtonKey)) {
					if ( kJson.JsonContainsKey( dbinit , "controlButtons/" + passedDbinitStartButtonKey ) ) {
						action = new TemplateEventActionData( TemplateEventActionType.Button , passedDbinitStartButtonKey );	
						k.events.DoCreateTemplateEventAction( null , action );	
					}
				}
			}
            else {
                // SPECIAL KIDS OPTION IN RENDER PLAYER <------------------------------ KIDS
                if (RenderPlayer.renderPlayer.GetKidsMode()) {
                    // look for a visible button that has narranim style and run it
                    string foundButtonKey = "";
                    if ( kJson.JsonContainsKey( dbinit , "controlButtons" ) ) {
                        try {
                            foreach(KeyValuePair<string, JsonData> kvp in dbinit["controlButtons"]) {
                                string jsonItem = kvp.Key;
                                JsonData jsonData = kvp.Value;

                                if ( kJson.JsonContainsKey( jsonData , "style" ) ) {
                                    string style = kJson.JsonToString( kJson.JsonGetData( jsonData , "style" ) );
                                    bool visible = kJson.JsonToBoolean( kJson.JsonGetData( jsonData , "visible" ) );
                                                                        
                                    if (visible && kUtils.StringsEqual( style , "narranim" )) {
                                        foundButtonKey = jsonItem;
                                    }                             
                                }
                            }
                        }
                        catch (System.Exception error)
                        {
                        }
                    }

                    if (!kUtils.StringEmpty(foundButtonKey)) {
                        // then send template event of button used
                        action = new TemplateEventActionData(TemplateEventActionType.Button, foundButtonKey);
                        k.events.DoCreateTemplateEventAction(null, action);	
                    }
                }
            }
		}
		
		// set default language
		kService.data.SetupDefaultLanguage();			
		// The default language must be set up before SetLanguage reads kData.defaultLanguage.
		k.control.SetLanguage( kData.defaultLanguage );
                
		StartCoroutine (k.service.FadeOutLoaderCamera(loaderFadeOutDelay));
		// Without settings/languages the load ends in Error, yet base.EndInitialization below
		// still runs.
		if ( kJson.JsonContainsKey( kData.dbinit , "settings/languages" ) ) {
            k.dataSource.SetLoadingState( DataLoadingState.DbinitLang );                 
        }
        else {
			Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT, this); 
			k.dataSource.SetLoadingState( DataLoadingState.Error );
        }
        base.EndInitialization();
    }
    
    public virtual void SetLoaderFadeOutDelay( float _delay ) {
		loaderFadeOutDelay = _delay;
    }
    
    /// <summary>
    /// Returns null for an empty string or text that fails to parse; the input is cleaned with
    /// kJson.CleanJsonDataString before parsing.
    /// </summary>
    public virtual JsonData GetDbinit(string dataString) {
		if ( !kUtils.StringEmpty( dataString ) ) {
			try {
                return JsonMapper.ToObject<JsonData>( kJson.CleanJsonDataString( dataString ) );
			}
			catch {}
		}
				
		return null;
    }   
}
