/*
 * On the first Update, sets the render queue of every material on this object's renderer and on
 * the renderers below it to NewRenderQueue.
 */
using UnityEngine;

[System.Serializable]
public class SetNewRenderQueue : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public int NewRenderQueue = 2000;
	private bool done = false;
	Renderer[] ExcludeRenderers;
	
	public virtual void Update ()
	{
		// The done flag limits the work to the first frame, so later changes to NewRenderQueue are
		// not picked up.
		if(!done)
		{
			done = true;
			
			// Reading materials gives this renderer its own material instances, so the shared
			// material assets keep their queue.
			if(gameObject.GetComponent<Renderer>())
				for(int i = 0; i < gameObject.GetComponent<Renderer>().materials.Length; i++)
					gameObject.GetComponent<Renderer>().materials[i].renderQueue = NewRenderQueue;
			
			ExcludeRenderers = gameObject.GetComponentsInChildren<Renderer>();
			for(int i = 0; i < ExcludeRenderers.Length; i++)
				for(int j = 0; j < ExcludeRenderers[i].materials.Length; j++)
					ExcludeRenderers[i].materials[j].renderQueue = NewRenderQueue;
		}
	}
}
