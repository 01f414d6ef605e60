/*
 * Drives an advent-calendar scene of clickable day objects. On start it labels each day, then asks
 * the server for the current date and marks which days are active or visible. Each frame it
 * retries reading per-day image and scene paths from the language XML until they load. After that
 * it applies the downloaded image to the active day's panel and eases any selected object toward
 * nearPoint. Clicking an active day's object plays its animations and selects it, and clicking its
 * scene panel logs in with the configured account and asks the render player to load that day's
 * bundle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;

[Serializable]
public class LogicAdventCalendar : Logic
{
	public WindowQuiz windowQuiz;
	public Transform nearPoint;
	/// <summary>
	/// Each entry's dayNum links it to the XML nodes, the server date and the ScenePanelClick
	/// argument.
	/// </summary>
	public LogicAdventCalendarDayData[] days = new LogicAdventCalendarDayData[0];
	/// <summary>
	/// Progress added per second, so at 1.0 the move completes after about one second.
	/// </summary>
	public float objectMoveSpeed = 1.0f;
	/// <summary>
	/// Sent with accountPassword as login parameters before a day's bundle is loaded.
	/// </summary>
	public string accountUsername = "demo_user";
	public string accountPassword = "YOUR_ACCOUNT_PASSWORD";

	protected int currentDay;
	protected float objectMoveProgress;
	protected bool debugLogicWindow;
	protected bool datasLoaded;
	protected GameObject selectedObject;
	protected ImageLoader imageLoader;

	public override void Awake()
	{
		imageLoader = FindObjectOfType<ImageLoader>();

		base.Awake();
	}

	public virtual void SetDayTexts()
	{
		int i = 0;

		for (i = 0; i < days.Length; i++)
		{
			days[i].dayText.SetText(days[i].dayNum + "");
		}
	}
	
	public virtual IEnumerator SetActiveDays()
	{
		int year = 0;
		int month = 0;
		int day = 0;
		// If the request fails or the reply cannot be parsed, year, month and day stay 0, and then
		// no day becomes active or visible.
		DownloadStruct watcher = k.downloadManager.CreateDownload(k.dataSource.GetBaseUrl() + "/Base/api/date");

		yield return StartCoroutine(watcher.WaitForDownload());

		if(string.IsNullOrEmpty(watcher.error))
		{
			try
			{
				JsonData responseData = LitJson.JsonMapper.ToObject<JsonData>(kJson.CleanJsonDataString(watcher.text));

				if (kJson.JsonContainsKey(responseData, "date"))
				{
					// Keeps the text before the first space and splits it on hyphens, so a
					// year-month-day reply followed by a time yields three parts in that order;
					// any other count leaves the zeros.
					string[] dateData = kJson.JsonToString(kJson.JsonGetData(responseData, "date")).Split(" "[0])[0].Split("-"[0]);

					if (dateData.Length == 3)
					{
						year = int.Parse(dateData[0]);
						month = int.Parse(dateData[1]);
						day = int.Parse(dateData[2]);
					}
				}
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
			}
		}

		Debug.Log("Current date: " + year + "." + month + "." + day);

		for (int i = 0; i < days.Length; i++)
		{
			// Only the day matching today's number becomes active, and only in the hard-coded
			// month and year. With today as 5, day 3 is hidden, day 5 is active and visible, and
			// day 9 is visible but ignored by clicks.
			if (days[i].dayNum == day && month == 12 && year == 2017)
				days[i].active = true;

			days[i].visible = (days[i].dayNum >= day && month == 12 && year == 2017);

			if (!days[i].visible)
			{
				days[i].dayText.SetVisible(false);
				days[i].dayTextObject.SetActive(false);
				days[i].dayObject.SetActive(false);
			}
		}
	}

	public virtual void LoadDatas()
	{
		int i = 0;
		int j = 0;

		// Does nothing until the language XML has a child at xmlChildIndex, so Update keeps
		// retrying every frame until then.
		if ((bool)k.data && kData.language != null && kData.language.dataXML != null && kData.language.dataXML.children.Length > xmlChildIndex)
		{
			// Set before parsing so the XML is read only once, even if no node matches.
			datasLoaded = true;
			allNodes = kData.language.dataXML.children[xmlChildIndex];

			for (i = 0; i < allNodes.children.Length; i++)
			{
				if (allNodes.children[i].HasAttribute("nolang_day") && !kUtils.StringEmpty(allNodes.children[i].attributes["nolang_day"]))
				{
					for (j = 0; j < days.Length; j++)
					{
						// A node's image and path go to every day with the same number, and a
						// later node for the same day overwrites an earlier one.
						if (days[j].dayNum == int.Parse(allNodes.children[i].attributes["nolang_day"]))
						{
							if (allNodes.children[i].HasAttribute("nolang_image") && !kUtils.StringEmpty(allNodes.children[i].attributes["nolang_image"]))
							{
								days[j].sceneImagePath = allNodes.children[i].attributes["nolang_image"];
							}

							if (allNodes.children[i].HasAttribute("nolang_path") && !kUtils.StringEmpty(allNodes.children[i].attributes["nolang_path"]))
							{
								days[j].scenePath = allNodes.children[i].attributes["nolang_path"];
							}
						}
					}
				}
			}
		}
	}

	public virtual void LoadSceneTextures()
	{
		int i = 0;

		for (i = 0; i < days.Length; i++)
		{
			// Runs once after the date request has finished, so only the active day's image is
			// requested.
			if (days[i].active && days[i].sceneImage == null)
			{
				imageLoader.LoadImage(days[i].sceneImagePath);
			}
		}
	}

	public virtual void UpdateSceneTextures()
	{
		int i = 0;

		for (i = 0; i < days.Length; i++)
		{
			// Polls the loader each frame until the active day's image arrives; storing it in
			// sceneImage stops the polling.
			if (days[i].active && days[i].sceneImage == null && imageLoader.GetImage(days[i].sceneImagePath))
			{
				days[i].sceneImage = imageLoader.GetImage(days[i].sceneImagePath) as Texture2D;
				days[i].scenePanelMaterial.mainTexture = imageLoader.GetImage(days[i].sceneImagePath);
			}
		}
	}

	public virtual void MoveSelectedObject()
	{
		if (selectedObject != null)
		{
			// Lerps from the current transform toward nearPoint by a growing fraction, so the
			// motion eases in. At progress 1 the object lands exactly on nearPoint and this check
			// stops further updates.
			if (selectedObject.transform.position != nearPoint.position || selectedObject.transform.rotation != nearPoint.rotation || selectedObject.transform.localScale != nearPoint.localScale)
			{
				objectMoveProgress = Mathf.Clamp01(objectMoveProgress + Time.deltaTime * objectMoveSpeed);

				selectedObject.transform.position = Vector3.Lerp(selectedObject.transform.position, nearPoint.position, objectMoveProgress);
				selectedObject.transform.rotation = Quaternion.Lerp(selectedObject.transform.rotation, nearPoint.rotation, objectMoveProgress);
				selectedObject.transform.localScale = Vector3.Lerp(selectedObject.transform.localScale, nearPoint.localScale, objectMoveProgress);
			}
		}
	}

	public override void Start ()
	{
		base.Start();
		SetDayTexts();
		// Runs as a coroutine; the scene textures are requested once the days have their active
		// and visible state.
		StartCoroutine(SetActiveDaysAndLoadTextures());
	}

	private IEnumerator SetActiveDaysAndLoadTextures()
	{
		yield return StartCoroutine(SetActiveDays());
		LoadSceneTextures();
	}

	public override void Update()
	{
		base.Update();

		if (datasLoaded)
		{
			UpdateSceneTextures();
		}

		MoveSelectedObject();

		if (!datasLoaded)
		{
			LoadDatas();
		}
	}

	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
	}

	public override void DoExitLogic(bool needReset)
	{
		// Base exit logic is not called; the quiz buttons and the logic are reset only when
		// needReset is true.
		isActive = false;

		if (needReset)
		{
			if (windowQuiz)
			{
				windowQuiz.SetButtonState(QuizButtonState.None);
			}

			ResetLogic();
		}
	}

	public virtual void ObjectClick(GameObject objectReference)
	{
		if (isActive)
		{
			print("click: " + objectReference.name);
		}
		else
		{
			Debug.LogWarning("ObjectClick() called on inactive logic");
		}
	}

	public virtual void ObjectClick(object[] _params)
	{
		int i = 0;
		int j = 0;
		// The source must be an active day's dayObject, and no object may already be selected.
		GameObject source = _params[0] as GameObject;

		for (i = 0; i < days.Length; i++)
		{
			if (days[i].dayObject == source && days[i].active && selectedObject == null)
			{
				for (j = 0; j < days[i].animations.Length; j++)
				{
					// A clip is assigned only where animationClips has a non-null entry at the
					// same index; otherwise the animation plays its existing clip.
					if (days[i].animationClips.Length > j && days[i].animationClips[j] != null)
					{
						days[i].animations[j].clip = days[i].animationClips[j];
					}

					days[i].animations[j].Play();
				}

				selectedObject = days[i].dayObject;
				objectMoveProgress = 0.0f;

				for (j = 0; j < days.Length; j++)
				{
					days[j].dayTextObject.SetActive(false);
				}

				return;
			}
		}
	}

	public virtual void ScenePanelClick(object[] _params)
	{
		int i = 0;
		// Only an active day with this number reacts.
		int _day = System.Convert.ToInt32(_params[0]);

		for (i = 0; i < days.Length; i++)
		{
			if (days[i].dayNum == _day && days[i].active)
			{
				object[] loginParams =  { accountUsername, accountPassword };
				object[] sceneParams;
				string baseUri = "";
				string[] scenePathSplitted;

				RenderPlayer.renderPlayer.SetSpecialAccount(loginParams);

				// The content base path comes from the dbinit settings, then the service settings,
				// and otherwise stays empty.
				if (kJson.JsonContainsKey(kData.dbinit, "settings/menu3DContentAddress"))
				{
					baseUri = kJson.JsonToString(kData.dbinit["settings"]["menu3DContentAddress"]);
				}
				else if (kJson.JsonContainsKey(kData.service, "settings/menu3DContentAddress"))
				{
					baseUri = kJson.JsonToString(kData.service["settings"]["menu3DContentAddress"]);
				}

				// The last path segment names the bundle: "scenes/day5" gives bundle "day5" and
				// the path base URL + base path + "/scenes/day5".
				scenePathSplitted = days[i].scenePath.Split("/"[0]);

				sceneParams = new object[]{
					k.dataSource.GetBaseUrl() + baseUri + "/" + days[i].scenePath,// path
					scenePathSplitted[scenePathSplitted.Length - 1],// bundle name
					""
				};

				k.service.SendMessageToRenderPlayer("LoadBundle", sceneParams);

				return;
			}
		}
	}

	public override void OnLanguageChanged()
	{
		base.OnLanguageChanged();
	}

	public virtual void OnReady()
	{

	}
}
