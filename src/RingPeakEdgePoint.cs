using UnityEngine;

/// <summary>
/// Marker object; its position within the ring prefab is used as the ring's edge radius.
/// </summary>
[System.Serializable()]
public class RingPeakEdgePoint : MonoBehaviour
{
	[HideInInspector]
	public			string				additionalProperties;

	// Use this for initialization
	public virtual void Start ()
	{
	
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
	
	}
}
