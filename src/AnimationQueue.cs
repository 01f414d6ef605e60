using UnityEngine;

[AddComponentMenu("Accessories/Misc/AnimationQueue")]
[System.Serializable]
[ExecuteInEditMode] // needed to allow use of animation.localtime or other properties when the scene is not played
public class AnimationQueue : MonoBehaviour
{
	[HideInInspector] // removes the additional properties from the Inspector View
	public string additionalProperties; // name of the asset this class belongs to. Shown at the top of the element's inspector view
	
	public bool debugPlay = false;
	public bool debugStop = false;
	public bool debugReset = false;
	
	public AnimationQueueClass[] animationQueue = new AnimationQueueClass[0];
	
	/// <summary>
	/// The flag blocks a second Play from queueing the clips again while the queue is running. Only
	/// Stop clears it.
	/// </summary>
	private bool nowPlaying = false; // showing if the queue is currently playing or not
	
	/// <summary>
	/// tempUp and tempDown are holders used with moveElementUp/moveElementDown to reorder entries.
	/// </summary>
	private AnimationQueueClass tempUp;
	private AnimationQueueClass tempDown;
	
	public virtual void Awake()
	{
		if (GetComponent<Animation>())
		{
			// remove the need to define a clip manually
			GetComponent<Animation>().clip = null;
	
			// playAutomatically causes the queue to start on Awake through ResetAnimation, instead
			// of playing the default clip.
			if (GetComponent<Animation>().playAutomatically)
				ResetAnimation ();
		}
	}
	
	// manual trigger the animation play. could be modified to an automaitcall
	public virtual void Play()
	{
		if (GetComponent<Animation>() && ! nowPlaying)
		{
			nowPlaying = true;
			// Existing playback is stopped first so that CompleteOthers queues start from a clean
			// state.
			GetComponent<Animation>().Stop();
			
			// go through all animations,
			for (int counter = 0;counter < animationQueue.Length;counter++)
			{
				// play them..
				for (int counterSub = 0;counterSub < animationQueue[counter].multiplier; counterSub++)
				{
					// This queues the entry by clip name. Every entry therefore needs a non-null
					// animationClip whose name is present in the Animation. A multiplier of 0 or
					// less queues that entry zero times. For example, entries with multipliers 2
					// and 1 play A, A, B.
					GetComponent<Animation>().PlayQueued(animationQueue[counter].animationClip.name, QueueMode.CompleteOthers);
				}
			}
		}
	}
	public virtual void Stop()
	{
		if (GetComponent<Animation>())
		{
			nowPlaying = false;
			GetComponent<Animation>().Stop();
		}
	}
	
	public virtual void ResetAnimation()
	{
		// Stop must run first because it clears nowPlaying. Otherwise Play would return without
		// doing anything.
		Stop ();
		Play ();
	}
}

[System.Serializable]
public class AnimationQueueClass
{
	public AnimationClip animationClip = null;
	/// <summary>
	/// These act as inspector toggles that request the entry be moved one place within the queue.
	/// </summary>
	public bool moveElementUp = false;
	public bool moveElementDown = false;
	public int multiplier = 1;
}
