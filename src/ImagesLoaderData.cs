/*
 * Holds one image entry for a loader: path, optional language, texture, loading state and download
 * handles. Constructors and AddImage overloads that take a texture go through RegisterImage.
 * RegisterImage sets Done for an existing texture and Error otherwise. Constructors that take only
 * a path leave the state at None until an image is registered.
 */
using System;
using UnityEngine;

[Serializable]
public class ImagesLoaderData
{
	public string language = "";
	public string path;
	public Texture image;
	public bool multiLanguage;
	/// <summary>
	/// None before any image is registered, then Done or Error.
	/// </summary>
	public ImageLoadingState loadingState;
	public WWW www;
	/// <summary>
	/// Only reachable through GetDownload and SetDownload.
	/// </summary>
	private DownloadStruct download;

	public ImagesLoaderData()
	{
		loadingState = ImageLoadingState.None;
	}
	
	public ImagesLoaderData(string _path)
	{
		path = _path;
		loadingState = ImageLoadingState.None;
	}

	public ImagesLoaderData(string _path, Texture2D _texture)
	{
		path = _texture.name;
		RegisterImage(_texture);
	}
	
	public ImagesLoaderData(string _path, Texture _texture)
	{
		path = _texture.name;
		RegisterImage(_texture);
	}
		
	public ImagesLoaderData(string _path, string _language)
	{
		path = _path;
		RegisterLanguage(_language);
		loadingState = ImageLoadingState.None;
	}

	public ImagesLoaderData(string _path, Texture2D _texture, string _language)
	{
		path = _texture.name;
		RegisterLanguage(_language);
		RegisterImage(_texture);
	}
	
	public ImagesLoaderData(string _path, Texture _texture, string _language)
	{
		path = _texture.name;
		RegisterLanguage(_language);
		RegisterImage(_texture);
	}

	public virtual DownloadStruct GetDownload()
	{
		return download;
	}
	
	public virtual void SetDownload(DownloadStruct _download)
	{
		download = _download;
	}

	public virtual void AddImage(Texture2D _texture)
	{
		path = _texture.name;
		RegisterImage(_texture);
	}

	public virtual void AddImage(string _path, Texture2D _texture)
	{
		path = _path;
		RegisterImage(_texture);
	}
	
	public virtual void AddImage(Texture _texture)
	{
		path = _texture.name;
		RegisterImage(_texture);
	}

	public virtual void AddImage(string _path, Texture _texture)
	{
		path = _path;
		RegisterImage(_texture);
	}

	public virtual void RegisterImage(Texture2D _texture)
	{
		// Unity's boolean test on an object is false for a destroyed texture as well as for null,
		// so both give Error.
		if (_texture)
		{
			image = _texture;
			loadingState = ImageLoadingState.Done;
		}
		else
		{
			loadingState = ImageLoadingState.Error;
		}
	}
	
	public virtual void RegisterImage(Texture _texture)
	{
		if (_texture)
		{
			image = _texture;
			loadingState = ImageLoadingState.Done;
		}
		else
		{
			loadingState = ImageLoadingState.Error;
		}
	}

	public virtual void RegisterLanguage(string _language)
	{
		// A nonempty language marks the entry as language specific; an empty one clears both
		// fields back to a single-language entry.
		if (_language != "")
		{
			language = _language;
			multiLanguage = true;
		}
		else
		{
			language = "";
			multiLanguage = false;
		}
	}
}
