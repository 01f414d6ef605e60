/*
 * Quiz window whose content is drawn entirely by a linked WindowInfo. Each frame the window is
 * resized to the rectangle that this drawing reports. Update also caches the hierarchy
 * counterparts of this window and of the WindowInfo on first use, and UpdateDataSheet forwards to
 * the cached counterpart.
 */
using UnityEngine;
using System;


[System.Serializable]
public class WindowQuizTortTopoCsatak : WindowQuiz
{
	public WindowInfo windowInfo;
	
	protected Rect cumulativeRect;
	
	protected GUIHierarchyWindowQuizTortTopoCsatak guiHierarchyWindowQuizTortTopoCsatak;
	protected GUIHierarchyWindowInfo guiHierarchyWindowInfo;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public void UpdateDataSheet()
	{
		if (guiHierarchyWindowQuizTortTopoCsatak != null)
		{
			guiHierarchyWindowQuizTortTopoCsatak.UpdateDataSheet();
		}
	}
	
	public override void Update()
	{
		base.Update();
		// Skipped while evaluating and while the reported size is still zero or one; the width
		// never goes below the header's minimum.
		if (buttonState != QuizButtonState.Evaluate && IsSizeValid(new Vector2(cumulativeRect.width, cumulativeRect.height)))
		{
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Max(minimumHeaderWidth - GetContentSizeOffset().x, width - GetContentSizeOffset().x)), Mathf.FloorToInt(cumulativeRect.y + cumulativeRect.height));
		}
		// windowInfo must be assigned, because it is dereferenced here whenever the counterpart is
		// not cached yet.
		if (guiHierarchyWindowInfo == null)
		{
			guiHierarchyWindowInfo = (GUIHierarchyWindowInfo)windowInfo.GetGUIHierarchyWindow();
		}
		if (guiHierarchyWindowQuizTortTopoCsatak == null)
		{
			guiHierarchyWindowQuizTortTopoCsatak = (GUIHierarchyWindowQuizTortTopoCsatak)GetGUIHierarchyWindow();
		}
	}
	
	// Checking against Vector2.zero and Vector2.one, because sometimes they are reported right after calculating the size
	protected virtual bool IsSizeValid(Vector2 textSize)
	{
		if (textSize == Vector2.zero) return false;
		if (textSize == Vector2.one) return false;
		return true;
	}
	
	protected override void Header(Rect rect, bool isRTL, Event eventReference)
	{
		base.Header(rect, isRTL, eventReference);
	}
	
	// Ez azért kell, hogy az ablakok majdnem azonos magasak legyenek mint az előző kérdés ablakok (amik képet tartalmaztak mindenképpen)
	protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
	{
		if (!textsUpdated)
		{
			GetWindowTitle();
			textsUpdated = true;
		}
		
		if (windowInfo)
		{
			// The returned rectangle is what Update uses for the next resize.
			cumulativeRect = windowInfo.Content(rect, isRTL, eventReference, true);
		}
	}
	
	protected override void Footer(Rect rect, bool isRTL, Event eventReference)
	{
		base.Footer(rect, isRTL, eventReference);
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
	}
	
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowQuizTortTopoCsatak);
	}
}
