/*
 * Holds the country list for registration. CountryInfo pairs a code with a display name and an
 * English name, and GalvoDexAppCountry keeps these in countryList. LoadCountryData appends entries
 * parsed from the Resources text asset Data/country. SetupCountryPicker builds one picker row per
 * entry, GetCountryCode maps a chosen name back to its code, and SetRegisterPanelCountry shows the
 * first entry's name.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CountryInfo {
	public string countryID;
	public string countryName;
    public string countryNameEnglish;
	
	/// <summary>
	/// The one- and three-argument constructors uppercase the code; the two-argument one keeps it
	/// as given.
	/// </summary>
	public CountryInfo( string _id ) {
		countryID = _id.ToUpper();
		countryName = countryID;
		countryNameEnglish = countryID;
	}
	public CountryInfo( string _id, string _name ) {
		countryID = _id;
		countryName = _name;
		countryNameEnglish = _name;
	}
	public CountryInfo( string _id, string _name, string _nameEN ) {
		countryID = _id.ToUpper();
		countryName = _name;
		countryNameEnglish = _nameEN;
	}
}

[System.Serializable]
public class GalvoDexAppCountry : MonoBehaviour {
	public CountryInfo[] countryList = new CountryInfo[0];
    [HideInInspector]
    public string additionalProperties;
    
    public virtual void Start() {
		
    }
	
	public virtual void SetRegisterPanelCountry () {
		GameObject tmp = m3DStatic.FindObject(this.gameObject, "RCountryInput");
		if( tmp != null && countryList.Length > 0 ) {
			tmp.GetComponent<Text>().text = countryList[0].countryName;
		}
	}
	
	/// <summary>
	/// Linear search on the display name; the first match wins, and an unknown name gives an empty
	/// string.
	/// </summary>
	public virtual string GetCountryCode( string country ) {
		string result = "";
		
		for( int i = 0; i < countryList.Length; i++ ) {
			if( countryList[i].countryName == country ) {
				result = countryList[i].countryID;
				break;
			}
		}
		
		return result;
	}
	
	public virtual IEnumerator LoadCountryData() {
		string[] cArray = ((TextAsset)Resources.Load("Data/country",typeof(TextAsset))).text.Split("\n"[0]);
		string[] countries= new string[0];
		string[] countryCodes= new string[0];
		string[] tmpa = new string[0];
		
		for( int index=0; index<cArray.Length; index++ ) {
			// A line containing "code" yields its second-to-last piece between double quotes:
			// "code": "DE", splits into five pieces and gives DE. A line containing both words
			// counts as a code.
			if( cArray[index].Contains("code") ) {
				tmpa = cArray[index].Split("\""[0]);
				string s = tmpa[tmpa.Length-2];
				countryCodes = countryCodes.Concat(new[]{s}).ToArray();
			} else if ( cArray[index].Contains("name") ) {
				string s = cArray[index].Split("\""[0])[tmpa.Length-2];
				countries = countries.Concat(new[]{s}).ToArray();
			}
		}
		
		// If the counts differ, no countries are added. Each call appends only codes not already
		// in the list, so repeated calls add no duplicates.
		if( countryCodes.Length == countries.Length ) {
			for( int index=0; index<countryCodes.Length; index++ ) {
				if( !countryList.Any(c => c.countryID == countryCodes[index]) )
					countryList = countryList.Concat(new[]{new CountryInfo(countryCodes[index],countries[index])}).ToArray();
			}
		}
		yield return null;
	}

	public virtual void SetupCountryPicker() {
		int i=0;
		// LoadCountryData has no yield before its work, so StartCoroutine runs it to the end
		// immediately and countryList is filled before the names are read below.
		StartCoroutine( LoadCountryData() );
		
		string groupName = "PickerHolderCountry";
		
		string[] countryNames = new string[0];
		
		if ( countryNames.Length == 0) {
			for( i=0 ; i<countryList.Length ; i++ ) {
				countryNames = countryNames.Concat(new[]{countryList[i].countryName}).ToArray();
			}
		}
		
		GameObject holder = app.om.GetObject("Country Picker Scroll");
		GameObject group = app.om.GetObject (groupName);
		if( group==null && holder ) {
			group = Instantiate((GameObject)Resources.Load("Prefabs/Picker/PickerHolderCountry",typeof(GameObject)));
			group.transform.SetParent(holder.transform,false);
			holder.GetComponent<ScrollRect>().content = group.GetComponent<RectTransform>();
		}
		if (group) {
			GameObject[] pickerRows = m3DStatic.GetChildGameObjects(group);
			// Matches the row count to the names: extra rows are destroyed and missing ones
			// instantiated from PickerPrefab. Labels are written only when the counts then match.
			if( pickerRows.Length > countryNames.Length ) {
				i=countryNames.Length;
				for( ; i<pickerRows.Length; i++){
					Destroy( pickerRows[i] );
				}
			}
			if( pickerRows.Length < countryNames.Length ) {
				GameObject go = (GameObject)Resources.Load("Prefabs/PickerPrefab",typeof(GameObject));
				i=pickerRows.Length;
				for( ; i<countryNames.Length; i++ ) {
					GameObject pickerRow = Instantiate(go);
					pickerRow.transform.SetParent(group.transform,false);
				}
			}
			pickerRows = m3DStatic.GetChildGameObjects(group);
			if( pickerRows.Length == countryNames.Length ) {
				for( i=0 ; i<countryNames.Length ; i++) {
					GameObject text = m3DStatic.FindObject(pickerRows[i] , "picker_text");
					text.GetComponent<Text>().text = countryNames[i];
				}
			}
		}
	}
	
}
