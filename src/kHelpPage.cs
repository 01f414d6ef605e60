/*
 * Builds and draws a help page from the language data. UpdateTexts reads the help section, keeps
 * entries that match the current scene (and, in the keyed format, drops ids ending in D), follows
 * cross-references and turns each kept entry into a HelpContent. Content then draws every entry
 * with IMGUI layout according to its style, records its layout rect once, and uses those rects to
 * track mouse presses and a multi-press toggle on labels holding a marker text. OpenURL sends
 * links to mail or a browser. A small serializable holder of HTML block state follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

using LitJson;

/// <summary>
/// Help page class.
/// </summary>
[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/HelpPage")]
public class kHelpPage : kPage
{
	//page contents
	/// <summary>
	/// The contents of the help page
	/// </summary>
	private HelpContent[] contents = new HelpContent[] { };
	/// <summary>
	/// Stays empty unless the service links hold supportAddress; the parameterless OpenURL uses it.
	/// </summary>
	private string supportUrl = "";
	/// <summary>
	/// Entry that received the last left mouse press; a release counts only when it lands on this
	/// same entry.
	/// </summary>
	private HelpContent clickedContent;
	/// <summary>
	/// Counts quick presses on the marker label; it is cleared when the timer runs past 1 or the
	/// pointer rests over another label.
	/// </summary>
	private int systemInfoClickCounter = 0;
	private GUIHierarchyHelpPage guiHierarchyHelpPage;

	///<inheritdoc />
	public override void Awake ()
	{
		base.Awake ();
		id = "help";
	}

	///<inheritdoc />
	public override void Initialize ()
	{
		if (!initialized) {
			UpdateTexts ();
			if (kJson.JsonContainsKey (kData.service ["links"], "supportAddress")) {
				// Built only on the first Initialize, from the data source base URL plus the
				// configured address.
				supportUrl = k.dataSource.GetBaseUrl () + kJson.JsonToString (kData.service ["links"] ["supportAddress"]);
			}
		}

		base.Initialize ();

		// A new title object is made on every call, not just the first, and the page's title field
		// points to it.
		k.guiTextDataManager.helpPage.title = new GUITextData ();
		title = k.guiTextDataManager.helpPage.title;
		title.SetText (GetPageTitle ());
	}

	///<inheritdoc />
	public virtual void OnEnable ()
	{
		// Rebuilds only when nothing was loaded yet, for example when the language data lacked the
		// help section earlier.
		if (contents.Length == 0) {
			UpdateTexts ();
		}
	}

	/// <summary>
	/// Updates the links texts
	/// </summary>
	public virtual void UpdateTexts ()
	{
		int i = 0;
		// A fresh array replaces the old one, so any array returned earlier by GetContents keeps
		// the previous entries.
		contents = new HelpContent[]{ };
		string content_type = "contents";
		// The keyed contents format is used when help/contents exists; otherwise the array format
		// under contentsMobile is read.
		if (!kJson.JsonContainsKey (kData.language.service, "help/" + content_type)) {
			content_type = "contentsMobile";
		}
		if (kJson.JsonContainsKey (kData.language.service, "help")) {
			try {
				JsonData jdata = null;
				HelpContent content = null;
				//support for both old and new version of Help content parts
				if (!kUtils.StringsEqual (content_type, "contents")) {	//old
					jdata = kData.language.service ["help"];
					for (i = 0; i < jdata [content_type].Count; i++) {
						// An array entry is kept when it has no nolang_sceneId or when that value
						// equals the current sceneId.
						if (!kJson.JsonContainsKey (jdata [content_type] [i], "nolang_sceneId") || (kJson.JsonContainsKey (jdata [content_type] [i], "nolang_sceneId") && kUtils.StringsEqual (kJson.JsonToString (jdata [content_type] [i] ["nolang_sceneId"]), kData.sceneId))) {
							content = new HelpContent ();
							content.JsonToObject (jdata [content_type] [i]);
							// Concat builds a new array for each kept entry, so entry order
							// follows the JSON order.
							contents = contents.Concat (new HelpContent[]{ content }).ToArray ();
						}
					}
				} else {												//new
					jdata = kData.language.service ["help"][content_type];
					// In this format contents is an object whose keys are part ids and whose
					// values are the entries.
					foreach (KeyValuePair<string, JsonData> entry in (IEnumerable)jdata) {
						try {
							string contentPartId = entry.Key;
							JsonData contentPart = entry.Value;
							content = new HelpContent ();
							//look for _sceneId in the id, else include this part
							var id_parts = contentPartId.Split ("_" [0]);
							var sceneIdPart = "";
							var isMD = false;		//mobile or desktop variant
							if (kUtils.StringsEqual (id_parts [id_parts.Length - 1], "M") || kUtils.StringsEqual (id_parts [id_parts.Length - 1], "D")) {
								isMD = true;
							}
							// Ids with too few parts, such as faq_1 or faq_1_M, have no scene part
							// and are kept for every scene.
							if (id_parts.Length >= (isMD ? 4 : 3)) {	//second id part onwards make sceneId
								for (i = 1; i < id_parts.Length - (isMD ? 2 : 1); i++) {
									sceneIdPart += id_parts [i] + (i < id_parts.Length - (isMD ? 3 : 2) ? "_" : "");
								}
								if (!kUtils.StringsEqual (sceneIdPart, kData.sceneId)) {
									//skip this id if the _sceneId exists and it is not current sceneId
									continue;
								}
							}
							//skip mobile and desktop old structure id-s
							if (kUtils.StringsEqual (id_parts [id_parts.Length - 1], "D")) {
								// Ids ending in D are always dropped here, even when their scene
								// matched.
								continue;
							}
							//look for nolang_link and prepare the article accordingly
							if (kJson.JsonContainsKey (contentPart, "nolang_link")) {
								// The whole entry is taken from another entry of the same contents
								// object, named by nolang_link.
								content.JsonToObject (jdata [kJson.JsonToString (contentPart ["nolang_link"])]);
							} else {
								//look for nolang_link_text
								if (!((IDictionary)contentPart).Contains ("text") && ((IDictionary)contentPart).Contains ("nolang_link_text")) {
									((IDictionary)contentPart).Add ("text", jdata [kJson.JsonToString (contentPart ["nolang_link_text"])] ["text"]);
								}
								//look for nolang_link_image
								if (!((IDictionary)contentPart).Contains ("image") && !((IDictionary)contentPart).Contains ("nolang_image") && ((IDictionary)contentPart).Contains ("nolang_link_image")) {
									((IDictionary)contentPart).Add ("nolang_image", jdata [kJson.JsonToString (contentPart ["nolang_link_image"])] ["nolang_image"]);
								}
								content.JsonToObject (contentPart);
							}
							// Any lookup failure inside this entry, such as a link to a missing
							// key, jumps to the catch and skips only this entry.
							contents = contents.Concat (new HelpContent[]{ content }).ToArray ();
						} catch (System.Exception) {
							// json missing key, continue
						}
					}
				}
				// Cleared so that the content rects are captured anew once the layout is marked
				// updated again.
				guiUpdated = false;
			} catch (System.Exception) {
				RenderSharp.Debug.Log (kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG, this);
			}
		}
		// The attached hierarchy view is refreshed after every rebuild, even when the help section
		// was missing.
		if (guiHierarchyHelpPage != null) {
			guiHierarchyHelpPage.UpdateTexts ();
		}
	}

	public virtual void SetGUIHierarchyHelpPage (GUIHierarchyHelpPage _guiHierarchyHelpPage)
	{
		guiHierarchyHelpPage = _guiHierarchyHelpPage;
	}

	/// <summary>
	/// Updates the links textures
	/// </summary>
	public virtual void UpdateImages ()
	{
		for (int i = 0; i < contents.Length; i++) {
			contents [i].LoadImage ();
		}
	}

	/// <summary>
	/// Returns the raw text in a single string, used by Text-to-Speech
	/// </summary>
	public virtual string GetContentRawTexts ()
	{
		string result = "";
		for (int i = 0; i < contents.Length; i++) {
			//titles and subtitles end with ". " as a sentence ending, otherwise use generic " "
			if (contents [i].style == "Title" || contents [i].style == "Subtitle") {
				// Titles and subtitles end with a period and a space so speech pauses; other
				// labels get a space. A Title "Help" followed by a Label "Tap here" gives "Help.
				// Tap here ".
				if (contents [i].label != null) {
					result += contents [i].label.GetRawText () + ". ";
				}
			} else {
				if (contents [i].label != null) {
					result += contents [i].label.GetRawText () + " ";
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Gets the contents.
	/// </summary>
	/// <returns>The contents.</returns>
	public virtual HelpContent[] GetContents ()
	{
		return contents;
	}

	/// <summary>
	/// Gets the content.
	/// </summary>
	/// <returns>The content.</returns>
	/// <param name="_index">Index.</param>
	public virtual HelpContent GetContent (int _index)
	{
		// Indexes outside the range, such as -1 or contents.Length, return null instead of
		// throwing.
		if (_index >= 0 && _index < contents.Length) {
			return contents [_index];
		}
		return null;
	}

	/// <summary>
	/// Open link in web browser
	/// </summary>
	public virtual void OpenURL ()
	{
		OpenURL (supportUrl);
	}

	/// <summary>
	/// Open any url in web browser
	/// </summary>
	/// <param name="url"></param>
	public virtual void OpenURL (string url)
	{
		try {
			url = url.Trim ();
			// Any text containing @ is treated as an email address and opened as mailto, with the
			// subject taken from the dbinit title.
			if (url.IndexOf ("@") > -1) {
				string mailUrl = "mailto:" + url;
				string mailSubject = kJson.JsonToString (kData.language.dbinit ["title"]);
				Application.OpenURL (mailUrl + "?subject=" + mailSubject);
			} else {
				if (url.IndexOf ("http://") == 0 ||
				    url.IndexOf ("https://") == 0 ||
				    url.IndexOf ("file://") == 0) {
					Application.OpenURL (url);
				} else {
					Application.OpenURL ("http://" + url);
				}
			}
		} catch (System.Exception) {
			RenderSharp.Debug.LogError (kLogMessages.ERR_URL_CANNOT_OPEN, this);
		}
	}

	///<inheritdoc />
	protected override void Content (bool isRTL, Event eventReference)
	{
		//render content container
		base.Content (isRTL, eventReference);
		for (int i = 0; i < contents.Length; i++) {
			HelpContent content = contents [i];
			GUIDrawContent (content, isRTL, eventReference);
		}
	}

	/// <summary>
	/// Called once per entry for each GUI event. The shared counter and timer checks at the end
	/// therefore run for every entry, not just the marker label.
	/// </summary>
	private void GUIDrawContent (HelpContent content, bool isRTL, Event eventReference)
	{
		switch (content.style) {
		case "Image":
			if (content.image) {
				GUILayout.BeginHorizontal ("", "Help Paragraph");
				GUILayout.FlexibleSpace ();
				//Image block
				GUILayout.Box (new GUIContent (content.image), "Help Image");
				GUILayout.FlexibleSpace ();
				GUILayout.EndHorizontal ();
			}
			break;
		case "Label":
			GUILayout.BeginHorizontal ("", "Help Paragraph");
			if (content.image) {
				GUILayout.BeginHorizontal ();
				if (isRTL) {
					GUILayout.FlexibleSpace ();
					// MinHeight equal to the image height, plus the flexible spaces, centres the
					// text vertically beside the image. Right-to-left places the text before the
					// image, and left-to-right places the image first.
					GUILayout.BeginVertical (GUILayout.MinHeight (content.image.height));
					GUILayout.FlexibleSpace ();
					if (content.label != null) {
						GUILayout.Label (content.label.GetText (), "Help Label");
					}
					GUILayout.FlexibleSpace ();
					GUILayout.EndVertical ();

					//Image block
					GUILayout.Box (new GUIContent (content.image), "Help Floated Image");
				} else {
					//Image block
					GUILayout.Box (new GUIContent (content.image), "Help Floated Image");
					GUILayout.BeginVertical (GUILayout.MinHeight (content.image.height));
					GUILayout.FlexibleSpace ();
					if (content.label != null) {
						GUILayout.Label (content.label.GetText (), "Help Label");
					}
					GUILayout.FlexibleSpace ();
					GUILayout.EndVertical ();
					GUILayout.FlexibleSpace ();
				}
				GUILayout.EndHorizontal ();
			} else {
				if (content.label != null) {
					GUILayout.Label (content.label.GetText (), "Help Label");
				}
			}
			GUILayout.EndHorizontal ();
			break;
		case "Label Center":
			GUILayout.BeginHorizontal ("", "Help Paragraph");
			if (content.label != null) {
				GUILayout.Label (content.label.GetText (), "Help Label Center");
			}
			GUILayout.EndHorizontal ();
			break;
		case "Link":
			GUIStyle linkStyle = new GUIStyle (GUI.skin.GetStyle ("Help Link"));
			// The link box height is the skin size rounded down, set on a copy so the shared skin
			// style is untouched.
			linkStyle.fixedHeight = Mathf.Floor (kGlobals.skinSize);
			GUILayout.BeginHorizontal ("", "Help Paragraph");
			GUILayout.FlexibleSpace ();
			GUILayout.BeginVertical ();
			// render
			if (content.label != null) {
				GUILayout.Label (content.label.GetText (), "Help Label");
				//show link
				GUILayout.Box ("", linkStyle);
			}
			GUILayout.EndVertical ();
			GUILayout.FlexibleSpace ();
			GUILayout.EndHorizontal ();
			// Presses count only after the entry's rect is known and while the page isn't
			// scrolling; otherwise any pending press is dropped.
			if (content.rect != kConstants.NULLRECT && !isScrolling) {
				if (eventReference.type == EventType.MouseDown && eventReference.button == 0 && content.rect.Contains (eventReference.mousePosition) && kGlobals.sceneStarted) {
					clickedContent = content;
				} else {
					if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && clickedContent == content && content.rect.Contains (eventReference.mousePosition)) {
						clickedContent = null;
					}
				}
			} else {
				clickedContent = null;
			}
			break;
		case "Separator":
			GUILayout.Box ("", "Help Separator");
			break;
		case "Title":
			if (content.label != null) {
				GUILayout.Label (content.label.GetText (), "Help Title Label");
			}
			break;
		case "Subtitle":
			if (content.label != null) {
				GUILayout.Label (content.label.GetText (), "Help Subtitle Label");
			}
			break;
		}
		//update content rect
		if (guiUpdated && content.rect == kConstants.NULLRECT && eventReference.type == EventType.Repaint) {
			content.rect = GUILayoutUtility.GetLastRect ();
		}
		//click on system info logic
		if (content.label != null && content.label.GetText ().IndexOf ("Elnono") > -1) {
			if (content.rect != kConstants.NULLRECT && !isScrolling) {
				if (eventReference.type == EventType.MouseDown && eventReference.button == 0 && content.rect.Contains (eventReference.mousePosition) && kGlobals.sceneStarted) {
					clickedContent = content;
					// A press counts when it is the first one, or when TimerUtil reports less than
					// 1 since the previous press; the timer restarts on every press.
					if ((systemInfoClickCounter > 0 && TimerUtil.Check ("SystemInfoClickCounter") < 1) || systemInfoClickCounter == 0) {
						systemInfoClickCounter += 1;
					}
					TimerUtil.Start ("SystemInfoClickCounter");
				} else {
					if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && clickedContent == content && content.rect.Contains (eventReference.mousePosition)) {
						clickedContent = null;
						// The toggle needs the count above 2: three presses in quick succession,
						// with the third one released on the same label, flip k.systemInfo.enabled
						// and reset the count.
						if (systemInfoClickCounter > 2) {
							systemInfoClickCounter = 0;
							k.systemInfo.enabled = !k.systemInfo.enabled;
						}
					}
				}
			} else {
				clickedContent = null;
			}
		}
		if (TimerUtil.Check ("SystemInfoClickCounter") > 1) {
			systemInfoClickCounter = 0;
		}
		// On a Repaint with the pointer over a label without the marker, the count is cleared and
		// the timer is ended.
		if (eventReference.type == EventType.Repaint && content.label != null && content.label.GetText ().IndexOf ("Elnono") == -1) {
			if (content.rect != kConstants.NULLRECT && !isScrolling && content.rect.Contains (eventReference.mousePosition)) {
				systemInfoClickCounter = 0;
				TimerUtil.End ("SystemInfoClickCounter");
			}
		}
	}

	///<inheritdoc />
	public override void OnDisable ()
	{
		// Cleared so that a press made before disabling can't pair with a later release.
		clickedContent = null;
		base.OnDisable ();
	}
}

/// <summary>
/// Info page block state.
/// </summary>
[System.Serializable]
public class InfoPageBlockState
{
	/// <summary>
	/// Mouse drag start
	/// </summary>
	public Vector2 mouseDownPosition;
	/// <summary>
	/// Mouse drag end
	/// </summary>
	public Vector2 mouseUpPosition;
	/// <summary>
	/// Neither flag is read or written in the code shown here.
	/// </summary>
	public bool clicked;
	public bool selected;
	/// <summary>
	/// Raw HTML and JS struct
	/// </summary>
	public HTMLBlock htmlBlock;

	/// <summary>
	/// Initializes a new instance of the <see cref="InfoPageBlockState"/> class.
	/// </summary>
	/// <param name="_htmlBlock">HTML block.</param>
	public InfoPageBlockState (HTMLBlock _htmlBlock)
	{
		// The block is stored as given; the constructor makes no copy or null check.
		htmlBlock = _htmlBlock;
	}
}
