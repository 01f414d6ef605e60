/*
 * Holds a camera's normal and inside-out depth images together with cached pixel arrays, which
 * GetPixel and GetAlpha read by flat index.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraDepthMaskData {
	public string name;
	public kCameraControl camera;
	public bool insideOutScan;
	public Renderer[] visibleRenderers = new Renderer[0];
	public Collider[] scanColliders = new Collider[0];
	public Texture2D depthImage;
	private Color[] depthImagePixels = new Color[0];
	public float maximumPixelDepth;
	
	public Texture2D insideOutDepthImage;
	private Color[] insideOutDepthImagePixels = new Color[0];
	public float maximumInsideOutPixelDepth;
	
	public bool createDepthImage;
	
	[HideInInspector]
	public kCameraFreeview cameraFreeview;
	[HideInInspector]
	public kCameraOrbit cameraOrbit;
	[HideInInspector]
	public kCameraFixed cameraFixed;
	
	public virtual void SetDepthImagePixels(Color[] _pixels) {
		depthImagePixels = _pixels;
	}
	public virtual void SetInsideOutDepthImagePixels(Color[] _pixels) {
		insideOutDepthImagePixels = _pixels;
	}
	
	public virtual void InitPixels(int width, int height) {
		InitPixels(true, width, height);
		InitPixels(false, width, height);
	}
	
	/// <summary>
	/// Reads the block starting at (0,0) with the given size; with no texture, the previous array
	/// is kept. Unity returns rows from the bottom, so pixel (x, y) sits at index y*width + x. For
	/// example, (1,2) in a 4-wide image is index 9.
	/// </summary>
	public virtual void InitPixels(bool insideOutScan, int width, int height) {
		if (insideOutScan) {
			if (insideOutDepthImage) {
				insideOutDepthImagePixels = insideOutDepthImage.GetPixels(0, 0, width, height);
			}
		} else {
			if (depthImage) {
				depthImagePixels = depthImage.GetPixels(0, 0, width, height);
			}
		}
		
	}
	
	/// <summary>
	/// An index past the cached array returns Color.clear.
	/// </summary>
	public virtual Color GetPixel(int pixelIndex, bool insideOutScan) {
		if (insideOutScan) {
			if (pixelIndex < insideOutDepthImagePixels.Length) {
				return insideOutDepthImagePixels[pixelIndex];
			}
		} else {
			if (pixelIndex < depthImagePixels.Length) {
				return depthImagePixels[pixelIndex];
			}		
		}
		
		return Color.clear;
	}
	
	/// <summary>
	/// Past the cached array this returns -1, which tells a missing pixel apart from a transparent
	/// one with alpha 0.
	/// </summary>
	public virtual float GetAlpha(int pixelIndex, bool insideOutScan) {
		if (insideOutScan) {
			if (pixelIndex < insideOutDepthImagePixels.Length) {
				return insideOutDepthImagePixels[pixelIndex].a;
			}
		} else {
			if (pixelIndex < depthImagePixels.Length) {
				return depthImagePixels[pixelIndex].a;
			}		
		}
		
		return -1;
	}
}
