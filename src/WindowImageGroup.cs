using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// A group of images kept as an array and grown by one element per added image.
/// </summary>
[Serializable]
public class WindowImageGroupStruct
{
	public WindowImageStruct[] imageData = new WindowImageStruct[0];

	// Used externally
	public virtual void AddImage (WindowImageStruct image)
	{
		// Builds a new array on each call, so the cost grows with the group size and references to
		// the old array do not see the new image.
		imageData = imageData.Concat(new WindowImageStruct[] { image } ).ToArray();		
	}
}

[Serializable]
public class WindowImageStruct
{
    public string title; // label showing window title on device 
    public string rawTitle; // raw title of window according to xml data
    public string filePath; // path to image file
    public Texture image; // actual image as texture	

	public bool multiLanguage; // does language affect image
	public int internalImageIndex = -1; // index to internal image library
	private string label;
	public WindowImageLoadingState loadingState; // single image loading state

    public WindowImageStruct (string _title, string _rawTitle, string _filePath)
    {
        title = _title;
		rawTitle = _rawTitle;
        filePath = _filePath;
		// -1 means no entry in the internal image library.
		internalImageIndex = -1;
    }

    public WindowImageStruct(string _title, string _filePath)
    {
        title = _title;
		rawTitle = _title;
        filePath = _filePath;
		internalImageIndex = -1;
    }

	public virtual void SetLabel(string _label)
	{
		label = _label;
	}

	public virtual string GetLabel()
	{
		return label;
	}


}
