/*
 * Pairs a palette texture with the colour it stands for.
 */
using UnityEngine;

[System.Serializable]
public class ColorSelection
{
	public Texture2D texture;
	public Color color = Color.white;
}
