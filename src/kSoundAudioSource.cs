using UnityEngine;

/// <summary>
/// A sound that a game plays on demand: the AudioSource on this object (or the one set in
/// audioSource) with its clip.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Teltatix Assets NG/Misc/Sound AudioSource")]
public class kSoundAudioSource : kAsset {
	public AudioSource audioSource;

	public virtual void Awake() {
		if (!audioSource) {
			audioSource = GetComponent<AudioSource>();
		}
	}

	public virtual void Play() {
		if (!audioSource) {
			audioSource = GetComponent<AudioSource>();
		}
		audioSource.Play();
	}
}
