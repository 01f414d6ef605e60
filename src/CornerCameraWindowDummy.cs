/*
 * Supplies a window rect that follows a corner camera handler each frame; the other hooks do
 * nothing beyond their base calls.
 */
using UnityEngine;
#pragma warning disable 1591

[System.Serializable]
public class CornerCameraWindowDummy : kCustomWindow {
	
	public CornerCameraHandler cornerCameraHandler;
	private Rect dummyRect;

	public override void Awake () {
		base.Awake();
	}

	public virtual void OnReady () {
	}

	public virtual void OnGUI () {
	}

	public override Rect GetWindowRect () {
		return dummyRect;
	}

	// Update is called once per frame
	public override void Update () {
		base.Update();
		// Before the first Update, GetWindowRect returns the default empty Rect.
		dummyRect = cornerCameraHandler.GetRect();

	}

	public override void OnDisable () {
		base.OnDisable();
	}

	public virtual void OnEnable () {
	}
	
}
