using UnityEngine;
using System;


/// <summary>
/// Quiz window for info-sheet questions, drawn by an attached info window and sized from what that
/// window reports.
/// </summary>
[System.Serializable]
public class WindowQuizOrszagJelkepek : WindowQuiz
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
		// Skipped while evaluating and while the info window still reports a zero or unit
		// placeholder size.
		if (buttonState != QuizButtonState.Evaluate && IsSizeValid(new Vector2(cumulativeRect.width, cumulativeRect.height)))
		{
			// The minimum header width wins over the current width, so the title is never clipped.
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
			// Update uses this rectangle on the next frame to resize the window.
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
}
