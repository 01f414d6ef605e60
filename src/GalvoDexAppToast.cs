/*
 * Shows localized toast messages one at a time, in queue order. The Toast overloads fill in a
 * default type and orientation and go through SetupToast. SetupToast appends to toastQueue and
 * either shows the toast now through DoToast or leaves it waiting while isToasting is set. DoToast
 * instantiates the prefab for the orientation, names a helper object after the toast's instance
 * id, enables the body child for the type, sets the text and starts a timed fade. ToastFinished
 * drops the queue head, destroys the toast and its helper, clears isToasting and replays the new
 * head through the queued overload, which does not append it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

#region WaitingToast

[Serializable]
public class WaitingToast {
	public string id;
	public string msg;
	public float time;
	public ToastType type;
	public ToastOrientation orientation;

	public WaitingToast(string id, float time, ToastType type, ToastOrientation orientation) {
		this.id = id;
		this.msg = "";
		this.time = time;
		this.type = type;
		this.orientation = orientation;
	}

	public WaitingToast(string id, string msg, float time, ToastType type, ToastOrientation orientation) {
		this.id = id;
		this.msg = msg;
		this.time = time;
		this.type = type;
		this.orientation = orientation;
	}
}
#endregion

[Serializable]
public static class GalvoDexAppToast {
	private static string TOAST_PORTRAIT_PREFAB_PATH = "Prefabs/Toast/Toast_Prefab";
	private static string TOAST_LANDSCAPE_PREFAB_PATH = "Prefabs/Toast/Toast_Prefab_Landscape";

	public static bool isToasting;
	/// <summary>
	/// The head entry is the toast on screen. ToastFinished removes it before showing the next.
	/// </summary>
	public static WaitingToast[] toastQueue = new WaitingToast[]{};

	public static void Toast(float time, string id, string extraText) {
		SetupToast (time, id, extraText, ToastType.elipsis, ToastOrientation.portrait, false);
	}

	public static void Toast(float time, string id, string extraText, ToastOrientation orientation) {
		SetupToast (time, id, extraText, ToastType.elipsis, orientation, false);
	}

	public static void Toast(float time, string id, ToastType type, string extraText, ToastOrientation orientation) {
		SetupToast (time, id, extraText, type, orientation, false);
	}

	public static void Toast(float time, string id, ToastType type, string extraText) {
		SetupToast (time, id, extraText, type, ToastOrientation.portrait, false);
	}

	/// <summary>
	/// isQueue marks a replay from the queue, so the toast is not appended again. While a toast is
	/// showing, this call is ignored.
	/// </summary>
	public static void Toast(float time, string id, bool isQueue, ToastType type, string extraText, ToastOrientation orientation) {
		if (!isToasting) {
			SetupToast (time, id, extraText, type, orientation, isQueue);
		}
	}

	private static void SetupToast(float time, string id, string extraText, ToastType type, ToastOrientation orientation, bool isQueue) {
		WaitingToast toastItem = new WaitingToast (id, extraText, time, type, orientation);

		if (!isToasting) {
			// A new toast shown at once is still appended, so it becomes the head entry that
			// OrderQueue later removes.
			if (!isQueue) {
				toastQueue = toastQueue.Concat (new WaitingToast[]{ toastItem }).ToArray ();
			}
		
			DoToast (time, id, type, extraText, orientation);
		} else {
			// A toast arriving while another is showing is queued with its extra text, so the
			// placeholder is replaced when it plays.
			toastQueue = toastQueue.Concat (new WaitingToast[]{ toastItem }).ToArray ();
		}
	}

	private static void DoToast(float time, string id, ToastType type, string extraText, ToastOrientation orientation) {
		isToasting = true;

		GameObject waitObject = new GameObject ();
		waitObject.transform.SetParent (GameObject.Find ("galvoDexFreeViewCanvas").transform, false);

		GalvoDexAppAnimation animation = waitObject.AddComponent<GalvoDexAppAnimation> ();

		if (animation) {
			GameObject prefab = null;

			if (orientation == ToastOrientation.portrait) {
				// load the portrait prefab
				prefab = (GameObject)Resources.Load (TOAST_PORTRAIT_PREFAB_PATH, typeof(GameObject));
			} else if (orientation == ToastOrientation.landscape) {
				// load the landscape prefab
				prefab = (GameObject)Resources.Load (TOAST_LANDSCAPE_PREFAB_PATH, typeof(GameObject));
			}

			if (prefab)
			{
				// create toast object via instantiate on the GameObject
				GameObject toastObject = GameObject.Instantiate (prefab);
				// ToastFinished finds this helper by matching its name to the toast's instance id.
				waitObject.name = toastObject.GetInstanceID().ToString();

				// Without an app object, the toast stays at the scene root.
				if (app.views.appObject != null) {
					toastObject.transform.SetParent(app.views.appObject.transform, false);	
				}

				//Get the body object for each type
				GameObject elipsis = GetChild(toastObject, "Toast Body Elipsis");
				GameObject rounded = GetChild(toastObject, "Toast Body Rounded");

				//Get the object for the text
				GameObject toastText = GetChild(toastObject, "Toast Text");

				//Make sure all the remnat toasts are deactive
				elipsis.SetActive(false);
				rounded.SetActive(false);

				// Both bodies are hidden first. elnono shows the rounded body, elipsis the
				// ellipsis body, and any other type shows neither.
				if (type == ToastType.elnono) {
					rounded.SetActive(true);
				} else if (type == ToastType.elipsis) {
					elipsis.SetActive(true);
				}

				string valueLang = GameObject.FindObjectOfType<GalvoDexAppLang>().GetLanguageItem(id, toastText.GetComponent<Text>());
				// The extra text replaces "%REPLACE%" in the localized string. For example, "Saved
				// %REPLACE%" with "3 files" becomes "Saved 3 files".
				if (extraText != "") {
					toastText.GetComponent<Text>().text = valueLang.Replace ("%REPLACE%", extraText);
				} else {
					toastText.GetComponent<Text>().text = valueLang;
				}

				animation.FadeWithWaitCaller (toastObject, 0.3f, 1f, time, false);
			}
		}
	}

	public static void ToastFinished(GameObject prefab) {
		GalvoDexAppAnimation makeInvisible = null;
		
		OrderQueue();
		
		// The toast and helper are destroyed only if a helper named with this prefab's instance id
		// is found.
		GalvoDexAppAnimation[] mwaa = GameObject.FindObjectsOfType<GalvoDexAppAnimation> ();
		foreach (GalvoDexAppAnimation m in mwaa) {
			if (m.gameObject.name == prefab.GetInstanceID().ToString()) {
				makeInvisible = m;
			}
		}
		
		if (makeInvisible) {
			GameObject.Destroy (prefab);
			GameObject.Destroy (makeInvisible.gameObject);
		}		

		isToasting = false;

		// Only a non-null head is replayed. It goes through the isQueue overload so it is not
		// added twice.
		if (toastQueue.Length > 0 && toastQueue [0] != null) {
			Toast (toastQueue [0].time, toastQueue [0].id, true, toastQueue[0].type, toastQueue[0].msg, toastQueue[0].orientation);
		}
	}

	/// <summary>
	/// Drops the head and shifts the rest forward. Slot 0 is cleared, every entry moves down one,
	/// the nulls are counted and that many slots are trimmed from the end. For example, [A,B,C]
	/// becomes [null,B,C], then [B,C,null], then [B,C]. It expects at least one entry.
	/// </summary>
	private static void OrderQueue() {
		int index = 0;
		toastQueue [0] = null;

		for (int i = 0; i < toastQueue.Length; i++) {
			if ((i - 1) >= 0) {
				toastQueue [i - 1] = toastQueue [i];
				toastQueue [i] = null;
			}
		}

		for (int i = 0; i < toastQueue.Length; i++) {
			if (toastQueue [i] == null) {
				index++;
			}
		}

		Array.Resize (ref toastQueue, Convert.ToInt32(toastQueue.Length - index));
	}

	/// <summary>
	/// Searches direct children only and returns the first name match, or null.
	/// </summary>
	private static GameObject GetChild(GameObject parent, string name)
	{
		GameObject r = null;
		int count = parent.transform.childCount;
		for (int i = 0; i < count; i++) {
			if (parent.transform.GetChild(i).gameObject.name == name) {
				r = parent.transform.GetChild (i).gameObject;
				break;
			}
		}

		return r;
	}
}
