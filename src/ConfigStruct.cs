/*
 * Holds parsed configuration sections. AddConfig builds the narration phase section from text and
 * ignores every other config type.
 */
using System;
using UnityEngine;

[Serializable]
public class ConfigStruct
{
	public NarrationPhaseManagerConfigStruct narrationPhaseManager = null;
	
	public virtual void AddConfig(ConfigType configType, string textData)
	{
		if (configType == ConfigType.ConfigTypeNarrationPhaseManager)
		{
			narrationPhaseManager = new NarrationPhaseManagerConfigStruct(textData);
		}
	}
}
