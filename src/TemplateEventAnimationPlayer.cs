/*
 * Ties a progress event to a kAnimationPlayer found in the scene. Each frame it counts as active
 * while the player is enabled and the player's animationIndex is in animationIndexes, and it then
 * sets progress to the time divided by the length. The event ends when a pause or play message
 * arrives that fits its mode and calls ConditionalEventEnd. That call ends it only if update is
 * set or StartEventSpecific has run.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventAnimationPlayer : ProgressEvent
{
	public bool update = true;

	public TemplateEventAnimationPlayerMode mode;

	public int[] animationIndexes = new int[]{};

	kAnimationPlayer player;

	bool eventStarted = false;

	[HideInInspector]
	public int animationIndex;

	override public void Awake()
	{
		base.Awake();

		player = (kAnimationPlayer) FindObjectOfType(typeof(kAnimationPlayer));

		color = new Color(150.0F/255.0F, 215.0F/255.0F, 255.0F/255.0F, 0.5F);

		// With update set, interrupted is cleared without waiting for StartEvent.
		if(update)
		{
			interrupted = false;
		}
	}

	/// <summary>
	/// Example: indexes {2, 5} with mode OnEnd give details "|  ( animationIndex == 2 / 5 )|
	/// OnEnd".
	/// </summary>
	override public void SetName()
	{
		int i=0;
		string indexesString = "";

		for(i=0; i<animationIndexes.Length; i++)
		{
			indexesString += animationIndexes[i];

			if(i<animationIndexes.Length-1)
			{
				indexesString += " / ";
			}
		}

		name = "[Animation Player] ";

		name += " " + id;

		details = "";
		details += "|  ( animationIndex == " + indexesString + " )";
		details += "|  " + mode;
	}

	override public void Start()
	{
		base.Start();

		UpdateDeprecated();
	}

	/// <summary>
	/// Moves the single animationIndex into the empty array, then sets it to -1 so the move happens
	/// only once. Example: 3 becomes {3}.
	/// </summary>
	virtual public void UpdateDeprecated () {
		if (animationIndex != -1 && animationIndexes.Length == 0) {
			animationIndexes = new int[]{};
			animationIndexes = animationIndexes.Concat(new int[]{animationIndex}).ToArray();
			animationIndex = -1;
		}
	}

	override public void Update()
	{
		int i=0;

		base.Update();

		bool _isActive = false;

		if(player != null && player.enabled && (IsIntInArray(player.animationIndex, animationIndexes)))
		{
			_isActive = true;
		}

		// On any change in activity, every linked timing is reset; RegisterEventStart is called
		// only when the event becomes active.
		if(isActive != _isActive)
		{
			for(i=0; i<linkedEventTimings.Length; i++)
			{
				linkedEventTimings[i].startedAlready = false;
			}

			if(_isActive)
			{
				RegisterEventStart();
			}
		}

		isActive = _isActive;

		if(isActive)
		{
			float duration = player.GetLength();
			float position = player.GetTime();

			// Example: time 1.5 of length 6 gives 0.25.
			progress = position / duration;
		}
	}

	virtual public bool IsIntInArray(int _int, int[] _array)
	{
		int i = 0;
		bool arrayContainsInt = false;

		for(i=0; i<_array.Length; i++)
		{
			if(_array[i] == _int)
			{
				arrayContainsInt = true;
				break;
			}
		}

		return arrayContainsInt;
	}

	/// <summary>
	/// Registers neither start nor end here; it only marks the event as started so that later
	/// player messages may end it.
	/// </summary>
	override public void StartEventSpecific(object[] _params)
	{
		eventStarted = true;
	}

	override public void RegisterEventEnd()
	{
		base.RegisterEventEnd();

		eventStarted = false;
	}

	override public void ResetDelay()
	{
		base.ResetDelay();

		eventStarted = false;
	}

	virtual public void OnAnimationPlayerPause(object[] _params)
	{
		int i = 0;

		// Chaining is cleared first, so a message that does not match leaves linked events off for
		// the next end.
		startLinkedEvents = false;

		if(player != null)
		{
			for(i=0; i<animationIndexes.Length; i++)
			{
				if(animationIndexes[i] == player.animationIndex)
				{
					if(mode == TemplateEventAnimationPlayerMode.OnPause)
					{
						startLinkedEvents = true;
						ConditionalEventEnd();
						return;
					}
					else if (mode == TemplateEventAnimationPlayerMode.OnEnd)
					{
						float length = player.GetLength ();

						// OnEnd counts only when the player is stopped at the start or has reached
						// the end.
						if(player.GetTime() == 0.0F || player.GetTime() >= length)
						{
							startLinkedEvents = true;
							ConditionalEventEnd();
							return;
						}
					}
				}
			}
		}
	}
	
	virtual public void OnAnimationPlayerPlay(object[] _params)
	{
		int i = 0;

		startLinkedEvents = false;

		if(player != null && mode == TemplateEventAnimationPlayerMode.OnPlay)
		{
			for(i=0; i<animationIndexes.Length; i++)
			{
				if(animationIndexes[i] == player.animationIndex)
				{
					startLinkedEvents = true;
					ConditionalEventEnd();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Without update set, the end is taken only after StartEventSpecific has run.
	/// </summary>
	virtual public void ConditionalEventEnd()
	{
		if(update || eventStarted)
		{
			RegisterEventEnd();
		}
	}
}
