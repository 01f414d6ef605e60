/*
 * Renames its object after the size every frame, even in edit mode, and reads or writes scale
 * through an optional dummy transform.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class HanoiRobotArmHandlerDisk : MonoBehaviour 
{
	public int size = 0;
	public float actualSize = 0;
	
	[HideInInspector]
	public string additionalProperties;
	public Transform dummyTransform = null;

	public virtual Vector3 GetLocalScale()
	{
		if(dummyTransform != null)
		{
			return dummyTransform.localScale;
		}
		else
		{
			// Without a dummy the scale reads as zero and SetLocalScale does nothing.
			return new Vector3 (0, 0, 0);
		}
	}
	
	public virtual void SetLocalScale(Vector3 _localScale)
	{
		if(dummyTransform != null)
		{
			dummyTransform.localScale = _localScale;
		}
	}

	public virtual void Update()
	{
		name = "disk " + size;
	}

}
