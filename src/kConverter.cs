using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Text and value conversions used all over the player: right-to-left text prepared for the
/// left-to-right GUI (reordered, mirrored, wrapped to a width), word wrapping, markup and entity
/// conversions, url clean-up, colours, numbers and Base64.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/Converter")]
public class kConverter : kAsset {

	// converted right-to-left texts by key; emptied by ClearRTLCache when the language changes
	private static Dictionary<string, string> rtlCache = new Dictionary<string, string>();

	private static readonly string MIRRORED_FROM = "()[]{}<>«»";
	private static readonly string MIRRORED_TO = ")(][}{><»«";

	private static readonly string[] SERBIAN_CYRILLIC = new[] { "Љ", "Њ", "Џ", "љ", "њ", "џ", "А", "Б", "В", "Г", "Д", "Ђ", "Е", "Ж", "З", "И", "Ј", "К", "Л", "М", "Н", "О", "П", "Р", "С", "Т", "Ћ", "У", "Ф", "Х", "Ц", "Ч", "Ш", "а", "б", "в", "г", "д", "ђ", "е", "ж", "з", "и", "ј", "к", "л", "м", "н", "о", "п", "р", "с", "т", "ћ", "у", "ф", "х", "ц", "ч", "ш" };
	private static readonly string[] SERBIAN_LATIN = new[] { "Lj", "Nj", "Dž", "lj", "nj", "dž", "A", "B", "V", "G", "D", "Đ", "E", "Ž", "Z", "I", "J", "K", "L", "M", "N", "O", "P", "R", "S", "T", "Ć", "U", "F", "H", "C", "Č", "Š", "a", "b", "v", "g", "d", "đ", "e", "ž", "z", "i", "j", "k", "l", "m", "n", "o", "p", "r", "s", "t", "ć", "u", "f", "h", "c", "č", "š" };

	#region Right to left

	public static void ClearRTLCache() {
		rtlCache.Clear();
	}

	public static string TextToRTL(string text) {
		return TextToRTL(text, 0f, null, false, false, false, null, false, null);
	}

	/// <summary>
	/// caller is the object that shows the text; it is only named in the log.
	/// </summary>
	public static string TextToRTL(string text, object caller) {
		return TextToRTL(text, 0f, null, false, false, false, caller, false, null);
	}

	/// <summary>
	/// cacheKey names the text in the cache, e.g. the class name and the raw text.
	/// </summary>
	public static string TextToRTL(string text, string cacheKey) {
		return TextToRTL(text, 0f, null, false, false, false, null, false, cacheKey);
	}

	public static string TextToRTL(string text, bool ignoreArabNumbers, bool ignoreCache, bool richText) {
		return TextToRTL(text, 0f, null, ignoreArabNumbers, ignoreCache, richText, null, false, null);
	}

	/// <summary>
	/// Wraps the text to lines no wider than width in style, then converts each line.
	/// </summary>
	public static string TextToRTL(string text, float width, GUIStyle style) {
		return TextToRTL(text, width, style, false, false, false, null, false, null);
	}

	public static string TextToRTL(string text, float width, GUIStyle style, object caller) {
		return TextToRTL(text, width, style, false, false, false, caller, false, null);
	}

	public static string TextToRTL(string text, float width, GUIStyle style, string cacheKey) {
		return TextToRTL(text, width, style, false, false, false, null, false, cacheKey);
	}

	public static string TextToRTL(string text, float width, GUIStyle style, bool ignoreArabNumbers, bool ignoreCache, bool richText) {
		return TextToRTL(text, width, style, ignoreArabNumbers, ignoreCache, richText, null, false, null);
	}

	public static string TextToRTL(string text, float width, GUIStyle style, bool ignoreArabNumbers, bool ignoreCache, bool richText, object caller) {
		return TextToRTL(text, width, style, ignoreArabNumbers, ignoreCache, richText, caller, false, null);
	}

	/// <summary>
	/// ignoreArabNumbers keeps the digits as they are even where the language writes Arabic
	/// digits; ignoreCache converts again without reading or filling the cache; richText keeps
	/// markup tags such as &lt;b&gt; whole and correctly nested; log writes the conversion to the
	/// log.
	/// </summary>
	public static string TextToRTL(string text, float width, GUIStyle style, bool ignoreArabNumbers, bool ignoreCache, bool richText, object caller, bool log) {
		return TextToRTL(text, width, style, ignoreArabNumbers, ignoreCache, richText, caller, log, null);
	}

	protected static string TextToRTL(string text, float width, GUIStyle style, bool ignoreArabNumbers, bool ignoreCache, bool richText, object caller, bool log, string cacheKey) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}

		string key = null;
		if (!ignoreCache) {
			key = (cacheKey ?? "") + "\u0001" + text + "\u0001" + width.ToString(CultureInfo.InvariantCulture) + "\u0001" + (style != null ? style.GetHashCode().ToString() : "") + "\u0001" + ignoreArabNumbers + richText;
			string cached;
			if (rtlCache.TryGetValue(key, out cached)) {
				return cached;
			}
		}

		string source = text;
		if (!ignoreArabNumbers) {
			source = ToLanguageNumbers(source);
		}
		if (width > 0 && style != null) {
			source = WordWrap(source, width, style);
		}

		string[] lines = source.Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			lines[i] = LineToRTL(lines[i], richText);
		}
		string result = string.Join("\n", lines);

		if (log) {
			Debug.Log("kConverter.TextToRTL" + (caller != null ? " (" + caller + ")" : "") + ": " + text + " -> " + result);
		}
		if (key != null) {
			rtlCache[key] = result;
		}
		return result;
	}

	/// <summary>
	/// Converts the raw text of label and stores the result as its text.
	/// </summary>
	public virtual void TextToRTL(GUITextData label, float width, GUIStyle style) {
		label.SetText(TextToRTL(label.GetRawText(), width, style));
	}

	public virtual void TextToRTL(GUITextData label) {
		label.SetText(TextToRTL(label.GetRawText()));
	}

	/// <summary>
	/// Digits in the digits of the current language: Persian for "fa", Arabic-Indic where the
	/// language writes Arabic numbers, else unchanged.
	/// </summary>
	public static string ToLanguageNumbers(string text) {
		if (kData.language == null || !kData.language.arabNum) {
			return text;
		}
		string digits = kData.language.id.ToLower() == "fa" ? kConstants.CONVERTER_PERSIAN_NUMBERS : kConstants.CONVERTER_ARAB_NUMBERS;
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char c in text) {
			sb.Append(c >= '0' && c <= '9' ? digits[c - '0'] : c);
		}
		return sb.ToString();
	}

	public static bool IsRTLChar(char c) {
		return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
	}

	static bool IsLTRToken(string token) {
		if (token.Length == 0 || token[0] == '<' && token.Length > 1) {
			return false;
		}
		char c = token[0];
		return !IsRTLChar(c) && char.IsLetterOrDigit(c) || (c >= '\u0660' && c <= '\u0669') || (c >= '\u06F0' && c <= '\u06F9');
	}

	static bool IsTagToken(string token) {
		return token.Length > 2 && token[0] == '<' && token[token.Length - 1] == '>';
	}

	/// <summary>
	/// Splits a line into single characters, or with richText into characters and whole tags.
	/// </summary>
	static List<string> Tokenize(string line, bool richText) {
		List<string> tokens = new List<string>();
		int i = 0;
		while (i < line.Length) {
			if (richText && line[i] == '<') {
				int end = line.IndexOf('>', i);
				if (end > i) {
					tokens.Add(line.Substring(i, end - i + 1));
					i = end + 1;
					continue;
				}
			}
			tokens.Add(line[i].ToString());
			i++;
		}
		return tokens;
	}

	/// <summary>
	/// Reverses one line for left-to-right display: runs of left-to-right text (Latin words,
	/// numbers, with the spaces and punctuation between them) keep their order, everything else is
	/// reversed and brackets are mirrored. Paired tags are swapped so they still open before they
	/// close.
	/// </summary>
	public static string LineToRTL(string line, bool richText) {
		List<string> tokens = Tokenize(line, richText);
		int count = tokens.Count;

		// left-to-right runs: from an LTR token to the last LTR token reachable through neutrals
		bool[] inLTRRun = new bool[count];
		int runStart = -1;
		int lastLTR = -1;
		for (int i = 0; i <= count; i++) {
			bool isLTR = i < count && IsLTRToken(tokens[i]);
			bool isRTL = i < count && !isLTR && tokens[i].Length == 1 && IsRTLChar(tokens[i][0]);
			if (isLTR) {
				if (runStart < 0) {
					runStart = i;
				}
				lastLTR = i;
			}
			if ((isRTL || i == count) && runStart >= 0) {
				for (int j = runStart; j <= lastLTR; j++) {
					inLTRRun[j] = true;
				}
				runStart = -1;
			}
		}

		// tag pairs, so that the reversed text opens them in the right place
		int[] pair = new int[count];
		for (int i = 0; i < count; i++) {
			pair[i] = -1;
		}
		if (richText) {
			Stack<int> open = new Stack<int>();
			for (int i = 0; i < count; i++) {
				if (IsTagToken(tokens[i]) && !inLTRRun[i]) {
					if (tokens[i][1] == '/') {
						if (open.Count > 0) {
							int o = open.Pop();
							pair[o] = i;
							pair[i] = o;
						}
					} else {
						open.Push(i);
					}
				}
			}
			string[] swapped = tokens.ToArray();
			for (int i = 0; i < count; i++) {
				if (pair[i] > -1) {
					swapped[i] = tokens[pair[i]];
				}
			}
			tokens = new List<string>(swapped);
		}

		StringBuilder sb = new StringBuilder(line.Length);
		int index = count - 1;
		while (index >= 0) {
			if (inLTRRun[index]) {
				int start = index;
				while (start - 1 >= 0 && inLTRRun[start - 1]) {
					start--;
				}
				for (int j = start; j <= index; j++) {
					sb.Append(tokens[j]);
				}
				index = start - 1;
			} else {
				string token = tokens[index];
				if (token.Length == 1) {
					int m = MIRRORED_FROM.IndexOf(token[0]);
					if (m > -1) {
						token = MIRRORED_TO[m].ToString();
					}
				}
				sb.Append(token);
				index--;
			}
		}
		return sb.ToString();
	}

	#endregion

	#region Word wrap

	public static string WordWrap(string text, float width, GUIStyle style) {
		return WordWrap(text, width, style, false);
	}

	/// <summary>
	/// Breaks the text into lines no wider than width in style, at spaces; in Japanese and Chinese
	/// (of the secondary language when secondary is set) at any character. A word wider than width
	/// stays whole on its own line.
	/// </summary>
	public static string WordWrap(string text, float width, GUIStyle style, bool secondary) {
		if (string.IsNullOrEmpty(text) || style == null || width <= 0) {
			return text;
		}

		LanguageStruct language = secondary ? kData.secondaryLanguage : kData.language;
		bool breakAnywhere = language != null && (language.id.ToLower() == "ja" || language.id.ToLower() == "zh");

		string[] paragraphs = text.Split('\n');
		StringBuilder result = new StringBuilder(text.Length + 16);
		for (int p = 0; p < paragraphs.Length; p++) {
			if (p > 0) {
				result.Append('\n');
			}
			string[] words;
			string separator;
			if (breakAnywhere) {
				words = new string[paragraphs[p].Length];
				for (int c = 0; c < words.Length; c++) {
					words[c] = paragraphs[p][c].ToString();
				}
				separator = "";
			} else {
				words = paragraphs[p].Split(' ');
				separator = " ";
			}

			string line = "";
			for (int w = 0; w < words.Length; w++) {
				string candidate = line.Length == 0 ? words[w] : line + separator + words[w];
				if (line.Length > 0 && style.CalcSize(new GUIContent(candidate)).x > width) {
					result.Append(line).Append('\n');
					line = words[w];
				} else {
					line = candidate;
				}
			}
			result.Append(line);
		}
		return result.ToString();
	}

	#endregion

	#region Markup

	/// <summary>
	/// Label text without markup: tags removed and line breaks turned into spaces.
	/// </summary>
	public static string SimpleText(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		return Regex.Replace(RemoveTags(text).Replace("\r", "").Replace("\n", " "), " {2,}", " ").Trim();
	}

	public static string RemoveTags(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		return Regex.Replace(text, "<[^<>]*>", "");
	}

	/// <summary>
	/// [b], [i] and their closing codes become the GUI's &lt;b&gt; and &lt;i&gt; tags; the digits
	/// and signs inside [sub] and [sup] become subscript and superscript characters.
	/// </summary>
	public static string BBCodesToHTML(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		text = Regex.Replace(text, @"\[(/?)(b|i)\]", "<$1$2>", RegexOptions.IgnoreCase);
		text = Regex.Replace(text, @"\[sub\](.*?)\[/sub\]", m => ToScript(m.Groups[1].Value, kConstants.HTML_SUBS), RegexOptions.IgnoreCase);
		text = Regex.Replace(text, @"\[sup\](.*?)\[/sup\]", m => ToScript(m.Groups[1].Value, kConstants.HTML_SUPS), RegexOptions.IgnoreCase);
		return text;
	}

	static string ToScript(string text, string scriptChars) {
		StringBuilder sb = new StringBuilder(text.Length);
		foreach (char c in text) {
			int i = kConstants.HTML_CHARS.IndexOf(c);
			sb.Append(i > -1 ? scriptChars[i] : c);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Named and numeric character references (&amp;amp;, &amp;#233; ...) as the characters they
	/// stand for; a non-breaking space becomes a plain space.
	/// </summary>
	public static string HTMLEntitiesToChar(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		return System.Net.WebUtility.HtmlDecode(text).Replace('\u00A0', ' ');
	}

	/// <summary>
	/// Closes the &lt;b&gt; and &lt;i&gt; tags left open at the end of the text (innermost first)
	/// and drops closing tags that close nothing.
	/// </summary>
	public static string RecoupMissingTags(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		Stack<string> open = new Stack<string>();
		StringBuilder sb = new StringBuilder(text.Length + 8);
		MatchCollection tags = Regex.Matches(text, "</?(b|i)>", RegexOptions.IgnoreCase);
		int last = 0;
		foreach (Match tag in tags) {
			sb.Append(text, last, tag.Index - last);
			last = tag.Index + tag.Length;
			string name = tag.Groups[1].Value.ToLower();
			if (tag.Value[1] != '/') {
				open.Push(name);
				sb.Append(tag.Value);
			} else if (open.Count > 0 && open.Contains(name)) {
				// close the tags opened inside this one first
				while (open.Peek() != name) {
					sb.Append("</" + open.Pop() + ">");
				}
				open.Pop();
				sb.Append(tag.Value);
			}
		}
		sb.Append(text, last, text.Length - last);
		while (open.Count > 0) {
			sb.Append("</" + open.Pop() + ">");
		}
		return sb.ToString();
	}

	#endregion

	#region Url

	/// <summary>
	/// Characters that a url may not hold as they are (non-ASCII letters, spaces ...) percent
	/// encoded in UTF-8, e.g. "á b" gives "%C3%A1%20b"; existing escapes and url syntax stay.
	/// </summary>
	public static string SpecialCharactersToASCII(string url) {
		if (string.IsNullOrEmpty(url)) {
			return url;
		}
		StringBuilder sb = new StringBuilder(url.Length);
		foreach (char c in url) {
			if (c > ' ' && c < 127 && c != '"' && c != '<' && c != '>' && c != '\\' && c != '^' && c != '`' && c != '{' && c != '|' && c != '}') {
				sb.Append(c);
			} else {
				foreach (byte b in Encoding.UTF8.GetBytes(c.ToString())) {
					sb.Append('%').Append(b.ToString("X2"));
				}
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Repeated slashes as one, except the two after a protocol ("http://", "file://").
	/// </summary>
	public static string RemoveDoubleSlashes(string url) {
		if (string.IsNullOrEmpty(url)) {
			return url;
		}
		int protocolEnd = url.IndexOf("://");
		string protocol = "";
		if (protocolEnd > -1) {
			protocol = url.Substring(0, protocolEnd + 3);
			url = url.Substring(protocolEnd + 3);
		}
		return protocol + Regex.Replace(url, "/{2,}", "/");
	}

	/// <summary>
	/// Resolves the "/../" and "/./" parts of a path, e.g. "a/b/../c" gives "a/c".
	/// </summary>
	public static string ApplyParentsInUrl(string url) {
		if (string.IsNullOrEmpty(url)) {
			return url;
		}
		int protocolEnd = url.IndexOf("://");
		string protocol = "";
		if (protocolEnd > -1) {
			protocol = url.Substring(0, protocolEnd + 3);
			url = url.Substring(protocolEnd + 3);
		}
		string[] parts = url.Split('/');
		List<string> result = new List<string>();
		for (int i = 0; i < parts.Length; i++) {
			if (parts[i] == "." && i < parts.Length - 1) {
				continue;
			}
			if (parts[i] == ".." && result.Count > 0 && result[result.Count - 1] != ".." && result[result.Count - 1] != "") {
				result.RemoveAt(result.Count - 1);
				continue;
			}
			result.Add(parts[i]);
		}
		return protocol + string.Join("/", result.ToArray());
	}

	#endregion

	#region Values

	public static string SerbianCyrillicToLatin(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		for (int i = 0; i < SERBIAN_CYRILLIC.Length; i++) {
			text = text.Replace(SERBIAN_CYRILLIC[i], SERBIAN_LATIN[i]);
		}
		return text;
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without "#"; white when the text is no such colour.
	/// </summary>
	public static Color HexToColor(string hex) {
		if (hex == null) {
			return Color.white;
		}
		hex = hex.Trim().TrimStart('#');
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) {
			return Color.white;
		}
		if (hex.Length == 6) {
			value = (value << 8) | 0xFF;
		}
		return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
	}

	/// <summary>
	/// "#RRGGBBAA", which HexToColor reads back.
	/// </summary>
	public static string ColorToHex(Color color) {
		return "#" + ToHexByte(color.r) + ToHexByte(color.g) + ToHexByte(color.b) + ToHexByte(color.a);
	}

	static string ToHexByte(float channel) {
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
	}

	/// <summary>
	/// 0 when the text is no whole number.
	/// </summary>
	public static int StringToInt(string text) {
		int value;
		if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
			return value;
		}
		return 0;
	}

	/// <summary>
	/// True for "true", "1" and "yes" in any case; false for anything else.
	/// </summary>
	public static bool StringToBoolean(string text) {
		if (text == null) {
			return false;
		}
		string t = text.Trim().ToLower();
		return t == "true" || t == "1" || t == "yes";
	}

	public static string EncodeBase64(string text) {
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
	}

	public static string DecodeBase64(string base64) {
		if (string.IsNullOrEmpty(base64)) {
			return "";
		}
		return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
	}

	#endregion
}
