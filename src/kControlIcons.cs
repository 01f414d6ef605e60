/*
 * Describes the control-bar icons and keeps them in a shared static array. ControlIconStruct holds
 * one icon's id, style, order, visibility, state and enabled and disabled textures, reads itself
 * from JSON, and loads its textures from the current skin. kControlIcons builds the array once
 * from the dbinit "controlIcons" entries, then appends a VR icon and, when the exercise setting is
 * on, AddTask and GiveTask icons, and sorts everything by order. Lookups go by id; visibility and
 * state changes clear the cached rect, and visibility changes made through kControlIcons also ask
 * k.controlBar to redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
public class ControlIconStruct
{
	public string id = "";
	public ControlIconStyle style;
	public int order;
	public bool visible;
	public bool state;
	/// <summary>
	/// Set back to kConstants.NULLRECT by every SetVisible, SetState and ResetRect call.
	/// </summary>
	public Rect rect = kConstants.NULLRECT;
	public Texture2D iconDisabled;
	public Texture2D iconEnabled;

	/// <summary>
	/// Style is assigned before SetVisible so the kiosk-mode rule sees it; textures load
	/// immediately.
	/// </summary>
	public ControlIconStruct(string _id, ControlIconStyle _style, int _order, bool _visible, bool _state)
	{
		id = _id;
		style = _style;
		order = _order;
		SetVisible (_visible);
		state = _state;

		LoadIcons();
	}

	/// <summary>
	/// Used by CreateIconsArray, which fills the fields afterwards through JsonToObject.
	/// </summary>
	public ControlIconStruct()
	{
	}

	public virtual void JsonToObject(string _id, JsonData jsonData)
	{
		// A null entry leaves the icon unchanged. A missing key throws and is logged; fields
		// assigned before it keep their new values, and textures are not loaded.
		if (jsonData != null)
		{
			try
			{
				id = _id;
				style = IconStyleToEnum(kJson.JsonToString(jsonData["style"]));
				order = kJson.JsonToInt (jsonData ["order"]);
				SetVisible(kJson.JsonToBoolean (jsonData ["visible"]));

				LoadIcons();
			}
			catch (Exception)
			{
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT);
			}
		}
	}

	public virtual void SetVisible(bool _visible)
	{
		// In kiosk mode a search icon is always hidden, whatever value is passed.
		if (kGlobals.kioskMode)
		{
			if (kUtils.StringsEqual(IconStyleToString(style), "search"))
			{
				_visible = false;
			}
		}

		visible = _visible;
		ResetRect ();
	}

	public virtual void SetState(bool _state)
	{
		state = _state;
		ResetRect ();
	}

	public virtual bool GetState()
	{
		return state;
	}
	
	public virtual void ResetRect ()
	{
		rect = kConstants.NULLRECT;
	}

	public virtual void ReloadIcons()
	{
		LoadIcons();
	}

	public virtual ControlIconStyle IconStyleToEnum(string styleName)
	{
		// Matches the JSON style name exactly with ==; an empty or unknown name gives None, which
		// LoadIcons skips.
		ControlIconStyle retValue = ControlIconStyle.None;

		if (!kUtils.StringEmpty(styleName))
		{
			if (styleName == "image")
			{
				retValue = ControlIconStyle.Image;
			}
			if (styleName == "info")
			{
				retValue = ControlIconStyle.Info;
			}
			if (styleName == "map")
			{
				retValue = ControlIconStyle.Map;
			}
			if (styleName == "table")
			{
				retValue = ControlIconStyle.Table;
			}
			if (styleName == "layer")
			{
				retValue = ControlIconStyle.Layer;
			}
			if (styleName == "cut")
			{
				retValue = ControlIconStyle.Cut;
			}
			if (styleName == "dataFilter")
			{
				retValue = ControlIconStyle.DataFilter;
			}
			if (styleName == "search")
			{
				retValue = ControlIconStyle.Search;
			}
			if (styleName == "addTask")
			{
				retValue = ControlIconStyle.AddTask;
			}
			if (styleName == "vr")
			{
				retValue = ControlIconStyle.VR;
			}
			if (styleName == "custom")
			{
				retValue = ControlIconStyle.Custom;
			}
		}

		return retValue;
	}

	public virtual string IconStyleToString(ControlIconStyle styleEnum)
	{
		// Inverse of IconStyleToEnum; None, GiveTask and any other unlisted value give the empty
		// string.
		string retValue = "";

		switch (styleEnum)
		{
		case ControlIconStyle.Image:
			retValue = "image";
			break;
		case ControlIconStyle.Info:
			retValue = "info";
			break;
		case ControlIconStyle.Map:
			retValue = "map";
			break;
		case ControlIconStyle.Table:
			retValue = "table";
			break;
		case ControlIconStyle.Layer:
			retValue = "layer";
			break;
		case ControlIconStyle.Cut:
			retValue = "cut";
			break;
		case ControlIconStyle.DataFilter:
			retValue = "dataFilter";
			break;
		case ControlIconStyle.Search:
			retValue = "search";
			break;
		case ControlIconStyle.AddTask:
			retValue = "addTask";
			break;
		case ControlIconStyle.VR:
			retValue = "vr";
			break;
		case ControlIconStyle.Custom:
			retValue = "custom";
			break;
		}

		return retValue;
	}

	private void LoadIcons()
	{
		// Custom icons are named by id, others by enum name; for Map, the names end in "GUI
		// Control Icon Map Disabled" and "... Enabled". A thrown exception is ignored and leaves
		// unassigned textures as they were.
		if (style != ControlIconStyle.None)
		{
			string path = "";

			SkinStruct currentSkinStruct = kSkinManager.skin;

			try
			{
                if (style == ControlIconStyle.Custom)
                {
                    string prefix = currentSkinStruct.prefix;

                    // Without OnGUI, every ") " in the prefix ends up preceded by 200. For
                    // example, "150) " becomes "200) ", then "200200) ", then "200) " again, and a
                    // bare "x) " becomes "x200) ".
                    if (!k.service.UsingOnGUI())
                    {
                        prefix = prefix.Replace("300) ", "200) ");
                        prefix = prefix.Replace("250) ", "200) ");
                        prefix = prefix.Replace("150) ", "200) ");
                        prefix = prefix.Replace(") ", "200) ");
                        prefix = prefix.Replace("200200) ", "200) ");
                    }

                    path = prefix + "GUI Control Icon " + id;

                    iconDisabled = k.skinManager.LoadAsset(path + " Disabled", typeof(Texture2D)) as Texture2D;
                    iconEnabled = k.skinManager.LoadAsset(path + " Enabled", typeof(Texture2D)) as Texture2D;
                }
                else
                {
                    // A development skin loads straight from Resources under "GUI Images/Control
                    // Icons/" with developmentSkinPrefix, bypassing the skin manager.
                    if (k.skinManager.developmentSkin)
                    {
                        path = "GUI Images/Control Icons/" + k.skinManager.developmentSkinPrefix + "GUI Control Icon " + style.ToString();

                        iconDisabled = Resources.Load(path + " Disabled", typeof(Texture2D)) as Texture2D;
                        iconEnabled = Resources.Load(path + " Enabled", typeof(Texture2D)) as Texture2D;
                    }
                    else
                    {
                        path = currentSkinStruct.prefix + "GUI Control Icon " + style.ToString();

                        iconDisabled = k.skinManager.LoadAsset(path + " Disabled", typeof(Texture2D)) as Texture2D;
                        iconEnabled = k.skinManager.LoadAsset(path + " Enabled", typeof(Texture2D)) as Texture2D;
                    }
                }
			}
			catch (Exception){}
		}
	}
}

[Serializable]
[AddComponentMenu ("Teltatix Assets NG/Service/GUI/ControlIcons")]
public class kControlIcons : kGUIBase
{
	/// <summary>
	/// Orders two ControlIconStruct values by order for kUtils.SelectionSort; ties compare as 0.
	/// </summary>
	static Func<object, object, int> CompareIconOrders =
		(item1, item2) =>
		{
			var comp1 = item1 as ControlIconStruct;
			var comp2 = item2 as ControlIconStruct;

			return comp1.order < comp2.order ? -1 : comp1.order == comp2.order ? 0 : 1;
		};

	/// <summary>
	/// Shared by every instance and replaced wholesale by CreateIconsArray.
	/// </summary>
	public static ControlIconStruct[] icons = new ControlIconStruct[0];

	//Initialization
	public override void Initialize ()
	{
		base.Initialize ();

		if (!initialized)
		{
			CreateIconsArray ();
			// Set right after the build, so later Initialize calls keep the existing icons.
			initialized = true;
		}
	}

	//Runtime methods
	public virtual ControlIconStruct GetIcon(string id)
	{
		// Returns the first icon whose id matches, or null.
		ControlIconStruct retVal = null;

		for (int i = 0; i < icons.Length; i++)
		{
			if (kUtils.StringsEqual (id, icons [i].id, true))
			{
				retVal = icons [i];
				break;
			}
		}

		return retVal;
	}

	public virtual void SetVisible(string id, bool visible)
	{
		ControlIconStruct icon = GetIcon (id);
		if (icon != null)
		{
			icon.SetVisible(visible);
			UpdateRects ();
		}
	}

	public virtual bool GetVisible(string id)
	{
		bool retVal = false;

		ControlIconStruct icon = GetIcon(id);
		if (icon != null)
		{
			retVal = icon.visible;
		}

		return retVal;
	}

	public virtual void SetState(string id, bool state)
	{
		// Unlike SetVisible, a state change does not redraw the control bar.
		ControlIconStruct icon = GetIcon(id);
		if (icon != null)
		{
			icon.SetState(state);
		}
	}

	public virtual bool GetState(string id)
	{
		bool retVal = false;

		ControlIconStruct icon = GetIcon(id);
		if (icon != null)
		{
			retVal = icon.GetState();
		}

		return retVal;
	}

	public virtual void ResetStates()
	{
		for (int i = 0; i < icons.Length; i++)
		{
			icons [i].SetState (false);
		}
	}

	public virtual void UpdateRects()
	{
		for (int i = 0; i < icons.Length; i++)
		{
			icons [i].ResetRect ();
		}
		
		// In right-to-left layouts the control button rects are reset too before the bar redraws.
		if (k.data.IsRightToLeft ())
		{
			k.controlButtons.UpdateRects ();
		}

		k.controlBar.UpdateGUI ();
	}

	public virtual void UpdateIcons()
	{
		for (int i = 0; i < icons.Length; i++)
		{
			icons [i].ReloadIcons ();
		}
	}

	//Initialization methods

	private void CreateIconsArray ()
	{
		// JSON icons come first; this variable is reused below for the "infos" object.
		JsonData controlIconsData = null;

		icons = new ControlIconStruct[0];

		if (kJson.JsonContainsKey (kData.dbinit, "controlIcons"))
		{
			controlIconsData = kData.dbinit ["controlIcons"];

			if (controlIconsData != null)
			{
				foreach (KeyValuePair<string, JsonData> item in controlIconsData)
				{
					ControlIconStruct icon = new ControlIconStruct ();
					icon.JsonToObject (item.Key, item.Value);

					icons = icons.Concat (new ControlIconStruct[] { icon }).ToArray ();
				}
			}
		}

		//Exercise Online
		bool exerciseOnline = false;
		bool hasQuiz = true;
		// Infos are only counted: hasQuiz turns false only with no text2Ds, no infos and no
		// default quiz in k.windowExerciseExport.
		int infosCount = 0;

		//Info
		if (kJson.JsonContainsKey (kData.dbinit, "infos"))
		{
			controlIconsData = kData.dbinit ["infos"];

			if (controlIconsData != null)
			{
				foreach (KeyValuePair<string, JsonData> item in controlIconsData)
				{
					infosCount++;
				}
			}
		}

		if (k.textManager.text2Ds.Length == 0 && infosCount == 0 && !k.windowExerciseExport.HasDefaultQuiz())
		{
			hasQuiz = false;
		}

		// The dbinit setting wins; the service setting is read only when dbinit has none, and with
		// neither present exerciseOnline stays false.
		if (kJson.JsonContainsKey (kData.dbinit, "settings/exercise"))
		{
			exerciseOnline = kJson.JsonToBoolean (kData.dbinit["settings"]["exercise"]);
		}
		else if (kJson.JsonContainsKey (kData.service, "settings/exercise") && !kJson.JsonContainsKey (kData.dbinit, "settings/exercise"))
		{
			exerciseOnline = kJson.JsonToBoolean (kData.service["settings"]["exercise"]);
		}

		bool vrVisible = kGlobals.vrVisible;
		// Tablets never show the VR icon, whatever kGlobals.vrVisible holds.
		if (k.screen.IsDeviceTablet())
		{
			vrVisible = false;
		}

		// Built-in icons use orders 997 to 999, so they sort after JSON icons with lower orders.
		// GiveTask always starts hidden, and AddTask is visible only when hasQuiz holds.
		icons = icons.Concat (new ControlIconStruct[] { new ControlIconStruct ("VR", ControlIconStyle.VR, 997, vrVisible, false) }).ToArray ();

		if (exerciseOnline)
		{
			icons = icons.Concat (new ControlIconStruct[] { new ControlIconStruct ("AddTask", ControlIconStyle.AddTask, 998, hasQuiz, false) }).ToArray ();
			icons = icons.Concat (new ControlIconStruct[] { new ControlIconStruct ("GiveTask", ControlIconStyle.GiveTask, 999, false, false) }).ToArray ();
		}

		if (icons.Length != 0)
		{
			kUtils.SelectionSort (icons, CompareIconOrders);
		}
	}
}
