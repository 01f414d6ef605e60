/*
 * Keeps a copy of another object's renderers. Start clones every renderer child of original that
 * has no same-named child here, except ones named base. Refresh then matches renderers by name and
 * copies local position, scale and rotation (unless doubleInvert) and the enabled flag.
 */
using UnityEngine;


[System.Serializable]
public class TangramCopyTransforms : MonoBehaviour 
{
		
	[HideInInspector]
	public string additionalProperties;


	public GameObject original;
	public bool doubleInvert;


	private Renderer[] ownRenderers;
	private Renderer[] origRenderers;
	private Vector3 tempPos;


	public virtual void Start()
	{
		ownRenderers = GetComponentsInChildren<Renderer>();
		origRenderers = original.GetComponentsInChildren<Renderer>();

		foreach(Renderer oring in origRenderers)
		{
			if(oring.gameObject.name != "base")
			{
				bool found = false;

				foreach(Renderer own in ownRenderers)
				{
					if(own && oring && own.gameObject.name == oring.gameObject.name)
					{
						found = true;
					}
				}


				if(!found)
				{
					// The clone is created at its world pose and then reparented; Refresh
					// afterwards overwrites its local values.
					GameObject newInstance = Instantiate(oring.gameObject, oring.gameObject.transform.position, oring.gameObject.transform.rotation);

					newInstance.transform.parent = transform;
					newInstance.name = oring.gameObject.name;
					newInstance.layer = gameObject.layer;
				}
			}
		}

		// The arrays are rebuilt so the new clones are included in Refresh and SetLayer.
		ownRenderers = GetComponentsInChildren<Renderer>();
		origRenderers = original.GetComponentsInChildren<Renderer>();
		Refresh();
	}

	public virtual void Refresh()
	{
		foreach(Renderer oring in origRenderers)
		{
			foreach(Renderer own in ownRenderers)
			{
				if(own.gameObject.name == oring.gameObject.name && own.gameObject.name != "base")
				{
					if(!doubleInvert)
					{
						own.gameObject.transform.localPosition 	= oring.gameObject.transform.localPosition;
						own.gameObject.transform.localScale 	= oring.gameObject.transform.localScale;
						own.gameObject.transform.localRotation 	= oring.gameObject.transform.localRotation;
					}


					// Visibility follows the original even when doubleInvert leaves the transform
					// alone.
					own.enabled								= oring.enabled;
				}
			}
		}
	}

	public virtual void SetLayer(int layer)
	{
		int i = 0;


		for(i = 0; i < ownRenderers.Length; i++)
		{
			ownRenderers[i].gameObject.layer = layer;
		}
	}
}
