/*
 * Fades the active recon photo out as a kPlayer timeline: while playing, currentFade runs from 0
 * to fadeLength and the image alpha is 0.5 - currentFade / (2 · fadeLength), so 0.5 down to 0.
 * Content draws a play button and a slider that shows the remaining fade, and dragging it sets
 * time, which flows back into currentFade and the alpha. It reads ReconPhotos.photos and
 * activeIndex, found in Awake, so the active image must exist.
 */
using UnityEngine;
using System;

/// @cond
[Serializable]
public class ReconPhotosAlphaSlider : kPlayer {
	
	public float fadeLength = 4;
	public bool autorewind;
	
	private ReconPhotos reconPhotos;
	private float currentFade;
	private Color tempColor;
	
	public override void Awake () {
		base.Awake();
		
		reconPhotos = FindObjectOfType (typeof(ReconPhotos)) as ReconPhotos;
		state = PlayerState.Paused;
		uptime = 9999;
	}
	
	public override void Update () {
		base.Update ();
		
		if (state == PlayerState.Playing) {
			currentFade += Time.deltaTime;
		}
		
		// Keeps currentFade within 0..fadeLength so alpha never drops below 0.
		currentFade = Mathf.Clamp (currentFade, 0, fadeLength);
		
		
		if (state == PlayerState.Playing) {
			if (guiHierarchyWindowPlayer != null) {
				guiHierarchyWindowPlayer.SetTime (currentFade);
			}
			
			tempColor = reconPhotos.photos[reconPhotos.activeIndex].image.color;
			// With fadeLength 4 and currentFade 2, alpha is 0.5 - 2/8 = 0.25.
			tempColor.a = 0.5f - currentFade / (fadeLength * 2);
			reconPhotos.photos[reconPhotos.activeIndex].image.color = tempColor;
		}
		
		// "Pause" the slider when it doens't fade more
		if (state == PlayerState.Playing && currentFade >= fadeLength) {
			Pause ();
		}
	}
	
	public override void DoButtonClick () {
		base.DoButtonClick ();
		
		if (state == PlayerState.Playing) {
			Pause ();
		} else if (state == PlayerState.Paused) {
			// A finished fade is rewound to full alpha before playing again.
			if (time >= fadeLength) {
				Rewind ();
			}
			
			Play ();
		}
		
		ResetUptimeTimer ();
	}
	
    protected override void Content (bool isRTL, Event eventReference) {
		base.Content (isRTL, eventReference);
		
		float value = 0;
		
		if (state == PlayerState.Playing || state == PlayerState.Paused) {
			if (
				showButton && GUILayout.Button (
					"",
					GetCurrentButtonStyle (isRTL),
					null
				) &&
				IsOpaque () &&
				kGlobals.sceneStarted
			) {
				DoButtonClick ();
			}
			
			// The slider runs backwards: it shows fadeLength - currentFade, and time = fadeLength
			// - value; dragging to 3 with fadeLength 4 gives time 1 and alpha 0.375.
			value = GUILayout.HorizontalSlider (
				fadeLength - currentFade,
				0.0f,
				fadeLength,
				"Player Slider",
				"Player Slider Thumb",
				null
			);
			
			if (kGlobals.sceneStarted) {
				// Only an opaque player takes time from the slider; otherwise time follows the
				// fade.
				if (IsOpaque ()) {
					time = fadeLength - value;
				} else {
					time = currentFade;
					lastTime = time;
				}
			}
			
			if (state == PlayerState.Playing && time >= fadeLength) {
				if (autorewind) {
					time = 0;
				}
				
				Pause ();
				ResetVisibility ();
			}
			
			// A changed time moves currentFade and the alpha; otherwise time is synced back to
			// currentFade.
			if (lastTime != time) {
				lastTime = time;
				currentFade = time;
				SetAlpha ();
			} else {
				time = currentFade;
			}
			
			
			isGUIChanged = GUI.changed;
			
			if (isGUIChanged) {
				ResetUptimeTimer ();
			}
		}
	}
	
	public override void SetTime (float _time) {
		base.SetTime (_time);
		
		currentFade = _time;
		
		SetAlpha ();
	}
	
	public virtual void SetAlpha () {
		tempColor = reconPhotos.photos[reconPhotos.activeIndex].image.color;
		// Uses time, not currentFade, so callers set time first.
		tempColor.a = 0.5f - time / (fadeLength * 2);
		reconPhotos.photos[reconPhotos.activeIndex].image.color = tempColor;
	}
	
	public override void ResetPlayer () {
		base.ResetPlayer ();
		
		state = PlayerState.Paused;
	}
	
	public override void Rewind () {
		time = 0;
		currentFade = 0;
		SetAlpha ();
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.SetTime (currentFade);
		}
	}
	
	public override void Play () {
		// Playing from the end restarts from zero.
		if (currentFade >= fadeLength ) {
			currentFade = 0;
		}
		
		base.Play ();
	}
	
	public override void Pause () {
		base.Pause ();
	}
	
	public override Type GetGUIHierarchyWindowType () {
		return typeof(GUIHierarchyWindowReconPhotosAlphaSlider);
	}
}
/// @endcond
