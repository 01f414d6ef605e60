/*
 * Keeps a short history of AppStatus entries and turns the Escape key into one back step. Push
 * appends a status unless it equals the top entry, and Pop returns the entry below the top. Update
 * decides whether Escape closes a dialog, a picker or a panel, leaves keyword search, steps back
 * through the history, or asks to quit. Index 0 holds a main-page root that Start adds and Pop
 * restores.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GalvoDexAppBackButton : MonoBehaviour
{
	[HideInInspector]
	public new string additionalProperties;

	public int stackMaxDepth = 5;

	public AppStatus[] statusHistoryStack;

	public virtual void Start()
	{
		if (statusHistoryStack.Length == 0)
			statusHistoryStack = statusHistoryStack.Concat(new AppStatus[] { new AppStatus(MainActivity.MainPage, "") }).ToArray();
	}

	public virtual void Push(AppStatus s)
	{
		if (s.activity != MainActivity.MainPage)
			app.details.keywordSearchActive = false;

		// A Category status whose extra is "ALL" becomes a plain main-page status, and the
		// caller's AppStatus object is changed in place.
		if (s.activity == MainActivity.Category && s.extra == "ALL")
		{
			s.activity = MainActivity.MainPage;
			s.extra = string.Empty;
		}

		// The stack grows to stackMaxDepth + 1 entries. After that, index 1 is dropped to make
		// room and the root is kept. With a max of 5, [M,A,B,C,D,E] plus F becomes [M,B,C,D,E,F].
		if (statusHistoryStack.Length <= stackMaxDepth)
		{
			if (statusHistoryStack.Length == 0 || !s.IsEqual(statusHistoryStack[statusHistoryStack.Length - 1]))
				statusHistoryStack = statusHistoryStack.Concat(new AppStatus[] { s }).ToArray();
		}
		else if (!s.IsEqual(statusHistoryStack[statusHistoryStack.Length - 1]))
		{
			statusHistoryStack[1] = null;
			statusHistoryStack = CleanArray(statusHistoryStack);
			if (!s.IsEqual(statusHistoryStack[statusHistoryStack.Length - 1]))
				statusHistoryStack = statusHistoryStack.Concat(new AppStatus[] { s }).ToArray();
		}
	}

	public virtual AppStatus Pop()
	{
			// The returned entry is removed along with the top, so [M,A,B] returns A and leaves
			// [M]. With [M,A], index 0 is cleared and then reset, which leaves a fresh main-page
			// root.
			if (statusHistoryStack.Length > 1)
			{
				var result = statusHistoryStack[statusHistoryStack.Length - 2];
				statusHistoryStack[statusHistoryStack.Length - 1] = null;
				statusHistoryStack[statusHistoryStack.Length - 2] = null;
				statusHistoryStack[0] = new AppStatus(MainActivity.MainPage, "");
				statusHistoryStack = CleanArray(statusHistoryStack);
				return result;
			}

			return new AppStatus(MainActivity.MainPage, "");
	}

	/// <summary>
	/// Returns a new array of the non-null entries in their original order.
	/// </summary>
	AppStatus[] CleanArray(AppStatus[] status)
	{
		AppStatus[] result = new AppStatus[0];
		foreach (AppStatus _status in status)
		{
			if (_status != null)
				result = result.Concat(new AppStatus[] { _status }).ToArray();
		}
		return result;
	}

	public virtual void Update()
	{
		// Escape is ignored during a panel transition, while buttons are disabled or while
		// loading. Otherwise the checks below run in priority order and only the first match acts.
		if (Input.GetKeyDown(KeyCode.Escape) && !app.panels.isTransitioning && !app.utilities.buttonDisabled && !app.manager.IsLoading())
		{
			var dialogBoxActive = DialogBoxActive();
			var pickerActive = PickerActive();

			if (dialogBoxActive.value)
			{
				RenderSharp.Debug.Log("DIALOG");
				GalvoDexAppDialog.DismissCallback();
			}
			else if (pickerActive.value)
			{
				RenderSharp.Debug.Log("PICKER");
				pickerActive.obj.GetComponent<GalvoDexAppPickerPanel>().FaderTurnOff();
			}
			else
			{
				if (app.panels.IsPanelActive())
				{
					RenderSharp.Debug.Log("PANEL");
					app.panels.PanelHistory(true);
				}
				else
				{
					if (app.details.keywordSearchActive)
					{
						app.details.keywordSearchActive = false;
						app.panels.PanelTransitionByName("DetailsSheet");
						return;
					}
					
					if (statusHistoryStack.Length > 1)
					{
						RenderSharp.Debug.Log("STATUS");
						AppStatus temp = Pop();
						
						app.manager.LoadFromStatusHistory(temp);
					}
					else if (app.panels.CheckForPanels())
					{
						RenderSharp.Debug.Log("PANEL");
						app.panels.PanelHistory(true);
					}
					else
					{
						RenderSharp.Debug.Log("QUIT");
						app.utilities.QuitApplicationWithPopup();
					}
				}
			}
		}
	}

	public virtual ReturnStruct DialogBoxActive()
	{
		ReturnStruct temp = new ReturnStruct();
		DialogBox dialog = GalvoDexAppDialog.activateDialog;

		if (dialog != null)
		{
			temp.value = true;
			temp.obj = dialog.entity.gameObject;
		}
		return temp;
	}

	public virtual ReturnStruct PickerActive()
	{
		ReturnStruct temp = new ReturnStruct();
		GalvoDexAppPickerPanel[] pickers = FindObjectsOfType<GalvoDexAppPickerPanel>();

		if (pickers.Length > 0)
		{
			temp.value = true;
			temp.obj = pickers[0].gameObject;
		}
		return temp;
	}

	public virtual AppStatus CurrentStatus()
	{
		return statusHistoryStack[statusHistoryStack.Length - 1];
	}

	public virtual void DoPop()
	{
		AppStatus temp = Pop();
		app.manager.LoadFromStatusHistory(temp);
	}
}
