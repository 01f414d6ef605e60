/*
 * Records one camera change, with its endpoints, its method and its flying or fading details, so a
 * new request can be checked against it.
 */
using UnityEngine;

[System.Serializable]
public class CameraSwitchStruct
{
	// data
	public kCameraControl fromCamera;
	public kCameraControl toCamera;
	public CameraChangeMethod method;
	public FlyingStruct flyingStruct;
	public FadingStruct fadingStruct;

    /// <summary>
    /// Cameras are compared by name; Match also compares interpolation and flying method, and Fade
    /// compares fading method; any other method, or a null struct on either side, returns false
    /// even when the endpoints agree.
    /// </summary>
    public virtual bool IsIdentical( kCameraControl _fromCamera, kCameraControl _toCamera, CameraChangeMethod _method, FlyingStruct _flyingStruct, FadingStruct _fadingStruct )
	{
		if ( this.fromCamera.name == _fromCamera.name && this.toCamera.name == _toCamera.name && this.method == _method )
		{

			// method
			if (method == CameraChangeMethod.Match && this.flyingStruct != null && _flyingStruct != null )
			{
				if (this.flyingStruct.interpolation == _flyingStruct.interpolation && this.flyingStruct.method == _flyingStruct.method)
				{
					// identical
					return true;
				}
			}
			else
			{
				if (this.method == CameraChangeMethod.Fade && this.fadingStruct != null && _fadingStruct != null )
				{
					if (this.fadingStruct.method == _fadingStruct.method)
					{
						// identical
						return true;
					}
				}
			}
		}
		return false;
	}
}

//-----------------------------------
// END OF FILE
//-----------------------------------
