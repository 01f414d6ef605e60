/*
 * Stretches the attached GUITexture's pixel inset to the screen size. The work runs only in frames
 * where the screen width or height differs from the last values seen.
 */
using UnityEngine;
using System;

[Serializable()]
public class ResizeTextureToScreen : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public float lastWidth = 0; 
	public float lastHeight = 0;
	
	Rect tempSize;
	
	public virtual void Update()
	{
		if (lastWidth!=Screen.width || lastHeight!=Screen.height)
		{
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			
			// Sizes are recorded even without a GUITexture, so one added later is resized only
			// after the next screen size change.
			if ( GetComponent<GUITexture>() )
			{
				tempSize = GetComponent<GUITexture>().pixelInset;
				tempSize.width = Screen.width;
				tempSize.height = Screen.height;
				GetComponent<GUITexture>().pixelInset = tempSize;
			}
		}
	}
}
