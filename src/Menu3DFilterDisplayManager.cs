using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lends the icon and flag overlays (Menu3DFilterDisplay) to the project images of the 3D menu
/// that are in view: AttachFilterDisplay gives a preview an overlay for its project, made from
/// filterDisplayPrototype or taken back from a preview that left the view.
/// </summary>
[Serializable]
public class Menu3DFilterDisplayManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Menu3DFilterDisplay filterDisplayPrototype;

	public Menu3DFilterManager filterManager;

	protected List<Menu3DFilterDisplay> freeFilterDisplays = new List<Menu3DFilterDisplay>();

	public virtual void AttachFilterDisplay(Menu3DImagePreview preview)
	{
		Menu3DFilterDisplay filterDisplay = null;
		if (freeFilterDisplays.Count > 0)
		{
			filterDisplay = freeFilterDisplays[freeFilterDisplays.Count - 1];
			freeFilterDisplays.RemoveAt(freeFilterDisplays.Count - 1);
		}
		else if (filterDisplayPrototype)
		{
			filterDisplay = Instantiate(filterDisplayPrototype);
		}

		if (filterDisplay)
		{
			filterDisplay.transform.parent = preview.transform;
			filterDisplay.transform.localPosition = Vector3.zero;
			filterDisplay.transform.localRotation = Quaternion.identity;
			filterDisplay.gameObject.SetActive(true);
			filterDisplay.SetLayer(preview.gameObject.layer);
			filterDisplay.projectData = preview.data as RenderPlayerMenuProjectData;
			preview.filterDisplay = filterDisplay;
		}
	}

	public virtual void DeatchFilterDisplay(Menu3DImagePreview preview)
	{
		Menu3DFilterDisplay filterDisplay = preview.filterDisplay;
		preview.filterDisplay = null;
		if (filterDisplay)
		{
			filterDisplay.projectData = null;
			filterDisplay.transform.parent = transform;
			filterDisplay.gameObject.SetActive(false);
			freeFilterDisplays.Add(filterDisplay);
		}
	}

	public virtual bool HasFilterOn()
	{
		if (!filterManager)
		{
			filterManager = FindObjectOfType<Menu3DFilterManager>();
		}
		return filterManager && filterManager.HasFilterOn();
	}
}
