/*
 * Keeps a static registry of every kCustomWindow in the scene and coordinates those windows. Awake
 * finds all windows, sorts them by class name, and gives each its class name as id and its array
 * index as internalId. Initialize then initializes each window once and renumbers their GUI
 * depths. Every frame, Update drives each window's pending show and data-loading steps. The
 * manager also stores extra screen rects for other GameObjects, so GetWindowRects can report every
 * occupied area, and it offers queries and bulk hiding across all windows.
 */
using UnityEngine;
using System.Linq;
using Linq = System.Linq.Enumerable;

[System.Serializable]
public class WindowManagerRectData
{
	public GameObject gameObject;
	public Rect rect;

	public WindowManagerRectData(GameObject _gameObject, Rect _rect)
	{
		gameObject = _gameObject;
		rect = _rect;
	}
}

// ------------------ //
// Class Declaration  //
// ------------------ //

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/WindowManager")]

public class kWindowManager : kAsset
{	
	/// <summary>
	/// Static, so it is shared by every manager instance; each Awake rebuilds it from scratch.
	/// </summary>
	public static kCustomWindow[] windows = new kCustomWindow[0]; // All windows

	/// <summary>
	/// Rects reported by objects other than windows through SetWindowRect, with at most one entry
	/// per GameObject.
	/// </summary>
	private WindowManagerRectData[] rectData = new WindowManagerRectData[0];

	/// <summary>
	/// Orders windows by class name, ignoring case; used when they are first found.
	/// </summary>
	private System.Func<object, object, int> CompareWindowNames = delegate(object item1, object item2)
	{
		return string.Compare( ((kCustomWindow)(item1)).GetClassName(),((kCustomWindow)(item2)).GetClassName(),true);
	};

	/// <summary>
	/// Three-way comparison on depth: -1 when the first window's depth is lower, 1 when it is
	/// higher, 0 when they are equal.
	/// </summary>
	private System.Func<object, object, int> CompareWindowDepths = delegate(object item1, object item2)
	{
		return ((kCustomWindow)(item1)).depth < ((kCustomWindow)(item2)).depth ? -1 : ( ((kCustomWindow)(item1)).depth > ((kCustomWindow)(item2)).depth ? 1 : 0);
	};

	public virtual void Awake()
	{
		AttachWindowsAutomatically();
		SetWindowIds();
	}	
	
	public override void Initialize()
	{
		base.Initialize();
		
		// This guard makes repeated Initialize calls harmless: windows are initialized and depths
		// assigned only on the first call.
		if(!initialized)
		{
			// Initialize all windows
			foreach(kCustomWindow window in windows)
			{
				window.Initialize();
			}	
		
			UpdateWindowDepths();
			
			initialized = true;
		}
	}
	
	public virtual void OnReady()
	{
		for(int i = 0; i < windows.Length; i++)
		{
			windows[i].SetDataReady();
		}
	}
	
	/// <summary>
	/// Each window's pending show is processed every frame, while data-loading updates run only as
	/// long as that window is still waiting for data.
	/// </summary>
	public virtual void Update()
	{
		for(int i = 0; i < windows.Length; i++)
		{
			windows[i].UpdatePendingShow();
			if(windows[i].WaitForLoadData())
				windows[i].UpdateWaitForLoadData();
		}
	}

	/// <summary>
	/// Windows added before Initialize, and null ones, are ignored. A new window gets the last
	/// index as internalId and a starting depth of 100 plus the new count, so the fifth window gets
	/// 105. UpdateWindowDepths then reassigns all depths.
	/// </summary>
	public virtual void AddWindow(kCustomWindow window)
	{
		if(initialized && window)
		{
			windows = (Linq.Concat(windows, new kCustomWindow[]{window})).ToArray();
			
			window.internalId = windows.Length - 1; // Get last index
			window.depth = Mathf.FloorToInt(100 + windows.Length);
			
			UpdateWindowDepths();
		}
	}	
	
	/// <summary>
	/// Compares ids with kUtils.StringsEqual and returns the first matching window, or null when
	/// none matches.
	/// </summary>
	public virtual kCustomWindow GetWindow(string id)
	{
		kCustomWindow result = null;
		
		foreach(kCustomWindow window in windows)
		{
			if(kUtils.StringsEqual(id,window.id,true))
			{
				result = window;
				break;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Rects of enabled windows come first, in array order, followed by every rect registered
	/// through SetWindowRect.
	/// </summary>
	public virtual Rect[] GetWindowRects()
	{
		int i = 0;
		Rect[] rects = new Rect[0];
		
		for(i = 0; i < windows.Length; i++)
		{
			if(windows[i].enabled)
				rects = (Linq.Concat(rects, new Rect[]{windows[i].GetWindowRect()})).ToArray();
		}
		
		for(i = 0; i < rectData.Length; i++)
		{
			rects = (Linq.Concat(rects, new Rect[]{rectData[i].rect})).ToArray();
		}
		
		return rects;
	}
	
	/// <summary>
	/// Overwrites the rect already stored for this GameObject, or appends a new entry if there is
	/// none, so each object keeps only one entry.
	/// </summary>
	public virtual void SetWindowRect(GameObject go, Rect rect)
	{
		int i = 0;
		
		bool found = false;
		for(i = 0; i < rectData.Length; i++)
		{
			if(rectData[i].gameObject == go)
			{
				rectData[i].rect = rect;
				found = true;
				break;
			}
		}
		
		if(!found)
		{
			rectData = (Linq.Concat(rectData, new WindowManagerRectData[]{new WindowManagerRectData(go,rect)})).ToArray();
		}
	}
	
	public virtual void UpdateWindowDepths()
	{
		float depth;
		int i;
		
		// Because of array covariance, _array refers to the same array as windows, so any in-place
		// reordering done by kUtils.SelectionSort applies to windows itself.
		object[] _array = windows;
		kUtils.SelectionSort(_array, CompareWindowDepths);
		
		// Depths are renumbered as consecutive integers in array order: the first window gets
		// GUI_DEPTH_WINDOW, the next gets one more, and so on.
		depth = kConstants.GUI_DEPTH_WINDOW;
		for(i = 0; i < windows.Length; i++)
		{
			windows[i].depth = Mathf.FloorToInt(depth);
			depth += 1;
		}
		
		_array = windows;
		kUtils.SelectionSort(_array, CompareWindowDepths);
	}
	
	public virtual kCustomWindow[] GetActiveWindows()
	{		
		kCustomWindow[] result = new kCustomWindow[0];
		
		foreach(kCustomWindow window in windows)
		{
			
			if(window.enabled)
				result = (Linq.Concat(result, new kCustomWindow[]{window})).ToArray();
		}
		
		return result;
	}
	
	public virtual kCustomWindow[] HideActiveWindows()
	{
		// Returns the windows that were enabled beforehand. Every window, enabled or not, is then
		// hidden immediately, and each one's CheckIfForceHidden runs as a coroutine on this
		// manager.
		kCustomWindow[] result = GetActiveWindows();
		
		foreach(kCustomWindow window in windows)
		{
			StartCoroutine(window.CheckIfForceHidden());
			window.HideImmediate();
		}
		
		return result;
	}
	
	public virtual kCustomWindow[] HideActiveWindowsForDrawing()
	{
		kCustomWindow[] result = GetActiveWindows();
		
		foreach(kCustomWindow window in windows)
		{
			StartCoroutine(window.CheckIfForceHidden());
			
			// Same as HideActiveWindows, except that windows whose GameObject has a kPlayer
			// component stay visible.
			if(window.gameObject.GetComponent<kPlayer>() == null)
				window.HideImmediate();
		}
		
		return result;
	}
	
	// Is the mouse over any window
	public virtual bool IsMouseOverAnyWindow()
	{
		bool result = false;
		
		foreach(kCustomWindow window in windows)
		{
			if(window.IsMouseOverWindow())
			{
				result = true;
				break;
			}
		}
		
		return result;
	}
	
	// Is the touch over any window
	public virtual bool IsTouchOverAnyWindow()
	{
		bool result = false;
		
		foreach(kCustomWindow window in windows)
		{
			if(window.IsTouchOverWindow())
			{
				result = true;
				break;
			}
		}
		
		return result;
	}
	
	// Is the mouse over any player
	public virtual bool IsMouseOverAnyPlayer()
	{
		bool result = false;
		
		foreach(kCustomWindow window in windows)
		{
			// Only windows whose direct base class is kPlayer count. kPlayer itself and types
			// derived from a kPlayer subclass are not matched.
			if(window.GetType().BaseType == typeof(kPlayer))
			{
				if(window.IsMouseOverWindow())
				{
					result = true;
					break;
				}
			}
		}
		
		return result;
	}
	
	// Is the touch over any player
	public virtual bool IsTouchOverAnyPlayer()
	{
		bool result = false;
		
		foreach(kCustomWindow window in windows)
		{
			if(window.GetType().BaseType == typeof(kPlayer))
			{
				if(window.IsTouchOverWindow())
				{
					result = true;
					break;
				}
			}
		}
		
		return result;
	}
	
	// Find all windows and attach to the list
	private void AttachWindowsAutomatically()
	{
		// Rebuilt from every active kCustomWindow that FindObjectsOfType returns, discarding any
		// previous contents.
		windows = new kCustomWindow[0];
		foreach(kCustomWindow found in FindObjectsOfType<kCustomWindow>())
		{
			windows = (Linq.Concat(windows, new kCustomWindow[]{found})).ToArray();
		}
		
		if(windows.Length > 0)
		{
			object[] _array = windows;
			kUtils.SelectionSort(_array, CompareWindowNames);
		}
	}
	
	public virtual bool CheckUIAvailability()
	{
		int i = 0;
		for(i = 0; i < windows.Length; i++)
		{
			// Logs the type name in red for each window that GUIHierarchyLayoutDefault reports as
			// unavailable; the method returns true either way.
			if(!GUIHierarchyLayoutDefault.IsWindowAvailable(windows[i]))
				BralaVel.Debug.Log("<color=#FF0000>" + windows[i].GetType().ToString() + "</color>");
		}
	
		return true;
	}
	
	/// <summary>
	/// Runs after AttachWindowsAutomatically, so each internalId is the window's index in the
	/// name-sorted array.
	/// </summary>
	private void SetWindowIds()
	{
		for(int i = 0; i < windows.Length; i++)
		{
			kCustomWindow window = windows[i];
			
			if(window)
			{
				window.id = window.GetClassName();
				window.internalId = i;
			}
		}
	}
	
	/// <summary>
	/// Called on a skin change to rescale each window that is not null through SkinSizeMultiply.
	/// </summary>
	private void SetWindowSizes()
	{
		for(int i = 0; i < windows.Length; i++)
		{
			kCustomWindow window = windows[i];
			
			if(window)
			{
				window.SkinSizeMultiply();
			}
		}
	}

	// Events
	public virtual void OnSkinChanged()
	{
		SetWindowSizes();
	}
}
