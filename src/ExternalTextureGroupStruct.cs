/*
 * Holds one group of external images; AddImage appends by building a new array on every call.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;

[Serializable]
public class ExternalTextureGroupStruct 
{
	public ExternalTextureStruct[] imageData = new ExternalTextureStruct[0];
	
	public virtual void AddImage(ExternalTextureStruct image)
	{
		imageData = imageData.Concat(new ExternalTextureStruct[] { image }).ToArray();
	}
}
