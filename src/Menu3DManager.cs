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
