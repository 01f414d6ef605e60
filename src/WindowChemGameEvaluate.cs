using UnityEngine;
using System;

[System.Serializable]
public class WindowChemGameEvaluate : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;

	/// <summary>
	/// Integer identifier of this window.
	/// </summary>
	public int 				ID; // the integer ID of this window

	public HorzAlign		horzAlign; // the horizontal alignment
	public VertAlign		vertAlign; // the vertical alignment
	public int 				left					= 10; // the left position of the window in pixels from the anchored corner
	public int 				top						= 10; // the top position of the window in pixels from the anchored corner
	public int 				width					= 200; // the width of the window in pixels
	public int 				height					= 200; // the height of the window in pixels
	public int 				horzOffset				= 10; // the suggested horizontal offset for contained items in pixels
	public int 				vertOffset				= 10; // the suggested vertical offset for contained items in pixels
	public bool 			closeButtonVisible		= true; // the visibility of the window's close button
	public Texture2D 		closeButtonTexture; // the texture used by the close button

	public GUISkin 			skin; // the GUI skin used within the window
	public bool 			draggable				= true; // whether the window can be dragged

	/// <summary>
	/// Fraction used by the evaluate window; its range and meaning are set by the code that reads
	/// it.
	/// </summary>
	public float 			percent;

	public ChemGame 		logic;
	/// <summary>
	/// Index into the language XML root's children; IconHandler reads its label from this child, so
	/// it must match the game's section in that file.
	/// </summary>
	public int				XMLChildNum				= 0;



}
