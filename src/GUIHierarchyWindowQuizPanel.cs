/*
 * A quiz window shown as a panel that adds an explanation row, an arrow icon beside a text label,
 * to the base hierarchy window's content. InitializeHierarchy builds or reuses the row's elements
 * through the manager and sets their layout. SetExplanation stores text, Show pushes it to the
 * label, and the text is held as pending when the label does not exist yet. SetPositionByAnchor
 * supplies the reading direction, and Update reorders and mirrors the row whenever
 * explanationIsRTL differs from the last direction applied.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowQuizPanel : GUIHierarchyWindow
{
	public GUIHierarchyElement explanationWrapper;
	public GUIHierarchyElement arrowIconPadding;
	public GUIHierarchyImage arrowIcon;
	public GUIHierarchyLabel labelExplanation;
	public bool explanationIsRTL = false;
	public WindowQuizPanel windowQuizPanel;

	/// <summary>
	/// Last direction applied to the row; Show and InitializeHierarchy set it to the opposite of
	/// explanationIsRTL so the next Update always reapplies the orientation.
	/// </summary>
	private bool lastExplanationIsRTL = false;

	private Vector3 tmpV3;

	/// <summary>
	/// Text received before labelExplanation existed; InitializeHierarchy applies it, and an empty
	/// string counts as nothing pending.
	/// </summary>
	private string pendingExplanation = "";	
	private string explanation = "";

	public override void Awake ()
	{
		base.Awake ();

	}

	public override void Start(){
		base.Start ();
	}

	public override void Update ()
	{		
		base.Update ();

		if (explanationIsRTL != lastExplanationIsRTL) {
			UpdateExplanationOrientation (explanationIsRTL);

			lastExplanationIsRTL = explanationIsRTL;
		}
	}

	public virtual void UpdateExplanationOrientation (bool explanationIsRTL)
	{
		// Does nothing unless the label, the arrow padding and the arrow icon all exist. For RTL
		// the label comes first and the arrow follows with x scale 1 and 5 units of left padding;
		// otherwise the arrow comes first, mirrored with x scale -1, with 5 units of right
		// padding.
		if (labelExplanation != null && arrowIconPadding != null && arrowIcon != null) {
			if (explanationIsRTL) {
				labelExplanation.SetSiblingIndex (0);
				arrowIconPadding.SetSiblingIndex (1);

				tmpV3 = arrowIcon.rectTransform.localScale;
				tmpV3.x = 1;
				arrowIcon.rectTransform.localScale = tmpV3;

				arrowIconPadding.layoutGroupSettings.padding.left = 5;
				arrowIconPadding.layoutGroupSettings.padding.right = 0;
				arrowIconPadding.SetHorizontalLayoutGroup (arrowIconPadding.layoutGroupSettings);
			} else { // LTR or default
				labelExplanation.SetSiblingIndex (1);
				arrowIconPadding.SetSiblingIndex (0);

				tmpV3 = arrowIcon.rectTransform.localScale;
				tmpV3.x = -1;
				arrowIcon.rectTransform.localScale = tmpV3;				

				arrowIconPadding.layoutGroupSettings.padding.left = 0;
				arrowIconPadding.layoutGroupSettings.padding.right = 5;
				arrowIconPadding.SetHorizontalLayoutGroup (arrowIconPadding.layoutGroupSettings);
			}
		}
	}

	public override bool InitializationRequirementsMet ()
	{
		return (!initialized);	
	}

	public override bool ReadyToInitialize ()
	{
		return (InitializationAllowed () && InitializationRequirementsMet ());
	}

	public override void Initialize ()
	{
		horizontalAlign = HorizontalAlign.None;
		verticalAlign = VerticalAlign.None;
		windowType = WindowType.Panel;

		base.Initialize ();

		AddHierarchyElement (explanationWrapper); // Between contentWrapper and it's children elements			
		AddHierarchyElement (arrowIconPadding); // Between explanationWrapper and it's children elements			
		AddHierarchyElement (arrowIcon);
		AddHierarchyElement (labelExplanation);
	}

	public override void Show ()
	{
		// The explanation stored by SetExplanation is applied only here, so text set while hidden
		// appears on the next Show.
		DoSetExplanation (explanation);
		lastExplanationIsRTL = !explanationIsRTL;
		base.Show ();
	}

	public override void InitializeCustomWindow ()
	{	
		base.InitializeCustomWindow ();

		// Null when the custom window is not a WindowQuizPanel, in which case no back reference is
		// set.
		windowQuizPanel = customWindow as WindowQuizPanel;
		if (windowQuizPanel) {
			windowQuizPanel.SetGUIHierarchyWindowQuizPanel (this);					
		}
	}

	/// <summary>
	/// The base call is not made, so this override leaves the panel's position unchanged.
	/// </summary>
	public override void ClampPosition (RectTransform itemRectTransform, RectTransform screenRectTransform, bool repulsionOffset)
	{
		// OVERRIDE
	}

	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();

		// The content wrapper gets fresh settings on every call: a vertical group with 5 units of
		// top padding and no forced child expansion.
		contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		contentWrapper.layoutGroupSettings.padding = new RectOffset (0, 0, 5, 0);
		contentWrapper.layoutGroupSettings.paddingMirror = true;
		contentWrapper.layoutGroupSettings.childForceExpandWidth = false;
		contentWrapper.layoutGroupSettings.childForceExpandHeight = false;
		contentWrapper.SetVerticalLayoutGroup (contentWrapper.layoutGroupSettings);

		// Each child is created through the manager only when not already assigned, so existing
		// elements are reused; this needs the manager set beforehand.
		if (explanationWrapper == null) {
			explanationWrapper = manager.CreateGUIHierarchyElement ("explanationWrapper", contentWrapper.transform);
		}

		explanationWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		explanationWrapper.layoutGroupSettings.padding = new RectOffset (0, 0, 5, 5);
		explanationWrapper.layoutGroupSettings.paddingMirror = true;
		explanationWrapper.layoutGroupSettings.childForceExpandHeight = false;
		explanationWrapper.SetHorizontalLayoutGroup (explanationWrapper.layoutGroupSettings);

		explanationWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		explanationWrapper.layoutElementSettings.minHeight = 32.24f; // must be enough (5 + 16 line height + 5) * 1.002
		explanationWrapper.SetLayoutElement (explanationWrapper.layoutElementSettings); // otherwise window resize will take an weird effect (even if too huge it will be ignored) with new content

		if (arrowIconPadding == null) {
			arrowIconPadding = manager.CreateGUIHierarchyElement ("arrowIconPadding", explanationWrapper.transform);
		}

		arrowIconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		arrowIconPadding.layoutGroupSettings.padding = new RectOffset (0, 6, 6, 0);
		arrowIconPadding.layoutGroupSettings.paddingMirror = true;
		arrowIconPadding.SetHorizontalLayoutGroup (arrowIconPadding.layoutGroupSettings);

		arrowIconPadding.contentSizeFitter = arrowIconPadding.gameObject.AddComponent<ContentSizeFitter> ();
		// MinSize fitting keeps the padding element only as large as the 6 by 10 arrow plus its
		// padding.
		arrowIconPadding.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
		arrowIconPadding.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;

		if (arrowIcon == null) {
			arrowIcon = manager.CreateGUIHierarchyImage ("arrowIcon", arrowIconPadding.transform, "GUI Panel Window Submenu Icon");
		}

		arrowIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		arrowIcon.layoutElementSettings.minWidth = 6;
		arrowIcon.layoutElementSettings.minHeight = 10;
		arrowIcon.layoutElementSettings.preferredWidth = 6;
		arrowIcon.layoutElementSettings.preferredHeight = 10;
		arrowIcon.SetLayoutElement (arrowIcon.layoutElementSettings);

		if (labelExplanation == null) {
			labelExplanation = manager.CreateGUIHierarchyLabel ("labelExplanation", explanationWrapper.transform, "label");
		}

		labelExplanation.Initialize ();

		// Pending text is applied with vertical overflow allowed and the width capped to
		// windowQuizPanel.width, so windowQuizPanel must be non-null here.
		if (pendingExplanation != "") {
			labelExplanation.label.SetNewText (pendingExplanation);
			labelExplanation.fontData.verticalOverflow = VerticalWrapMode.Overflow;
			labelExplanation.SetMaxWidth (windowQuizPanel.width);
		}

		lastExplanationIsRTL = !explanationIsRTL;
	}

	public override void UpdateSprite ()
	{
		base.UpdateSprite ();	
	}	

	public override void SetPositionByAnchor (RectTransform itemRectTransform, RectTransform anchorRectTransform, bool isRTL)
	{		
		// Records the anchor's direction so the next Update reorients the explanation row if it
		// changed.
		explanationIsRTL = isRTL;

		base.SetPositionByAnchor (itemRectTransform, anchorRectTransform, isRTL);
	}

	/// <summary>
	/// Stores the text only; nothing is displayed until Show calls DoSetExplanation.
	/// </summary>
	public virtual void SetExplanation (string _explanation)
	{
		explanation = _explanation;
	}

	public virtual void DoSetExplanation (string _explanation)
	{		
		// Applies the text at once when the label exists, otherwise keeps it as pending for
		// InitializeHierarchy; the immediate path also reads windowQuizPanel.width.
		if (labelExplanation != null && labelExplanation.label != null) {
			labelExplanation.label.SetNewText (_explanation);
			labelExplanation.SetMaxWidth (windowQuizPanel.width);
		} else {
			pendingExplanation = _explanation;
		}
	}

	public override void SetManager (GUIHierarchyManager _manager)
	{
		// The manager must be assigned before the base setup, since manager creates the missing child
		// elements.
		manager = _manager;
		SetManager ();
	}

	public override void SetManager ()
	{
		base.SetManager ();
	}	

	public override void SetupAutoLayout (){
		base.SetupAutoLayout ();
	}

	public override void UpdateAutoLayout ()
	{
		base.UpdateAutoLayout ();
	}

	public override void LateUpdateAutoLayout ()
	{
		base.LateUpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}

	/// <summary>
	/// StartContentChange, DoContentChange and EndContentChange only delegate to their base
	/// implementations.
	/// </summary>
	public override void StartContentChange ()
	{
		base.StartContentChange ();
	}

	public override void DoContentChange ()
	{
		base.DoContentChange ();
	}

	public override void EndContentChange ()
	{
		base.EndContentChange ();
	}	
}
