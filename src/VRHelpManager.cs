/*
 * Keeps the help panel's root object active only while its canvas group alpha is above zero, and
 * forwards its button handlers to k.vr's ShowWarning and HideHelp.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class VRHelpManager : kAsset
{
	public RectTransform root;
	public CanvasGroup canvasGroup;
	public Button vrHelpShowWarningButton;

	public virtual void Update()
	{
		if(root != null && canvasGroup != null)
		{
			if(root.gameObject.activeSelf && canvasGroup.alpha <= 0)
				root.gameObject.SetActive(false);
			
			if(!root.gameObject.activeSelf && canvasGroup.alpha > 0)
				root.gameObject.SetActive(true);
		}
	}

	public virtual void ShowWarning()
	{
		k.vr.ShowWarning();
	}

	public virtual void HideHelp()
	{
		k.vr.HideHelp();
	}
}
