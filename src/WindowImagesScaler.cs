/*
 * Keeps the image scale of the WindowImages on the same object in step with the skin. Awake
 * records the starting scale and calls SetSkinBasedScale(true). OnSkinChanged multiplies that
 * recorded scale by the global skin size only while OnGUI drawing is in use; for example, 0.5 with
 * skin size 2 gives 1.
 */
using System;
using UnityEngine;

[RequireComponent(typeof( WindowImages ))]
[Serializable]
public class WindowImagesScaler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	private float currentScale = 1f;
	private float originalScale = 1f;
	
	private WindowImages windowImages;
	public virtual void Awake()
	{
		if(windowImages == null)
		{
			windowImages = gameObject.GetComponent<WindowImages>();
		}
		
		originalScale = windowImages.imageScale;
		windowImages.SetSkinBasedScale(true);
	}
	public virtual void Reset()
	{
		if(windowImages == null)
		{
			windowImages = gameObject.GetComponent<WindowImages>();
		}
	}
	public virtual void OnSkinChanged(object[] _params)
	{
		if(k.service.UsingOnGUI())
		{
			currentScale = originalScale*kGlobals.skinSize;
		}
		else
		{
			currentScale = originalScale;
		}
		windowImages.imageScale = currentScale;
	}
}
