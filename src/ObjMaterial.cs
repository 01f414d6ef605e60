/*
 * Serializable holder of a material name, shader name, two textures and a color.
 */
using UnityEngine;

[System.Serializable]
public class ObjMaterial
{
	public string name;
	public string shadername;
	public Texture2D objtexture;
	public Texture2D shadertexture;
	public Color color;
}
