/*
 * Holds one external image: its title, file path, loaded texture, loading state and multilanguage
 * flag, plus a private label that is read and written only through SetLabel and GetLabel.
 */
using System;
using UnityEngine;

[Serializable]
public class ExternalTextureStruct
{
	public string title;
	public string filePath;
	public Texture image;
	public bool multiLanguage = false;
	public int internalImageIndex = -1;
	
	private string label;
	public ExternalTextureLoadingState loadingState;
	
	public ExternalTextureStruct(string _title, string _filePath)
	{
		this.title = _title;
		this.filePath = _filePath;
		internalImageIndex = -1;
	}
	
	public virtual void SetLabel(string _label)
	{
		this.label = _label;
	}
	
	public virtual string GetLabel()
	{
		return label;
	}
}
