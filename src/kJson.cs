/*
 * Static helpers for reading, writing and testing values in a LitJson tree addressed by
 * slash-separated paths such as "a/b/c", plus typed conversions of single nodes and trimming of
 * raw text to its outer braces. The three path methods share JsonSplitKeyString and the same walk:
 * every segment except the last selects a child, and the last is read, assigned or tested.
 */
using UnityEngine;
using LitJson;

using Unity = UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/Json")]
public class kJson : kAsset
{
/*
	*
	*	STATIC GET
	*
*/
	public static JsonData JsonGetData(JsonData jsonData, string key)
	{
		JsonData value = null;
		// An empty key skips the walk, so null is returned without logging.
		if(!kUtils.StringEmpty(key))
		{
			string[] keyAddress = JsonSplitKeyString(key);
			// If indexing any segment throws, the error is logged with the full key and null is
			// returned.
			try
			{
				if(keyAddress.Length>0)
				{
					var finalJson = jsonData;
					for(int i=0; i<keyAddress.Length; i++)
					{
						if(i<keyAddress.Length-1)
						{
							finalJson = finalJson[keyAddress[i]];
						}
						else
						{
							value = finalJson[keyAddress[i]];
						}
					}
				}
			}
			catch (System.Exception)
			{
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY + key);
			}
		}
		return value;
	}
/*
	*
	*	STATIC SET
	*
*/
	public static JsonData JsonSetData(JsonData jsonData, string key, string newValue)
	{
		if(!kUtils.StringEmpty(key))
		{
			// Segments before the last must already exist, otherwise the throw is logged and the
			// tree is left as it was.
			string[] keyAdress = JsonSplitKeyString(key);
			try
			{
				if(keyAdress.Length>0)
				{
					var finalJson = jsonData;
					for(int i=0; i<keyAdress.Length; i++)
					{
						if(i<keyAdress.Length-1)
						{
							finalJson = finalJson[keyAdress[i]];
						}
						else
						{
							// The leaf is always stored as a string, whatever type it held before.
							finalJson[keyAdress[i]] = newValue;
						}
					}
				}
			}
			catch (System.Exception)
			{
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY + key);
			}
		}
		// Returns the same tree it was given, so calls can be chained.
		return jsonData;
	}
/*
	*
	*	STATIC CONTAINS KEYS
	*
*/
	public static bool JsonContainsKey(JsonData jsonData, string key)
	{
		var value = false;
		if(!kUtils.StringEmpty(key))
		{
			string[] keyAdress = JsonSplitKeyString(key);
			try
			{
				if(keyAdress.Length>0)
				{
					var finalJson = jsonData;
					for(int i=0; i<keyAdress.Length; i++)
					{
						if(i<keyAdress.Length-1)
						{
							finalJson = finalJson[keyAdress[i]];
						}
						else if(finalJson[keyAdress[i]]!=null)
						{
							value = true;
						}
					}
				}
			}
			catch (System.Exception)
			{
				value = false;
			}
		}
		return value;
	}
/*
	*
	*	STATIC CONVERSIONS
	*
*/
	// JSON TO STRING
	public static string JsonToString(JsonData jsonData)
	{
		string value = "";
		if(jsonData != null && jsonData.IsString)
		{
			// BBCode is turned into HTML before entities are decoded; non-string nodes give "".
			value = kConverter.HTMLEntitiesToChar(kConverter.BBCodesToHTML(jsonData.ToString().Trim()));
		}
		return value;
	}
	// JSON TO INT
	public static int JsonToInt(JsonData jsonData)
	{
		int value = 0;
		if(jsonData != null && (jsonData.IsInt || jsonData.IsLong))
		{
			// A long node outside the int range makes Convert.ToInt32 throw.
			value = System.Convert.ToInt32(jsonData.ToString().Trim());
		}
		return value;
	}
	// JSON TO FLOAT
	public static float JsonToFloat(JsonData jsonData)
	{
		float value = 0f;
		if(jsonData != null && (jsonData.IsDouble || jsonData.IsInt || jsonData.IsLong))
		{
			value = System.Convert.ToSingle(jsonData.ToString().Trim());
		}
		return value;
	}
	// JSON TO BOOL
	public static bool JsonToBoolean(JsonData jsonData)
	{
		bool value = false;
		if(jsonData != null && jsonData.IsBoolean)
		{
			// Non-boolean nodes give false.
			value = (jsonData.ToString().ToLower().Trim()=="true")?true:false;
		}
		return value;
	}
	public static bool JsonToBool(JsonData jsonData)
	{
		return JsonToBoolean(jsonData);
	}
/*
	*
	*	JSON FORMATTING
	*
*/
	public static string CleanJsonDataString(string dataString)
	{
		string value = dataString;
		if(!kUtils.StringEmpty(value))
		{
			// Drops any prefix and suffix around the outermost braces, e.g. "cb({"a":1});" becomes
			// "{"a":1}".
			if(value.IndexOf("{")>-1)
			{
				value = value.Remove(0, value.IndexOf("{"));
			}
			if(value.LastIndexOf("}")>-1)
			{
				int postLength = value.Length-1-value.LastIndexOf("}");
				value = value.Remove(value.LastIndexOf("}")+1, postLength);
			}
		}
		return value;
	}
/*
	*
	*	JSON UTILS
	*
*/
	static string[] JsonSplitKeyString(string key)
	{
		string[] value = new string[0];
		if(!kUtils.StringEmpty(key))
		{
			// One leading and one trailing slash are removed, so "/a/b/" splits to ["a","b"].
			if(key[0].ToString()=="/")
			{
				key = key.Substring(1, key.Length-1);
			}
			if(key.Length>0 && key[key.Length-1].ToString()=="/")
			{
				key = key.Substring(0, key.Length-1);
			}
			value = key.Split('/');
		}
		return value;
	}
}
