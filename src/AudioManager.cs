using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sound switch of a scene. Objects that play their own sounds (particle and sound animators,
/// walking characters) register here and are told through SetSoundsEnabled whenever sounds are
/// switched on or off; AudioSources that they need in several copies are cloned here so the
/// manager knows every copy.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class AudioManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public bool soundsEnabled = true;

	[HideInInspector]
	public List<GameObject> setSoundEnabledCallbacks = new List<GameObject>();

	[HideInInspector]
	public List<AudioSource> clones = new List<AudioSource>();

	/// <summary>
	/// Registers target for SetSoundsEnabled messages and sends it the current state at once.
	/// </summary>
	public virtual void AddSetSoundEnabledCallback(GameObject target)
	{
		if (!setSoundEnabledCallbacks.Contains(target))
		{
			setSoundEnabledCallbacks.Add(target);
		}
		target.SendMessage("SetSoundsEnabled", new object[] { soundsEnabled }, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void SetSoundsEnabled(object[] _params)
	{
		SetSoundsEnabled(Convert.ToBoolean(_params[0]));
	}

	public virtual void SetSoundsEnabled(bool _soundsEnabled)
	{
		soundsEnabled = _soundsEnabled;

		setSoundEnabledCallbacks.RemoveAll(target => target == null);
		foreach (GameObject target in setSoundEnabledCallbacks)
		{
			target.SendMessage("SetSoundsEnabled", new object[] { soundsEnabled }, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A copy of source, with its clip and settings, on a new object named cloneName.
	/// </summary>
	public virtual AudioSource GetClone(AudioSource source, string cloneName)
	{
		AudioSource clone = Instantiate(source);
		clone.gameObject.name = cloneName;
		clones.Add(clone);
		return clone;
	}
}
