/*
 * Serializable container grouping a corner camera view's hierarchy pieces: a wrapper element, a
 * render image with top, left, right and bottom images and a middle element, plus an integer layer
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyCornerCameraHandlerData
{
	public GUIHierarchyElement 	 			 imageWrapper;
	public GUIHierarchyImage     		  	 cornerCameraRenderImage;
	public GUIHierarchyImage         		 cornerCameraRenderImageTop;
	public GUIHierarchyElement		 		 cornerCameraRenderImageMiddle;
	public GUIHierarchyImage     			 cornerCameraRenderImageLeft;
	public GUIHierarchyImage     			 cornerCameraRenderImageRight;
	public GUIHierarchyImage     			 cornerCameraRenderImageBottom;
	public int								 usedLayer;
}
