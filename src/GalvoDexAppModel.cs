/*
 * Builds the page of scene tiles from server data. Coroutines download JSON lists or per-item
 * details, turn them into GalvoDex3DContainer objects, instantiate a project prefab for each one
 * under the page holder, and then download the thumbnails. NewContainers runs GetContainers,
 * CreateContainers and LoadImages in that order, all sharing the containerStack field, while
 * PushFreeScenes does the same for free items through freeStack. Every step is chained with yield
 * return StartCoroutine, so each step starts only after the previous one has finished. Projects
 * are matched to their containers by searching all GalvoDexAppProject objects in the scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

[Serializable]
public partial class GalvoDexAppModel : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Free-item containers filled by GetFreeList and consumed by CreateFreeContainers and
	/// LoadFreeImages.
	/// </summary>
	public GalvoDex3DContainerStack freeStack;
	/// <summary>
	/// Replaced on each GetContainers call, so it holds only the most recent batch.
	/// </summary>
	public GalvoDex3DContainerStack containerStack;
	/// <summary>
	/// Text of the last successfully downloaded dbinit file; a failed download leaves the previous
	/// value in place.
	/// </summary>
	public string lastDownloadedDbInit = string.Empty;

	public virtual string GetLastDownloadedDbInit() { return lastDownloadedDbInit; }

	/// <summary>
	/// Only for premium users, adds the special 3D menu tile using a special prefab at child index
	/// 0, then marks the resulting project as special and without details.
	/// </summary>
	public virtual IEnumerator Push3DMenu()
	{
		if(app.manager.galvodexLoginInfo.subscriptionType == (SubscriptionType.premiumUser))
		{
			app.manager.randomizeHead = 1;
			ContainerInfo[] infos = new ContainerInfo[]{};
			infos = infos.Concat(new[]{new ContainerInfo("3dmenu","260860","projectContainer_3dmenu",0)}).ToArray();
			if(app.views.activeView.type == ViewType.big)
			{
				yield return StartCoroutine(NewContainers(infos));
			}
			else
			{
				yield return StartCoroutine(NewContainers(infos));
			}
			if(containerStack != null)
			{
				if(containerStack.containers.Length > 0)
				{
					// The menu tile is the last container of the stack that NewContainers just
					// built; its project is looked up by container reference.
					GalvoDexAppProject project = GetProject(containerStack.containers[containerStack.containers.Length-1]);
					if(project != null)
					{
						project.hasDetails = false;
						project.isSpecial = true;
						StartCoroutine(project.SetSpecial());
					}
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Linear search over every project in the scene by container reference; returns null when none
	/// matches.
	/// </summary>
	public virtual GalvoDexAppProject GetProject(GalvoDex3DContainer c)
	{
		GalvoDexAppProject result = null;
		GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
		foreach(GalvoDexAppProject project in projects)
		{
			if(project.container == c)
			{
				result = project;
				break;
			}
		}
		return result;
	}

	public virtual IEnumerator PushFreeScenes()
	{
		yield return StartCoroutine(GetFreeList());
		yield return StartCoroutine(CreateFreeScenes());
	}

	/// <summary>
	/// Requests one page of 20 items for all subjects in the current language, parses data/items
	/// into freeStack and keeps only containers flagged as free. On a download error, an empty body
	/// or a missing data/items key, freeStack stays the newly created stack with nothing parsed
	/// into it.
	/// </summary>
	public virtual IEnumerator GetFreeList()
	{
		freeStack = new GalvoDex3DContainerStack();
		string url = app.server.CreateUrl(true)+"/"+LanguageData.GetUppercaseLanguageId(app.manager.languageId)+"/Media/api/list?&m3dplayer_version="+RenderPlayer.renderPlayer.versionNumberPrefix+"."+RenderPlayer.renderPlayer.versionNumber+"&type="+7+"&subject_id=ALL&page=1&items_per_page="+20;
		DownloadStruct freeData = RenderPlayer.downloadManager.CreateDownload(url);
		int i;
		yield return StartCoroutine(freeData.WaitForDownload());
		if(string.IsNullOrEmpty(freeData.error))
		{
			if (!kUtils.StringEmpty (freeData.text))
			{
				JsonData jd = JsonMapper.ToObject<JsonData> (kJson.CleanJsonDataString (freeData.text));
				if (kJson.JsonContainsKey (jd, "data/items")) 
				{
					var riss = kJson.JsonGetData (jd, "data/items");
					app.manager.GetScenesFromJSON (freeStack, riss);
					for(i = 0;i < freeStack.containers.Length; i++)
					{
						// Non-free entries are set to null here, and the array then goes through
						// CleanArray.
						if(freeStack.containers[i].isFree == false)
						{
							freeStack.containers[i] = null;
						}
					}
					freeStack.containers = m3DStatic.CleanArray(freeStack.containers);
				}
			}
		}
		yield return null;
	}

	public virtual IEnumerator NewContainers(ContainerInfo[] info)
	{
		// An empty language id makes GetContainers use the manager's current language.
		yield return StartCoroutine(GetContainers(info,""));
		yield return StartCoroutine(CreateContainers(containerStack,info));
		yield return StartCoroutine(LoadImages(containerStack));
	}

	/// <summary>
	/// Fetches the detail JSON for each ContainerInfo one after another and appends one container
	/// per successful response, in input order. Failed or empty responses are skipped, so the stack
	/// can be shorter than info. A missing scene id is written back into the ContainerInfo itself
	/// from the response.
	/// </summary>
	public virtual IEnumerator GetContainers(ContainerInfo[] info,string languageID)
	{
		containerStack = new GalvoDex3DContainerStack();
		if(languageID == "")
		{
			languageID = app.manager.languageId;
		}
		foreach(ContainerInfo _info in info)
		{
			string apiUrl = app.server.CreateUrl(true)+"/"+LanguageData.GetUppercaseLanguageId(languageID)+"/Media/api/detail?lexikon_id=";
			DownloadStruct sceneData = RenderPlayer.downloadManager.CreateDownload(apiUrl+_info.lexikonID);
			yield return StartCoroutine(sceneData.WaitForDownload());
			if(string.IsNullOrEmpty(sceneData.error))
			{
				if (!kUtils.StringEmpty (sceneData.text))
				{
					JsonData jd = JsonMapper.ToObject<JsonData> (kJson.CleanJsonDataString (sceneData.text));
					if(_info.sceneID == string.Empty)
					{
						_info.sceneID = kJson.JsonToString(jd["data"]["item"]["id"]);
					}
					RenderSharp.Debug.Log(sceneData.text);
					containerStack.containers = containerStack.containers.Concat(new[]{new GalvoDex3DContainer(kJson.JsonToString(jd["data"]["item"]["url"]),
					                                                                                    kJson.JsonToString(jd["data"]["item"]["title"]),
					                                                                                    kJson.JsonToString(jd["data"]["item"]["description"]),
					                                                                                    kJson.JsonToBoolean(jd["data"]["item"]["isFree"]),
					                                                                                    _info.lexikonID,_info.sceneID,
					                                                                                    kJson.JsonToString(jd["data"]["item"]["category"]))}).ToArray();
				}
			}
		}
		yield return null;
	}

	public virtual IEnumerator CreateFreeScenes()
	{
		yield return StartCoroutine(CreateFreeContainers());
		yield return StartCoroutine(LoadFreeImages());
	}

	/// <summary>
	/// Instantiates a project for each free container whose lexikon id is not yet shown, counting
	/// them in head, which is then passed to SetRandomizeHead.
	/// </summary>
	public virtual IEnumerator CreateFreeContainers()
	{
		int i = 0;
		int head = 0;
		GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
		while(i < freeStack.containers.Length)
		{
			if(!AlreadyExist(freeStack.containers[i],projects))
			{
				head++;
				yield return StartCoroutine(CreateContainer(freeStack.containers[i]));
			}

			i++;
		}
		app.manager.SetRandomizeHead(head);
		yield return null;
	}

	public virtual IEnumerator CreateContainers(GalvoDex3DContainerStack stack)
	{
		foreach(GalvoDex3DContainer container in stack.containers)
		{
			yield return StartCoroutine(CreateContainer(container));
		}
		yield return null;
	}
	/// <summary>
	/// For each container, finds its ContainerInfo by lexikon id to choose the prefab name and
	/// child index.
	/// </summary>
	public virtual IEnumerator CreateContainers(GalvoDex3DContainerStack stack, ContainerInfo[] info)
	{
		string specialContainer = "";
		int forcedChildIndex = -1;
		foreach(GalvoDex3DContainer container in stack.containers)
		{
			foreach(ContainerInfo _info in info)
			{
				if(container.lexikonID == _info.lexikonID)
				{
					specialContainer = _info.specialContainer;
					forcedChildIndex = _info.forcedChildIndex;
					break;
				}
			}
			yield return StartCoroutine(CreateContainer(container,specialContainer,forcedChildIndex));
		}
		yield return null;
	}

	public virtual IEnumerator CreateContainer(GalvoDex3DContainer container)
	{
		yield return StartCoroutine(CreateContainer(container,"",-1));
	}

	public virtual IEnumerator CreateContainer(GalvoDex3DContainer container, string specialContainer, int forcedChildIndex)
	{
		yield return StartCoroutine(CreateContainer(container,specialContainer,forcedChildIndex,null));
	}

	/// <summary>
	/// Instantiates either the active view's tile prefab or a named prefab from Resources under
	/// Prefabs/Containers. It binds the container, registers it once in the manager's container
	/// list, parents it under the page holder and fills in the title and description. A
	/// forcedChildIndex of -1 places the tile at the view's firstIndex, so each new tile lands
	/// before the tiles inserted earlier.
	/// </summary>
	public virtual IEnumerator CreateContainer(GalvoDex3DContainer container, string specialContainer, int forcedChildIndex, Texture2D img)
	{
		GameObject project = null;
		if(specialContainer == "")
		{
			project = Instantiate(app.views.activeView.container);
		}
		else
		{
			project = Instantiate((GameObject)Resources.Load("Prefabs/Containers/"+specialContainer,typeof(GameObject)));
		}
		GalvoDexAppProject projectScript = project.GetComponent<GalvoDexAppProject>();
		projectScript.container = container;
		if(!m3DStatic.ArrayContains(app.manager.containers,projectScript.container))
		{
			app.manager.containers = app.manager.containers.Concat(new[]{projectScript.container}).ToArray();
		}
		// Passing false keeps the prefab's local layout under the new parent; the scale is then
		// reset to 1.
		project.transform.SetParent(app.manager.pageHolder.transform,false);
		if(forcedChildIndex != -1)
		{
			project.transform.SetSiblingIndex(forcedChildIndex);
			RenderSharp.Debug.Log("NOW");
		}
		else
		{
			project.transform.SetSiblingIndex(app.views.activeView.firstIndex);
		}
		project.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		m3DStatic.RevereseTextAlignment(projectScript.title);
		m3DStatic.RevereseTextAlignment(projectScript.description);
		// RTL languages get converted text wrapped to the rect width; other languages get text
		// truncated with dots to fit.
		if(app.language.isRTL)
		{
			GUIStyle style = m3DStatic.GetDefaultStyle(projectScript.description);
			projectScript.title.text = kConverter.TextToRTL(container.title, projectScript.title.rectTransform.rect.width, style, false, false, true);
			projectScript.description.text = kConverter.TextToRTL(container.description, projectScript.description.rectTransform.rect.width, style, false, false, true);
		}
		else
		{
			projectScript.title.text = m3DStatic.FitTextToRectWithDots(container.title,projectScript.title);
			projectScript.description.text = m3DStatic.FitTextToRectWithDots(container.description,projectScript.description);
		}
		// A preloaded image, when given, becomes the container's icon and is displayed right away.
		if(img != null)
		{
			projectScript.container.iconImage = img;
			projectScript.SetImage(img);
		}
		yield return null;
	}

	/// <summary>
	/// Walks freeStack from last to first and loads the thumbnail for the project holding each
	/// container. When the walk reaches index Length minus visibleDivider, the background is
	/// released. For example, 20 free containers with a divider of 6 release it at index 14.
	/// </summary>
	public virtual IEnumerator LoadFreeImages()
	{
		GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
		ImageType imageType = GetImageType();
		int i = freeStack.containers.Length-1;
		while(i >= 0)
		{
			foreach(GalvoDexAppProject project in projects)
			{
				if(project.container == freeStack.containers[i])
				{
					yield return StartCoroutine(app.manager.LoadImage(freeStack.containers[i],false,imageType,project));
				}
				if(freeStack.containers.Length > app.manager.visibleDivider && i == (freeStack.containers.Length-app.manager.visibleDivider))
				{
					app.loading.SetBackground(false);
				}
				// This texture assignment runs for every project on every outer step, not only for
				// the matched project.
				if(app.views.activeView.type == ViewType.big && imageType == ImageType.small)
				{
					project.thumbnail.texture = (Texture)project.container.smallImage;
				}
				else if(app.views.activeView.type == ViewType.big && imageType == ImageType.full)
				{
					project.thumbnail.texture = (Texture)project.container.fullImage;
				}
				else if(app.views.activeView.type == ViewType.list && imageType == ImageType.icon)
				{
					project.thumbnail.texture = (Texture)project.container.iconImage;
				}
				else if(app.views.activeView.type == ViewType.tablet && imageType == ImageType.icon)
				{
					project.thumbnail.texture = (Texture)project.container.iconImage;
				}
			}
			i--;
		}
		yield return null;
	}

	/// <summary>
	/// Same walk as LoadFreeImages for the given stack, except that the background is released at
	/// the sixth container from the end; stacks with fewer than six containers never reach that
	/// index.
	/// </summary>
	public virtual IEnumerator LoadImages(GalvoDex3DContainerStack stack)
	{
		GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
		ImageType imageType = GetImageType();
		int i = stack.containers.Length-1;
		while(i >= 0)
		{
			foreach(GalvoDexAppProject project in projects)
			{
				if(project.container == stack.containers[i])
				{
					yield return StartCoroutine(app.manager.LoadImage(stack.containers[i],false,imageType,project));
				}
				if(i == (stack.containers.Length-6))
				{
					app.loading.SetBackground(false);
				}
				if(app.views.activeView.type == ViewType.big && imageType == ImageType.small)
				{
					project.thumbnail.texture = (Texture)project.container.smallImage;
				}
				else if(app.views.activeView.type == ViewType.big && imageType == ImageType.full)
				{
					project.thumbnail.texture = (Texture)project.container.fullImage;
				}
				else if(app.views.activeView.type == ViewType.list && imageType == ImageType.icon)
				{
					project.thumbnail.texture = (Texture)project.container.iconImage;
				}
				else if(app.views.activeView.type == ViewType.tablet && imageType == ImageType.icon)
				{
					project.thumbnail.texture = (Texture)project.container.iconImage;
				}
			}
			i--;
		}
		yield return null;
	}

	/// <summary>
	/// Downloads one image of the requested size into the matching slot of the container and
	/// advances the manager's counters, which the loading screen compares with half a page of
	/// tiles. If a project is given, its thumbnail then gets the best image available for the view:
	/// largest first for big and other views, icon first for list.
	/// </summary>
	public virtual IEnumerator LoadImage(GalvoDex3DContainer container,GalvoDexAppProject project, ImageType imageType)
	{
		string url = null;
		switch(imageType)
		{
		case ImageType.icon:
			url = container.iconImageUrl;
			break;
		case ImageType.small:
			url = container.smallImageUrl;
			break;
		case ImageType.full:		
			url = container.fullImageUrl;
			break;
		// Unknown image types fall back to the small image URL.
		default:
			url = container.smallImageUrl;
			break;
		}
		DownloadStruct imageDownload = RenderPlayer.downloadManager.CreateDownload(url);
		yield return StartCoroutine(imageDownload.WaitForDownload());
		if(string.IsNullOrEmpty(imageDownload.error))
		{
			if(imageDownload.texture)
			{
				Texture2D newImage = imageDownload.texture;
				newImage.wrapMode = TextureWrapMode.Repeat;
				switch(imageType)
				{
				case ImageType.icon:
					container.iconImage = newImage;
					break;
				case ImageType.small:
					container.smallImage = newImage;
					break;
				case ImageType.full:
					container.fullImage = newImage;
					break;
				}
				app.manager.imageArrayPosition++;
				app.manager.imageLoadedCount++;
			}
			else
			{
				RenderSharp.Debug.Log("Nincs textúra");
			}
		}
		else
		{
			RenderSharp.Debug.Log("Hiba a textúra letöltésében");
		}
		if(project != null)
		{
			switch(app.views.activeView.type)
			{
			case ViewType.big:
				if(container.fullImage)
				{
					project.thumbnail.texture = (Texture)container.fullImage;
				}
				else if(container.smallImage)
				{
					project.thumbnail.texture = (Texture)container.smallImage;
				}
				else if(container.iconImage)
				{
					project.thumbnail.texture = (Texture)container.iconImage;
				}
				break;
			case ViewType.list:
				if(container.iconImage)
				{
					project.thumbnail.texture = (Texture)container.iconImage;
					break;
				}
				else if(container.smallImage)
				{
					project.thumbnail.texture = (Texture)container.smallImage;
					break;
				}
				else if(container.fullImage)
				{
					project.thumbnail.texture = (Texture)container.fullImage;
				}
				break;
			default:
				if(container.fullImage)
				{
					project.thumbnail.texture = (Texture)container.fullImage;
				}
				else if(container.smallImage)
				{
					project.thumbnail.texture = (Texture)container.smallImage;
				}
				else if(container.iconImage)
				{
					project.thumbnail.texture = (Texture)container.iconImage;
				}
				break;
			}
		}
	}

	/// <summary>
	/// The big view uses small images, while list and all other views use icons, so full images are
	/// never requested through this value.
	/// </summary>
	public virtual ImageType GetImageType()
	{
		ImageType imageType = ImageType.icon;
		switch(app.views.activeView.type)
		{
		case ViewType.big:
			imageType = ImageType.small;
			break;
		case ViewType.list:
			imageType = ImageType.icon;
			break;
		default:
			imageType = ImageType.icon;
			break;
		}
		return imageType;
	}

	public virtual bool AlreadyExist(GalvoDex3DContainer c)
	{
		GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
		return AlreadyExist(c,projects);
	}

	/// <summary>
	/// Existence is checked by lexikon id rather than by container reference, so a fresh container
	/// for an item already shown counts as existing.
	/// </summary>
	public virtual bool AlreadyExist(GalvoDex3DContainer c, GalvoDexAppProject[] projects)
	{
		bool exist = false;
		foreach(GalvoDexAppProject project in projects)
		{
			if(project.container.lexikonID == c.lexikonID)
			{
				exist = true;
				break;
			}
		}
		return exist;
	}

	public virtual void CallDownloadOnlyLanguageElements()
	{
		StartCoroutine(DownloadOnlyLanguageElements());
	}

	/// <summary>
	/// Re-fetches only the title and description of every project in the current language and
	/// refreshes its texts. The texts are cleared first, so a failed download leaves them empty.
	/// Loading under the Language key is reported finished whatever the outcome.
	/// </summary>
	public virtual IEnumerator DownloadOnlyLanguageElements()
	{
		GalvoDexAppProject[] projects = FindObjectsOfType<GalvoDexAppProject>();
		string apiUrl = app.server.CreateUrl(true)+"/"+LanguageData.GetUppercaseLanguageId(app.manager.languageId)+"/Media/api/detail?lexikon_id=";
		int i;
		for(i = 0; i < projects.Length;i++)
		{
			projects[i].container.title = "";
			projects[i].container.description = "";
			DownloadStruct sceneData = RenderPlayer.downloadManager.CreateDownload(apiUrl+projects[i].container.lexikonID);
			yield return StartCoroutine(sceneData.WaitForDownload());
			if(string.IsNullOrEmpty(sceneData.error))
			{
				if (!kUtils.StringEmpty (sceneData.text))
				{
					JsonData jd = JsonMapper.ToObject<JsonData> (kJson.CleanJsonDataString (sceneData.text));
					projects[i].container.title = kJson.JsonToString(jd["data"]["item"]["title"]);
					projects[i].container.description = kJson.JsonToString(jd["data"]["item"]["description"]);
					projects[i].SetProjectTexts();
				}
			}
		}
		app.manager.SetLoading(false,"Language");
		yield return null;
	}

	/// <summary>
	/// Downloads dbinit.txt from the container's scene folder into lastDownloadedDbInit; without a
	/// scene folder, nothing is requested.
	/// </summary>
	public virtual System.Collections.IEnumerator GetDbInitOfContainer(GalvoDex3DContainer container)
	{
		if(!string.IsNullOrEmpty(container.sceneFolder))
		{
			string url = app.server.CreateUrl(true)+"/"+container.sceneFolder+"/dbinit.txt";
			DownloadStruct dbInitDownload = RenderPlayer.downloadManager.CreateDownload(url);
			yield return StartCoroutine(dbInitDownload.WaitForDownload());
			if(string.IsNullOrEmpty(dbInitDownload.error))
			{
				lastDownloadedDbInit = dbInitDownload.text;
			}
			else
			{
				RenderSharp.Debug.Log("Error: Hiba a Dbinit letöltésben");
			}
		}
		else
		{
			RenderSharp.Debug.Log("Error: Nincs SceneFolder");
		}
		yield return null;
	}

	/// <summary>
	/// Loads a special main page from a fixed JSON source in big view, with a reset and no
	/// advertisement.
	/// </summary>
	public virtual void Test()
	{
		StartCoroutine(SpecialMainPage("https://www.galvodex.example/hu/viewer3D/service_ng/online/data/data_allatok.json",true,ViewType.big,AdvertisementType.none));
	}

	/// <summary>
	/// Replaces the page with the tiles listed in a JSON source. It flags loading, shows the
	/// background at once, waits for any running fade, switches the view if needed and runs an
	/// optional reset before downloading. It then collects the lexikon ids from data/items and
	/// builds them through NewContainers after ResetWithoutLoad. Finally it shows the more button,
	/// scrolls the header up and clears loading.
	/// </summary>
	public virtual IEnumerator SpecialMainPage(string sourceURL, bool reset, ViewType viewType, AdvertisementType advType)
	{
		app.manager.SetLoading("Special Main Page");
		yield return StartCoroutine(app.loading.SetBackgroundImmediate(true));
		yield return StartCoroutine(app.loading.WaitForLoadingPanel());
		if(app.views.activeView.type != viewType)
		{
			yield return StartCoroutine(app.views.SetView(app.views.GetViewByType(viewType)));
		}
		if(reset)
		{
			yield return StartCoroutine(app.manager.Reset(true));
		}
		app.controller.SetAdvertisementContainer(advType);
		string[] idArray = new string[0];
		DownloadStruct data = RenderPlayer.downloadManager.CreateDownload(sourceURL);
		yield return StartCoroutine(data.WaitForDownload());
		if(string.IsNullOrEmpty(data.error))
		{
			if (!kUtils.StringEmpty (data.text))
			{
				RenderSharp.Debug.Log(data.text);
				JsonData jd = JsonMapper.ToObject<JsonData> (kJson.CleanJsonDataString (data.text));
				if (kJson.JsonContainsKey (jd, "data/items")) 
				{
					JsonData riss = kJson.JsonGetData (jd, "data/items");
					// Errors while iterating are swallowed, keeping the ids read before the
					// failure.
					try
					{
						foreach (KeyValuePair<string, JsonData> pair in riss) 
						{
							idArray = idArray.Concat (new[]{ kJson.JsonToString (pair.Value ["lexikonId"]) }).ToArray ();
						}
					}
					catch(Exception)
					{
					}
				}
			}
		}
		ContainerInfo[] infos = new ContainerInfo[]{};
		foreach(string id in idArray)
		{
			RenderSharp.Debug.Log(id);
			infos = infos.Concat(new[]{new ContainerInfo("",id)}).ToArray();
		}
		// Because CreateContainer inserts each tile at the view's first index, building the
		// reversed list leaves the tiles in source order. For example, A,B,C is built as C,B,A and
		// then shows A,B,C.
		infos = m3DStatic.ReverseArray(infos);
		yield return StartCoroutine(app.manager.ResetWithoutLoad());
		yield return StartCoroutine(NewContainers(infos));
		app.controller.ShowMore(true);
		app.header.ScrollToTop();
		app.manager.SetLoading(false,"Special Main Page");
	}
}

/// <summary>
/// Request for one tile: the lexikon id to fetch, a scene id that GetContainers fills in when
/// empty, and an optional prefab name and sibling index.
/// </summary>
[Serializable]
public class ContainerInfo
{
	public string lexikonID;
	public string sceneID;
	public string specialContainer;
	public int forcedChildIndex;

	/// <summary>
	/// Plain tile with no special prefab and forcedChildIndex -1, which places it at the view's
	/// first index.
	/// </summary>
	public ContainerInfo(string sceneID, string lexikonID)
	{
		this.sceneID = sceneID;
		this.lexikonID = lexikonID;
		specialContainer = "";
		forcedChildIndex = -1;
	}
		
	public ContainerInfo(string sceneID, string lexikonID,string specialContainer, int forcedChildIndex)
	{
		this.sceneID = sceneID;
		this.lexikonID = lexikonID;
		this.specialContainer = specialContainer;
		this.forcedChildIndex = forcedChildIndex;
	}
}
