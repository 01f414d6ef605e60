/*
 * Builds settings page text data as groups of settings, adding each group and each setting once
 * per id and finding their labels by id. Each wrapper creates a fresh label and installs it in the
 * struct it wraps, so the struct and the wrapper share that label.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUISettingsPageTextData : GUIPageTextData
{
	public GUISettingsPageGroupTextData[] groups = new GUISettingsPageGroupTextData[0];
	
	public GUISettingsPageTextData() 
	{
	}
	
	public virtual void AddSettingsGroupStruct(SettingsGroupStruct settingsGroupStruct)
	{
		int i = 0;
		bool finded = false;
		for (i = 0; i < groups.Length; i++)
		{
			if (groups[i].settingsGroupStruct.id == settingsGroupStruct.id)
			{
				finded = true;
				break;
			}
		}
		
		// A struct whose id is already listed is not wrapped, so its own label is left as it was.
		if (!finded)
		{
			groups = groups.Concat(new GUISettingsPageGroupTextData[] {new GUISettingsPageGroupTextData(settingsGroupStruct)}).ToArray();
		}
	}
	
	public virtual void AddSettingsStruct(SettingsGroupStruct settingsGroupStruct, SettingStruct settingStruct)
	{
		int i = 0;
		int j = 0;
		bool finded = false;
		bool finded2 = false;
		for (i = 0; i < groups.Length; i++)
		{
			if (groups[i].settingsGroupStruct.id == settingsGroupStruct.id)
			{
				for (j = 0; j < groups[i].settings.Length; j++)
				{
					if (groups[i].settings[j].settingStruct.id == settingStruct.id)
					{
						finded = true;
						break;
					}
				}
				
				// An existing setting id leaves the stored wrapper and struct unchanged, since
				// there is no rebinding here as the popup menu does.
				if (!finded)
				{
					groups[i].settings = 
						groups[i].settings.Concat(new GUISettingsPageSettingsTextData[] {new GUISettingsPageSettingsTextData(settingStruct)}).ToArray();
				}
				
				finded2 = true;
				break;
			}
		}
		
		// An unknown group is added first, then the recursive call finds it and appends the
		// setting.
		if (!finded2)
		{
			AddSettingsGroupStruct(settingsGroupStruct);
			AddSettingsStruct(settingsGroupStruct, settingStruct);
		}
	}
	
	public virtual GUITextData GetSettingsGroupLabel(string id)
	{
		int i = 0;
		for (i = 0; i < groups.Length; i++)
		{
			// Returns the first group with a matching id, or null when there is none.
			if (groups[i].settingsGroupStruct.id == id)
			{
				return groups[i].label;
			}
		}
		
		return null;
	}
	
	public virtual GUITextData GetSettingsLabel(string settingId)
	{
		return GetSettingsLabel("", settingId);
	}
	
	public virtual GUITextData GetSettingsLabel(string groupId, string settingId)
	{
		int i = 0;
		int j = 0;
		
		for (i = 0; i < groups.Length; i++)
		{
			// An empty groupId matches every group, so the first setting with that id in group
			// order is returned, or null if none has it.
			if (groups[i].settingsGroupStruct.id == groupId || groupId == "")
			{
				for (j = 0; j < groups[i].settings.Length; j++)
				{
					if (groups[i].settings[j].settingStruct.id == settingId)
					{
						return groups[i].settings[j].label;
					}
				}
			}
		}
		
		return null;
	}
}

[System.Serializable]
public class GUISettingsPageGroupTextData
{
	public SettingsGroupStruct settingsGroupStruct = null;
	public GUITextData label = new GUITextData();
	public GUISettingsPageSettingsTextData[] settings = new GUISettingsPageSettingsTextData[0];
	
	public GUISettingsPageGroupTextData(SettingsGroupStruct _settingsGroupStruct)
	{
		settingsGroupStruct = _settingsGroupStruct;

		// Replaces whatever label the struct had with this new one.
		label = new GUITextData();
		_settingsGroupStruct.label = label;
	}  
}

[System.Serializable]
public class GUISettingsPageSettingsTextData
{
	public SettingStruct settingStruct = null;
	public GUITextData label = new GUITextData();
		
	public GUISettingsPageSettingsTextData(SettingStruct _settingStruct)
	{
		settingStruct = _settingStruct;

		label = new GUITextData();
		_settingStruct.label = label;
	}  
}
