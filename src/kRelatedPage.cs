/*
 * Fetches the related items for the current dataset and language, caches them per language, and
 * draws them as a clickable list with thumbnails and type badges. UpdateRelated looks in the
 * per-language cache first; on a miss it clears state and starts GetRelatedData, which builds a
 * query URL from dbinit or service settings, downloads it with one retry, passes the text to
 * ParseRelatedData and appends a copy of the result to the cache. Show and DoShow open the page,
 * LoadExternalImages requests thumbnails, and OnExternalLoaded puts arriving textures onto
 * matching items. Content lays out each item, records description rects during Repaint so Update
 * can re-ellipsize text, and turns a left press and release on the same item into opening it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Debug = RenderSharp.Debug;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/RelatedPage")]

public class kRelatedPage : kPage
{
	/// <summary>
	/// Set only when a download succeeds, while completed is set whenever a fetch finishes,
	/// including on failure; Content draws only when both are true.
	/// </summary>
	private bool loaded = false;
	/// <summary>
	/// Set after LoadExternalImages has walked a non-empty list; while it is true,
	/// UpdateExternalImages starts no new load.
	/// </summary>
	private bool externalImagesLoaded = false;
	private bool completed = false;

	/// <summary>
	/// Items currently shown; either replaced by a cached array or grown one item at a time by
	/// ParseRelatedData.
	/// </summary>
	private RelatedStruct[] related = new RelatedStruct[0];
	/// <summary>
	/// Per-language cache; each finished fetch appends one entry. An entry with no items does not
	/// count as a hit, so such a language is fetched again and gets another entry.
	/// </summary>
	private LanguageRelatedStruct[] relatedLangs = new LanguageRelatedStruct[0];
	/// <summary>
	/// Item under a left-button press; a release opens an item only if it is this same one.
	/// </summary>
	private RelatedStruct clickedRelated = null;
	private DownloadStruct wwwRelatedData;
	private string relatedApiVersion = "2.0";
	/// <summary>
	/// Set by ShowImmediate so that DoShow, reached through Show, uses base.ShowImmediate instead
	/// of base.Show; reset after one use.
	/// </summary>
	private bool showImmediate;
	/// <summary>
	/// When set, the next Update refreshes the list once and clears the flag.
	/// </summary>
	private bool updateRelated;

	private RelatedStruct[] relatedMedia = new RelatedStruct[0];
	
	public override void Awake()
	{
		base.Awake();
		
		id = "related";
	}
	
	public override void Update()
	{
		base.Update();

		// relatedDescriptionStyle is first created in Content, so descriptions are fitted only
		// after the page has drawn once.
		if (relatedDescriptionStyle != null)
		{
			UpdateDescriptions(relatedDescriptionStyle);
		}
		
		if (updateRelated)
		{
			UpdateRelated();
			updateRelated = false;
		}
	}
	
	public virtual void UpdateDescriptions(GUIStyle _relatedDescriptionStyle)
	{
		for (int i = 0; i < related.Length; i++)
		{
			UpdateDescription(_relatedDescriptionStyle, related[i]);
		}
	}
	
	/// <summary>
	/// RelatedStruct is compared with null, so it is a reference type and writes to relatedItem
	/// change the entry in related. Text is fitted only when Content has measured a rect and
	/// flagged a size change, so ellipsizing runs once per change rather than every frame.
	/// </summary>
	public virtual void UpdateDescription(GUIStyle _relatedDescriptionStyle, RelatedStruct relatedItem)
	{
		if (relatedItem.descriptionRect != kConstants.NULLRECT && relatedItem.descriptionUpdated)
		{
			relatedItem.description = kUtils.EllipsizeString(relatedItem.rawDescription, Mathf.FloorToInt(relatedItem.descriptionRect.width), Mathf.FloorToInt(relatedItem.descriptionRect.height), _relatedDescriptionStyle);
			relatedItem.descriptionUpdated = false;
		}
	}
	
	public override void Initialize()
	{
		// Fills related from the cache or starts a fetch before the base page initializes.
		UpdateRelated();
		
		base.Initialize();
		
		// A fresh GUITextData replaces the shared title slot on each initialization, and title
		// refers to that same object.
		k.guiTextDataManager.relatedPage.title = new GUITextData();
		title = k.guiTextDataManager.relatedPage.title;
		title.SetText(GetPageTitle());
	}
	
	public virtual void ClearRelated()
	{
		// relatedLangs is left alone, so other cached languages survive a clear.
		loaded = false;
		completed = false;
		clickedRelated = null;
		related = new RelatedStruct[0];
	}
	
	public virtual bool LoadingCompleted()
	{
		return loaded && completed;
	}
	
	public virtual void UpdateRelated()
	{
		UpdateRelated(false);
	}
	
	/// <summary>
	/// On a cache hit, items that lack an image get a texture from downloadManager by imageUrl and
	/// are registered with guiTextDataManager; the method returns without touching loaded or
	/// completed. Example: with entries "en" holding three items and "de" holding none, language
	/// "de" passes over the empty entry, clears and fetches.
	/// </summary>
	public virtual void UpdateRelated(bool _showWindow)
	{
		ResetScrollPosition();
		
		for (int i = 0; i < relatedLangs.Length; i++)
		{
			if (kUtils.StringsEqual (relatedLangs[i].langId, kData.language.id))
			{
				related = relatedLangs[i].related;
				
				if (related.Length != 0)
				{
					for (int r = 0; r < related.Length; r++)
					{
						if (related[r].image == null)
						{
							related[r].image = k.downloadManager.GetTexture(related[r].imageUrl);
						}

						k.guiTextDataManager.relatedPage.AddRelatedStruct(related[r]);
					}
					
					return;
				}
			}
		}
		
		// Reached on a cache miss or when the matching entries are all empty.
		ClearRelated();

		StartCoroutine(GetRelatedData(_showWindow));
	}
	
	public virtual bool HasRelated()
	{
		return related.Length != 0;
	}

	/// <summary>
	/// If nothing is loaded yet, UpdateRelated(true) fills from the cache or fetches; a fetch
	/// started this way calls DoShow again and loads images once the data is in.
	/// </summary>
	public override IEnumerator Show()
	{
		DoShow();

		if (!loaded)
		{
			UpdateRelated(true);
		}
		else
		{
			StartCoroutine(LoadExternalImages());
		}

		yield return null;
	}

	/// <summary>
	/// StartCoroutine runs Show up to its first yield at once, so DoShow reads showImmediate before
	/// this call returns.
	/// </summary>
	public override void ShowImmediate()
	{
		showImmediate = true;
		StartCoroutine(Show());
	}
	
	public virtual void DoShow()
	{
		if (showImmediate)
		{
			base.ShowImmediate();
		}
		else
		{
			StartCoroutine(base.Show());
		}
		
		showImmediate = false;
		
		// Starts thumbnail loading only for a non-empty list whose images are not loaded yet.
		UpdateExternalImages();
	}
	
	public virtual void UpdateExternalImages()
	{
		if (!externalImagesLoaded && related.Length != 0)
		{
			StartCoroutine(LoadExternalImages());
		}
	}
	
	/// <summary>
	/// An address in dbinit wins over one in service; an address without a protocol is prefixed
	/// with the data source base URL, and one with a protocol is returned unchanged.
	/// </summary>
	public virtual string GetBaseRelatedUrl()
	{
		string baseUrl = "";
		string dataBaseUrl = "";
		
		if (kJson.JsonContainsKey(kData.dbinit, "settings/relatedAddress"))
		{
			baseUrl = kJson.JsonToString(kData.dbinit["settings"]["relatedAddress"]);
		}
		else if (kJson.JsonContainsKey(kData.service, "settings/relatedAddress"))
		{
			baseUrl = kJson.JsonToString(kData.service["settings"]["relatedAddress"]);
		}
		
		dataBaseUrl = k.dataSource.GetBaseUrl();
		
		if (!kUtils.HasProtocol(baseUrl))
		{
			baseUrl = dataBaseUrl + baseUrl;
		}

		return baseUrl;
	}
	
	public virtual void ResetRects()
	{
		for (int i = 0; i < related.Length; i++)
		{
			related[i].ResetRect();
		}
	}
	
	/// <summary>
	/// With an empty bundle postfix, address X becomes X?acmd=related_json&amp;azon=&lt;dbinit
	/// id&gt;&amp;lang_id=&lt;upper-case alternate id&gt;&amp;version=2.0. Both address branches
	/// build the query the same way and differ only in where the address is read.
	/// </summary>
	private IEnumerator GetRelatedData(bool _showWindow)
	{
		string url = "";
		bool controlRelated = false;
		
		if (kJson.JsonContainsKey(kData.dbinit, "settings/relatedAddress"))
		{
			url = kJson.JsonToString(kData.dbinit["settings"]["relatedAddress"]);
			
			if (kJson.JsonContainsKey(kData.dbinit, "id"))
			{
				// When a bundle postfix exists it goes in first and the command joins with '&';
				// otherwise the command opens the query with '?'.
				if (!kUtils.StringEmpty(k.dataSource.GetBundleUrlPostFix()))
				{
					url += k.dataSource.GetBundleUrlPostFix();
					url += "&acmd=related_json";
				}
				else
				{
					url += "?acmd=related_json";
				}
				
				url += "&azon=" + kJson.JsonToString(kData.dbinit["id"]);
				url += "&lang_id=" + LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(kData.language.id));
				url += "&version=" + relatedApiVersion;
			}
			else
			{
				// completed without loaded keeps LoadingCompleted false, and nothing is cached, so
				// the next UpdateRelated tries again.
				Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT, this);
				
				completed = true;
				
				yield break;
			}
		}
		else if (kJson.JsonContainsKey(kData.service, "settings/relatedAddress"))
		{
			url = kJson.JsonToString(kData.service["settings"]["relatedAddress"]);
			
			if (kJson.JsonContainsKey(kData.dbinit, "id"))
			{
				if (!kUtils.StringEmpty(k.dataSource.GetBundleUrlPostFix()))
				{
					url += k.dataSource.GetBundleUrlPostFix();
					url += "&acmd=related_json";
				}
				else
				{
					url += "?acmd=related_json";
				}
				
				url += "&azon=" + kJson.JsonToString(kData.dbinit["id"]);
				url += "&lang_id=" + LanguageData.GetUppercaseLanguageId(LanguageData.GetAlternateLanguageId(kData.language.id));
				url += "&version=" + relatedApiVersion;
			}
			else
			{
				Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT, this);
				
				completed = true;
				
				yield break;
			}
		}
		else
		{
			// No address anywhere: finish without loading or caching.
			Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE, this);
			
			completed = true;
			
			yield break;
		}
		
		// The download runs only when controls/related is true; when it is false or missing, the
		// coroutine ends without setting completed, caching or showing.
		if (kJson.JsonContainsKey(kData.dbinit, "controls/related"))
		{
			controlRelated = kJson.JsonToBoolean(kData.dbinit["controls"]["related"]);
		}
		else if (kJson.JsonContainsKey(kData.service, "controls/related"))
		{
			controlRelated = kJson.JsonToBoolean(kData.service["controls"]["related"]);
		}
		
		if (controlRelated)
		{
			string relatedUrl = url;
			
			if (!kUtils.HasProtocol(url))
			{
				relatedUrl = k.dataSource.GetBaseUrl() + relatedUrl;
			}

			wwwRelatedData = k.downloadManager.CreateDownload(relatedUrl);
			yield return StartCoroutine(wwwRelatedData.WaitForDownload());

			if (wwwRelatedData.error == null)
			{
				loaded = true;
			}
			else
			{
				// On failure a relative address is retried with a fixed host put in front of
				// relatedUrl; an absolute address is requested again unchanged.
				if (!kUtils.HasProtocol(url))
				{
					relatedUrl = "http://www.relatedservice.example" + relatedUrl;
				}
				
				wwwRelatedData = k.downloadManager.CreateDownload(relatedUrl);
				yield return StartCoroutine(wwwRelatedData.WaitForDownload());
				
				if (string.IsNullOrEmpty(wwwRelatedData.error))
				{
					loaded = true;
				}
				else
				{
					// Both attempts failed, so the fetch ends without parsing or caching.
					Debug.LogError(kLogMessages.ERR_RELATED_DOWNLOAD_ERROR, this);
					
					completed = true;
					wwwRelatedData = null;
					
					yield break;
				}
			}

			// An empty body leaves related empty, yet the empty result is still cached below.
			if (loaded && !kUtils.StringEmpty(wwwRelatedData.text))
			{
				ParseRelatedData(wwwRelatedData.text);
			}

			completed = true;
			
			//RELATED - SCENES
			if (!HasRelated ())
			{
				// Raised here only for an empty result, so it always reports false.
				k.events.DoRelatedUpdated(HasRelated ());
			}
			//RELATED - SCENES

			wwwRelatedData = null;
			
			// Each item is cached through the RelatedStruct copy constructor, so the cache holds
			// objects separate from those in related.
			LanguageRelatedStruct langRelated = new LanguageRelatedStruct();
			langRelated.related = new RelatedStruct[0];
			for (int r = 0; r < related.Length; r++)
			{
				langRelated.related = langRelated.related.Concat(new [] {new RelatedStruct(related[r])}).ToArray();
			}
			langRelated.langId = kData.language.id;
			relatedLangs = relatedLangs.Concat(new [] {langRelated}).ToArray();
			
			// DoShow runs first, then thumbnails are requested for the newly parsed items.
			if (_showWindow)
			{
				DoShow();
			}
			
			if (_showWindow)
			{
				StartCoroutine(LoadExternalImages());
			}
		}
	}
	
	/// <summary>
	/// Appends to related without clearing it, relying on ClearRelated having run before the fetch.
	/// Any exception ends parsing silently and keeps the items added so far.
	/// </summary>
	private void ParseRelatedData(string _relatedText)
	{
		try
		{
			RelatedStruct rel;
			int i;
			bool relatedAPIV2 = false;
			
			JsonData relatedJsonData = JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(_relatedText));

			// Any category key marks the newer format; otherwise every top-level entry is read as
			// a scene.
			if (kJson.JsonContainsKey(relatedJsonData, "TOOL") ||
			    kJson.JsonContainsKey(relatedJsonData, "3D") ||
			    kJson.JsonContainsKey(relatedJsonData, "VIDEO") ||
			    kJson.JsonContainsKey(relatedJsonData, "CLIP") ||
			    kJson.JsonContainsKey(relatedJsonData, "IMAGE") ||
			    kJson.JsonContainsKey(relatedJsonData, "SOUND") ||
			    kJson.JsonContainsKey(relatedJsonData, "MICROCURRICULUM"))
			{
				relatedAPIV2 = true;
			}

			if (relatedAPIV2)
			{
				// Tools come first, whatever their weight.
				if (kJson.JsonContainsKey(relatedJsonData, "TOOL"))
				{
					foreach(KeyValuePair<string, JsonData> item in relatedJsonData["TOOL"])
					{
						rel = new RelatedStruct();
						rel.JsonToObject(item.Key, item.Value, RelatedType.Tool);
						rel.title = k.languageData.GetAlternateLanguageText(rel.title);
						rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);

						k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

						related = related.Concat(new [] { rel }).ToArray();
					}
				}
				
				// Each pass from weight 5 down to 1 re-reads every category and keeps only items
				// whose weight equals i. Order is weight descending, then 3D, microcurriculum,
				// video, clip, sound, image. Example: a video of weight 4 is added on pass 4,
				// ahead of a 3D item of weight 2 added on pass 2; an item of weight 0 or 6 never
				// matches and is dropped.
				for (i = 5; i > 0; i--)
				{
					if (kJson.JsonContainsKey(relatedJsonData, "3D"))
					{
						foreach(KeyValuePair<string, JsonData> item in relatedJsonData["3D"])
						{
							rel = new RelatedStruct();
							rel.JsonToObject(item.Key, item.Value, RelatedType.Scene);
							rel.title = k.languageData.GetAlternateLanguageText(rel.title);
							rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);
							
							if (rel.GetWeight() == i)
							{
								k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

								related = related.Concat(new [] { rel }).ToArray();
							}
						}
					}
					
					if (kJson.JsonContainsKey(relatedJsonData, "MICROCURRICULUM"))
					{
						foreach(KeyValuePair<string, JsonData> item in relatedJsonData["MICROCURRICULUM"])
						{
							rel = new RelatedStruct();
							rel.JsonToObject(item.Key, item.Value, RelatedType.Microcurriculum);
							rel.title = k.languageData.GetAlternateLanguageText(rel.title);
							rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);
							
							if (rel.GetWeight() == i)
							{
								k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

								related = related.Concat(new [] { rel }).ToArray();
							}
						}
					}
					
					if (kJson.JsonContainsKey(relatedJsonData, "VIDEO"))
					{
						foreach(KeyValuePair<string, JsonData> item in relatedJsonData["VIDEO"])
						{
							rel = new RelatedStruct();
							rel.JsonToObject(item.Key, item.Value, RelatedType.Video);
							rel.title = k.languageData.GetAlternateLanguageText(rel.title);
							rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);
							
							if (rel.GetWeight() == i)
							{
								k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

								related = related.Concat(new [] { rel }).ToArray();
							}
						}
					}
					
					if (kJson.JsonContainsKey(relatedJsonData, "CLIP"))
					{
						foreach(KeyValuePair<string, JsonData> item in relatedJsonData["CLIP"])
						{
							rel = new RelatedStruct();
							rel.JsonToObject(item.Key, item.Value, RelatedType.Clip);
							rel.title = k.languageData.GetAlternateLanguageText(rel.title);
							rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);
							
							if (rel.GetWeight() == i)
							{
								k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

								related = related.Concat(new [] { rel }).ToArray();
							}
						}
					}
					
					if (kJson.JsonContainsKey(relatedJsonData, "SOUND"))
					{
						foreach(KeyValuePair<string, JsonData> item in relatedJsonData["SOUND"])
						{
							rel = new RelatedStruct();
							rel.JsonToObject(item.Key, item.Value, RelatedType.Sound);
							rel.title = k.languageData.GetAlternateLanguageText(rel.title);
							rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);
							
							if (rel.GetWeight() == i)
							{
								k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

								related = related.Concat(new [] { rel }).ToArray();
							}
						}
					}
					
					if (kJson.JsonContainsKey(relatedJsonData, "IMAGE"))
					{
						foreach(KeyValuePair<string, JsonData> item in relatedJsonData["IMAGE"])
						{
							rel = new RelatedStruct();
							rel.JsonToObject(item.Key, item.Value, RelatedType.Image);
							rel.title = k.languageData.GetAlternateLanguageText(rel.title);
							rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);
							
							if (rel.GetWeight() == i)
							{
								k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

								related = related.Concat(new [] { rel }).ToArray();
							}
						}
					}
				}
			}
			else
			{
				foreach(KeyValuePair<string, JsonData> item in relatedJsonData)
				{
					rel = new RelatedStruct();
					rel.JsonToObject(item.Key, item.Value, RelatedType.Scene);
					rel.title = k.languageData.GetAlternateLanguageText(rel.title);
					rel.rawDescription = k.languageData.GetAlternateLanguageText(rel.rawDescription);

					k.guiTextDataManager.relatedPage.AddRelatedStruct(rel);

					related = related.Concat(new [] {rel}).ToArray();
				}
			}
		}
		catch (System.Exception)
		{
		}
	}
	
	/// <summary>
	/// Needs relatedImgAddress in service or dbinit. Loads are requested one at a time, each keyed
	/// by imageUrl, and the loop waits a frame at a time until each download finishes before
	/// starting the next.
	/// </summary>
	private IEnumerator LoadExternalImages()
	{
		Debug.Log(gameObject.name + " - LoadExternalImages");

		if (kJson.JsonContainsKey(kData.service, "settings/relatedImgAddress") || kJson.JsonContainsKey(kData.dbinit, "settings/relatedImgAddress"))
		{
			if (related.Length != 0)
			{
				for (int i = 0; i < related.Length; i++)
				{
					RelatedStruct item = related[i];
					string externalUrl = item.imageUrl;
					
					k.external.LoadTexture(item.imageUrl, externalUrl);
					ExternalFileStruct loaded = k.external.GetLoadById(item.imageUrl);
					
					// A missing load record means no wait for that item.
					while (loaded != null && loaded.GetDownload().isDone == false)
					{
						yield return null;
					}
				}
				
				externalImagesLoaded = true;
			}
		}
		else
		{
			Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE, this);
		}
	}


	
	/// <summary>
	/// Called from OnSkinChanged; a badge that fails to load stays null, and Content then draws no
	/// badge for that type.
	/// </summary>
	private void LoadTextures()
	{
		imageRelatedType3D = k.skinManager.LoadTextureFromSkin("GUI Related Type 3D");
		imageRelatedTypeTool = k.skinManager.LoadTextureFromSkin("GUI Related Type Tool");
		imageRelatedTypeClip = k.skinManager.LoadTextureFromSkin("GUI Related Type Clip");
		imageRelatedTypeImage = k.skinManager.LoadTextureFromSkin("GUI Related Type Image");
		imageRelatedTypeSound = k.skinManager.LoadTextureFromSkin("GUI Related Type Sound");
		imageRelatedTypeVideo = k.skinManager.LoadTextureFromSkin("GUI Related Type Video");
		imageRelatedTypeMicrocurriculum = k.skinManager.LoadTextureFromSkin("GUI Related Type Microcurriculum");
		
		imageRelatedTypeBackground = k.skinManager.LoadTextureFromSkin("GUI Related Type Background");
	}

	Texture2D imageRelatedTypeBackground;
	Texture2D imageRelatedType3D;
	Texture2D imageRelatedTypeVideo;
	Texture2D imageRelatedTypeMicrocurriculum;
	Texture2D imageRelatedTypeClip;
	Texture2D imageRelatedTypeImage;
	Texture2D imageRelatedTypeSound;
	Texture2D imageRelatedTypeTool;

	/// <summary>
	/// Rebuilt for every item on every Content call; relatedDescriptionStyle is also read by Update
	/// to fit descriptions.
	/// </summary>
	GUIStyle pageRelatedStyle;
	GUIStyle pageContentStyle;
	GUIStyle relatedTitleStyle;
	GUIStyle relatedDescriptionStyle;

	/// <summary>
	/// Draws nothing until the page is initialized and a fetch has both loaded and completed.
	/// </summary>
	protected override void Content(bool isRTL, Event eventReference)
	{
		base.Content(isRTL, eventReference);

		if (initialized && loaded && completed)
		{
			Rect rect = new Rect();
			GUIStyle guiStyle = GUI.skin.GetStyle("Related Image");

			for (int i = 0; i < related.Length; i++)
			{
				RelatedStruct item = related[i];
				
				Texture2D imageType = null;
				
				// A type with no case leaves imageType null, so no badge is drawn.
				switch(item.type)
				{
				case RelatedType.Scene:
					imageType = imageRelatedType3D;
					break;
					
				case RelatedType.Tool:
					imageType = imageRelatedTypeTool;
					break;

				case RelatedType.Microcurriculum:
					imageType = imageRelatedTypeMicrocurriculum;
					break;
					
				case RelatedType.Video:
					imageType = imageRelatedTypeVideo;
					break;
					
				case RelatedType.Clip:
					imageType = imageRelatedTypeClip;
					break;
					
				case RelatedType.Image:
					imageType = imageRelatedTypeImage;
					break;
					
				case RelatedType.Sound:
					imageType = imageRelatedTypeSound;
					break;
				}

				pageRelatedStyle = new GUIStyle("Page Light");
				pageContentStyle = new GUIStyle("Page Light Content");
				relatedTitleStyle = new GUIStyle("Related Label");
				relatedDescriptionStyle = new GUIStyle("Related Label Description");

				GUILayout.BeginHorizontal("", "Related");
				
				// Right-to-left puts the text column before the image; left-to-right puts the
				// image first.
				if (isRTL)
				{
					GUILayout.BeginVertical ("", "Related Title");
					GUILayout.Label(item.title, relatedTitleStyle);

					//GETS HEIGHT
					if (eventReference.type == EventType.Repaint)
					{
						rect = GUILayoutUtility.GetLastRect();
						rect.height = guiStyle.fixedHeight - rect.height;

						if (item.descriptionRect.width != rect.width || item.descriptionRect.height != rect.height)
						{
							item.descriptionRect = rect;
							item.descriptionUpdated = true;
						}
					}
					//GETS HEIGHT END
					
					GUILayout.Label(item.description, relatedDescriptionStyle);
					
					GUILayout.FlexibleSpace();
					
					// Every item but the last gets a separator; the last gets one only when
					// contentScrollRect is taller than contentEntireRect.
					if (((contentScrollRect.height > contentEntireRect.height) && i == related.Length - 1) || (i < related.Length - 1))
					{
						GUILayout.Box("", "Related Separator");
					}
					
					GUILayout.EndVertical();
					
					if (item.image != null)
					{
						// The box reserves the image area; the thumbnail fills it inside the
						// padding, and the background and badge sit at their own size in the
						// bottom-left corner inside the padding.
						GUILayout.Box("", guiStyle);
						
						rect = GUILayoutUtility.GetLastRect();
						GUI.DrawTexture(new Rect(rect.x + guiStyle.padding.left, rect.y + guiStyle.padding.top, rect.width - guiStyle.padding.left - guiStyle.padding.right, rect.height - guiStyle.padding.top - guiStyle.padding.bottom), item.image, ScaleMode.StretchToFill);
						
						if (imageRelatedTypeBackground != null)
						{
							GUI.DrawTexture(new Rect(rect.x + guiStyle.padding.left, rect.y + rect.height - guiStyle.padding.bottom - imageRelatedTypeBackground.height, imageRelatedTypeBackground.width, imageRelatedTypeBackground.height), imageRelatedTypeBackground, ScaleMode.StretchToFill);
						}
						
						if (imageType != null)
						{
							GUI.DrawTexture(new Rect(rect.x + guiStyle.padding.left, rect.y + rect.height - guiStyle.padding.bottom - imageType.height, imageType.width, imageType.height), imageType, ScaleMode.StretchToFill);
						}
					}
				}
				else
				{
					if (item.image != null)
					{
						GUILayout.Box("", guiStyle);
						
						rect = GUILayoutUtility.GetLastRect();
						GUI.DrawTexture(new Rect(rect.x + guiStyle.padding.left, rect.y + guiStyle.padding.top, rect.width - guiStyle.padding.left - guiStyle.padding.right, rect.height - guiStyle.padding.top - guiStyle.padding.bottom), item.image, ScaleMode.StretchToFill);
						
						if (imageRelatedTypeBackground != null)
						{
							GUI.DrawTexture(new Rect(rect.x + guiStyle.padding.left, rect.y + rect.height - guiStyle.padding.bottom - imageRelatedTypeBackground.height, imageRelatedTypeBackground.width, imageRelatedTypeBackground.height), imageRelatedTypeBackground, ScaleMode.StretchToFill);
						}
						
						if (imageType != null)
						{
							GUI.DrawTexture(new Rect(rect.x + guiStyle.padding.left, rect.y + rect.height - guiStyle.padding.bottom - imageType.height, imageType.width, imageType.height), imageType, ScaleMode.StretchToFill);
						}
					}

					GUILayout.BeginVertical ("", "Related Title");
					GUILayout.Label(item.title, relatedTitleStyle);

					//GETS HEIGHT
					if (eventReference.type == EventType.Repaint)
					{
						rect = GUILayoutUtility.GetLastRect();
						rect.height = guiStyle.fixedHeight - rect.height;

						if (item.descriptionRect.width != rect.width || item.descriptionRect.height != rect.height)
						{
							item.descriptionRect = rect;
							item.descriptionUpdated = true;
						}
					}
					//GETS HEIGHT END
					
					GUILayout.Label(item.description, relatedDescriptionStyle);
					
					GUILayout.FlexibleSpace();
					
					if (((contentScrollRect.height > contentEntireRect.height) && i == related.Length - 1) || (i < related.Length - 1))
					{
						GUILayout.Box("", "Related Separator");
					}
					
					GUILayout.EndVertical();
				}
				
				GUILayout.EndHorizontal();
				
				//If isScrolling, nothing should happen
				
				if (item.rect != kConstants.NULLRECT && !isScrolling && pageState == PageState.Opened)
				{
					if (eventReference.type == EventType.MouseDown && eventReference.button == 0 && item.rect.Contains(eventReference.mousePosition) && kGlobals.sceneStarted)
					{
						clickedRelated = item;
					}
					else if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && clickedRelated == item && item.rect.Contains(eventReference.mousePosition))
					{
						if (item.type == RelatedType.Scene)
						{
							if (!kGlobals.telrilia && k.galvoDexSceneAccessManager.GetUsingGalvodexApi())
							{
								object[] parameter = new object[]
								{
									item
								};
								
								StartCoroutine(k.galvoDexSceneAccessManager.RequestOpenRelated(parameter));
							}
							else
							{
								k.events.DoExecuteRelated(item);
							}
						}
						else
						{
							if (kGlobals.telrilia)
							{
								k.telriLiaJsonInspector.AddLexiconItemOpenFunction(item.id, kData.language.id);
								k.service.SendMsgToTelriLia();
							}
							else
							{
								Application.OpenURL(k.dataSource.GetBaseUrl() + "/" + item.url);
							}
						}
						
						clickedRelated = null;
					}
				}
				else
				{
					// With no rect, while scrolling or while the page is not open, any pending
					// press is dropped, so a drag that scrolls cannot become a click.
					clickedRelated = null;
				}

				// An item's row rect is captured once, on a Repaint after guiUpdated;
				// OnSkinChanged calls ResetRects so rows are measured again.
				if (guiUpdated && item.rect == kConstants.NULLRECT)
				{
					if (eventReference.type == EventType.Repaint)
					{
						item.rect = GUILayoutUtility.GetLastRect();
					}
				}
			}
		}
	}
	public override void OnDisable()
	{
		// Dropping the pending press stops a release after re-enabling from opening an item.
		clickedRelated = null;
		base.OnDisable();
	}
	
	public override void OnLanguageChanged(object[] _params)
	{
		base.OnLanguageChanged(_params);
	}
	
	public override void OnSkinChanged(object[] _params)
	{
		base.OnSkinChanged(_params);
		
		ResetRects();
		LoadTextures();
	}
	
	/// <summary>
	/// Expects id at index 0, file type at 2 and the load record at 3. Every item sharing the id as
	/// imageUrl gets the texture and is pushed to guiTextDataManager.
	/// </summary>
	public virtual void OnExternalLoaded(object[] _params)
	{
		string id = (string)_params[0];
		FileType type = (FileType)_params[2];
		ExternalFileStruct external = (_params[3] as ExternalFileStruct);
		
		if (type == FileType.Texture)
		{
			for (int i = 0; i < related.Length; i++)
			{
				if (id == related[i].imageUrl)
				{
					related[i].image = external.texture;

					k.guiTextDataManager.relatedPage.UpdateProjectImage(related[i]);
				}
			}
		}
	}
}

/// <summary>
/// Holds a group id, an id and a requested state; the constructor leaves hasBeenSet false.
/// </summary>
[System.Serializable]
public class PendingSettingsStruct
{
	public string groupId;
	public string id;
	public bool state;
	public bool hasBeenSet;

	public PendingSettingsStruct(string _groupId, string _id, bool _state)
	{
		groupId = _groupId;
		id = _id;
		state = _state;
	}
}
