using System;

using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class GalvoDexUISceneThumbnail : MonoBehaviour {
    [HideInInspector] 
	public string additionalProperties;			//This field contains serialized additional properties of this serializable class instance.
}
