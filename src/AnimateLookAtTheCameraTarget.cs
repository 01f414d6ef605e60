/*
 * Each frame sets the linked LookAtTheCamera's target to the targets entry chosen by the floored
 * targetIndex, e.g. 2.7 picks entry 2, or null when outside the array.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateLookAtTheCameraTarget : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;

	public LookAtTheCamera lookAtTheCamera;
	public float targetIndex;
	public GameObject[] targets = new GameObject[0];

	private int currentTargetIndex;
	private GameObject currentTarget;

	// Update is called once per frame
	public virtual void Update ()
	{
		int i = 0;
		if(lookAtTheCamera != null)
		{
			currentTargetIndex = Mathf.FloorToInt(targetIndex);
			currentTarget = null;
			
			for(i = 0; i < targets.Length; i++)
			{
				if(currentTargetIndex == i)
				{
					currentTarget = targets[i];
					break;
				}
			}
			
			lookAtTheCamera.targetCam = currentTarget;
		}
	}
}
