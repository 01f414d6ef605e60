/*
 * Holds audio settings values and, depending on play or edit mode and the initialized flag, calls
 * UseSettings to apply them or StoreSettings to capture them; both hooks are empty here.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class AudioManagerData : MonoBehaviour {

    [HideInInspector]
	public string additionalProperties;
    public bool initialized = false;
    public float volume = 0;
    public float rolloffScale = 0;
    public float speedOfSound = 0;
    public float dopplerFactor = 0;
    public AudioSpeakerMode defaultSpeakerMode;
    public int dspBufferSize = 0;
    public bool disableAudio = false;

    public virtual void Awake () {
        if (Application.isPlaying) {
            if (initialized) {
                UseSettings();
            }
        } else {
            if (!initialized) {
                StoreSettings();
            }
        }
    }

	/// <summary>
	/// Repeats every frame while initialized is false; nothing in this class sets the flag, so an
	/// override is what stops the calls.
	/// </summary>
	public virtual void Update () {
        if (!initialized) {
            if (Application.isPlaying) {
                UseSettings();
            } else {
                StoreSettings();
            }
        }
	}

    public virtual void UseSettings () {
    }

    public virtual void StoreSettings () {
    }
}
