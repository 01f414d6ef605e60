/*
 * Reads image entries from child xmlChildIndex of the language data XML into groups and loads them
 * through the sibling ImageLoader. It gives each renderer the loaded texture whose file path
 * contains its name. OnReady parses the XML and then applies textures, while Update and OnEnable
 * poll for images and reapply them on every call. On a language change the XML is read again,
 * known entries are updated in place, and multilanguage entries are reset to load again.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
public class ExternalTextureManager : MonoBehaviour
{
	[HideInInspector] public string additionalProperties;
	public ExternalTextureRendererStruct[] rendererData = new ExternalTextureRendererStruct[0];
	public int xmlChildIndex = 0;
	
	protected ExternalTextureGroupStruct[] imageGroupData = new ExternalTextureGroupStruct[0];
	protected ImageLoader imageLoader;
	/// <summary>
	/// These are the XML attribute names read for an entry's file path, title and multilanguage
	/// flag.
	/// </summary>
	protected string ATTR_FILE_PATH = "nolang_file";
	protected string ATTR_TITLE = "cim";
	protected string ATTR_MULTILANG = "nolang_multilang";
	
	
	public virtual void Awake()
	{
		imageLoader = GetComponent<ImageLoader>();
	}

	public virtual void OnReady()
	{
		GetXMLData();
		UpdateImages();
		ApplyTexture();
	}

	public virtual void OnLanguageChanged(object[] _params)
	{
		GetXMLData();
		ReloadImages();
	}
	
	public virtual void OnEnable()
	{
		UpdateImages();
		ApplyTexture();
	}
	
	public virtual void Update()
	{
		UpdateImages();
		ApplyTexture();
	}
	
	/// <summary>
	/// For each renderer, takes the first loaded image, in group order, whose filePath contains
	/// textureName + "."; "logo" matches "img/logo.png" and also "img/biglogo.png". A renderer with
	/// no match keeps its previous texture. Then every renderer applies its texture.
	/// </summary>
	public virtual void ApplyTexture()
	{
		int a = 0, b = 0, c = 0;
		bool ready;
		
		for (a = 0; a < rendererData.Length; ++a)
		{
			ready = false;
			for (b = 0; b < imageGroupData.Length; ++b)
			{
				for (c = 0; c < imageGroupData[b].imageData.Length; ++c)
				{
					if (imageGroupData[b].imageData[c].image != null)
					{
						
						if (imageGroupData[b].imageData[c].filePath.IndexOf(rendererData[a].textureName + ".") > -1)
						{
							rendererData[a].texture = imageGroupData[b].imageData[c].image;
							ready = true;
						}
					}
					if (ready)
					{
						break;
					}
				}
				if (ready)
				{
					break;
				}
			}
		}
		for (a = 0; a < rendererData.Length; ++a)
		{
			rendererData[a].ApplyTexture();
		}
	}
	
	#region IMAGE DATA CALLS

	/// <summary>
	/// Asks the loader for every entry still in the None state; this method does not change
	/// loadingState itself.
	/// </summary>
	public virtual void UpdateImages()
	{
		int a = 0, b = 0;
	
		// update image data loading states if needed
		for (a = 0; a < imageGroupData.Length; ++a)
		{
			for (b = 0; b < imageGroupData[a].imageData.Length; ++b)
			{
				if (imageGroupData[a].imageData[b].loadingState == ExternalTextureLoadingState.None)
				{
					imageGroupData[a].imageData[b].image = imageLoader.GetImage(imageGroupData[a].imageData[b].filePath, imageGroupData[a].imageData[b].multiLanguage);
				}
			}
		}
	}
	
	/// <summary>
	/// Puts only multilanguage entries back to None so that UpdateImages requests them again.
	/// </summary>
	public virtual void ReloadImages()
	{
		int a = 0, b = 0;
	
		// update image data loading states if needed
		for (a = 0; a < imageGroupData.Length; ++a)
		{
			for (b = 0; b < imageGroupData[a].imageData.Length; ++b)
			{
				if (imageGroupData[a].imageData[b].multiLanguage)
				{
					imageGroupData[a].imageData[b].loadingState = ExternalTextureLoadingState.None;
				}
			}
		}
	}

	/// <summary>
	/// If the node's first child has no children, the node itself is one group; otherwise each
	/// child is a group. It logs a warning and stops when xmlChildIndex is out of range.
	/// </summary>
	public virtual void GetXMLData()
	{
		int i;
		if(kData.language.dataXML.children.Length <= xmlChildIndex)
		{
			Debug.LogWarning(this.GetType().Name + " - k.data.language.dataXML.children.Length <= xmlChildIndex");
			return;
		}
		XMLNode node = kData.language.dataXML.children[xmlChildIndex];
		
		if(node == null)
			return;

		if(node.children.Length == 0)
			return;
		
		if(node.children[0].children.Length == 0)
		{
			AddImageGroupData(node);
			return;
		}
		
		for (i = 0; i < node.children.Length; ++i)
		{
			AddImageGroupData(node.children[i]);
		}
	}
	
	/// <summary>
	/// Entries whose path is already known only get their title and flag updated. New entries go
	/// into a fresh group, which is appended only if it is not empty. An empty or missing title on
	/// the entry falls back to the parent's title attribute.
	/// </summary>
	public virtual void AddImageGroupData(XMLNode node)
	{
		int i;
		
		ExternalTextureGroupStruct data = new ExternalTextureGroupStruct();
		
		for (i = 0; i < node.children.Length; ++i)
		{
			if(node.children[i].HasAttribute(ATTR_FILE_PATH))
			{
				Vector2 oldLanguageImageIndex = GetImageIndexByFilePath(node.children[i].attributes[ATTR_FILE_PATH]);
				string filePath = node.children[i].attributes[ATTR_FILE_PATH];
				string imageTitle = "";
				bool multilanguage = false;
				
				if (node.children[i].HasAttribute(ATTR_MULTILANG) && node.children[i].attributes[ATTR_MULTILANG] == "1")
				{
					multilanguage = true;
				}
				
				if (node.children[i].HasAttribute(ATTR_TITLE) && node.children[i].attributes[ATTR_TITLE] != "")
				{
					imageTitle = node.children[i].attributes[ATTR_TITLE];
				}
				else if(node.HasAttribute(ATTR_TITLE))
				{
					imageTitle = node.attributes[ATTR_TITLE];
				}
				
				if (k.data.IsRightToLeft())
				{
					imageTitle = kConverter.TextToRTL(imageTitle);
				}
				
				if (oldLanguageImageIndex != new Vector2(-1, -1))
				{
					int oldLanguageGroupId = Mathf.FloorToInt(oldLanguageImageIndex.x);
					int oldLanguageItemId = Mathf.FloorToInt(oldLanguageImageIndex.y);
					
					imageGroupData[oldLanguageGroupId].imageData[oldLanguageItemId].title = imageTitle;
					imageGroupData[oldLanguageGroupId].imageData[oldLanguageItemId].multiLanguage = multilanguage;
				}
				else
				{
					ExternalTextureStruct image = new ExternalTextureStruct(imageTitle, filePath);
					image.multiLanguage = multilanguage;
					data.AddImage(image);
				}
			}
		}
		
		if (data.imageData.Length != 0)
		{
			imageGroupData = imageGroupData.Concat(new ExternalTextureGroupStruct[] { data }).ToArray();
		}
	}

	/// <summary>
	/// Returns (group, item), or (-1, -1) when nothing matches. A stored "img/a.png" matches
	/// "languages/en/img/a.png" when languageId is "en".
	/// </summary>
	public virtual Vector2 GetImageIndexByFilePath(string _filePath)
	{
		int i = 0, j = 0;
		Vector2 image = new Vector2(-1, -1);
		
		for (i = 0; i < imageGroupData.Length; ++i)
		{
			for (j = 0; j < imageGroupData[i].imageData.Length; ++j)
			{
				if (imageGroupData[i].imageData[j].filePath == _filePath || GetLanguagePath() + imageGroupData[i].imageData[j].filePath == _filePath)
				{
					return new Vector2(i, j);
				}
			}
		}
		return image;
	}

	public virtual string GetLanguagePath()
	{
		return "languages/" + kGlobals.languageId + "/";
	}

	#endregion
}
