using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/Utils")]
public class kUtils : kAsset {
	// returns the full path of an object in the logical hierarchy as string e. g.: /root/char1/hand/thumb/nail
	public static string GetObjectPath(object obj) {
		GameObject o = obj as GameObject;
		string path = "";
		if (o) {
			path = "/" + o.name;
            while (o.transform.parent != null)
            {
				o = o.transform.parent.gameObject;
                path = "/" + o.name + path;
            }
        }

		return path;
	}

	// returns the local scale of the object multiplied by the local scales of all its parents
	public static Vector3 GetObjectParentsScale(GameObject objectReference) {
		Vector3 v = objectReference.transform.localScale;
		GameObject o = objectReference;
		while (o.transform.parent != null) {
			o = o.transform.parent.gameObject;
			v.Scale(o.transform.localScale);
		}
		
		return v;
	}

	// same as above, for a transform
	public static Vector3 GetObjectParentsScale(Transform _transform) {
		Vector3 v = _transform.localScale;
		Transform t = _transform;
		while (t.parent != null) {
			t = t.parent;
			v.Scale(t.localScale);
		}
		
		return v;
	}

	// return all components matching objectName; handles the esential placeholders
	// no wildcards used: returns only the components of 1 matching game object
	// a single * at the LAST position: returns all components on all objects with name beginning with objectName
	// a single * at the FIRST position: returns all components on all objects with name ending with objectName
	// * at BOTH positions: returns all components on all objects with name containing objectName
	// @ at the first position with name: applied to all children of the matching object
	public static Component[] GetObjectComponents(string objectName, Type type) {
		Component[] comps = new Component[0];

		GameObject obj = null;
		// With any wildcard, every object of the type in the scene is searched and its name is
		// matched. "@" is not handled in this branch.
		if (GetStringFindMode(objectName) != StringFindMode.None) {
			List<Component> tempComps = new List<Component>();
			UnityEngine.Object[] allComps = FindObjectsOfType(type);
			foreach (Component tempComp in allComps) {
				if (IsStringMatching(tempComp.name, objectName, false)) {
					tempComps.Add(tempComp);
				}
			}
			
			comps = tempComps.ToArray();
		} else {
			if (IsNameAppliedToAllChild(objectName)) {
				// Every "@" is removed, not only the leading one.
				objectName = objectName.Replace("@", "");
				
				obj = GameObject.Find(objectName);
				if (obj) {
					// GetComponentsInChildren also returns matches found on obj itself.
					comps = obj.GetComponentsInChildren(type);
				}
			} else {
				obj = GameObject.Find(objectName);
				if (obj) {
					comps = obj.GetComponents(type);
				}
			}
		}
		
		return comps;
	}
	
	// similar to the multiple GetObjectComponents, but this method only matches the given name
    // no placeholder handling
	public static Component GetObjectComponent(string objectName, Type type) {
		Component comp = null;
		
		objectName = objectName.Replace("@", "");
		
		GameObject obj = GameObject.Find(objectName);
		if (obj) {
			comp = obj.GetComponent(type);
		}
		
		return comp;
	}

	// layer checker: indexOf: layer index in unity's tags
	public static bool IsLayerInLayerMask(int layer, int layerMask) {
		// Tests bit 'layer' of the mask. For example, layer 3 with mask 0b1000 gives 1.
		return (((layerMask >> layer) & 1) == 1);
	}

    // returns the character length of the trimmed string
    public static int GetStringLength(string s)
    {
        return s.Trim().Length;
    }

    // returns true when the given string is an empty string
    public static bool StringEmpty(string s)
    {
        bool ret = true;
        if (!string.IsNullOrEmpty(s))
        {
            ret = s.Trim().Length == 0;
        }

        return ret;
    }

	// compares using the given case sensitivity
    public static bool StringsEqual(string s1, string s2, bool caseSensitive) {
        if (!caseSensitive)
        {
            s1 = s1.ToLower();
            s2 = s2.ToLower();
        }

        return s1.Trim() == s2.Trim();
    }

    // compares two strings case-insensitively
	public static bool StringsEqual(string s1, string s2) {
        return StringsEqual(s1, s2, false);
    }

    // string contains substring using the given case sensitivity
    public static bool StringContains(string s, string subStr, bool caseSensitive) {
        if (!caseSensitive) {
            s = s.ToLower();
            subStr = subStr.ToLower();
        }

		return s.IndexOf(subStr) > -1;
	}	
	
	public static string TrimEnd(string source, string value) {
        string t = source;
		if (source.EndsWith(value)) {
			// LastIndexOf finds the suffix that EndsWith matched, so exactly one trailing
			// occurrence is removed.
			t = source.Remove(source.LastIndexOf(value));
		}
		return t;
	}	

	// returns the line count 
	// it will return atleast 1, because a no carriers will have at least one line
	public static int GetLineCount(string s) {
		int count = 1;

		if (!StringEmpty(s)) {
			if (s.IndexOf("\n") > -1) {
				// A trailing newline still counts as a line: "a\nb\n" gives 3.
				count = s.Split("\n"[0]).Length;
			}
		}
		
		return count;
	}

	// returns the longest line inside the string identified by carriage returns
	public static string GetLongestLine(string s) {
		// Starts from the whole string, so with no newline the input is returned unchanged.
		string line = s;
		
		if (!StringEmpty(s)) {
			if (s.IndexOf("\n") > -1) {
				string[] lines = s.Split("\n"[0]);
				line = lines[0];
				for (int i = 0 ; i < lines.Length; i++) {
					if (lines[i].Length > line.Length) {
						line = lines[i];
					}
				}
			}
		}
		
		return line;
	}

	// returns the length of the longest line
	public static int GetLongestLineLength(string s) {
		return GetLongestLine(s).Length;
	}

	// replaces line breaks with a space
	public static string RemoveNewlines(string s) {
		return s.Replace("\n", " ");
	}
	
	// reverses the given string
	public static string ReverseString(string s)
	{
		string r = "";
		for(int i= s.Length -1; i >= 0; i--)
		{
			r += s[i].ToString();
		}
		return r;
	}	

	// returns true if the given string is an element of the given array
	public static bool IsStringInArray(string s, string[] a) {
		for (int n = 0; n < a.Length; n++) {
			if (s == a[n]) {
				return true;
			}
		}
		return false;
	}
	
	// returns true if the given string is an element of the given array using the given case sensitivity
	public static bool IsStringInArray(string s, string[] a, bool caseSensitive) {
		bool equalsFound = false;
		for (int n = 0; n < a.Length; n++) {
            if (kUtils.StringsEqual(s, a[n], caseSensitive)) {
				equalsFound = true;
				break;
			}
		}
		return equalsFound;
	}

	// returns true if the given game object is an element of the given array
	public static bool IsGameObjectInArray(GameObject go, GameObject[] array) {
		int l = array.Length;
		for (int i = 0; i < l; i++) {
			if (go == array[i]) {
				return true;
			}
		}
		return false;
	}

	// returns true if the given int is an element of the given array
	public static bool IsIntInArray(int s, int[] a) {
		bool equalsFound = false;
		for (int n = 0; n < a.Length; n++) {
			if (a[n] == s) {
				equalsFound = true;
				break;
			}
		}
		return equalsFound;
	}

	// adds an ellipsis to the given string. the output will be a cutted version of the input
	// Note, that in this method the main reference will be the WIDTH. if you want a text with ellipsis within a
	// given rectangle, use the "EllipsizeString(string _text, int _maxWidth, int _maxHeight, GUIStyle style)" below
	public static string EllipsizeString(string _text, float _maxWidth, GUIStyle style) {
		string ret = _text;
		string cropped = "";
		// Both overloads read the direction from k.data; in right-to-left mode the text is
		// reversed so the loop below still crops from the visible start.
		bool isRightToLeft = k.data.IsRightToLeft();
		if (style != null) {
			int guiWidth = Mathf.FloorToInt(style.CalcSize(new GUIContent(_text)).x);
			if (guiWidth > _maxWidth) {

				if (isRightToLeft) _text = ReverseString(_text);

				guiWidth = 0;
				// Grows the prefix one character at a time and stops at the first one whose width
				// with "..." reaches _maxWidth, so the result may be slightly wider than
				// _maxWidth. A single-character input never enters the loop and returns an empty
				// string.
				for(int i = 1; guiWidth < _maxWidth && i < _text.Length; i++) {
					cropped = _text.Substring(0, i) + "...";
					guiWidth = Mathf.FloorToInt(style.CalcSize(new GUIContent(cropped)).x);
				}

				if (isRightToLeft) cropped = ReverseString(cropped);

				ret = cropped;
			}
		}
		
		return ret;
	}
	
	// adds an ellipsis to the given string. the output will be a cutted version of the input
	// while the first 2 parameters will determine the size of the area we want to cut:
    // use _maxWidth = 0 for the vertical and _maxHeight = 0 for the horisontal clip 
	public static string EllipsizeString(string _text, int _maxWidth, int _maxHeight, GUIStyle style) {
		int i = 0;
		string ret = _text;
		bool isRightToLeft = k.data.IsRightToLeft();
		if (style != null) {

			if (isRightToLeft) {
				// Padding the breaks with spaces makes each line break a word of its own, so the
				// removal loop below can find the last line.
				_text = _text.Replace("\n", " \n ").Replace("  ", " ");
			}

			string[] words = _text.Split(" "[0]);
			if (k.data.languageId == "ja" || k.data.languageId == "zh") { // These languages has their own rules
                string e = "";
                for (int j = 0; j < _text.Length; j++)
                {
                    e += _text[j] + "\u200b";
                }

                words = e.Split("\u200b"[0]);
			}

            
            int guiHeight = Mathf.FloorToInt(style.CalcHeight(new GUIContent(_text), _maxWidth));
			
			// Each pass drops one word and measures the height again. The "..." check stops the
			// loop once everything has been removed.
			while (guiHeight > _maxHeight && !StringsEqual(_text, "...")) {
								
				int removeIndex = words.Length - 1;
				
				// In right-to-left mode the word removed is the one after the last line break, not
				// the last word, so the text is cut from the visible end of the last row.
				if (isRightToLeft) {
					for (i = 0; i < words.Length; i++) {
						if (words[i].IndexOf("\n") > -1) {
							if (i < words.Length - 1) {
								removeIndex = i + 1;
							} else {
								removeIndex = i;
							}
						}
					}
				}
				
				words = RemoveItemFromArrayAtIndex(words, removeIndex);
				
				// reconstruct
				_text = ""; 
				for (i = 0; i < words.Length; i++) {
					// The text is rebuilt without separators for ja/zh, because those words are
					// single characters.
					_text += words[i] + (k.data.languageId == "ja" || k.data.languageId == "zh" ? "" : " ");
				}

				if (isRightToLeft) {
					string[] rows = _text.Split("\n"[0]);
					_text = "";
					for (i = 0; i < rows.Length; i++) {
						if (i < rows.Length - 1) {  // the first case (after trimming and breaking)
							if (StringEmpty(rows[i])) {
								_text = _text ?? "";
							} else if (!StringEmpty(rows[i])) {
								_text = _text + rows[i] + "\n";
							}
						} else {
							// In right-to-left mode the ellipsis goes in front of the last row,
							// which is the visible end of that row.
							_text = _text + "..." + rows[i].Replace("\n", "");
						}
					}
				} else if (!StringEmpty(_text)) {
					_text = _text.Trim() + "...";
				} else {
					_text = "...";
				}
				
				guiHeight = Mathf.FloorToInt(style.CalcHeight(new GUIContent(_text), _maxWidth));
			}
			
			// Only trailing newline characters are stripped. Spaces left over from the rebuild
			// stay.
			ret = _text.TrimEnd(System.Environment.NewLine.ToCharArray());	
		}

		return ret;
	}
	
	// removes url parameters (if any) relating to a value separated with ? or # inclusive
	public static string ClearUrlParameterListFromEnd(string path){
		int t = path.LastIndexOf("?"[0]);
		int l = path.LastIndexOf("#"[0]);
		if (t > -1) {
			if (l > -1) {
				if (t < l) {
					return path.Substring(0, t);
				} else {
					return path.Substring(0, l );
				}
			} else {
				return path.Substring(0, t);
			}
		} else if (l > -1) {
			return path.Substring(0, l );
		}
		return path;
	}
	
	// finds the directory of a given system directory/notation string
	// returns with not ending directory divider notation
	public static string ExtractDirectory(string path) {
		string p = path;

		int i = p.IndexOf("/");
		// Works by reversing the string so the first "/" found is the last one. "a/b/c.txt" gives
		// "a/b", and a path with no "/" gives "".
		if (i > -1) {
			p = ReverseString(p);
			i = p.IndexOf("/");
			p = p.Substring(i + 1, p.Length - i - 1);
			p = ReverseString(p);
		} else {
			p = "";
		}
		
		return p;
	}
	
	// extracts the filename with extension from the given path
	public static string ExtractFileName(string path) {
		// URL parameters are removed first, so "x/f.png?v=2" gives "f.png".
		string p = ClearUrlParameterListFromEnd(path);
		
		int i = p.IndexOf("/");
		if (i > -1) {
			p = ReverseString(p);
			i = p.IndexOf("/");
			p = p.Substring(0, i);
			p = ReverseString(p);
		}
		
		return p;
	}
	
	// extracts the filename without extension from the given path
	public static string ExtractName(string path) {
		string p = path;

		// The dot test runs on the full path, so a dot that only appears in a directory name still
		// leads into the extension strip.
		if (p.IndexOf(".") > -1) {
			p = ReverseString(ExtractFileName(p));
			int i = p.IndexOf(".");
			// Everything after the last dot is removed: "a/f.tar.gz" gives "f.tar".
			p = p.Substring(i + 1, p.Length - i - 1);
			p = ReverseString(p);
		} else {
			p = ExtractFileName(p);
		}
		
		return p;
	}
	
	// extracts the extension from the given path
	// returns an empty string if extension not found
	public static string ExtractExtension(string path) {
        string ext = "";

        if (!string.IsNullOrEmpty(path)) {
            string p = path;
            int i = p.IndexOf(".");
            if (i > -1) {
                p = kUtils.ReverseString(kUtils.ExtractFileName(p));
                i = p.IndexOf(".");
                if (i > -1) {
                    p = p.Substring(0, i);
                    p = kUtils.ReverseString(p);
                    ext = p;
                } else {
                    ext = "";
                }
            }
        }
		
		return ext;
	}
	
	// returns true if the given path has an extension
	public static bool HasExtension(string path) {
		return (ExtractFileName(path).IndexOf(".") > -1);
	}
	
	// returns true if a path contains a protocol
	public static bool HasProtocol(string path) {
		// The protocol can appear anywhere, not only at the start.
		return (path.Trim().IndexOf("http://") > -1 || path.Trim().IndexOf("https://") > -1 || path.Trim().IndexOf("file://") > -1);
	}
	
	// adds http protocol if none exists
	public static string AddHttpProtocol(string path) {
		string p = path.Trim();
		if (!HasProtocol(p)) {
			p = "http://" + p;
		}
		return p;
	}
	
	// removes protocol related text prepended
	public static string RemoveProtocol(string path) {
		string p = path.Trim();
		p = p.Replace("https://", "").Replace("http://", "").Replace("file://", "");
		while (p.Length > 0 && p[0] == "/"[0]) {
			p = p.Remove(0, 1);
		}
		
		return p;
	}
	
	// forces secure protocol
	public static string ForceSecureProtocol(string path) {
		string p = path;

        // apply secure protocol support for the own servers only on other URL-s than on TTS server
		string[] pth = p.Replace("///", "//").Replace("http://", "").Replace("https://", "").Replace("file://", "").Split("/"[0]);
        if (pth[0].IndexOf("elnono") > -1 || pth[0].IndexOf("galvodex") > -1)
        {
            // The comparison is with the original path and is exact, so only this exact string is
            // left unchanged.
            if (path != "http://tts-service.example/")
            {
                p = p.Replace("http://", "https://");
            }
        }
		
		return p;
	}

    // forces NON-secure protocol
    public static string ForceNonSecureProtocol(string path)
    {
        string p = path;

        // apply non-secure protocol support for the own servers only on other URL-s than on TTS server
        string[] pth = p.Replace("///", "//").Replace("http://", "").Replace("https://", "").Replace("file://", "").Split("/"[0]);
        if (pth[0].IndexOf("elnono") > -1 || pth[0].IndexOf("galvodex") > -1)
        {
            if (path != "http://tts-service.example/")
            {
                p = p.Replace("https://", "http://");
            }
        }

        return p;
    }

    // returns the minimum element of th given array
    public static float GetMinimumValue(float[] values) {
		float result = 0;
		if (values.Length > 0) {
			result = values[0];
			for(int i = 0; i < values.Length; i++) {
				if (values[i] < result) {
					result = values[i];
				}
			}
		}
		
		return result;
	}

    // returns the maximum element of th given array
    public static float GetMaximumValue(float[] values) {
		float result = 0;
		if (values.Length > 0) {
			result = values[0];
			for(int i = 0; i < values.Length; i++) {
				if (values[i] > result) {
					result = values[i];
				}
			}
		}
		
		return result;
		
	}

    // normalizes the given value based on a min and max values. the result will be between 0 and 1
    public static float NormalizeMinMax(float value, float min, float max) {
		// min equal to max divides by zero. The result is then 0, 1 or NaN, and Clamp passes NaN
		// through.
		return Mathf.Clamp((value - min)/(max - min), 0f, 1f);
	}

    // increases the given value percent with the between 0 to 100 given percent
	public static float IncreaseByPercent(float value, float percent) {
		// For example, 200 with percent 10 gives 220. A negative percent decreases the value.
		return value + (value / 100f * percent);
	}



    // selection sort using compare function: return -1: o1 < o2, return 0: o1 == o2, return 1: o1 > o2
    public static void SelectionSort(object[] o, Func<object, object, int> compareFunction) {
        // The sort is done in place and is not stable. The compare only needs to report a sign.
        for (int i = 0; i < o.Length - 1; i++) {
            int index = i;
            for (int j = i + 1; j < o.Length; j++) {
                if (compareFunction(o[j], o[index]) < 0) {
                    index = j;
                }
            }
            
            if (index != i) {
                object temp = o[i];
                o[i] = o[index];
                o[index] = temp;
            }
        }
    }
	
	// simple bubble sort: Ascending ints
	public static int[] BubbleSort(int[] o) {
		int i = 0;
		int j = 0;
		
		int z = o.Length;
		for (i = 0; i < z - 1; i++) {
			for (j = 0; j < z-i-1; j++) {
				if (o[j] > o[j + 1]) {
					int tempInt = o[j];
					o[j] = o[j + 1];
					o[j + 1] = tempInt;
				}
			}
		}
		
		return o;
	}
	
	// simple bubble sort: Ascending ints as strings
	public static string[] BubbleSort(string[] o) {
		int i = 0;
		int j = 0;
		
		int z = o.Length;
		for (i = 0; i < z - 1; i++) {
			for (j = 0; j < z - i - 1; j++) {
				try {
					// A pair that does not parse as Int32 throws, is logged and is left in place,
					// so the result can be partly unsorted.
					if (System.Convert.ToInt32(o[j]) > System.Convert.ToInt32(o[j + 1])) {
						string tempString = o[j];
						o[j] = o[j + 1];
						o[j + 1] = tempString;
					}
				} catch(Exception) {
					BralaVel.Debug.Log("<color=#AA0000>Baj van!</color>");
				}
			}
		}
		
		return o;
	}

	// quick sort: Ascending ints as strings
	public static string[] QuickSortString(string[] s) {
		// Array covariance lets the string[] be sorted in place as object[], so s is the sorted
		// array.
		object[] o = s;
		QuickSort(o, 0, s.Length - 1, StringCompare);
		return s;
	}
	
	public static int StringCompare(object _s1, object _s2) {
		int res = 0;
		
		string first = System.Convert.ToString(_s1);
		string second = System.Convert.ToString(_s2);
		
		// The comparison is lexicographic and culture-sensitive, not numeric, so "10" sorts before
		// "9".
		res = String.Compare(first, second);
		
		return res;
	}
	
	// quick sort
    public static void QuickSort(object[] o, int leftIndex, int rightIndex, Func<object, object, int> compareFunction) {
		// Hoare-style partition around the middle element. Because the inner loops stop at the
		// pivot, i and j stay within range.
		if (o.Length > 0) {
			int i = leftIndex;
			int j = rightIndex;
			
			// For example, indexes 2..7 use o[4] as the pivot.
			object pivot = o[Mathf.FloorToInt((leftIndex + rightIndex) * 0.5f)];
			int c = 0;
	        while (i <= j) {
				c = compareFunction(o[i], pivot);
		        while (c < 0) {
                    i++;
					c = compareFunction(o[i], pivot);
		        }

				c = compareFunction(o[j], pivot);
		        while (c > 0) {
                    j--;
					c = compareFunction(o[j], pivot);
		        }

		        if (i <= j) {
					object tempObject = o[i];
					o[i] = o[j]; 
					o[j] = tempObject;

                    i++;
                    j--;
                }
            }

		    if (leftIndex < j) {
				QuickSort(o, leftIndex, j, compareFunction);
			}

		    if (i < rightIndex) {
				QuickSort(o, i, rightIndex, compareFunction);
			}
		}
	}

	// Reverses the Y coordinate according to the screen height
    public static Vector3 ReverseY(Vector3 v) {
        v.y = Screen.height - v.y;
        return v;
    }
	
	// Reverses the Y coordinate according to the screen height
    public static Vector2 ReverseY(Vector2 v) {
        v.y = Screen.height - v.y;
        return v;
    }
	
	// Reverses the Y coordinate according to the screen height
    public static Rect ReverseY(Rect r) {
        r.y = Screen.height - r.y;
        return r;
    }
	
	// Reverses the Y coordinate according to the screen height
    public static Rect ReverseYAndHeight(Rect r) {
        // Converts between top-left and bottom-left origins, so the rect keeps covering the same
        // screen area.
        r.y = Screen.height - r.y - r.height;
        return r;
    }
	
	// Reverses the Y coordinate according to the screen height
    public static float ReverseY(float f) {
        return Screen.height - f;
    }

    // returns the absolute distance between two float vales
	public static float Difference(float v1, float v2) {
		return Mathf.Abs(v1 - v2);
	}
	
	// returns the average of the positions of the given array
    public static Vector3 AveragePosition(Component[] a) {
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < a.Length; i++) {
            sum += a[i].transform.position;
		}
		
		// An empty array gives 0/0, which is a NaN vector.
		return sum / a.Length;
	}

	// This method returns the URL with the alternative protocol (http <-> https)
	public virtual string GetAlternativeProtocolURL(string url) {
		if(url.IndexOf("https://") == 0) {
			return url.Replace("https://","http://");
		} else if(url.IndexOf("http://") == 0) {
			return url.Replace("http://", "https://");
		}
		return url;
    }

	// remove item from _array by index
	public static object[] RemoveItemFromArrayAtIndex(object[] _array, int _index) {
		object[] newArray = new object[0];
		for (int i = 0; i < _array.Length; i++) {
			if (i != _index) {
				// Each kept item reallocates the array, so cost grows with the square of the
				// length. This is fine only for small arrays.
				newArray = newArray.Concat(new object[] {_array[i]}).ToArray();
			}
		}
		
		return newArray;
	}
	
	//remove item from _array by item
	public static object[] RemoveItemFromArray(object[] _array, object _item) {
		object[] newArray = new object[0];
		for (int i = 0; i < _array.Length; i++) {
			// For object[] this is a reference comparison, so boxed equal values do not match.
			if (_array[i] != _item) {
				newArray = newArray.Concat(new object[] {_array[i]}).ToArray();
			}
		}
		
		return newArray;
	}
	
	//remove item from _array by item
	public static string[] RemoveItemFromArray(string[] _array, string _item) {
		string[] newArray = new string[0];
		for (int i = 0; i < _array.Length; i++) {
			// The string overload compares case-insensitively and ignores surrounding whitespace,
			// and removes every match.
			if (!StringsEqual(_array[i], _item)) {
				newArray = newArray.Concat(new string[] {_array[i] as string}).ToArray() as string[];
			}
		}
		
		return newArray;
	}
	
	//remove item from _array by item
	public static int[] RemoveItemFromArray(int[] _array, int _item) {
		int[] newArray = new int[0];
		for (int i = 0; i < _array.Length; i++) {
			if (_array[i] != _item) {
				newArray = newArray.Concat(new int[] {_array[i]}).ToArray() as int[];
			}
		}
		
		return newArray;
	}
	
	//remove item from _array by item
	public static float[] RemoveItemFromArray(float[] _array, float _item) {
		float[] newArray = new float[0];
		for (int i = 0; i < _array.Length; i++) {
			if (_array[i] != _item) {
				newArray = newArray.Concat(new float[] {_array[i]}).ToArray() as float[];
			}
		}
		
		return newArray;
	}
	
	// remove item from _array by index
	public static string[] RemoveItemFromArrayAtIndex(string[] _array, int _index) {
		string[] newArray = new string[0];
		for (int i = 0; i < _array.Length; i++) {
			if (i != _index) {
				newArray = newArray.Concat(new string[] {_array[i] as string}).ToArray() as string[];
			}
		}
		
		return newArray;
	}

    // remove item from _array by index
    public static string[] RemoveItemFromArrayAtIndexes(string[] _array, int[] _indexes)
    {
        string[] newArray = new string[0];
        for (int i = 0; i < _array.Length; i++)
        {
            bool innn = false;
            for(int j = 0; j < _indexes.Length; j++)
            {
                if (i == _indexes[j])
                {
                    innn = true;
                }
            }

            if (!innn)
            {
                newArray = newArray.Concat(new string[] { _array[i] as string }).ToArray() as string[];
            }
        }

        return newArray;
    }

    // remove item from _array by index
    public static int[] RemoveItemFromArrayAtIndex(int[] _array, int _index) {
		int[] newArray = new int[0];
		for (int i = 0; i < _array.Length; i++) {
			if (i != _index) {
				newArray = newArray.Concat(new int[]  {_array[i]}).ToArray() as int[];
			}
		}
		
		return newArray;
	}
	
	// returns a subarray starting from _fromIndex
	public static string[] SubArray(string[] _array, int _fromIndex, int _length) {
		string[] newArray = new string[0];
		for (int i = 0; i < _array.Length; i++) {
			// Indexes outside the array are ignored, so a range that runs past the end returns
			// fewer items.
			if (i >= _fromIndex && i <= _fromIndex + _length - 1) {
				newArray = newArray.Concat(new string[] {_array[i] as string}).ToArray() as string[];
			}
		}
		
		return newArray;
	}
	
	// concats the elements of a string array. parameters are the array and a separator. 
	public static string ConcatArrayElements(string[] _a, string _separator) {		
		string r = "";
		for (int i = 0; i < _a.Length; i++) {
			r += _a[i] + (i < _a.Length - 1 ? _separator : "");
		}
		
		return r;
	}
	
	public static T[] ConcatArrays<T>(T[] first, T[] second) {
		// If one array is null the other is returned as-is, with no copy. If both are null the
		// result is null.
		if (first == null) return second;
        if (second == null) return first;
        T[] result = new T[first.Length + second.Length];
        first.CopyTo(result, 0);
        second.CopyTo(result, first.Length);
        return result;
	}
	
	/// Copies the given string to the system clipboard
	public static void CopyTextToClipboard(string _text) {
		if (!StringEmpty(_text)) {
			// IMGUI's TextEditor is used only as a route to the system clipboard. An empty or
			// whitespace-only text is never copied.
			TextEditor textEditor = new TextEditor();
			textEditor.text = _text;
			textEditor.SelectAll();
			textEditor.Copy();
		}
	}
	
	/// returns the main and first sub category of a given path joined with "/"; empty string if not found
	public static string GetCategoriesFromPath(string _path) {
		int i = 0;

		string category = "";
		string subCategory = "";
		
		string[] categories = GetAllMainCategories();
		string[] pathParts = _path.Split("/"[0]);
		if (pathParts.Length > 1) {
			for (i = 0; i < pathParts.Length - 1; i++) {
				// Returns the first place where a main category is directly followed by one of its
				// own sub categories. The comparison ignores case.
				if (IsStringInArray(pathParts[i], categories, false) && IsStringInArray(pathParts[i+1], GetFilteredSubCategories(pathParts[i]), false)) {
					category = pathParts[i];
					subCategory = pathParts[i+1];
					break;
				}
			}
		}

		return (StringEmpty(category) || StringEmpty(subCategory) ? "" : category + "/" + subCategory);
	}

    /// returns the [category, subCategory, project] array for a given project
    /// if not found, it returns ["notfound"]
    public static string[] FindProjectNetworkInfo(string basePath, string project) {
		foreach (string cat in GetAllMainCategories()) {
			foreach (string sub in GetFilteredSubCategories(cat)) {
                // This checks the local file system, so it needs basePath to be a local directory.
                if (System.IO.Directory.Exists(basePath + "/" + cat + "/" + sub + "/" + project)) {
                    return new string[] { cat, sub, project };
				}
			}
		}

        return new string[] { "notfound" };
    }
	
	/// returns a list of all first category elements of the CATEGORIES parameter with trimmed values (no whitespaces at the beginning)
	public static string[] GetAllMainCategories() {
		string[] preExistingCategories = kConstants.CATEGORIES;
		string[] output = new string[0];
		
		// put the cathegories in a richer data structure and strip leading whitespaces
		for (int i = 0; i < preExistingCategories.Length; i++) {
			// Each CATEGORIES entry is "main, sub1, sub2...". The first field is taken as the main
			// category.
			string[] tempMainArray = preExistingCategories[i].Split(","[0]);
			output = output.Concat(new string[] {tempMainArray[0].Trim()}).ToArray() as string[];
		}
		return output;
	}
	
	/// returns a list of all sub category elements of the CATEGORIES parameter with trimmed values (no whitespaces at the beginning)
	public static string[] GetAllSubCategories() {
		string[] preExistingCategories = kConstants.CATEGORIES;
		string[] output = new string[0];
		
		// put the cathegories in a richer data structure and strip leading whitespaces
		for (int i = 0; i < preExistingCategories.Length; i++) {
			string[] tempMainArray = preExistingCategories[i].Split(","[0]);
			for(int j = 1; j < tempMainArray.Length; j++) {
				output = output.Concat(new string[] {tempMainArray[j].Trim()}).ToArray() as string[];
			}
		}
		return output;
	}

	/// returns a list of all sub category elements based on the cat variable of the CATEGORIES parameter 
    /// with trimmed values (no whitespaces at the beginning)
    public static string[] GetFilteredSubCategories(string cat) {
		string[] preExistingCategories = kConstants.CATEGORIES;
		string[] output = new string[0];
		
		// put the cathegories in a richer data structure and strip leading whitespaces
		for (int i = 0; i < preExistingCategories.Length; i++) {
			string[] tempMainArray = preExistingCategories[i].Split(","[0]);
			// This comparison is exact and untrimmed, unlike the trimmed names
			// GetAllMainCategories returns. A main name with surrounding spaces never matches.
			if (cat == tempMainArray[0]) {
				for(int j = 1; j < tempMainArray.Length; j++) {
					output = output.Concat(new string[] {tempMainArray[j].Trim()}).ToArray() as string[];
				}	
			}
		}
		return output;
	}
	
	// base function for IsStringMatching
	private static StringFindMode GetStringFindMode(string str) {
		StringFindMode o = StringFindMode.None;
		
		int len = str.Length;
		if (len > 0)  {
			if (str == "*") {
				o = StringFindMode.All;
			} else if (str.Substring(0, 1) != "*" && str.Substring(len - 1) != "*") {
				o = StringFindMode.None;
			} else if (str.Substring(0, 1) == "*" && str.Substring(len - 1) != "*") {
				// Begin means the wildcard is in front, so IsStringMatching compares the end of
				// the name. End is the reverse.
				o = StringFindMode.Begin;
			} else if (str.Substring(0, 1) != "*" && str.Substring(len - 1) == "*") {
				o = StringFindMode.End;
			} else if (str.Substring(0, 1) == "*" && str.Substring(len - 1) == "*") {
				o = StringFindMode.Both;
			}
		}
		
		return o;
	}
	
	// finds strings with wildcards
	private static bool IsStringMatching(string str, string expression, bool caseSensitive) {
		bool ret = false;
		
		str = str.Trim();
		expression = expression.Trim();
		
		if (!caseSensitive) {
			str = str.ToLower();
			expression = expression.ToLower();
		}
		
		StringFindMode mode = GetStringFindMode(expression);
		
		// Every "*" is removed, including ones in the middle. For example, "*a*b" becomes "ab" and
		// is matched as an ending.
		expression = expression.Replace("*", "");
		
		switch(mode) {
		case StringFindMode.All :
			ret = true;
			break;
		case StringFindMode.None :
			ret = (str == expression);
			break;
		case StringFindMode.Begin :
			ret = str.EndsWith(expression);
			break;
		case StringFindMode.End :
			ret = str.IndexOf(expression) == 0;
			break;
		case StringFindMode.Both :
			ret = str.IndexOf(expression) >= 0;
			break;
		}
		
		return ret;
	}
	
	// returns true if the name starts with @ (applied to all children)
	private static bool IsNameAppliedToAllChild(string objectName) {
		bool ret = false;

		if (StringEmpty(objectName)) {return ret;}

		if (objectName.Substring(0, 1) == "@") {
			ret = true;
		}
		
		return ret;
	}

	/// Returns the iterator for delay for a set number of frames
	public static IEnumerator WaitFrames(int _frameNumber) {
		// Each yield of null waits one frame when run as a coroutine. Zero or a negative count
		// ends at once.
		for (int i = 0; i < _frameNumber; i++)
			yield return null;
	}
	
	/// Opens the mail client and composes a message to the designated address
	public virtual void SendMail(string _address, string _subject) {
		try {
			_address = "mailto:" + _address;
			// The subject is added without URL encoding.
			Application.OpenURL(_address + (StringEmpty(_subject) ? "" : "?subject=" + _subject));
		} catch(Exception) {
			BralaVel.Debug.LogError(kLogMessages.ERR_URL_CANNOT_OPEN, this);
		}
	}

	/// Returns the decimal point character based on the current language
	public virtual string GetDecimalPoint() {
		string[] exceptions = new string[] {"en", "zh", "ja", "ko", "es", "es_CL", "cl"};
		// This is the Arabic decimal separator, checked before the table of languages that use a
		// dot.
		string arabicPoint = "٫";
		if (kGlobals.languageId == "ar") {
			return arabicPoint;
		} else {
			if (IsStringInArray(kGlobals.languageId, exceptions, false)) {
				return ".";
			} else {
				return ",";
			}
		}
	}

	/// Converts the decimal pont character in the given number to the actual language's decimal character
	public virtual string ConvertDecimalPoint(float number) {
		// Converts the float to text with the current culture, then only swaps a "." if there is
		// one.
		string ret = ""+number;
		if (ret.IndexOf(".") > -1) {
			ret = ret.Replace(".", GetDecimalPoint());
		}
		
		return ret;
	}

}
