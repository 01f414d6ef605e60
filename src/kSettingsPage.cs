/*
 * Builds and drives an in-game settings page from service JSON. On the first Initialize it fills
 * the static groups array: each group comes from the settingsGroups data, and the font size, skin
 * size, skins and languages groups get their items generated. Each frame, Update applies queued
 * setting states and refreshes group resources. Content draws the visible groups and turns mouse
 * and slider input into setting events. Language items can arrive before or after the groups are
 * built, and languagesGroup holds them in either case. Texts, icons and cached rects are refreshed
 * when the language, skin, screen or camera changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Debug = RenderSharp.Debug;

/// <summary>
/// Provides all necessary methods to manage in-game user settings on a GUI settings page.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/SettingsPage")]
public class kSettingsPage : kPage
{
	/// <summary>
	/// A static reference to a <c>SettingsGroupStruct</c> array containing all settings and their possible values to display on the settings page.
	/// </summary>
	public static SettingsGroupStruct[] groups = new SettingsGroupStruct[] { };
	/// <summary>
	/// Requests from SetSettingState that could not be applied yet; Update retries them every frame
	/// until their setting exists.
	/// </summary>
	private PendingSettingsStruct[] pendingSettings = new PendingSettingsStruct[] { };
	/// <summary>
	/// Setting under the pointer during the last Content pass; OnDisable clears it.
	/// </summary>
	private SettingStruct settingUnder = null;
	/// <summary>
	/// Toggle that received the left-button MouseDown; a click fires only if MouseUp lands on this
	/// same setting.
	/// </summary>
	private SettingStruct clickedSetting = null;
	/// <summary>
	/// Reset at the start of every Content pass so that at most one slider change event is raised
	/// per pass.
	/// </summary>
	private bool guiChangeHandled = false;
	private float storedScrollPosition = 0f;
	/// <summary>
	/// Group that receives language items; it can exist before CreateGroupsArray runs, and is then
	/// merged into the JSON-defined group.
	/// </summary>
	private SettingsGroupStruct languagesGroup = null;

	/// <summary>
	/// Orders groups by their order field, returning -1, 0 or 1 for use with kUtils.SelectionSort;
	/// both arguments must be SettingsGroupStruct.
	/// </summary>
	private Func<object, object, int> CompareGroupOrders = delegate(object item1, object item2)
	{
		return ((item1 as SettingsGroupStruct).order == (item2 as SettingsGroupStruct).order ? 0 : ((item1 as SettingsGroupStruct).order < (item2 as SettingsGroupStruct).order ? -1 : 1));
	};

	/// <summary>
	/// Same comparison as CompareGroupOrders, but for settings inside a group; for orders 2 and 5
	/// it returns -1.
	/// </summary>
	private Func<object, object, int> CompareSettingOrders = delegate(object item1, object item2)
	{
		return ((item1 as SettingStruct).order == (item2 as SettingStruct).order ? 0 : ((item1 as SettingStruct).order < (item2 as SettingStruct).order ? -1 : 1));
	};

	public override void Awake()
	{
		base.Awake();
		// Assigned after base.Awake, so the page's id is always "settings".
		id = "settings";
	}

	public virtual void Reset()
	{
		style = PageStyle.Dark;
	}

	public override void Initialize()
	{
		if (!initialized)
		{
			// Groups are built only on the first call; later calls keep the existing static groups
			// and their states.
			CreateGroupsArray();
		}
		base.Initialize();
		// A new title text object is registered on each call, then filled with the page title.
		k.guiTextDataManager.settingsPage.title = new GUITextData();
		title = k.guiTextDataManager.settingsPage.title;
		title.SetText(GetPageTitle());
	}

	public override IEnumerator Show()
	{
		yield return StartCoroutine(base.Show());
		// Runs after the base show coroutine has finished, so icons reflect any skin or language
		// loaded meanwhile.
		UpdateIcons();
	}

	public override void Update()
	{
		base.Update();
		// Pending states are applied before resources are checked, so a setting created this frame
		// can take its queued state immediately.
		UpdatePendingSettings();
		CheckSettingsResources();
	}

    /// <summary>
    /// Retrieves the Setting Group's JsonData from the specified jsonData by the provided group identification.
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="id"></param>
    /// <returns>
    /// 	<c>JsonData</c>
    /// </returns>
	public virtual JsonData GetGroupData(JsonData jsonData, string id)
	{
		// Returns null if there is no "settings" key, if no key matches id, or if enumerating the
		// data throws.
		JsonData jsonDataResult = null;
		if (kJson.JsonContainsKey(jsonData, "settings"))
		{
			try
			{
                // Key comparison uses kUtils.StringsEqual with true as its third argument; the
                // first matching key wins.
                foreach(KeyValuePair<string, JsonData> jsonSetting in jsonData["settings"])
                {
					JsonData jsonSettingData = jsonSetting.Value;
					string jsonSettingId = jsonSetting.Key;

					if (kUtils.StringsEqual(id, jsonSettingId, true))
					{
						jsonDataResult = jsonSettingData;
						break;
					}
                }
			}
            catch (Exception) { }
		}
		return jsonDataResult;
	}

    /// <summary>
    /// Retrieves the Setting's JsonData from the specified jsonData by the provided group identification and the setting identification.
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="groupId"></param>
    /// <param name="id"></param>
    /// <returns>
    /// 	<c>JsonData</c>
    /// </returns>
	public virtual JsonData GetSettingData(JsonData jsonData, string groupId, string id)
	{
		// Two-level lookup: first finds the group entry through GetGroupData, then the setting key
		// under that group's own "settings" object; null if either level is missing.
		JsonData jsonDataResult = null;
		JsonData jsonGroupData = GetGroupData(jsonData, groupId);
		if (jsonGroupData != null)
		{
			if (kJson.JsonContainsKey(jsonGroupData, "settings"))
			{
                try
                {
	                foreach(KeyValuePair<string, JsonData> jsonSetting in jsonGroupData["settings"])
	                {
						JsonData jsonSettingData = jsonSetting.Value;
						string jsonSettingId = jsonSetting.Key;

						if (kUtils.StringsEqual(id, jsonSettingId, true))
						{
							jsonDataResult = jsonSettingData;
							break;
						}
	                }
				}
	            catch (Exception) { }
			}
		}
		return jsonDataResult;
	}

    /// <summary>
    /// Returns a <c>SettingStruct</c> referencing the setting that the current cursor/touch is over.
    /// </summary>
    /// <returns>
    /// 	<c>SettingStruct</c>
    /// </returns>
	public virtual SettingStruct GetSettingUnder()
	{
		return settingUnder;
	}

	/// <summary>
	/// Returns a <c>SettingsGroupStruct</c> from the specified settingGroup's identification.
	/// </summary>
	/// <param name="groupId"></param>
	/// <returns>
	/// 	<c>SettingsGroupStruct</c>
	/// </returns>
	public virtual SettingsGroupStruct GetGroup(string groupId)
	{
		// Linear search of the static groups array; returns the first group whose id matches, or
		// null.
		SettingsGroupStruct settingsGroupStructResult = null;
		foreach (SettingsGroupStruct settingsGroupStructCurrent in groups)
		{
			if (kUtils.StringsEqual(groupId, settingsGroupStructCurrent.id, true))
			{
				settingsGroupStructResult = settingsGroupStructCurrent;
				break;
			}
		}
		return settingsGroupStructResult;
	}

	/// <summary>
	/// Returns a <c>SettingStruct</c> from the specified settingsGroup's identification and its setting's identification.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <returns>
	/// 	<c>SettingStruct</c>
	/// </returns>
	public virtual SettingStruct GetSetting(string groupId, string id)
	{
		// Null if the group is missing or has no setting with this id.
		SettingStruct settingStructResult = null;
		SettingsGroupStruct settingsGroupStruct = GetGroup(groupId);
		if (settingsGroupStruct != null)
		{
			foreach (SettingStruct settingStructCurrent in settingsGroupStruct.settings)
			{
				if (kUtils.StringsEqual(id, settingStructCurrent.id, true))
				{
					settingStructResult = settingStructCurrent;
					break;
				}
			}
		}
		return settingStructResult;
	}

	/// <summary>
	/// Sets a settings group's visiblity on the settings page.
	/// </summary>
	/// <param name="id"></param>
	public virtual void SetGroupVisible(string id, bool visible)
	{
		SettingsGroupStruct settingsGroupStruct = GetGroup(id);
		if (settingsGroupStruct != null)
		{
			settingsGroupStruct.SetVisible(visible);
			// Showing or hiding a group shifts the layout, so all cached setting rects are reset
			// and measured again on the next repaint.
			UpdateRects();
		}
	}

	/// <summary>
	/// Returns a boolean value indicating a settings group's visibility on the settings page.
	/// </summary>
	/// <param name="id"></param>
	/// <returns>
	/// 	<c>Boolean</c>
	/// </returns>
	public virtual bool GetGroupVisible(string id)
	{
		bool visible = false;
		SettingsGroupStruct settingsGroupStruct = GetGroup(id);
		if (settingsGroupStruct != null)
		{
			visible = settingsGroupStruct.visible;
		}
		return visible;
	}

	/// <summary>
	/// Sets a settings group setting's visibility on the settings page.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <param name="visible"></param>
	public virtual void SetSettingVisible(string groupId, string id, bool visible)
	{
		SettingStruct settingStruct = GetSetting(groupId, id);
		if (settingStruct != null)
		{
			settingStruct.SetVisible(visible);
			UpdateRects();
		}
	}

	/// <summary>
	/// Returns a boolean value indicating a setting group setting's visibility on the settings page.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <returns>
	/// 	<c>Boolean</c>
	/// </returns>
	public virtual bool GetSettingVisible(string groupId, string id)
	{
		bool visible = false;
		SettingStruct settingStruct = GetSetting(groupId, id);
		if (settingStruct != null)
		{
			visible = settingStruct.visible;
		}
		return visible;
	}

	/// <summary>
	/// Sets the value of a settings group setting on the corresponding settings page.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <param name="state"></param>
	public virtual void SetSettingState(string groupId, string id, bool state)
	{
		SettingStruct settingStructTarget = GetSetting(groupId, id);
		// When the setting is missing or this component is disabled, the request is queued instead
		// of applied. UpdatePendingSettings applies it later and first clears the rest of the
		// group if state is true.
		if (settingStructTarget != null && enabled)
		{
			settingStructTarget.SetState(state);
		}
		else
		{
			// Appends by rebuilding the array; repeated calls for the same setting add separate
			// entries.
			pendingSettings = pendingSettings
				.Concat(new PendingSettingsStruct[]
				{
					new PendingSettingsStruct(groupId, id, state)
				}
			).ToArray();
		}
	}

	/// <summary>
	/// Returns a boolean value showing the state of the specified setting on the settings page.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <returns>
	/// 	<c>Boolean</c>
	/// </returns>
	public virtual bool GetSettingState(string groupId, string id)
	{
		bool state = false;
		SettingStruct settingStruct = GetSetting(groupId, id);
		if (settingStruct != null)
		{
			state = settingStruct.state;
		}
		return state;
	}

    /// <summary>
    /// Sets the slider value of a slider setting in the specified group on the corresponding settings page. The range is determined by specifying the minimum and maximum values.
    /// </summary>
    /// <param name="groupId"></param>
    /// <param name="id"></param>
    /// <param name="value"></param>
    /// <param name="minimum"></param>
    /// <param name="maximum"></param>
    public virtual void SetSettingSliderValue(string groupId, string id, float value, float minimum, float maximum)
	{
		// Unknown group or setting ids are ignored without queuing, unlike SetSettingState.
		SettingStruct settingStructTarget = GetSetting(groupId, id);
		if (settingStructTarget != null)
		{
			settingStructTarget.SetSliderValue(value, minimum, maximum);
		}
	}

	/// <summary>
	/// Sets the slider value of a settings group setting on the corresponding settings page.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <param name="value"></param>
	public virtual void SetSettingSliderValue(string groupId, string id, object value)
	{
		SettingStruct settingStructTarget = GetSetting(groupId, id);
		if (settingStructTarget != null)
		{
			// Convert.ToSingle accepts numeric objects and numeric strings; other values make it
			// throw.
			settingStructTarget.SetSliderValue(Convert.ToSingle(value));
		}
	}

	/// <summary>
	/// Returns a single representing the slider value of the specified setting on the settings page.
	/// </summary>
	/// <param name="groupId"></param>
	/// <param name="id"></param>
	/// <returns>
	/// 	<c>Single</c>
	/// </returns>
	public virtual float GetSettingSliderValue(string groupId, string id)
	{
		// Returns 0 when the setting does not exist, which cannot be told apart from a real slider
		// value of 0.
		float value = 0f;
		SettingStruct settingStruct = GetSetting(groupId, id);
		if (settingStruct != null)
		{
			value = settingStruct.sliderValue;
		}
		return value;
	}

	/// <summary>
	/// Resets the state of all the settings in the specified settings group on the settings page.
	/// </summary>
	/// <param name="groupId"></param>
	public virtual void ResetSettingStates(string groupId)
	{
		// Sets every setting in the group to false; callers use it to keep a single toggle on
		// within a group.
		SettingsGroupStruct settingsGroupStruct = GetGroup(groupId);
		if (settingsGroupStruct != null)
		{
			foreach (SettingStruct settingStruct in settingsGroupStruct.settings)
			{
				settingStruct.SetState(false);
			}
		}
	}

	/// <summary>
	/// Updates all the setting text labels on the settings page.
	/// </summary>
	public virtual void UpdateTexts()
	{
		foreach (SettingsGroupStruct settingsGroupStruct in kSettingsPage.groups)
		{
			UpdateTexts(settingsGroupStruct);
		}
	}

    /// <summary>
    /// Updates the text labels of a settings group on the settings page.
    /// </summary>
    /// <param name="group"></param>
	public virtual void UpdateTexts(SettingsGroupStruct group)
	{
		// Group and setting captions come from the current language's service data, keyed by group
		// id under "settings".
		JsonData jsonData = GetGroupData(kData.language.service, group.id);
		if (jsonData != null)
		{
			// The text width is limited to GetContentMaxWidth so labels wrap to the page content
			// area.
			group.SetText(kJson.JsonToString(jsonData["text"]), GetContentMaxWidth());
			foreach (SettingStruct settingStruct in group.settings)
			{
				UpdateTexts(settingStruct);
			}
		}
		else
		{
			// Without language data the group shows "..." and its settings' labels are left
			// unchanged.
			group.SetText("...", GetContentMaxWidth());
		}
	}

	/// <summary>
	/// Updates a setting's text label on the settings page.
	/// </summary>
	/// <param name="setting"></param>
	public virtual void UpdateTexts(SettingStruct setting)
	{
		// Finds the group that owns this setting by reference comparison across all groups.
		SettingsGroupStruct settingsGroupStruct = null;
		foreach (SettingsGroupStruct settingsGroupStructCurrent in kSettingsPage.groups)
		{
			foreach (SettingStruct settingStruct in settingsGroupStructCurrent.settings)
			{
				if (settingStruct == setting)
				{
					settingsGroupStruct = settingsGroupStructCurrent;
					break;
				}
			}
			if (settingsGroupStruct != null)
			{
				break;
			}
		}
		// Skin captions are keyed by the skin name stored in setting.data, under
		// skins/<name>/text, not under the group's settings.
		if (kUtils.StringsEqual(settingsGroupStruct.id, "SkinsGroup", true))
		{
			if (kJson.JsonContainsKey(kData.language.service, "skins/" + setting.data + "/text"))
			{
				string settingText = kJson.JsonToString(kData.language.service["skins"][setting.data as string]["text"]);
				setting.SetText(settingText, GetContentMaxWidth());
			}
		}
		else
		{
			// Other settings take their caption from settings/<groupId>/settings/<settingId>/text;
			// the label is unchanged if that entry is missing.
			JsonData jsonData = GetSettingData(kData.language.service, settingsGroupStruct.id, setting.id);
			if (jsonData != null)
			{
				setting.SetText(kJson.JsonToString(jsonData["text"]), GetContentMaxWidth());
			}
		}
	}

	/// <summary>
	/// Updates the icons of all the settings on the settings page.
	/// </summary>
	public virtual void UpdateIcons()
	{
		foreach (SettingsGroupStruct settingsGroupStruct in kSettingsPage.groups)
		{
			foreach (SettingStruct settingStruct in settingsGroupStruct.settings)
			{
				UpdateIcons(settingStruct);
			}
		}
	}

	/// <summary>
	/// Updates the icons of the specified setting on the settings page.
	/// </summary>
	/// <param name="setting"></param>
	public virtual void UpdateIcons(SettingStruct setting)
	{
		// Like UpdateTexts(SettingStruct), first finds the owning group by reference.
		int i = 0;
		SettingsGroupStruct settingsGroupStruct = null;
		foreach (SettingsGroupStruct settingsGroupStructCurrent in kSettingsPage.groups)
		{
			foreach (SettingStruct settingStruct in settingsGroupStructCurrent.settings)
			{
				if (settingStruct == setting)
				{
					settingsGroupStruct = settingsGroupStructCurrent;
					break;
				}
			}
			if (settingsGroupStruct != null)
			{
				break;
			}
		}
		// Only toggle settings have icons; sliders are skipped.
		if (setting.type == SettingType.Toggle)
		{
			if (kUtils.StringsEqual(settingsGroupStruct.id, "FontSizeGroup", true))
			{
				setting.SetDefaultIcons();
			}
			else if (kUtils.StringsEqual(settingsGroupStruct.id, "LanguagesGroup", true))
			{
				setting.SetDefaultIcons();
				// Item ids have the form "Languages_<id>", so "Languages_fr" is matched against
				// the language with id "fr".
				string id = setting.id.Replace("Languages_", "");
				for (i = 0; i < kData.languages.Length; i++)
				{
					if (kData.languages[i].id == id)
					{
						setting.SetAdditionalIcon(kData.languages[i].flags.icon);
						break;
					}
				}
			}
			else
			{
				// Toggles in every other group reload their own icons.
				setting.ReloadIcons();
			}
		}
	}

	public override void UpdateRects()
	{
		// Each setting rect is reset here; Content captures it again from
		// GUILayoutUtility.GetLastRect on the next Repaint.
		base.UpdateRects();
		foreach (SettingsGroupStruct settingsGroupStruct in kSettingsPage.groups)
		{
			foreach (SettingStruct settingStruct in settingsGroupStruct.settings)
			{
				settingStruct.ResetRect();
			}
		}
	}

	private void CreateGroupsArray()
	{
		int i = 0;
		int j = 0;
		// The array is static, so rebuilding it replaces the groups for every kSettingsPage
		// instance.
		kSettingsPage.groups = new SettingsGroupStruct[] { };
		if (kJson.JsonContainsKey(kData.service, "settingsGroups"))
		{
			JsonData jsonDataGroups = kData.service["settingsGroups"];
			if (jsonDataGroups != null)
			{
                foreach(KeyValuePair<string, JsonData> jsonGroup in jsonDataGroups)
                {
					SettingsGroupStruct settingsGroupStruct = new SettingsGroupStruct();
					settingsGroupStruct.settingsPage = this;
					// The group reads its id, label, order and any predefined settings from its
					// JSON entry.
					settingsGroupStruct.JsonToObject(jsonGroup.Key, jsonGroup.Value);
					k.guiTextDataManager.settingsPage.AddSettingsGroupStruct(settingsGroupStruct);

					// For FontSizeGroup, one toggle is generated per entry in settings/fontSizes,
					// and its order is the entry's index.
					if (kUtils.StringsEqual(settingsGroupStruct.id, "FontSizeGroup", true))
					{
						if (kJson.JsonContainsKey(kData.service, "settings/fontSizes"))
						{
							JsonData jsonDataFontSizes = kData.service["settings"]["fontSizes"];
							for (i = 0; i < jsonDataFontSizes.Count; i++)
							{
								int fontSize = kJson.JsonToInt(jsonDataFontSizes[i]);
								SettingStruct settingStruct = new SettingStruct();
								// For a size of 120 the id becomes "FontSize_120" and the label
								// "120%", with the digits run through kConverter.TextToRTL in
								// right-to-left languages.
								settingStruct.id = "FontSize_" + fontSize.ToString();
								// The setting is registered with the text data manager before its
								// label is used, since SetText is called on settingStruct.label.
								k.guiTextDataManager.settingsPage.AddSettingsStruct(settingsGroupStruct, settingStruct);
								settingStruct.label.SetText(k.data.IsRightToLeft() ? kConverter.TextToRTL(fontSize.ToString()) + "%" : fontSize.ToString() + "%");
								settingStruct.data = fontSize;
								settingStruct.type = SettingType.Toggle;
								settingStruct.order = i;
								settingStruct.visible = true;
								settingStruct.group = settingsGroupStruct;
								settingStruct.SetDefaultIcons();
								settingsGroupStruct.settings = settingsGroupStruct.settings
									.Concat(new SettingStruct[] { settingStruct })
								.ToArray();
							}
						}
					}
					else if (kUtils.StringsEqual(settingsGroupStruct.id, "SkinSizeGroup", true))
					{
						// Skin sizes are generated like font sizes, but only sizes the skin
						// manager reports as available are shown.
						if (kJson.JsonContainsKey(kData.service, "settings/skinSizes"))
						{
							JsonData jsonDataSkinSizes = kData.service["settings"]["skinSizes"];
							for (i = 0; i < jsonDataSkinSizes.Count; i++)
							{
								int skinSize = kJson.JsonToInt(jsonDataSkinSizes[i]);
								SettingStruct settingStruct = new SettingStruct();
								settingStruct.id = "SkinSize_" + skinSize.ToString();
								k.guiTextDataManager.settingsPage.AddSettingsStruct(settingsGroupStruct, settingStruct);
								settingStruct.label.SetText(k.data.IsRightToLeft() ? kConverter.TextToRTL(skinSize.ToString()) + "%" : skinSize.ToString() + "%");
								settingStruct.data = skinSize;
								settingStruct.type = SettingType.Toggle;
								settingStruct.order = i;
								int[] availableSkinSizes = k.skinManager.GetAvailableSkinSizes();
								// The loop stops at the first match, so visible ends true only if
								// the size is available. With sizes [100, 150] and available
								// [150], 100 is hidden and 150 is shown.
								for (j = 0; j < availableSkinSizes.Length; j++)
								{
									settingStruct.visible = skinSize == availableSkinSizes[j] ? true : false;
									if (settingStruct.visible)
									{
										break;
									}
								}
								settingStruct.group = settingsGroupStruct;
								settingStruct.SetDefaultIcons();
								settingsGroupStruct.settings = settingsGroupStruct.settings
									.Concat(new SettingStruct[] { settingStruct })
								.ToArray();
							}
						}
					}
					else if (kUtils.StringsEqual(settingsGroupStruct.id, "SkinsGroup", true))
					{
						// One toggle is made per available skin, and only if the current language
						// gives it a caption.
						string[] availableSkins = k.skinManager.GetAvailableSkins();
						for (i = 0; i < availableSkins.Length; i++)
						{
							if (kJson.JsonContainsKey(kData.language.service, "skins/" + availableSkins[i] + "/text"))
							{
								string skinCaption = kJson.JsonToString(kData.language.service["skins"][availableSkins[i]]["text"]);
								SettingStruct settingStruct = new SettingStruct();
								settingStruct.id = "Skins_" + availableSkins[i];
								k.guiTextDataManager.settingsPage.AddSettingsStruct(settingsGroupStruct, settingStruct);
								settingStruct.label.SetText(skinCaption);
								settingStruct.data = availableSkins[i];
								settingStruct.type = SettingType.Toggle;
								// Skins without an order entry keep the setting's default order.
								if (kJson.JsonContainsKey(kData.service, "skins/" + availableSkins[i] + "/order"))
								{
									settingStruct.order = kJson.JsonToInt(kData.service["skins"][availableSkins[i]]["order"]);
								}
								// A skin whose caption is empty is hidden.
								settingStruct.visible = settingStruct.label.GetText() != "" ? true : false;
								settingStruct.group = settingsGroupStruct;
								settingStruct.SetDefaultIcons();
								settingsGroupStruct.settings = settingsGroupStruct.settings
									.Concat(new SettingStruct[] { settingStruct })
								.ToArray();
							}
						}
					}
					else if (kUtils.StringsEqual(settingsGroupStruct.id, "LanguagesGroup", true))
					{
						// Language items added before the group was built are moved into this
						// group, and it then becomes languagesGroup; if none were added, the group
						// stays empty here and later language items go into it.
						if (languagesGroup != null)
						{
							// Adopts the label of the language group built earlier through
							// AddSettingsPageLanguageItem, along with its items.
							settingsGroupStruct.label = languagesGroup.label;
							foreach (SettingStruct settingStruct in languagesGroup.settings)
							{
								settingsGroupStruct.settings = settingsGroupStruct.settings
									.Concat(new SettingStruct[] { settingStruct })
								.ToArray();
							}
						}
						languagesGroup = settingsGroupStruct;
					}
					else
					{
						// Predefined settings from the JSON are registered with the text data
						// manager here; generated ones were registered as they were created.
						foreach (SettingStruct settingStruct in settingsGroupStruct.settings)
						{
							k.guiTextDataManager.settingsPage.AddSettingsStruct(settingsGroupStruct, settingStruct);
						}
					}

					if (settingsGroupStruct.settings.Length > 0)
					{
						// Settings are sorted by order inside their group, then groups by order,
						// so the draw order in Content follows these values.
						kUtils.SelectionSort(settingsGroupStruct.settings, CompareSettingOrders);
					}

					kSettingsPage.groups = kSettingsPage.groups
						.Concat(new SettingsGroupStruct[] { settingsGroupStruct })
					.ToArray();
                }
			}
			if (kSettingsPage.groups.Length > 0)
			{
				kUtils.SelectionSort(kSettingsPage.groups, CompareGroupOrders);
			}
			// Texts are set and rects reset only once the whole array is built and sorted.
			UpdateTexts();
			UpdateRects();
		}
	}

	public virtual void AddSettingsPageLanguageItem(string languageId)
	{
		int i = 0;
		// Looks the id up in kData.languages; unknown ids are ignored.
		for (i = 0; i < kData.languages.Length; i++)
		{
			if (kData.languages[i].id == languageId)
			{
				AddSettingsPageLanguageItem(kData.languages[i]);
				break;
			}
		}
	}

	public virtual SettingsGroupStruct GetLanguagesGroup()
	{
		return languagesGroup;
	}

    /// <summary>
    /// Updates the numerical settings (Font Size, Skin Size) on the settings page.
    /// </summary>
	public virtual void UpdateNumericalSettings()
	{
		// Re-creates the percentage labels so that their right-to-left form matches the current
		// language.
		int i = 0;
		int j = 0;
		int n = 0;
		for (i = 0; i < groups.Length; i++)
		{
			if (kUtils.StringsEqual(groups[i].id, "FontSizeGroup", true))
			{
				if (kJson.JsonContainsKey(kData.service, "settings/fontSizes"))
				{
					JsonData jsonDataFontSizes = kData.service["settings"]["fontSizes"];
					for (j = 0; j < jsonDataFontSizes.Count; j++)
					{
						int fontSize = kJson.JsonToInt(jsonDataFontSizes[j]);
						for (n = 0; n < groups[i].settings.Length; n++)
						{
							// Font size labels stop at the first matching id; skin size labels
							// below are rewritten for every match.
							if (groups[i].settings[n].id == "FontSize_" + fontSize.ToString())
							{
								groups[i].settings[n].label.SetText(k.data.IsRightToLeft() ? kConverter.TextToRTL(fontSize.ToString()) + "%" : fontSize.ToString() + "%");
								break;
							}
						}
					}
				}
			}
			if (kUtils.StringsEqual(groups[i].id, "SkinSizeGroup", true))
			{
				if (kJson.JsonContainsKey(kData.service, "settings/skinSizes"))
				{
					JsonData jsonDataSkinSizes = kData.service["settings"]["skinSizes"];
					for (j = 0; j < jsonDataSkinSizes.Count; j++)
					{
						int skinSize = kJson.JsonToInt(jsonDataSkinSizes[j]);
						for (n = 0; n < groups[i].settings.Length; n++)
						{
							if (groups[i].settings[n].id == "SkinSize_" + skinSize.ToString())
							{
								groups[i].settings[n].label.SetText(k.data.IsRightToLeft() ? kConverter.TextToRTL(skinSize.ToString()) + "%" : skinSize.ToString() + "%");
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Used when a language item arrives before CreateGroupsArray has found the JSON
	/// LanguagesGroup.
	/// </summary>
	protected virtual void CreateLanguagesGroup()
	{
		languagesGroup = new SettingsGroupStruct();
		languagesGroup.id = "LanguagesGroup";
		k.guiTextDataManager.settingsPage.AddSettingsGroupStruct(languagesGroup);
	}

	public virtual void AddSettingsPageLanguageItem(LanguageStruct language)
	{
		int i = 0;

		if (languagesGroup == null)
		{
			CreateLanguagesGroup();
		}

		// The skin manager updates this language's icon first, and all icons are then refreshed
		// before the new item is built.
		k.skinManager.UpdateLanguageIcon(language.id);
		UpdateIcons();

		if (languagesGroup != null)
		{
			SettingStruct settingStruct = new SettingStruct();
			settingStruct.id = "Languages_" + language.id;
			k.guiTextDataManager.settingsPage.AddSettingsStruct(languagesGroup, settingStruct);
			settingStruct.label.SetText(language.caption);
			settingStruct.data = language;
			settingStruct.type = SettingType.Toggle;
			settingStruct.order = language.order;
			// The default language is always shown, even when its entry is not marked visible.
			settingStruct.visible = language.visible || kUtils.StringsEqual(language.id, kData.defaultLanguage);
			settingStruct.group = languagesGroup;
			settingStruct.SetDefaultIcons();
			settingStruct.SetAdditionalIcon(language.flags.icon);
			// The item is built and registered even when one with the same id already exists; only
			// adding it to the group is skipped in that case.
			bool settingStructExists = false;
			for (i = 0; i < languagesGroup.settings.Length; i++)
			{
				if (kUtils.StringsEqual(languagesGroup.settings[i].id, settingStruct.id))
				{
					settingStructExists = true;
					break;
				}
			}
			if (!settingStructExists)
			{
				languagesGroup.settings = languagesGroup.settings
					.Concat(new SettingStruct[] { settingStruct })
				.ToArray();
			}
		}
	}

	public void UpdatePendingSettings()
	{
		int i = 0;
		// Set to false by any entry that was already applied or whose setting is still missing.
		bool removePending = true;
		for (i = 0; i < pendingSettings.Length; i++)
		{
			if (!pendingSettings[i].hasBeenSet)
			{
				SettingStruct settingStruct = GetSetting(pendingSettings[i].groupId, pendingSettings[i].id);
				if (settingStruct != null)
				{
					// Turning a setting on first turns off the others in its group, so each group
					// keeps one selected toggle.
					if (pendingSettings[i].state)
					{
						ResetSettingStates(pendingSettings[i].groupId);
					}
					settingStruct.SetState(pendingSettings[i].state);
					pendingSettings[i].hasBeenSet = true;
				}
				else
				{
					removePending = false;
				}
			}
			else
			{
				removePending = false;
			}
		}
		// The queue is emptied only when every entry is applied during this same pass.
		if (removePending)
		{
			pendingSettings = new PendingSettingsStruct[] { };
		}
	}

	private void CheckSettingsResources()
	{
		foreach(SettingsGroupStruct settingsGroupStruct in kSettingsPage.groups)
		{
			settingsGroupStruct.CheckResources();
		}
	}

	protected override void Content(bool isRTL, Event eventReference)
	{
		base.Content(isRTL, eventReference);
		// Style used for the zero-height trailing box after the last group.
		GUIStyle settingsGroupSeparatorStyle = new GUIStyle("Settings Group Separator");
		bool headerDisplayed = false;
		guiChangeHandled = false;
		for (int i = 0; i < groups.Length; i++)
		{
			SettingsGroupStruct settingsGroup = groups[i];
			if (settingsGroup.visible)
			{
				// Separators go only between visible groups, never before the first.
				if (headerDisplayed)
				{
					GUILayout.Box("", "Settings Group Separator");
				}
				headerDisplayed = true;
				GUILayout.BeginHorizontal();
				// In right-to-left layouts the flexible space comes first, which pushes the title
				// to the right edge.
				if (isRTL)
				{
					GUILayout.FlexibleSpace();
					GUILayout.Label(settingsGroup.label.GetText(), "Settings Group Title");
				}
				else
				{
					GUILayout.Label(settingsGroup.label.GetText(), "Settings Group Title");
					GUILayout.FlexibleSpace();
				}
				GUILayout.EndHorizontal();
				for (int j = 0; j < settingsGroup.settings.Length; j++)
				{
					SettingStruct setting = settingsGroup.settings[j];
					if (setting.visible)
					{
						switch (setting.type)
						{
							case SettingType.Toggle:
								// Toggles draw state icon, optional flag and label; in
								// right-to-left layouts the order is reversed and everything is
								// pushed right.
								GUILayout.BeginHorizontal("", "Settings Setting");
								if (isRTL)
								{
									GUILayout.FlexibleSpace();
									GUILayout.Label(setting.label.GetText(), "Settings Toggle Label");
									if (setting.iconAdditional)
									{
										GUILayout.Box(setting.iconAdditional, "Settings Toggle Additional Icon");
									}
									GUILayout.Box(setting.state ? setting.iconEnabled : setting.iconDisabled, "Settings Toggle Icon");
								}
								else
								{
									GUILayout.Box(setting.state ? setting.iconEnabled : setting.iconDisabled, "Settings Toggle Icon");
									if (setting.iconAdditional)
									{
										GUILayout.Box(setting.iconAdditional, "Settings Toggle Additional Icon");
									}
									GUILayout.Label(setting.label.GetText(), "Settings Toggle Label");
									GUILayout.FlexibleSpace();
								}
								GUILayout.EndHorizontal();
								// The rect is taken only on Repaint, when layout rects are valid,
								// and kept until UpdateRects resets it.
								if (setting.rect == kConstants.NULLRECT && eventReference.type == EventType.Repaint)
								{
									setting.rect = GUILayoutUtility.GetLastRect();
								}
								// Hover and click tracking need a measured rect, no scrolling in
								// progress, and a fully opened page; otherwise any pending press
								// is dropped.
								if (setting.rect != kConstants.NULLRECT && !isScrolling && pageState == PageState.Opened)
								{
									if (setting.rect.Contains(eventReference.mousePosition))
									{
										settingUnder = setting;
										if (eventReference.type == EventType.MouseDown && eventReference.button == 0)
										{
											// A click is MouseDown and MouseUp with the left
											// button on the same setting, so a drag from one
											// toggle to another fires nothing.
											clickedSetting = setting;
										}
										else if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && clickedSetting == setting)
										{
											k.events.DoSettingClick(settingsGroup, setting);
											clickedSetting = null;
										}
									}
								}
								else
								{
									clickedSetting = null;
								}
								break;
							case SettingType.Slider:
								GUILayout.BeginHorizontal("", "Settings Setting");
								// Values come from the slider's own min and max;
								// GUILayout.HorizontalSlider returns the dragged value.
								setting.sliderValue = GUILayout.HorizontalSlider(setting.sliderValue, setting.sliderMin, setting.sliderMax, "Settings Slider", "Settings Slider Thumb");
								GUILayout.EndHorizontal();
								// GUI.changed stays set for the rest of the GUI pass, so the flag
								// limits DoSettingChange to one call per Content pass.
								if (guiChangeHandled == false && GUI.changed)
								{
									k.events.DoSettingChange(settingsGroup, setting, setting.sliderValue);
									guiChangeHandled = true;
								}
								if (setting.rect == kConstants.NULLRECT && eventReference.type == EventType.Repaint)
								{
									setting.rect = GUILayoutUtility.GetLastRect();
								}
								// isMouseOverSlider turns true only for a ScrollWheel event inside
								// the slider rect; any later event other than Repaint, Layout or
								// ScrollWheel clears it.
								if (isMouseOverSlider == false)
								{
									isMouseOverSlider = setting.rect.Contains(eventReference.mousePosition) && eventReference.type == EventType.ScrollWheel ? true : false;
								}
								else if (eventReference.type != EventType.Repaint && eventReference.type != EventType.Layout && eventReference.type != EventType.ScrollWheel)
								{
									isMouseOverSlider = false;
								}
								if (eventReference.type != EventType.Repaint && eventReference.type != EventType.Layout)
								{
									// On any event other than Repaint or Layout, a ScrollWheel
									// event sets canScroll to false, and every other event leaves
									// it as it was.
									canScroll = canScroll && eventReference.type != EventType.ScrollWheel ? true : false;
								}
								break;
						}
					}
				}
			}
		}
		settingsGroupSeparatorStyle.fixedHeight = 0f;
		GUILayout.Box("", settingsGroupSeparatorStyle, GUILayout.Height(0f));
	}

	public override void OnDisable()
	{
		base.OnDisable();
		// Clearing these stops a press made before disabling from completing as a click after the
		// page is enabled again.
		clickedSetting = null;
		settingUnder = null;
	}

	public virtual void OnScreenResize(object[] _params)
	{
		if (initialized)
		{
			// Rects are only reset once the groups exist; before initialization there is nothing
			// cached.
			UpdateRects();
		}
	}

	public virtual void OnScreenOrientationChanged(object[] _params)
	{
		if (initialized)
		{
			UpdateRects();
		}
	}

	public virtual void OnCameraChanged(object[] _params)
	{
		SettingsGroupStruct joystickGroup = GetGroup("JoystickGroup");
		// Expects the camera control as the second parameter; the joystick group is left as it is
		// if the group or the camera is missing.
		kCameraControl kcamera = _params[1] as kCameraControl;
		if (joystickGroup != null && kcamera)
		{
			joystickGroup.SetVisible(kcamera.HasFlag(CameraFlag.JoystickNavigated) && kGlobals.joystickAlignVisible);
		}
	}

	public override void OnLanguageChanged(object[] _params)
	{
		// Numeric labels are rebuilt before the base handler runs, so texts it refreshes see the
		// new direction.
		UpdateNumericalSettings();
		base.OnLanguageChanged(_params);
	}

	public override void OnSkinChanged(object[] _params)
	{
		base.OnSkinChanged(_params);
		UpdateIcons();
	}

	public virtual void OnNarrationLanguagesChecked(object[] _params)
	{
		UpdateIcons();
	}

	public virtual void OnReady()
	{
		UpdateIcons();
	}
}
