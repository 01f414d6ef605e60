using System;
using UnityEngine;

/// <summary>
/// A project saved for offline use: its list image, its texts and, while it is being saved, its
/// downloaded files. OfflineDataManager stores and finds it by texts.sceneID.
/// </summary>
[Serializable]
public class OfflineContainer
{
	public Texture2D image;
	public TextsStruct texts;
	public OfflineBundle bundle;

	public OfflineContainer(Texture2D _image, TextsStruct _texts)
	{
		image = _image;
		texts = _texts;
		bundle = new OfflineBundle();
	}

	public OfflineContainer(Texture2D _image, TextsStruct _texts, OfflineBundle _bundle)
	{
		image = _image;
		texts = _texts;
		bundle = _bundle;
	}
}
