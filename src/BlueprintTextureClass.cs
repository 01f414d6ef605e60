/*
 * Serializable pairing of one texture with one color value.
 */
using UnityEngine;

[System.Serializable]
public class BlueprintTextureClass 
{
	public Texture2D texture;
	public UnityEngine.Color color;
}
