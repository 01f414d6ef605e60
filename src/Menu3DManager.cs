using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class Menu3DImageDownloadQueueData
{
	public Menu3DImagePreview					preview;
	public float								railSegmentIndex		= 0.0f;
	
	public RenderPlayerMenuProjectData			projectData;
	
	public float								scrollPosition			= 0.0f;
	
	/// <summary>
	/// One constructor fills only projectData and scrollPosition, the other only preview and
	/// railSegmentIndex; the fields the chosen constructor skips keep their defaults.
	/// </summary>
	public Menu3DImageDownloadQueueData(RenderPlayerMenuProjectData projectData, float scrollPosition)
	{
		this.projectData	= projectData;
		this.scrollPosition	= scrollPosition;
	}
	
	public Menu3DImageDownloadQueueData(Menu3DImagePreview preview, float railSegmentIndex)
	{
		this.preview			= preview;
		this.railSegmentIndex	= railSegmentIndex;
	}
}

[Serializable]
public class Menu3DCategoryData
{
	public string												name;
	public Texture2D											image;
	public RenderPlayerMenuSyntheticCategoryType				type;
	
	/// <summary>
	/// The image is not set here and stays null until assigned elsewhere.
	/// </summary>
	public Menu3DCategoryData(RenderPlayerMenuSyntheticCategoryData syntheticCategoryData)
	{
		name					= syntheticCategoryData.name;
		type					= syntheticCategoryData.type;
	}
}

[Serializable]
public class Menu3DManagerLanguageStruct
{
	public string												id;
	public Texture2D											image;
	
	public Menu3DManagerLanguageStruct(string _id)
	{
		id				= _id;
	}
	
	/// <summary>
	/// For id "en" this gives "Assets/Resources/flags/large/flag_en.png"; the path starts at the
	/// project root, not at a Resources folder.
	/// </summary>
	public virtual string GetImagePath()
	{
		string				fileName	= "";
		string				filePath	= "";
		string				dir			= "Assets/Resources/flags/large/";
		string				prefix		= "flag_";
		
		string				postfix		= ".png";
		
		filePath				= dir;
		fileName				= prefix  + id + postfix;
		
		
		return filePath + fileName;
	}
}

[Serializable]
public class Menu3DManagerIconStruct
{
	public string												id;
	public Texture2D											image;
	
	public Menu3DManagerIconStruct(string _id)
	{
		id				= _id;
	}
	
	/// <summary>
	/// For id "3" this gives "Assets/Resources/filter_icons/Filter Icon 3 Disabled.png", spaces
	/// included.
	/// </summary>
	public virtual string GetImagePath()
	{
		string				fileName	= "";
		string				filePath	= "";
		string				dir			= "Assets/Resources/filter_icons/";
		string				suffix		= " Disabled";
		
		string				extention		= ".png";
		
		filePath				= dir;
		fileName				= "Filter Icon " + id + suffix + extention;
		
		
		return filePath + fileName;
	}
}

[Serializable]
public class Menu3DManagerSettingsDebugStruct
{
	public float											categoryLineOffset	= 1.0f;
}

[Serializable]
public class Menu3DManagerSettingsStruct
{
	public Renderer											scenePlane;
	public string[]											excludedScenes		= new string[0];
	
	public string											sceneImageDir;	
	
	public GameObject										categoriesParent;
	public GameObject										wallsParent;
	public GameObject										scenesParent;
	
	/// <summary>
	/// Templates that category, preview and scene tiles and their rotating planes are copied from.
	/// </summary>
	public Menu3DElement									elementDummy;

	public RenderPlayerMenuData								projectDummy;
	
	public Menu3DImage										imageScenePrototype;
	public Menu3DImagePreview								imagePreviewPrototype;
	public Menu3DImageCategory								imageCategoryPrototype;
	
	public Menu3DCameraTransformField						transformFieldPrototype;
	
	public Menu3DImageCategoryRotatingPlane					rotatingPlanePrototype;
	public Menu3DWall										wallPrototype;
	
	public Material											mainCategoryBackground;
	public Material											subCategoryBackground;

	public Menu3DManagerSettingsDebugStruct					debug				= new Menu3DManagerSettingsDebugStruct();
	
	public Texture2D										missingImage;
}

[Serializable]
public class Menu3DManagerEditStruct
{
	/// <summary>
	/// Editor helper switches that the edit tools read.
	/// </summary>
	public bool												createScenes					= false;
	public bool												createCategories				= false;
	
	public bool												printCategoryData				= false;
	public bool												printM3dCategoryXml				= false;
	
	public Menu3DCategory									createWall;
	
	public bool												updateReferences				= false;
	public RenderPlayerMenuProjectData						findScene;
	public RenderPlayerMenuProjectData[]					findScenes						= new RenderPlayerMenuProjectData[0];
	
	public RenderPlayerMenuMainCategoryData					findMainCategory;
	public RenderPlayerMenuMainCategoryData[]				findMainCategories				= new RenderPlayerMenuMainCategoryData[0];
	
	public RenderPlayerMenuSubCategoryData					findSubCategory;
	public RenderPlayerMenuSubCategoryData[]				findSubCategories				= new RenderPlayerMenuSubCategoryData[0];
	
	public RenderPlayerMenuSyntheticCategoryData			findSyntheticCategory;
	public RenderPlayerMenuSyntheticCategoryData[]			findSyntheticCategories			= new RenderPlayerMenuSyntheticCategoryData[0];
	
	public RenderPlayerMenuDataManager						useRenderPlayerMenuDataManager;
	
	public bool												replaceDeprecatedReferences		= false;
	
	public bool												updateMaterials					= false;
	
	public bool												initStarterId					= false;
}

[Serializable]
public class Menu3DManagerDataStruct
{
	public TextAsset										sceneData;
	public TextAsset										sceneTagData;
	public TextAsset										categoryData;
	
	public Menu3DManagerSettingsStruct						settings						= new Menu3DManagerSettingsStruct();
	public Menu3DManagerEditStruct							edit							= new Menu3DManagerEditStruct();
}

/// <summary>
/// The 3D project menu: walls of project images along rail curves, one camera per wall, the
/// scenes (one per project) and the categories. It answers the rail arithmetic of the cameras and
/// images (indexes along a closed rail of curveSegmentPoints), finds scenes and categories for
/// their data, loads the project images nearest to the view first and starts a project when it is
/// picked.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class Menu3DManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Menu3DManagerDataStruct data = new Menu3DManagerDataStruct();

	public Menu3DWall[] walls = new Menu3DWall[0];
	public Menu3DWall mainWall;
	[HideInInspector]
	public Menu3DWall currentWall;

	public Menu3DScene[] scenes = new Menu3DScene[0];
	public Menu3DCategory[] categories = new Menu3DCategory[0];
	public Menu3DCategoryData[] categoryData = new Menu3DCategoryData[0];
	public Menu3DManagerLanguageStruct[] languages = new Menu3DManagerLanguageStruct[0];
	public Menu3DManagerIconStruct[] icons = new Menu3DManagerIconStruct[0];

	public Menu3DFilterDisplayManager filterDisplayManager;

	/// <summary>
	/// How many project images download at the same time.
	/// </summary>
	public int maximumImageDownloads = 2;

	protected Camera dummyCamera;
	protected Menu3DTextPoolManager menu3DTextPoolManager;
	protected System.Collections.Generic.List<RenderPlayerMenuProjectData> imageDownloadQueue = new System.Collections.Generic.List<RenderPlayerMenuProjectData>();
	protected System.Collections.Generic.List<RenderPlayerMenuProjectData> imageDownloads = new System.Collections.Generic.List<RenderPlayerMenuProjectData>();

	public virtual void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (walls.Length == 0)
		{
			walls = data.settings.wallsParent ? data.settings.wallsParent.GetComponentsInChildren<Menu3DWall>(true) : FindObjectsOfType<Menu3DWall>();
		}
		if (!mainWall && walls.Length > 0)
		{
			mainWall = walls[0];
		}
		if (scenes.Length == 0)
		{
			scenes = data.settings.scenesParent ? data.settings.scenesParent.GetComponentsInChildren<Menu3DScene>(true) : FindObjectsOfType<Menu3DScene>();
		}
		if (categories.Length == 0)
		{
			categories = data.settings.categoriesParent ? data.settings.categoriesParent.GetComponentsInChildren<Menu3DCategory>(true) : FindObjectsOfType<Menu3DCategory>();
		}
		if (languages.Length == 0 || icons.Length == 0)
		{
			CollectLanguagesAndIcons();
		}
		if (!filterDisplayManager)
		{
			filterDisplayManager = FindObjectOfType<Menu3DFilterDisplayManager>();
		}
	}

	/// <summary>
	/// One language and one icon entry for each id that a scene's project lists.
	/// </summary>
	public virtual void CollectLanguagesAndIcons()
	{
		foreach (Menu3DScene scene in scenes)
		{
			if (scene && scene.projectData)
			{
				foreach (string languageId in scene.projectData.languages)
				{
					if (GetLanguageIndex(languageId) < 0)
					{
						Array.Resize(ref languages, languages.Length + 1);
						languages[languages.Length - 1] = new Menu3DManagerLanguageStruct(languageId);
					}
				}
				foreach (string iconId in scene.projectData.icons)
				{
					if (GetIconStruct(iconId) == null)
					{
						Array.Resize(ref icons, icons.Length + 1);
						icons[icons.Length - 1] = new Menu3DManagerIconStruct(iconId);
					}
				}
			}
		}
	}

	public virtual void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		UpdateCurrentWall();
		UpdateImageDownloads();
	}

	/// <summary>
	/// The current wall is the one whose camera is the current camera.
	/// </summary>
	public virtual void UpdateCurrentWall()
	{
		kCameraControl currentCamera = k.cameraManager ? k.cameraManager.GetCurrentCamera() : null;
		foreach (Menu3DWall wall in walls)
		{
			if (wall && wall.menu3DCamera && wall.menu3DCamera == currentCamera)
			{
				currentWall = wall;
				return;
			}
		}
		if (!currentWall)
		{
			currentWall = mainWall;
		}
	}

	#region Finding

	public virtual Menu3DScene FindScene(RenderPlayerMenuProjectData projectData)
	{
		foreach (Menu3DScene scene in scenes)
		{
			if (scene && scene.projectData == projectData)
			{
				return scene;
			}
		}
		return null;
	}

	public virtual Menu3DCategory FindSyntheticCategory(RenderPlayerMenuSyntheticCategoryData syntheticCategoryData)
	{
		foreach (Menu3DCategory category in categories)
		{
			if (category && category.syntheticCategoryData == syntheticCategoryData)
			{
				return category;
			}
		}
		return null;
	}

	public virtual Menu3DCategoryData GetCategoryData(RenderPlayerMenuSyntheticCategoryType type)
	{
		foreach (Menu3DCategoryData category in categoryData)
		{
			if (category != null && category.type == type)
			{
				return category;
			}
		}
		return null;
	}

	public virtual Menu3DManagerLanguageStruct GetLanguageStruct(string id)
	{
		int index = GetLanguageIndex(id);
		return index > -1 ? languages[index] : null;
	}

	public virtual int GetLanguageIndex(string id)
	{
		for (int i = 0; i < languages.Length; i++)
		{
			if (languages[i] != null && languages[i].id == id)
			{
				return i;
			}
		}
		return -1;
	}

	public virtual Menu3DManagerIconStruct GetIconStruct(string id)
	{
		foreach (Menu3DManagerIconStruct icon in icons)
		{
			if (icon != null && icon.id == id)
			{
				return icon;
			}
		}
		return null;
	}

	public virtual Menu3DTextPoolManager GetMenu3DTextPoolManager()
	{
		if (!menu3DTextPoolManager)
		{
			menu3DTextPoolManager = FindObjectOfType<Menu3DTextPoolManager>();
		}
		return menu3DTextPoolManager;
	}

	/// <summary>
	/// A disabled camera that the menu cameras use to try out where a glide will end.
	/// </summary>
	public virtual Camera GetDummyCamera()
	{
		if (!dummyCamera)
		{
			GameObject dummy = new GameObject("Menu3DDummyCamera");
			dummy.transform.parent = transform;
			dummyCamera = dummy.AddComponent<Camera>();
			dummyCamera.enabled = false;
		}
		return dummyCamera;
	}

	public virtual bool IsSceneInArray(Menu3DScene scene, Menu3DScene[] array)
	{
		return Array.IndexOf(array, scene) > -1;
	}

	public virtual bool IsIntInArray(int value, int[] array)
	{
		return Array.IndexOf(array, value) > -1;
	}

	#endregion

	#region Objects

	public virtual void SetLayer(GameObject target, int layer)
	{
		target.layer = layer;
		foreach (Transform child in target.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	public virtual void DestroyChildren(GameObject parent)
	{
		for (int i = parent.transform.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.transform.GetChild(i).gameObject;
			if (Application.isPlaying)
			{
				Destroy(child);
			}
			else
			{
				DestroyImmediate(child);
			}
		}
	}

	/// <summary>
	/// Links a sub wall to the main wall through the wall's transform field, so flights between
	/// them go through the matching fields.
	/// </summary>
	public virtual void SetupFieldMatchData(Menu3DWall subWall, Menu3DWall _mainWall, RenderPlayerMenuSyntheticCategoryData syntheticCategory, Menu3DCameraTransformField transformField)
	{
		if (transformField)
		{
			transformField.wall = subWall;
			transformField.mainWall = _mainWall;
			transformField.syntheticCategory = syntheticCategory;
			transformField.AddFieldMatchData(subWall, _mainWall);
		}
	}

	#endregion

	#region Rail arithmetic

	/// <summary>
	/// index wrapped into 0 .. length; e.g. -1 of 10 gives 9.
	/// </summary>
	public virtual float GetModuloIndex(float index, int length)
	{
		if (length <= 0)
		{
			return index;
		}
		float result = index % length;
		if (result < 0)
		{
			result += length;
		}
		return result;
	}

	/// <summary>
	/// index wrapped into the same lap of the rail as reference; e.g. 2 of 10 with reference 23
	/// gives 22.
	/// </summary>
	public virtual float GetModuloIndex(float index, int length, float reference)
	{
		if (length <= 0)
		{
			return index;
		}
		return GetModuloIndex(index, length) + Mathf.Floor(reference / length) * length;
	}

	/// <summary>
	/// The signed shortest way from index from to index to along a closed rail of length points;
	/// e.g. from 9 to 1 of 10 gives 2.
	/// </summary>
	public virtual float GetIndexDistance(float from, float to, int length)
	{
		if (length <= 0)
		{
			return to - from;
		}
		float distance = GetModuloIndex(to - from, length);
		if (distance > length * 0.5f)
		{
			distance -= length;
		}
		return distance;
	}

	/// <summary>
	/// The (fractional) index of the point of the rail nearest to position; -1 without a rail.
	/// </summary>
	public virtual float GetRailSegmentIndex(Vector3 position, PathCurve curve)
	{
		if (!curve || curve.data.curveSegmentPoints.Length == 0)
		{
			return -1f;
		}

		Vector3[] points = curve.data.curveSegmentPoints;
		float bestIndex = 0f;
		float bestDistance = Mathf.Infinity;
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 a = points[i];
			Vector3 b = points[(i + 1) % points.Length];
			Vector3 segment = b - a;
			float t = segment.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, segment) / segment.sqrMagnitude) : 0f;
			float distance = Vector3.Distance(position, a + segment * t);
			if (distance < bestDistance)
			{
				bestDistance = distance;
				bestIndex = i + t;
			}
		}
		return GetModuloIndex(bestIndex, points.Length);
	}

	/// <summary>
	/// The point of the line from lineStart to lineEnd nearest to point.
	/// </summary>
	public virtual Vector3 ClosestPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
	{
		Vector3 line = lineEnd - lineStart;
		if (line.sqrMagnitude == 0f)
		{
			return lineStart;
		}
		float t = Mathf.Clamp01(Vector3.Dot(point - lineStart, line) / line.sqrMagnitude);
		return lineStart + line * t;
	}

	/// <summary>
	/// Where the ray of the current camera through the screen point hits the current wall;
	/// Vector3.zero when it hits nothing.
	/// </summary>
	public virtual Vector3 GetHitPosition(Vector2 screenPosition)
	{
		kCameraControl currentCamera = k.cameraManager ? k.cameraManager.GetCurrentCamera() : null;
		if (!currentCamera || !currentCamera.GetComponent<Camera>())
		{
			return Vector3.zero;
		}

		int layerMask = currentWall ? (1 << currentWall.gameObject.layer) : ~0;
		RaycastHit hit;
		if (Physics.Raycast(currentCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f)), out hit, Mathf.Infinity, layerMask))
		{
			return hit.point;
		}
		return Vector3.zero;
	}

	#endregion

	#region Projects

	/// <summary>
	/// Opens the project through the player, as the 2D menu does.
	/// </summary>
	public virtual void StartScene(RenderPlayerMenuProjectData projectData)
	{
		string mainCategory = projectData.mainCategory ? projectData.mainCategory.id : "";
		string subCategory = projectData.subCategory ? projectData.subCategory.id : "";
		RenderPlayer.renderPlayer.OpenSceneFrom3DMenu(mainCategory, subCategory, projectData.id);
	}

	/// <summary>
	/// The image of a project shown in the search list is due the sooner, the nearer its entry is
	/// to the scroll position.
	/// </summary>
	public virtual void UpdateProjectScrollPositionDifference(RenderPlayerMenuProjectData projectData, float entryPosition, float scrollPosition)
	{
		QueueImage(projectData, Mathf.Abs(entryPosition - scrollPosition));
	}

	/// <summary>
	/// The image of a project on a wall is due the sooner, the nearer it is along the rail to the
	/// camera.
	/// </summary>
	public virtual void UpdateProjectRailIndexDifference(Menu3DImagePreview preview, float previewRailSegmentIndex, float cameraRailSegmentIndex)
	{
		if (preview)
		{
			QueueImage(preview.data as RenderPlayerMenuProjectData, Mathf.Abs(previewRailSegmentIndex - cameraRailSegmentIndex));
		}
	}

	public virtual void QueueImage(RenderPlayerMenuProjectData projectData, float priority)
	{
		if (!projectData || projectData.image || projectData.imageState == RenderPlayerMenuProjectDataImageState.Error)
		{
			return;
		}
		projectData.imageLoadingPriority = priority;
		if (!imageDownloadQueue.Contains(projectData) && !imageDownloads.Contains(projectData))
		{
			imageDownloadQueue.Add(projectData);
		}
	}

	/// <summary>
	/// Starts the most urgent queued image downloads, at most maximumImageDownloads at a time.
	/// </summary>
	public virtual void UpdateImageDownloads()
	{
		imageDownloads.RemoveAll(projectData => !projectData || projectData.imageState != RenderPlayerMenuProjectDataImageState.Downloading);

		while (imageDownloads.Count < maximumImageDownloads && imageDownloadQueue.Count > 0)
		{
			RenderPlayerMenuProjectData next = null;
			foreach (RenderPlayerMenuProjectData projectData in imageDownloadQueue)
			{
				if (projectData && (next == null || projectData.imageLoadingPriority < next.imageLoadingPriority))
				{
					next = projectData;
				}
			}
			imageDownloadQueue.RemoveAll(projectData => !projectData || projectData == next);
			if (next == null)
			{
				break;
			}
			imageDownloads.Add(next);
			next.imageState = RenderPlayerMenuProjectDataImageState.Downloading;
			StartCoroutine(next.LoadImage(next.GetImagePath()));
		}
	}

	#endregion
}
