/*
 * Each frame tints the shared material, and so every renderer using it, with the active camera's
 * background color: k.cameraManager's current camera in play mode, Camera.current in the editor.
 */
using UnityEngine;


[ExecuteInEditMode]
[System.Serializable]
public class TangramCamouflage : MonoBehaviour 
{

	[HideInInspector]
	public string additionalProperties;


	public virtual void Update()
	{
		if(Application.isPlaying)
		{
			if(k.cameraManager.GetCurrentCamera().GetComponent<Camera>())
			{
				GetComponent<Renderer>().sharedMaterial.color = k.cameraManager.GetCurrentCamera().GetComponent<Camera>().backgroundColor;
			}
		}
		else if(Camera.current)
		{
			GetComponent<Renderer>().sharedMaterial.color = Camera.current.backgroundColor;
		}
	}
}
