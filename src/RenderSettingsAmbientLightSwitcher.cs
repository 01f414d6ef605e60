/*
 * Applies one of a list of ambient colours to RenderSettings whenever ambientLightIndex changes.
 * The setters only store the index, and Update applies it in the next frame.
 */
using UnityEngine;
using System;

[Serializable()]
public class RenderSettingsAmbientLightSwitcher : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public int ambientLightIndex = 0;
	/// <summary>
	/// Starts at 0 like ambientLightIndex, so the colour at index 0 is not applied until the index
	/// moves away and back.
	/// </summary>
	private int lastAmbientLightIndex = 0;
		
	public RenderSettingsAmbientLightSettings[] ambientLights = new RenderSettingsAmbientLightSettings[0];
	
	public virtual int  GetAmbientLightIndex ()
	{
		return ambientLightIndex;
	}
	
	public virtual void SetAmbientLightIndex (int _index)
	{
	  	ambientLightIndex = _index;
	}
	
	public virtual void SetAmbientLightIndex (object[] _params)
	{
		// Takes the index from the first element, converted with Convert.ToInt32.
		int _index = Convert.ToInt32 (_params [0]);
	    ambientLightIndex = _index;
	}

	public virtual void Update()
	{
		if (lastAmbientLightIndex!=ambientLightIndex)
		{
			lastAmbientLightIndex = ambientLightIndex;
			
			// lastAmbientLightIndex is updated before this lookup, so an out-of-range index throws
			// once rather than every frame.
			RenderSettings.ambientLight = ambientLights[ambientLightIndex].color;
		}
	}
}
