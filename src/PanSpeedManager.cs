/*
 * Keeps an orbit camera's pan speed inversely proportional to how many screen pixels one world
 * unit covers at its target, so a pan moves content a similar on-screen distance at any zoom. In
 * the editor it fills the camera list from kCameraManager. In play mode each frame updates only
 * the first enabled camera that is not flying or fading, then returns.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode()]
public class PanSpeedManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public kCameraOrbit[] cameras = new kCameraOrbit[0];

	public static string version = "1.0.1";

	float baseSpeed = 0.02f;
	
	float pixelCountOnUnit;
	
	Vector3 targetScreenPoint;
	Vector3 thisWorldPoint;
	Vector3 thisScreenPoint;

	public virtual void Update()
	{
		int i = 0;
		if(Application.isPlaying)
		{
			for(i = 0 ; i < cameras.Length ; i++)
			{
				if(cameras[i] && cameras[i].enabled && !cameras[i].IsFlying() && !cameras[i].IsFading())
				{
					// Uses the pixels-per-unit measured on the previous frame: with
					// pixelCountOnUnit at 50, 1 / 0.02 / 50 gives a pan speed of 1.
					cameras[i].panSpeed = (1.0f / baseSpeed / pixelCountOnUnit);

					float distanceFromTarget = 1000000000.0f;
				
					int loopTimes = 0;
					bool loopDone = false;
					targetScreenPoint = cameras[i].GetComponent<Camera>().WorldToScreenPoint(cameras[i].target.transform.position);
					// Offsets the target sideways by 1e9 units and divides by 10 for up to 20
					// tries until the projected point falls inside the screen; if 10 units lands
					// 500 px from the target, pixelCountOnUnit becomes 50.
					while(!loopDone && loopTimes < 20)
					{
						thisWorldPoint = cameras[i].target.transform.position + ((cameras[i].transform.rotation) * Vector3.right * distanceFromTarget);
						thisScreenPoint = cameras[i].GetComponent<Camera>().WorldToScreenPoint(thisWorldPoint);
						if(thisScreenPoint.x > 0 && thisScreenPoint.x < Screen.width && thisScreenPoint.y > 0 && thisScreenPoint.y < Screen.height)
						{
							int thisPixelCount = Mathf.FloorToInt(Vector2.Distance(new Vector2(thisScreenPoint.x, thisScreenPoint.y), new Vector2(targetScreenPoint.x, targetScreenPoint.y)));				
							loopDone = true;
							pixelCountOnUnit = (thisPixelCount / distanceFromTarget);
						}
						
						distanceFromTarget = distanceFromTarget * 0.1f;
						
						loopTimes++;
					}
					return;
				}
			}
		}
		else
		{
			if(cameras.Length == 0)
			{
				OnReady();
			}
		}
	}

	public void OnReady()
	{
		int i = 0;
		
		// Always update available cameras in case something has been added
		cameras = new kCameraOrbit[0];
		if(k.cameraManager)
		{
			for(i = 0 ; i < k.cameraManager.cameras.Length ; i++)
			{
				kCameraOrbit co = k.cameraManager.cameras[i].gameObject.GetComponent<kCameraOrbit>();
				// Only cameras with a positive pan speed and at least one pan axis enabled are
				// kept.
				if(co && co.panSpeed > 0)
				{
					if(co.panAxes.x || co.panAxes.y || co.panAxes.z)
					{
						cameras = cameras.Concat(new kCameraOrbit[]{co}).ToArray();
					}
				}
			}
		}
	}
}
