/*
 * Hides geometry on one side of an origin depending on where the active camera is. Every frame
 * ResetHides reactivates every renderer object in the four lists. Each list then deactivates its
 * renderer objects when k.cameraManager's current camera is on that list's side of origo along X
 * or Z.
 */
using UnityEngine;


[System.Serializable]
public class TangramFakeMirrorManager : MonoBehaviour 
{
	
	[HideInInspector]
	public string additionalProperties;


	public Transform origo;
	public GameObject[] hideAtLowerX;
	public GameObject[] hideAtHigherX;
	public GameObject[] hideAtLowerZ;
	public GameObject[] hideAtHigherZ;


	private Renderer[] rs0;
	private Renderer[] rs1;
	private Renderer[] rs2;
	private Renderer[] rs3;


	public virtual void Update()
	{
		// This must run first, or objects hidden last frame would stay hidden after the camera
		// crosses origo.
		ResetHides();


		foreach(GameObject lowerHideX in hideAtLowerX)
		{
			// Passing true includes inactive children, so objects deactivated earlier are still
			// found.
			rs0 = lowerHideX.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer ren0 in rs0)
			{
				ren0.gameObject.SetActive(true);
				// At camera x equal to origo x, the lower-X list is hidden and the higher-X list
				// is shown; the Z lists split the same way.
				if(k.cameraManager.cameras[k.cameraManager.cameraIndex].transform.position.x <= origo.position.x)
				{
					ren0.gameObject.SetActive(false);
				}

			}
		}
		foreach(GameObject higherHideX in hideAtHigherX)
		{
			rs1 = higherHideX.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer ren1 in rs1)
			{
				ren1.gameObject.SetActive(true);
				if(k.cameraManager.cameras[k.cameraManager.cameraIndex].transform.position.x > origo.position.x)
				{
					ren1.gameObject.SetActive(false);
				}
			}
		}


		foreach(GameObject lowerHideZ in hideAtLowerZ)
		{
			rs2 = lowerHideZ.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer ren2 in rs2)
			{
				if(k.cameraManager.cameras[k.cameraManager.cameraIndex].transform.position.z <= origo.position.z)
				{
					ren2.gameObject.SetActive(false);
				}
			}
		}
		foreach(GameObject higherHideZ in hideAtHigherZ)
		{
			rs3 = higherHideZ.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer ren3 in rs3)
			{
				if(k.cameraManager.cameras[k.cameraManager.cameraIndex].transform.position.z > origo.position.z)
				{
					ren3.gameObject.SetActive(false);
				}
			}
		}
	}

	public virtual void ResetHides()
	{
		foreach(GameObject lowerHideX in hideAtLowerX)
		{
			foreach(Renderer ren in lowerHideX.GetComponentsInChildren<Renderer>(true))
			{
				ren.gameObject.SetActive(true);
			}
		}
		foreach(GameObject higherHideX in hideAtHigherX)
		{
			foreach(Renderer ren in higherHideX.GetComponentsInChildren<Renderer>(true))
			{
				ren.gameObject.SetActive(true);
			}
		}


		foreach(GameObject lowerHideZ in hideAtLowerZ)
		{
			foreach(Renderer ren in lowerHideZ.GetComponentsInChildren<Renderer>(true))
			{
				ren.gameObject.SetActive(true);
			}
		}
		foreach(GameObject higherHideZ in hideAtHigherZ)
		{
			foreach(Renderer ren in higherHideZ.GetComponentsInChildren<Renderer>(true))
			{
				ren.gameObject.SetActive(true);
			}
		}
	}
}
