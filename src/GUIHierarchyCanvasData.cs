/*
 * Bundles a Canvas with its GraphicRaycaster and CanvasScaler, an id, two virtual-screen elements
 * and a list of transferred elements; SetOrder lays elements out as siblings in array order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class GUIHierarchyCanvasData{

	public string id;
	public Canvas canvas;
	public bool usePixelPerfect;
	public bool adjustAnchoredPosition;
	public GraphicRaycaster graphicRaycaster;
	public CanvasScaler canvasScaler;
	public GUIHierarchyElement virtualScreenBase;
	public GUIHierarchyElement virtualScreen;
	public GUIHierarchyElement [] transferedElements = new GUIHierarchyElement[0];


	/// <summary>
	/// Both components are looked up on the given canvas, so either field is null when the canvas
	/// lacks it; adjustAnchoredPosition starts true.
	/// </summary>
	public GUIHierarchyCanvasData( Canvas _canvas, string _id, GUIHierarchyElement _virtualScreenBase, GUIHierarchyElement _virtualScreen ){
		transferedElements = new GUIHierarchyElement[0];
		id = _id;
		canvas = _canvas;
		graphicRaycaster = _canvas.GetComponent<GraphicRaycaster>();
		canvasScaler = _canvas.GetComponent<CanvasScaler>();
		virtualScreenBase = _virtualScreenBase;
		virtualScreen = _virtualScreen;
		adjustAnchoredPosition = true;
	}

	/// <summary>
	/// The element at array position i gets sibling index i, so [a, b, c] become 0, 1, 2.
	/// </summary>
	public virtual void SetOrder( GUIHierarchyElement [] hierarchyElements ){

		int i = 0;

		for(i = 0; i < hierarchyElements.Length; i++){	
			hierarchyElements[i].SetSiblingIndex(i);
		}
	}
}
