/*
 * Attaches a world-space canvas handler to each canvas listed in the scene's GUIHierarchyManager
 * and points it at one quad. The work runs when the public setup flag is set, and only one frame
 * at a time.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyVirtualRealityPanelHandler : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Transform vrPanelQuad;

	public GUIHierarchyManager guiHierarchyManager;	

	public bool setup = false;
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
		// Clearing the flag after the call makes each request run Setup once, on the next frame.
		if(setup) { Setup(); setup = false; }
	}

	public virtual void Setup()
	{
		int i = 0;

		guiHierarchyManager = FindObjectOfType<GUIHierarchyManager>();

		// Without an assigned quad, this object's own transform becomes the target.
		if(vrPanelQuad == null) { vrPanelQuad = transform; }

		if(vrPanelQuad != null && guiHierarchyManager != null)
		{
			for(i=0;i<guiHierarchyManager.canvasData.Length;i++)
			{
				// AddComponent adds a new handler on every run, so calling Setup again gives each
				// canvas a further handler.
				GUIHierarchyWorldSpaceCanvasHandler worldSpaceCanvasHandler =  guiHierarchyManager.canvasData[i].canvas.gameObject.AddComponent<GUIHierarchyWorldSpaceCanvasHandler>();
				worldSpaceCanvasHandler.targetQuad = vrPanelQuad;
				worldSpaceCanvasHandler.setWorldPosition = true;
				worldSpaceCanvasHandler.SetRenderCamera();
			}

		}
	}
}
