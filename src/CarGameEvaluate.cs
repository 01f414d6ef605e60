/*
 * Component holding only inspector-set data and no methods: an ID, a window rectangle with
 * alignment and offsets, close-button and drag options, a child index and an image.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class CarGameEvaluate : MonoBehaviour {
	
	[HideInInspector]
	public string additionalProperties;
	
	public int ID;
	public int left = 10;
	public int top = 10;
	public int width = 200;
	public int height = 200;

	public HorzAlign horzAlign;
	public VertAlign vertAlign;
	public int horzOffset = 10;
	public int vertOffset = 10;

	public bool closeButtonVisible = true;
	public bool draggable = true;
	public Texture2D closeButtonTexture;

	public int xOffset = 102;
	public int yOffset = 75;
	public int xmlChildNum;
	public Texture2D imagePot;
}
