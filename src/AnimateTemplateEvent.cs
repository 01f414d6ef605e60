/*
 * Starts groups of TemplateEvents in step with the Animation on this object. The rounded phase
 * value selects a group, which is started when playback begins and whenever the index changes.
 * Nothing runs before OnReady, and when a player is assigned only while it is enabled and set to
 * this animationIndex.
 */
using UnityEngine;

[System.Serializable()]
public class AnimateTemplateEventStruct
{
	public TemplateEvent[] events = new TemplateEvent[0];
	public TemplateEventManagerAutoStartType type;
}

[System.Serializable()]
public class AnimateTemplateEvent : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties;
	
	//anim player
	public kAnimationPlayer player;

	public AnimateTemplateEventStruct[] phases = new AnimateTemplateEventStruct[0];

	public float phase;

	private int currentPhase = -1;
	private int lastPhase = -1;
	
	public bool forceAnimationPlay = true;

	public int animationIndex;
	private bool isPlaying = false;

	private bool ready = false;

	public virtual void StartEvent()
	{
		int i = 0;
		if(currentPhase >= 0 && currentPhase < phases.Length)
		{
			object[] oa = null;
			// GazeTime events get a two-item argument array, Progress and any other type get null.
			if(phases[currentPhase].type == TemplateEventManagerAutoStartType.GazeTime)
			{
				oa = new object[]{false, null};
			}
			else if(phases[currentPhase].type == TemplateEventManagerAutoStartType.Progress)
			{
				oa = null;
			}
			
			
			for(i = 0; i < phases[currentPhase].events.Length; i++)
			{
				phases[currentPhase].events[i].StartEvent(oa);
			}
		}
	}
	
	
	
	// Update is called once per frame
	public virtual void Update ()
	{
		//if player == false, show event
		//if the player is enabled, player exists and the animationIndex property in player = animationIndex, show event
		bool showForPlayer = (player == false || (player != false && player.enabled == true && player.animationIndex == animationIndex));
		if(GetComponent<Animation>() != false && showForPlayer == true && ready == true)
		{		
			if(GetComponent<Animation>().isPlaying == true && isPlaying == false)
			{
				StartEvent();
				isPlaying = true;
			}
			if(GetComponent<Animation>().isPlaying == false && isPlaying == true)
			{
				isPlaying = false;
			}
			// Restarting a stopped animation makes the start check above fire again next frame,
			// re-running the current group.
			if(forceAnimationPlay == true && GetComponent<Animation>().isPlaying == false)
			{
				GetComponent<Animation>().Play();
			}
			if(GetComponent<Animation>().isPlaying == true)
			{
				currentPhase = Mathf.RoundToInt(phase);
				if(currentPhase != lastPhase)
				{
					StartEvent();
					lastPhase = currentPhase;
				}
			}
			
		}
	}
	
	public virtual void OnReady()
	{
		ready = true;
	}
	
	
}
