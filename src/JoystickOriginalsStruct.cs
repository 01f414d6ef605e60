using UnityEngine;

/// <summary>
/// Joystick Originals Structure, used to store the original values of our joystick.
/// </summary>
[System.Serializable]
public class JoystickOriginalsStruct {
	/// <summary>
	/// Values saved before layout changes so they can be put back later.
	/// </summary>
	public int		layer				= 0;
	public float	backgroundWidth		= 0F;
	public float	backgroundHeight	= 0F;
	public float	stickWidth			= 0F;
	public float	stickHeight			= 0F;
	public float	pixelRadius			= 0F;
	public Vector3 position				= Vector3.zero;
	public Vector2	alignOffset			= Vector2.zero;
}
