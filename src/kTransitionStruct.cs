/*
 * Describes one switch from a source camera to a destination camera and turns a transition's
 * progress into fader progress. Which constructor is used fixes whether the switch flies, fades or
 * does both, and each builds a readable name from the cameras and methods. The public started and
 * ended flags are left for callers to set. GetFadeTime squeezes a 0 to 1 progress value into a
 * fade window set by TransitionFadeSettings. UpdateFaderInterpolation writes that result into the
 * attached fader.
 */
using System;
using UnityEngine;

/// <summary>
/// Customize the transition effect fading ratio between key frames
/// </summary>
[Serializable]
public class TransitionFadeSettings {
	
	/// <summary>
	/// Fade position.
	/// </summary>
	
	[Range(0, 1)]
	public float fadePosition = 0.5f;
	
	/// <summary>
	/// Fade length.
	/// </summary>
	
	[Range(0, 1)]
	public float fadeLength = 1f;
}


[Serializable]
public class TransitionStruct {
	
	public string name;
	
	public kCameraControl fromCamera;
	public kCameraControl toCamera;
	
	public TransitionType transitionType;
	
	public FlyingStruct flyingStruct;
	public FlyingStruct[] flyingStructBundle = new FlyingStruct[0];
	public bool flying;
	public bool flyingStarted;
	public bool flyingEnded;
	public float speedMultiplier = 1;
	
	public FadingStruct fadingStruct;
	public bool fading;
	public bool fadingStarted;
	public bool fadedOut;
	public bool fadedIn;
	public TransitionFadeSettings fadeSettings = new TransitionFadeSettings();

	public bool transitionStarted;
	public bool transitionEnded;

	public CameraFader fader;
	
	public int layerMask;
	
	[Range(0, 1)]
	public float smoothTime;
	public bool debugMode;

	public AnimationCurve smoothCurve;
	
	private bool inMotion;
	private int inMotionCounter;

	/// <summary>
	/// Every overload sets both flying and fading. This one clears both, so the cameras simply
	/// switch.
	/// </summary>
	public TransitionStruct (kCameraControl fromCamera, kCameraControl toCamera, TransitionType _transitionType) {
		
		name = "["+_transitionType+"] "+fromCamera.name+" - switch -> "+toCamera.name;
		transitionType = _transitionType;
		this.fromCamera = fromCamera;
		this.toCamera = toCamera;
		
		flying = false;
		fading = false;
	}
	
	public TransitionStruct (kCameraControl fromCamera, kCameraControl toCamera, TransitionType _transitionType, CameraFader fader, FadingStruct _fadingStruct) {
		
		name = "["+_transitionType+"] "+fromCamera.name+" - "+_fadingStruct.method+" -> "+toCamera.name;
		transitionType = _transitionType;
		this.fromCamera = fromCamera;
		this.toCamera = toCamera;
		
		this.fader = fader;
		fadingStruct = _fadingStruct;
		
		flying = false;
		fading = true;
	}
	
	public TransitionStruct (kCameraControl fromCamera, kCameraControl toCamera, TransitionType _transitionType, FlyingStruct _flyingStruct) {
		
		name = "["+_transitionType+"] "+fromCamera.name+" - "+_flyingStruct.method+" "+_flyingStruct.interpolation+" -> "+toCamera.name;
		transitionType = _transitionType;
		this.fromCamera = fromCamera;
		this.toCamera = toCamera;
		
		flyingStruct = _flyingStruct;
		
		flying = true;
		fading = false;
	}
	
	public TransitionStruct (kCameraControl fromCamera, kCameraControl toCamera, TransitionType _transitionType, CameraFader fader, FadingStruct _fadingStruct, FlyingStruct _flyingStruct) {
		
		name = "["+_transitionType+"] "+fromCamera.name+" - "+_fadingStruct.method+" "+_flyingStruct.method+" "+_flyingStruct.interpolation+" -> "+toCamera.name;
		transitionType = _transitionType;
		this.fromCamera = fromCamera;
		this.toCamera = toCamera;
		
		this.fader = fader;
		fadingStruct = _fadingStruct;
		
		flyingStruct = _flyingStruct;
		
		flying = true;
		fading = true;
	}

	/// <summary>
	/// Sets the in motion counter.
	/// </summary>
	public virtual void SetInMotionCounter (int _counter) {
		inMotionCounter = _counter;
	}
	
	/// <summary>
	/// Check if camera is in motion
	/// </summary>
	public virtual bool IsInMotion () {
		// After SetInMotionCounter(n) this returns false for n calls, then true. For example, with
		// n = 2: the first call gives 1 and false, the second gives 0 and false, the third sets
		// inMotion and returns true. Once true, it stays true for this instance, because nothing
		// here clears it.
		if (!inMotion) {
			if (inMotionCounter > 0) {
				inMotionCounter--;
			} else {
				inMotion = true;
			}
		}

		return inMotion;
	}

	public virtual void UpdateFaderInterpolation () {
		UpdateFaderInterpolation (smoothTime);
	}

	public virtual void UpdateFaderInterpolation (float _smoothTime) {
		if (fader) {
			// Without a fader, the fade settings have no effect.
			fader.smoothTime = GetFadeTime (_smoothTime, fadeSettings.fadePosition, fadeSettings.fadeLength);;
		}
	}

	public virtual float GetFadeTime (float smoothTime) {
		return GetFadeTime (smoothTime, 0.5f, 1f);
	}

	public virtual float GetFadeTime (float smoothTime, float fadePosition, float fadeLength) {
		float _fadeStart = 0;
		float _fadeEnd = 0;
		float _fadeDelta = 0;

		// The window is centred on fadePosition and is fadeLength wide. The defaults, 0.5 and 1,
		// give 0 to 1, which covers the whole transition.
		_fadeStart = fadePosition - (fadeLength * 0.5f);
		_fadeEnd = fadePosition + (fadeLength * 0.5f);
		_fadeDelta = 0;

		// A window that spills past 0 or 1 is slid back inside without shrinking. For example,
		// position 0.2 with length 0.6 gives -0.1 to 0.5, which is shifted to 0 to 0.6.
		if (_fadeStart < 0) {
			_fadeDelta = Mathf.Abs(_fadeStart);
			_fadeStart += _fadeDelta;
			_fadeEnd += _fadeDelta;
		} else if (_fadeEnd > 1) {
			_fadeDelta = _fadeEnd - 1;
			_fadeStart -= _fadeDelta;
			_fadeEnd -= _fadeDelta;
		}


		if (smoothTime < _fadeStart) {
			return 0;

		} else if (smoothTime > _fadeEnd) {
			return 1;

		}

		// Inside the window, progress rises linearly. With the window 0 to 0.6, a smoothTime of
		// 0.3 returns 0.5. Before the window the result is 0, and after it the result is 1.
		return Mathf.Lerp(0, 1, (smoothTime - _fadeStart) / (_fadeEnd - _fadeStart));
	}

}
