/*
 * MonoBehaviour with a hidden serialized additionalProperties string and empty Awake and Start.
 */
using UnityEngine;

[System.Serializable]
public class RenderPlayerMenuData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
   public virtual void Awake () {
		
	}
	
	public virtual void Start () {
		
	}
}
