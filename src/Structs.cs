using UnityEngine;
 
[System.Serializable]
public class WalkingStruct {
 
	public Vector3 fromPosition = Vector3.zero;
	public Quaternion fromRotation = Quaternion.identity;
	public Vector3 toPosition = Vector3.zero;
 
	/// <summary>
	/// Virtual so subclasses can clear their own extra fields too; the base restores the zero
	/// origin and identity rotation, matching the field initializers.
	/// </summary>
	public virtual void Reset()
    {
        fromPosition = Vector3.zero;
        fromRotation = Quaternion.identity;
        toPosition = Vector3.zero;
    }
}

/// <summary>
/// Serializable so Unity shows these settings in the Inspector and saves edits made there.
/// </summary>
[System.Serializable]
public class FpsClickSettings
{
	//Player Options -------
	public bool enabled = true;
	public LayerMask floorLayer;
	public LayerMask wallLayer;
	public float clickDelay = 0.3f; 		//The required time delay between two clicks
	public float clickDistance = 10f;		//The detection distance for mouse clicks
	/// <summary>
	/// Defaults to -1 like wallDistance, which is not a usable ray length.
	/// </summary>
	public float floorDistance = -1f;		//The detection distance for character grounded
	public float wallDistance = -1f;		//The detection distance for walls
	public float triggerDistance = 5f;		//The detection distance for trigger events
	public bool triggerCheckY = true; 		//Calculate the vertical distance when checking triggers
	public bool velocityLog;
	public float velocityTimeout = 3f;		//The delay before the player is considered stuck
	public bool running;					//Should character sprint when walking
	/// <summary>
	/// Checked per axis, so each component is its own threshold.
	/// </summary>
	public Vector3 velocityThreshold = new Vector3(0.5f, 0.5f, 0.5f); 		//How much velocity should the player move to be considered moving
	public float turnSpeed = 5f; 												//Turn speed when enabled
	public float walkSpeed = 5f;												// Walk speed when enabled

}
