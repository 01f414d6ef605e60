/*
 * Holds one exercise export option read from service JSON. JsonToObject fills the id, order and
 * visibility, maps the id to an ExerciseExportType, then loads active and inactive icons named
 * after that id from the current skin.
 */
using UnityEngine;
using System;
using LitJson;

[System.Serializable]
public class WindowExerciseExportItem
{
	public string id = "";
	public int order;
	public bool state;
	private bool visible;
	public ExerciseExportType type;

	public GUITextData label = new GUITextData();
	public string text = "";
	public string rawText = "";

	public Texture2D iconActive;
	public Texture2D iconInactive;

	public Rect rect;

	public void SetVisible(bool _visible)
	{
		visible = _visible;
	}

	public bool GetVisible()
	{
		return visible;
	}

	/// <summary>
	/// Null data leaves the item unchanged. A missing or unconvertible key is logged and ends
	/// parsing, which leaves fields already set in place and icons unloaded.
	/// </summary>
	public virtual void JsonToObject(string _id, JsonData jsonData)
	{
		if(jsonData != null)
		{
			try
			{
				this.id = _id;
				this.order = kJson.JsonToInt(jsonData["order"]);
				this.visible = kJson.JsonToBoolean(jsonData["visible"]);

				// Ids are case-sensitive; any unlisted id becomes None, but its icons are still
				// looked up.
				switch(id)
				{
					case "Choice": 
						type = ExerciseExportType.Choice; 
						break;
					case "Place": 
						type = ExerciseExportType.Place; 
						break;
					case "YesNo": 
						type = ExerciseExportType.YesNo; 
						break;
					case "Complete": 
						type = ExerciseExportType.Complete; 
						break;
					case "Pair": 
						type = ExerciseExportType.Pair; 
						break;
					case "Related": 
						type = ExerciseExportType.Related; 
						break;
					case "Quiz": 
						type = ExerciseExportType.Quiz; 
						break;
					default:
						type = ExerciseExportType.None; break;
				}
				
				LoadIcon();
			}
			catch(Exception)
			{
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE);
			}
		}
	}

	/// <summary>
	/// Asset names are the skin prefix, fixed text, the id, then Active or Inactive. Any exception
	/// is swallowed silently.
	/// </summary>
	public virtual void LoadIcon()
	{
		try
		{
			SkinStruct skin = kSkinManager.skin;
			iconActive = k.skinManager.LoadAsset(skin.prefix + "GUI Window Exercise Export Item Icon " + id + " Active", typeof(Texture2D)) as Texture2D;
			iconInactive = k.skinManager.LoadAsset(skin.prefix + "GUI Window Exercise Export Item Icon " + id + " Inactive", typeof(Texture2D)) as Texture2D;
		}
		catch(Exception)
		{
		}
	}
}
