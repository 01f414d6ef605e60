/*
 * Lists project data entries to treat as exceptions; a wall picks this component up from its own
 * GameObject in Awake and exposes it through GetProjectExceptionSettings.
 */
using System;
using UnityEngine;

[Serializable]
public class Menu3DWallProjectExceptionSettings : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public RenderPlayerMenuProjectData[] exceptions = new RenderPlayerMenuProjectData[0];

	/// <summary>
	/// Compares with ==, returning true on the first match and false for an empty list.
	/// </summary>
	public virtual bool IsException(RenderPlayerMenuProjectData project)
	{
		int i = 0;

		for (i = 0; i < exceptions.Length; i++)
		{
			if (exceptions[i] == project)
			{
				return true;
			}
		}
			
		return false;
	}

	public virtual void Update()
	{
	}
}
