using UnityEngine;
using System;


/// <summary>
/// Quiz window whose body is drawn by an attached info window and sized from the area that window
/// reports.
/// </summary>
[System.Serializable]
public class WindowQuizNemzetiParkok : WindowQuiz
{
	public WindowInfo windowInfo;
	
	protected Rect cumulativeRect;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Update()
	{
		base.Update();
		// Resizing is skipped while the evaluate button is showing, and when the reported size is
		// still a zero or unit placeholder.
		if (buttonState != QuizButtonState.Evaluate && IsSizeValid(new Vector2(cumulativeRect.width, cumulativeRect.height)))
		{
			// Width is never narrower than the header's minimum; height reaches to the bottom of
			// the info content.
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Max(minimumHeaderWidth - GetContentSizeOffset().x, width - GetContentSizeOffset().x)), Mathf.FloorToInt(cumulativeRect.y + cumulativeRect.height));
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
			// The returned rectangle is stored for Update to size the window from on the next
			// frame.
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
	
	public override void OnLanguageChanged(object[] _params)
	{
		base.OnLanguageChanged(_params);
	}
	
	/// <summary>
	/// Skin changes are deliberately not passed on to the base class.
	/// </summary>
	public override void OnSkinChanged(object[] _params)
	{
	}
}
