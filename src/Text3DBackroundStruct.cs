/*
 * Serializable data only: background tessellation, XY and Z offsets and grow sizes, with flags
 * marking offsets and grow values as relative to text size.
 */
using UnityEngine;

[System.Serializable]
public class Text3DBackroundStruct
{
	public float shaderOffsetZ;

	public bool autoTesselation = true;

	public int tesselation = 20;

	public Vector2 offsetXY = new Vector2(0f, -0.2f);

	public bool offsetXYRelativeToTextSize = true;

	public float offsetZ = 0.02f;

	public Vector2 growBackground = new Vector2(-0.2f, -0.2f);

	public Vector2 growBorder = new Vector2(0.7f, 0.7f);

	public bool growRelativeToTextSize = true;
}
