/*
 * Manages the warning panel's localized texts and visibility. Initialization is deferred: Update
 * starts it once the text manager reports itself initialized, and Initialize then loads the texts
 * and ends at once. Each frame the root object is switched on or off to follow the canvas group's
 * alpha, so a fully faded panel is deactivated. AcceptWarning forwards to k.vr, and
 * OnLanguageChanged reloads the texts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;

[System.Serializable]
public class VRWarningManager : kAsset
{
	public RectTransform root;
	public CanvasGroup canvasGroup;
	public Text vrWarningText;
	public Text vrWarningAcceptLabel;
	public Button vrWarningAcceptButton;

	public override void Initialize()
	{
		base.Initialize();

		LoadTexts();

		EndInitialization();
	}

	public virtual void Update()
	{
		if(!IsInitialized() && !InitializingInProgress() && k.textManager.IsInitialized())
			Initialize();

		if(root != null && canvasGroup != null)
		{
			if(root.gameObject.activeSelf && canvasGroup.alpha <= 0)
				root.gameObject.SetActive(false);

			// Set active if alpha is greater than zero
			if(!root.gameObject.activeSelf && canvasGroup.alpha > 0)
				root.gameObject.SetActive(true);
		}
	}

	public virtual void AcceptWarning()
	{
		k.vr.AcceptWarning();
	}

	/// <summary>
	/// A label keeps its current text when its key is missing from kData.language.service;
	/// right-to-left conversion then applies to whatever text the label holds.
	/// </summary>
	private void LoadTexts()
	{
		// VR Help warning
		if(kJson.JsonContainsKey(kData.language.service, "vr/warningText"))
			vrWarningText.text = kJson.JsonToString(kJson.JsonGetData(kData.language.service, "vr/warningText"));

		if(kJson.JsonContainsKey(kData.language.service, "vr/warningButtonAccept"))
			vrWarningAcceptLabel.text = kJson.JsonToString(kJson.JsonGetData(kData.language.service, "vr/warningButtonAccept"));

		if(k.data.IsRightToLeft())
		{
			vrWarningText.text = kConverter.TextToRTL(vrWarningText.text);
			vrWarningAcceptLabel.text = kConverter.TextToRTL(vrWarningAcceptLabel.text);
		}
	}

	public virtual void OnLanguageChanged()
	{
		LoadTexts();
	}
}
