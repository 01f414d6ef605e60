/*
 * Cycles the renderer's main texture through sequence at framePerSec, in play mode or in the
 * editor when playInEditor is set. tempTime holds the next switch time: 5 fps gives 0.2 s per
 * frame, wrapping to frame 0 after the last.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class ImageSequencePlayerMersekeltOvezetiCiklonok : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	public float framePerSec = 5f;
	public bool playInEditor = false;
	public Texture[] sequence; 
	private int currentFrame;
	private float tempTime = 0;
 
	// Update is called once per frame
	public virtual void Update () {
		if ((playInEditor || Application.isPlaying)) {
			if (Time.time > tempTime) {
				tempTime = Time.time + 1 / framePerSec;
				GetComponent<Renderer>().material.SetTexture ("_MainTex",sequence[currentFrame]);
				currentFrame ++;
				if(currentFrame == sequence.Length) {currentFrame = 0;}
			}
		}
	}
}
