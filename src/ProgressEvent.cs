using UnityEngine;

/// <summary>
/// A template event that runs for a while (an animation, a camera flight) and reports how far it
/// got in progress, 0 at its start and 1 at its end. While it runs, the events of
/// linkedEventTimings start as the progress passes their timing; its linkedEvents start at the end,
/// as for every template event.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class ProgressEvent : TemplateEvent
{
	[HideInInspector]
	public float progress;

	public ProgressEventLinkedEventTiming[] linkedEventTimings = new ProgressEventLinkedEventTiming[0];

	override public void Update()
	{
		base.Update();

		if(isActive)
		{
			StartLinkedEventTimings();
		}
	}

	virtual public void StartLinkedEventTimings()
	{
		for(int i=0; i<linkedEventTimings.Length; i++)
		{
			if(!linkedEventTimings[i].startedAlready && linkedEventTimings[i].templateEvent && progress >= linkedEventTimings[i].progress)
			{
				linkedEventTimings[i].startedAlready = true;
				linkedEventTimings[i].templateEvent.parentEvent = this;
				linkedEventTimings[i].templateEvent.StartEvent((object[]) null);
			}
		}
	}

	virtual public void ResetLinkedEventTimings()
	{
		for(int i=0; i<linkedEventTimings.Length; i++)
		{
			linkedEventTimings[i].startedAlready = false;
		}
	}

	override public void RegisterEventStart()
	{
		base.RegisterEventStart();

		progress = 0;
		ResetLinkedEventTimings();
	}

	override public void ResetDelay()
	{
		base.ResetDelay();

		progress = 0;
		ResetLinkedEventTimings();
	}

	/// <summary>
	/// Ends the event unless it was reset (interrupted) since it started, so a stopped run does not
	/// start its linked events.
	/// </summary>
	virtual public void ConditionalEventEnd()
	{
		if(!interrupted)
		{
			RegisterEventEnd();
		}
	}
}
