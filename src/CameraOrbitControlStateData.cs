/// <summary>
/// Holds a serializable snapshot of an orbit camera's desired angles and zoom values. Set copies
/// them from a kCameraOrbit. IsSet is true only when both angles are nonzero and at least one zoom
/// value is nonzero.
/// </summary>
[System.Serializable]
public class CameraOrbitControlStateData
{
	public float desiredX;
	public float desiredY;
	public float desiredDistance;
	public float desiredFieldOfView;
	public float desiredOrthographicSize;

	public virtual bool IsSet() {
		return desiredX!=0f&&desiredY!=0f&&(desiredDistance!=0f||desiredFieldOfView!=0f||desiredOrthographicSize!=0f);
	}

	public virtual void Set(kCameraOrbit cameraOrbit) {
		desiredX=cameraOrbit.GetDesiredX();
		desiredY=cameraOrbit.GetDesiredy();
		desiredDistance=cameraOrbit.GetDesiredDistance();
		desiredFieldOfView=cameraOrbit.GetDesiredFieldOfView();
		desiredOrthographicSize=cameraOrbit.GetDesiredOrthographicSize();
	}
}
