/*
 * Each frame it looks for the object named "Audio Listener (System)" and compares its world height
 * with targetHeight. Below that height it enables the "Lower" audio sources and activates the
 * "Lower" objects, and above it does the same for the "Upper" lists. If the listener is missing,
 * nothing changes.
 */
using System;
using UnityEngine;
[Serializable]
public class SwitchByHeight : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public AudioSource[] enableAudioWhenUpper;
	public AudioSource[]enableAudioWhenLower;
	public GameObject[] enableRenderingWhenUpper;
	public GameObject[] enableRenderingWhenLower;
	public float targetHeight;
    private GameObject listener;
	#region Process

	// Update is called once per frame
	public virtual void Update ()
    {
        listener = GameObject.Find("Audio Listener (System)");
        if (listener)
        {

            // The comparisons are strict: at exactly targetHeight both groups are switched off.
            foreach (AudioSource _source in enableAudioWhenLower) //schaltet eigentlich nur System-Audiosource
            {
                _source.enabled = GameObject.Find("Audio Listener (System)").transform.position.y < targetHeight;
            }
            foreach (AudioSource _source in enableAudioWhenUpper)
            {
                _source.enabled = GameObject.Find("Audio Listener (System)").transform.position.y > targetHeight;
            }
            foreach (GameObject _rendering in enableRenderingWhenLower)
            {
                _rendering.SetActive(GameObject.Find("Audio Listener (System)").transform.position.y < targetHeight);
            }
            foreach (GameObject _rendering in enableRenderingWhenUpper)
            {
                _rendering.SetActive(GameObject.Find("Audio Listener (System)").transform.position.y > targetHeight);
            }
        }
	}

	#endregion
}
