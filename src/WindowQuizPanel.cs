/*
 * Panel window that shows an explanation text beside a small arrow and mirrors its state into a
 * linked GUIHierarchyWindowQuizPanel. Explanations set before that link exists are kept in
 * pendingExplanation and forwarded when SetGUIHierarchyWindowQuizPanel runs. Content rebuilds its
 * styles on every draw, converts new text for right-to-left languages once, and resizes the window
 * to the measured label height. The public show and hide flags let other code request visibility,
 * which is applied on the next Update.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WindowQuizPanel : kPanelWindow
{
	// inner variables
	protected GUIStyle calcLabelStyle = new GUIStyle();
	protected GUIStyle submenuStyleLTR = new GUIStyle();
	protected GUIStyle submenuStyleRTL = new GUIStyle();
	protected GUIStyle submenuStyle = new GUIStyle();
	protected GUIStyle infoStyle = new GUIStyle();
	protected Rect arrowRect = new Rect(0, 8, 6, 10);
	protected Vector2 labelSize = new Vector2(0, 0);

	protected string pendingExplanation = "";
	public bool show;
	public bool hide;

	protected string explanation;
	protected bool arrowOnRight;
	protected bool explanationUpdate;
	protected GUIHierarchyWindowQuizPanel guiHierarchyWindowQuizPanel;

	public override void Initialize()
	{
		base.Initialize();
		// Appends this panel to the global window list; calling Initialize twice would add it
		// twice.
		kWindowManager.windows = kWindowManager.windows.Concat(new kCustomWindow[] { this }).ToArray();
	}

	public virtual void SetExplanation(string _explanation, bool isInspectorWindow)
	{
		explanation = _explanation;
		// Marks the text for a single right-to-left conversion on the next Content call.
		explanationUpdate = true;

		if (guiHierarchyWindowQuizPanel != null)
		{
			if (isInspectorWindow)
			{
				guiHierarchyWindowQuizPanel.DoSetExplanation(_explanation);
			}
			else
			{
				guiHierarchyWindowQuizPanel.SetExplanation(_explanation);
			}			
		}
		else
		{
			// Only the latest text is kept; each call without a linked panel overwrites the
			// previous pending text.
			pendingExplanation = _explanation;
		}
	}
	/// <summary>
	/// Compares with the empty string only, so a null explanation, as on a fresh panel, counts as
	/// present.
	/// </summary>
	public virtual bool HasExplanation() { return explanation != "";  }
	public virtual void SetArrowOnRight(bool _arrowOnRight) { arrowOnRight = _arrowOnRight; }
	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		calcLabelStyle = new GUIStyle(GUI.skin.label);

		submenuStyleLTR = kSkinManager.skin.skinLTR.GetStyle("Panel Window Submenu Icon");
		submenuStyleRTL = kSkinManager.skin.skinRTL.GetStyle("Panel Window Submenu Icon");

		// Padding scales with kGlobals.skinSize; a skinSize of 1.5 gives FloorToInt(12) = 12
		// pixels on each side.
		infoStyle.padding.left = Mathf.FloorToInt(8 * kGlobals.skinSize);
		infoStyle.padding.right = Mathf.FloorToInt(8 * kGlobals.skinSize);

		// arrow
		arrowRect.y = 8 * kGlobals.skinSize;
		arrowRect.width = 6 * kGlobals.skinSize;
		arrowRect.height = 10 * kGlobals.skinSize;
		// A right-hand arrow sits flush with the right edge: width 300 at skinSize 1 gives x =
		// 294. It uses the LTR icon style, and the left arrow uses the RTL one.
		if (arrowOnRight)
		{
			arrowRect.x = rect.width - arrowRect.width;
			submenuStyle = submenuStyleLTR;
		}
		else
		{
			arrowRect.x = 0;
			submenuStyle = submenuStyleRTL;
		}

		if (explanationUpdate)
		{
			// Without resetting the flag, the already converted text would be converted again on
			// every draw.
			if (k.data.IsRightToLeft())
			{
				// if text is RTL, flip
				explanation = kConverter.TextToRTL(explanation, rect.width - infoStyle.padding.left - infoStyle.padding.right, calcLabelStyle);
			}
			explanationUpdate = false;
		}

		GUI.Box(arrowRect, "", submenuStyle);
		GUILayout.BeginHorizontal(infoStyle);
		labelSize.x = rect.width;
		// Height is measured against the width minus padding, so wrapped lines are counted.
		labelSize.y = calcLabelStyle.CalcHeight(new GUIContent(explanation), rect.width - infoStyle.padding.left - infoStyle.padding.right);
		GUILayout.Label(explanation);
		GUILayout.EndHorizontal();

		// Six skin-scaled pixels are added below the label; at skinSize 1 a 40 pixel label gives a
		// 46 pixel tall window.
		ResizeToContentSize(Mathf.FloorToInt(labelSize.x), Mathf.FloorToInt(labelSize.y+6*kGlobals.skinSize));
	}

	/// <summary>
	/// Empty override: this panel does no keep-on-screen adjustment of its own.
	/// </summary>
	protected override void KeepOnScreen()
	{
	}

	public override void Awake()
	{
		base.Awake();

		horizontalOffset = 0;
		verticalOffset = 0;
	}

	public virtual void SetPosition(int newLeft, int newTop, bool _arrowOnRight)
	{
		arrowOnRight = _arrowOnRight;
		SetPosition(newLeft, newTop);
		if (guiHierarchyWindowQuizPanel)
		{ 
			guiHierarchyWindowQuizPanel.SetAnchorPosition( new Vector2(newLeft, newTop));
		}
	}
	public override void OnDisable()
	{
		base.OnDisable();
		// Disabling also hides the linked panel through the Hide override.
		Hide();
	}

	public override void Hide() { base.Hide(); if (guiHierarchyWindowQuizPanel) { guiHierarchyWindowQuizPanel.Hide(); } }
	public override void Show() { base.Show(); if (guiHierarchyWindowQuizPanel) { guiHierarchyWindowQuizPanel.Show(); } }
	public override void Update()
	{
		base.Update();
		// Each flag is consumed once. Show is handled before hide, so if both are set in the same
		// frame the panel ends hidden.
		if (show)
		{
			Show();
			show = false;
		}
		if (hide)
		{
			Hide();
			hide = false;
		}
	}

	public virtual void SetAnchorRect( Rect rect)
	{
		if (guiHierarchyWindowQuizPanel != null)
		{
			guiHierarchyWindowQuizPanel.SetAnchorRect(rect);
		}
	}

	public virtual void SetPositionByAnchor()
	{
		if (guiHierarchyWindowQuizPanel != null)
		{
			guiHierarchyWindowQuizPanel.SetPositionByAnchor();
		}
	}

	public virtual void SetGUIHierarchyWindowQuizPanel(GUIHierarchyWindowQuizPanel _guiHierarchyWindowQuizPanel)
	{ 
		guiHierarchyWindowQuizPanel = _guiHierarchyWindowQuizPanel;

		// An empty pending string sends nothing to the newly linked panel.
		if (pendingExplanation != "")
		{
			guiHierarchyWindowQuizPanel.SetExplanation(pendingExplanation);
		}
	}

	public override System.Type GetGUIHierarchyWindowType() { return typeof(GUIHierarchyWindowQuizPanel); }
}
