/*
 * Keeps each stored user's UserData in the data array and persists it through DataManager. Awake
 * runs Load, which sets triedToLoad; Save writes nothing before that. SetData adds or replaces an
 * entry and saves. AddFavorites, AddPlayed, DeleteUserData and DeleteCurrentUserData end by
 * calling SetData or Save. LoadDataFromPlayerPrefs moves older PlayerPrefs keys into the current
 * user's entry.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ValdatroPrefs : MonoBehaviour {
	
	[HideInInspector]
	public string additionalProperties;
	public UserData[] data = new UserData[0];
	public string[] exceptions = new string[0];
	private UserDataSet dataSets = new UserDataSet();
	private GalvoDexAppController appController;
	private bool triedToLoad=false;
	/// <summary>
	/// Names are stored lowercase; SetData skips any user whose name is listed here.
	/// </summary>
	public virtual void SetException(string e) {
		exceptions = exceptions.Concat(new[]{e.ToLower()}).ToArray();
	}
	
	public virtual void Awake() {
		appController = GetComponent<GalvoDexAppController>();
		Load();
	}
	
	/// <summary>
	/// A new name is appended as given. A known name replaces the first matching entry and has its
	/// language passed through LanguageData.GetUppercaseLanguageId. Either way the whole set is
	/// saved.
	/// </summary>
	public virtual void SetData(UserData u) {
		if( !m3DStatic.ArrayContains(exceptions, u.GetUsername()) ) {
			// if null or user doesnt exist
			if( !DataExist(u.GetUsername()) ) {
				Debug.Log("Setting data for " + u.GetUsername());
				data = data.Concat(new[]{u}).ToArray();
				
			} else {
				// if user does exist, overwrite
				for(int i=0; i<data.Length ; i++) {
					
					if(data[i].GetUsername()== u.GetUsername()) {
						data[i] = u;
						data[i].language = LanguageData.GetUppercaseLanguageId( data[i].language );
						break;
					}
				}
			}
			Save();
		}
	}

	public virtual void Start() {
		
	}
	public virtual UserData GetData() {
		if( !appController ) {
			appController = GetComponent<GalvoDexAppController>();
		}
		
		string print = "guest";
		if( !string.IsNullOrEmpty(app.manager.galvodexLoginInfo.GetOriginalUsername()) ) {
			print = app.manager.galvodexLoginInfo.GetOriginalUsername();
		}
		return GetData( print );
	}
	
	/// <summary>
	/// On a match it returns the stored UserData itself and rewrites its language in place, so
	/// changes a caller makes alter the array entry. With no match it returns a new guest record on
	/// server eu, which is not added to data.
	/// </summary>
	public virtual UserData GetData(string _u) {
		string u = _u.ToLower();
		UserData result = new UserData("guest", "", true, "eu", "");
		foreach(UserData d in data) {
			if(d.GetUsername()==u) {
				result = d;
				result.language = LanguageData.GetUppercaseLanguageId( result.language );
				break;
			}
		}
		
		return result;
	}
	
	public virtual bool HasStayLoggedIn() {
		bool result = false;
		
		foreach(UserData d in data) {
			if( d.stayLoggedIn && d.GetUsername() != "guest" ) {
				result = true;
				break;
			}
		}
		
		return result;
	}
	
	
	
	/// <summary>
	/// Returns the first non-guest entry with stayLoggedIn, or null; HasStayLoggedIn applies the
	/// same test but returns a bool.
	/// </summary>
	public virtual UserData GetHasStayLoggedIn() {
		UserData result = null;
		
		foreach(UserData d in data) {
			if( d.stayLoggedIn && d.GetUsername() != "guest" ) {
				result = d;
				break;
			}
		}
		
		return result;
	}
	
	public virtual bool DataExist(string _u) {
		string u = _u.ToLower();
		
		bool result = false;
		foreach(UserData d in data) {
			if(d.GetUsername()==u) {
				result = true;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Nulls the first matching entry and compacts the array with CleanArray, then removes the
	/// first matching record from dataSets before saving.
	/// </summary>
	public virtual void DeleteUserData(string _u) {
		string u = _u.ToLower();
		
		int index = 0;
		for(index=0; index<data.Length ; index++) {
			
			if(data[index].GetUsername()== u) {
				data[index] = null;
				data = CleanArray(data);
				break;
			}
		}
		
		for( index=0; index < dataSets.dataSet.Count; index++ ) {
			if( dataSets.dataSet[index].username.ToLower() == _u.ToLower() ) {
				dataSets.dataSet.RemoveAt(index);
				break;
			}
		}
		Save();
	}
	
	/// <summary>
	/// Resets the current user's settings (cacheSize 501, stayLoggedIn true) but keeps the entry;
	/// the toast shows only when an entry is found. Options are rebuilt from the reset record after
	/// the save.
	/// </summary>
	public virtual void DeleteCurrentUserData() {
		string user = app.manager.galvodexLoginInfo.GetOriginalUsername();
		if( string.IsNullOrEmpty(user) ) {
			user = "guest";
		}
		PlayerPrefs.DeleteKey ("mwid");
		foreach(UserData d in data) {
			if(d.GetUsername() == user.ToLower()) {
				d.played = "";
				d.favorites = "";
				d.stayLoggedIn = true;
				d.isSaveEnergy = false;
				d.language = "";
				d.serverId = "";
				d.cacheSize = 501;
				
				app.utilities.PopToast("options_delete_user_data_pop",3);
				break;
			}
		}
		
		Save();
		app.options.DoDeleteRecent();
		app.options.DoDeleteFavorites();
		app.options.InitOptions( app.prefs.GetData() );
	}
	
	public virtual void DeleteAllData() {
		DataManager.Delete();
	}
	
	
	
	/// <summary>
	/// Wipes stored data with DataManager.Delete, drops dataSets records whose names appear in
	/// data, appends all of data and writes the set.
	/// </summary>
	public virtual void Save() {
		if(triedToLoad) {
			DeleteAllData();
			
			// first check if element already exist and overwrite.
			if( dataSets != null ) {
				for( int index=0; index < data.Length; index++ ) {
					for( int index2=0; index2 < dataSets.dataSet.Count; index2++ ) {
						if( data[index].GetUsername() == dataSets.dataSet[index2].GetUsername() ) {
							dataSets.dataSet.RemoveAt(index2);
						}
					}
				}
			}
			
			// store
			if( dataSets != null ) {
				dataSets.dataSet.AddRange( data );
			} else {
				dataSets = new UserDataSet();
				dataSets.dataSet = new System.Collections.Generic.List<UserData>();
				dataSets.dataSet.AddRange( data );
			}
			
			DataManager.Save(dataSets);
			
		}
	}
	
	/// <summary>
	/// When the saved set is empty, data becomes a single guest entry with the active server id and
	/// language. Otherwise each saved user is appended once, the first record per lowercase name
	/// winning, and dataSets is replaced by an empty set. A null set leaves data unchanged.
	/// </summary>
	public virtual void Load() {
		dataSets = DataManager.Load();
		if( dataSets != null && dataSets.dataSet.Count < 1 ) {
			UserData user = new UserData("guest", "", true, app.server.GetActiveServer().id, app.manager.languageId);
			data = new UserData[0];
			data = data.Concat(new[]{user}).ToArray();
		} else if( dataSets != null && dataSets.dataSet != null ) {
			string[] alreadyTransferred = new string[0];
			foreach( UserData user in dataSets.dataSet ) {
				if( !m3DStatic.ArrayContains(alreadyTransferred, user.username.ToLower()) ) {
					data = data.Concat(new[]{user}).ToArray();
					alreadyTransferred = alreadyTransferred.Concat(new[]{user.username.ToLower()}).ToArray();
				}
			}
			
			dataSets = new UserDataSet();
		}
		
		triedToLoad = true;
	}
	
	/// <summary>
	/// Returns a new array of the non-null entries in their original order; an empty or all-null
	/// input gives an empty array.
	/// </summary>
	public virtual UserData[] CleanArray(UserData[] dataSet) {
		 UserData[] result = new UserData[0];
		
		
		foreach(UserData d in dataSet) {
			if(d != null) {
				result = result.Concat(new[]{d}).ToArray();
			}
		}
		
		return result;
	}
	
	public virtual bool NullOrGuest(UserData u) {
		bool value = false;
		
		if( u == null || string.IsNullOrEmpty(u.GetUsername()) || string.IsNullOrEmpty(u.password) || u.GetUsername() == "guest") {
			value = true;
		}
		
		return value;
	}

	/// <summary>
	/// On a positive answer, merges the guest's favorites and played lists into the current user
	/// and copies the guest's language, server, save-energy and cache settings. It then saves and
	/// applies the options through the controller.
	/// </summary>
	public virtual void DialogCallbackTransferData(ButtonValue value) {
		if( value == ButtonValue.positive ) {
			UserData pd = GetData();
			UserData gd = GetData("guest");
			
			pd = AddFavorites(gd.favorites, pd);
			pd = AddPlayed(gd.played, pd);
			pd.language = gd.language;
			pd.serverId = gd.serverId;
			pd.isSaveEnergy = gd.isSaveEnergy;
			pd.cacheSize = gd.cacheSize;
			SetData(pd);
			
			StartCoroutine( appController.SetOptions(pd) );
		}
	}

	/// <summary>
	/// Each legacy key is deleted after it is read, so the migration acts once. Server and language
	/// are copied only when they differ from the active ones; isSaveEnergy changes only for the
	/// exact strings true or false.
	/// </summary>
	public virtual IEnumerator LoadDataFromPlayerPrefs() {
		UserData pref = GetData();
		
		if( PlayerPrefs.HasKey("serverId") ) {
			if( app.server.GetActiveServer().id != PlayerPrefs.GetString("serverId") ) {
				pref.serverId = PlayerPrefs.GetString("serverId");
			}
			PlayerPrefs.DeleteKey("serverId");
		}
		
		if( PlayerPrefs.HasKey("languageId") ) {
			if( app.manager.languageId != PlayerPrefs.GetString("languageId") ) {
				pref.language = PlayerPrefs.GetString("languageId");
			}
			PlayerPrefs.DeleteKey("languageId");
		}
		
		if( PlayerPrefs.HasKey("isSaveEnergy") ) {
			if( PlayerPrefs.GetString("isSaveEnergy") == "true" ) {
				pref.isSaveEnergy = true;
			} else if (PlayerPrefs.GetString("isSaveEnergy") == "false") {
				pref.isSaveEnergy = false;
			}
			PlayerPrefs.DeleteKey("isSaveEnergy");
		}
		
		if( PlayerPrefs.HasKey("Favorites") ) {
			// These add to pref, so the final save below keeps them.
			AddFavorites( PlayerPrefs.GetString("Favorites"), pref );
			Debug.Log( PlayerPrefs.GetString("Favorites") );
			PlayerPrefs.DeleteKey("Favorites");
		}
		if( PlayerPrefs.HasKey("Played") ) {
			AddPlayed( PlayerPrefs.GetString("Played"), pref );
			Debug.Log( PlayerPrefs.GetString("Played") );
			PlayerPrefs.DeleteKey("Played");
		}

		if( app.manager.galvodexLoginInfo.GetOriginalUsername().ToLower() == "guest" || string.IsNullOrEmpty(app.manager.galvodexLoginInfo.GetOriginalUsername()) ) {
			// Credentials are copied only for a guest session whose isStayLoggedIn is true; the
			// keys are removed below whenever username and password exist.
			if( PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("password") && PlayerPrefs.HasKey("isStayLoggedIn") && PlayerPrefs.GetString("isStayLoggedIn") == "true" ) {
				pref.username = PlayerPrefs.GetString("username");
				pref.password = PlayerPrefs.GetString("password");
				pref.stayLoggedIn = true;
			}
		}
		
		// clean up login
		if( PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("password") ) {
			PlayerPrefs.DeleteKey("username");
			PlayerPrefs.DeleteKey("password");
			PlayerPrefs.DeleteKey("isStayLoggedIn");
		}
		
		// save data
		app.prefs.SetData( pref );
		yield return null;
	}
	
	/// <summary>
	/// Appends each space-separated token not already contained in the list: favorites "12" with s
	/// "34 12" becomes "12 34". An empty token is always contained, so an empty s adds nothing.
	/// </summary>
	public virtual UserData AddFavorites(string s, UserData userData) {
		foreach(string o in s.Split(" "[0])) {
			if( !userData.favorites.Contains(o) ) {
				userData.favorites = userData.favorites + " " + o;
			}
		}
		SetData( userData );
		return userData;
	}
	
	public virtual UserData AddPlayed(string s, UserData userData) {
		foreach( string o in s.Split(" "[0]) ) {
			if( !userData.played.Contains(o) ) {
				userData.played = userData.played + " " + o;
			} else {
				Debug.Log("Redundant");
			}
		}
		Debug.Log( "S: " + s );
		Debug.Log( "Played: " + userData.played );
		SetData( userData );
		return userData;
	}
	/// <summary>
	/// An empty list after TrimExtraSpaces counts as 0; otherwise the count is the number of
	/// space-separated pieces, so "12 34" gives 2.
	/// </summary>
	public virtual int FavoritesCount() {
		string s = m3DStatic.TrimExtraSpaces( GetData().favorites );
		
		if( string.IsNullOrEmpty(s) ) {
			return 0;
		}
		
		return s.Split(" "[0]).Length;
	}
	public virtual int RecentsCount() {
		string s = m3DStatic.TrimExtraSpaces( GetData().played );
		
		if( string.IsNullOrEmpty(s) ) {
			return 0;
		}
		
		return s.Split(" "[0]).Length;
	}
	
	/// <summary>
	/// Outside FAV and REC this returns true. Inside them, 10 containers with 8 loaded give 10 - 9
	/// = 1, which is true; with 9 loaded the result is 0, which is false.
	/// </summary>
	public virtual bool IsThereMoreInSpecialCategory(){
		bool result = true;
		if( app.category.currentCategory != CatType.FAV && app.category.currentCategory != CatType.REC ) {
			result = true;
		} else {
			result = (app.manager.containers.Length - (app.manager.imageLoadedCount+1) > 0);
		}
		
		return result;
	}

}
