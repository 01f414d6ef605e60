/*
 * Describes one 3D scene entry: text metadata, a category parsed from a slash-separated path,
 * feature flags, folder paths, three image URLs and optional textures, with a serializable wrapper
 * holding an array of entries. The parameterized constructors set sceneFolder before building URLs
 * from it and from the base returned by app.server.CreateUrl(true). GetImage and IsNullOrEmpty
 * only read the stored fields.
 */
using System;
using UnityEngine;

[Serializable]
public class GalvoDex3DContainerStack
{
	public GalvoDex3DContainer[] containers;

	public GalvoDex3DContainerStack()
	{
		containers = new GalvoDex3DContainer[0];
	}

	/// <summary>
	/// Keeps the given array itself, so changes through either reference are seen by both.
	/// </summary>
	public GalvoDex3DContainerStack(GalvoDex3DContainer[] c)
	{
		containers = c;
	}

	public GalvoDex3DContainerStack(int i)
	{
		containers = new GalvoDex3DContainer[i];
	}
}

[Serializable]
public class GalvoDex3DContainer
{
	/// <summary>
	/// Booleans start false and strings start empty except shopUrl; limitRemaining starts at zero.
	/// </summary>
	[Serializable]
	public class GalvoDexSceneAccessDataStruct
	{
		public bool valid				= false;
		public bool showDialog			= false;
		public bool accessValid			= false;
		public int limitRemaining;
		public string accessReason		= "";
		public string limitResetDate	= "";
		public string shopUrl			= "http://www.store.example/shop.php?cmd=software_details&type=app";
		public string username			= "";
	}

	public GameObject obj;


	public string title;
	public string description;
	public string extraItemName;
	public string lexikonID;
	public string iconImageUrl;
	public string smallImageUrl;
	public string fullImageUrl;

	public Texture2D rawImage;
	public Texture2D iconImage;
	public Texture2D smallImage;
	public Texture2D fullImage;

	public bool accessible; //on mobile api response
	public bool isFree; //on mobile api response

	public string sceneId;

	public CatType category;
	public string categoryInString;
	public string categoryPath;

	public GalvoDexAppProject project;

	public bool animations;
	public bool narration;
	public bool animAndNar;
	public bool vr;
	public bool exercise;
	public bool walk;
	public bool game;

	public Sprite[] coruselImages;
	public string[] screenshotTitleArray;
	public string sceneFolder;
	public string screenshotFolder;

	#region Constructors
	/// <summary>
	/// Every string starts empty and category starts as None, so IsNullOrEmpty reports true; the
	/// arrays and textures stay null.
	/// </summary>
	public GalvoDex3DContainer()
	{
		extraItemName = string.Empty;

		title = string.Empty;
		description = string.Empty;
		lexikonID = string.Empty;

		sceneId = string.Empty;
		accessible = false;
		categoryPath = string.Empty;
		category = CatType.None;
		categoryInString = string.Empty;
		sceneFolder = string.Empty;

		iconImageUrl = string.Empty;
		smallImageUrl = string.Empty;
		fullImageUrl = string.Empty;

		isFree = false;
	}

	/// <summary>
	/// This overload never sets sceneId, so IsNullOrEmpty reports true until sceneId is assigned.
	/// </summary>
	public GalvoDex3DContainer(string _extraItemName, string _title, string _description, bool _accessible,
		bool _isFree, string _sceneFolder, string _lexikonId)
	{
		extraItemName = _extraItemName;
		sceneFolder = _sceneFolder;
		screenshotFolder = _sceneFolder + "/preview";

		screenshotTitleArray = new string[3];
		coruselImages = new Sprite[0];

		title = _title;
		description = _description;
		lexikonID = _lexikonId;

		app.manager.GetSessionID();
		// Icon and full URLs use fixed file names inside sceneFolder, while the small one is keyed
		// by lexikonID, e.g. "L1" gives base + "/thumbnail/L1_wide_normal.jpg".
		iconImageUrl = app.server.CreateUrl (true) + "/" + sceneFolder + "/110.jpg";
		smallImageUrl = app.server.CreateUrl (true) + "/thumbnail/" + lexikonID + "_wide_normal.jpg";
		fullImageUrl = app.server.CreateUrl (true) + "/" + sceneFolder + "/960.jpg";

		accessible = _accessible;
		isFree = _isFree;
	}

	public GalvoDex3DContainer(string extraItemName, string title,
		string description, bool isFree, string lexikonID, string sceneID, string category)
	{
		this.extraItemName = extraItemName;

		this.title = title;
		this.description = description;
		this.lexikonID = lexikonID;

		this.sceneId = sceneID;
		accessible = true;
		categoryPath = category;

		if(!string.IsNullOrEmpty(categoryPath))
		{
			// Only the first segment picks the enum value: "Biology/Cells" needs a CatType member
			// named Biology, else Enum.Parse throws ArgumentException; names match
			// case-sensitively.
			this.category = (CatType) Enum.Parse(typeof(CatType), categoryPath.Split('/')[0]);
			categoryInString = categoryPath.Split('/')[0];
			// With sceneID "s1" this gives "elnono3D/Biology/Cells/s1".
			sceneFolder = "elnono3D/" + categoryPath + "/" + sceneID;
		}
		// After an empty path sceneFolder is still null, which concatenation treats as empty,
		// giving "/preview".
		screenshotFolder = sceneFolder + "/preview";

		iconImageUrl = app.server.CreateUrl (true) + "/" + sceneFolder + "/110.jpg";
		smallImageUrl = app.server.CreateUrl (true) + "/thumbnail/" + lexikonID + "_wide_normal.jpg";
		fullImageUrl = app.server.CreateUrl (true) + "/" + sceneFolder + "/960.jpg";

		this.isFree = isFree;
	}

	public GalvoDex3DContainer(string extraItemName, string title,
		string description, bool isFree, string lexikonID, string sceneID, string category,
		Texture2D icon, Texture2D small, Texture2D full)
	{
		this.extraItemName = extraItemName;

		this.title = title;
		this.description = description;
		this.lexikonID = lexikonID;

		this.sceneId = sceneID;
		accessible = true;
		categoryPath = category;

		if(!string.IsNullOrEmpty(categoryPath))
		{
			this.category = (CatType) Enum.Parse(typeof(CatType), categoryPath.Split('/')[0]);
			categoryInString = categoryPath.Split('/')[0];
			sceneFolder = "elnono3D/" + categoryPath + "/" + sceneID;
		}

		// Stores the passed textures where GetImage looks for them.
		if(smallImage == null) { smallImage = small; }
		if(iconImage == null) { iconImage = icon; }
		if(fullImage == null) { fullImage = full; }

		screenshotFolder = sceneFolder + "/preview";

		iconImageUrl = app.server.CreateUrl (true) + "/" + sceneFolder + "/110.jpg";
		smallImageUrl = app.server.CreateUrl (true) + "/thumbnail/" + lexikonID + "_wide_normal.jpg";
		fullImageUrl = app.server.CreateUrl (true) + "/" + sceneFolder + "/960.jpg";

		this.isFree = isFree;
	}
	#endregion


	#region Public methods
	/// <summary>
	/// True when sceneId is null or empty, or when title and description are both empty; title "A",
	/// description "" and sceneId "" give true.
	/// </summary>
	public virtual bool IsNullOrEmpty() {
		if((string.IsNullOrEmpty(title) && string.IsNullOrEmpty(description)) || string.IsNullOrEmpty(sceneId))
			return true;
		else
			return false;
	}

	/// <summary>
	/// Returns the first non-null texture in icon, small, full order; Unity's null comparison also
	/// treats destroyed textures as null, so they are skipped.
	/// </summary>
	public virtual Texture2D GetImage () {
		if(iconImage != null)
			return iconImage;
		else if(smallImage != null)
			return smallImage;
		else if(fullImage != null)
			return fullImage;
		else {
			Debug.Log ("Ez null");
			return null;
		}


	}
	#endregion
}
