/*
 * Serializable bundle of a 2D text, a 3D text and the clicked region.
 */
using System;

[System.Serializable]
public class TextClickStruct {
	public kText2D text2D;
	public kText3D text3D;
	public TextRegion region;
}
