/*
 * Starts one of two event lists depending on whether every referenced ExternalAudio is usable. An
 * item counts as usable when it is loaded, or when kExternal.files has an entry for its URL whose
 * download has made progress. On launch the matching list starts once. With updateCase set, Update
 * polls during play and starts the matching list only when the result flips.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventCaseExternalAudio : TemplateEvent
{
	public ExternalAudio[] externalAudio = new ExternalAudio[0]; 
	
	public TemplateEvent[] available = new TemplateEvent[0]; 
	public TemplateEvent[] unavailable = new TemplateEvent[0]; 
	
	public bool updateCase;

	/// <summary>
	/// Starts false, so the first poll fires available if audio is ready, but fires nothing if it
	/// is not.
	/// </summary>
	private bool lastExternalAudioAvailable = false;
	
	public override void Awake ()
	{
		base.Awake();

		color = new Color(255f/255f, 180f/255f, 120f/255f, 0.5f);
	}
	
	public override void SetName()
	{	
		name = "[Case ExternalAudio] ";
		if(id != "")
		{
			name = name + " " + id;
		}
		
		details = "";
	}

	public override void Start()
	{
		base.Start();
	}
	
	public override void SetLabel ()
	{
		base.SetLabel();
		
		SetButtonsLabel();
	}
	
	public virtual void SetButtonsLabel()
	{
		if(gizmoLabel)
		{
			float spaceMultiplicator;
			
			spaceMultiplicator = 2 * gizmoLabel.pixelSize * gizmoLabel.charY  * -1;
			gizmoLabel.SetLabel(gameObject, "available", color, transform.rotation * new Vector3(0, 0, spaceMultiplicator));
			spaceMultiplicator = 3 * gizmoLabel.pixelSize * gizmoLabel.charY  * -1;
			gizmoLabel.SetLabel(gameObject, "unavailable", color, transform.rotation * new Vector3(0, 0, spaceMultiplicator));
		}
	}
	
	public override void Update ()
	{
		base.Update();

		if(Application.isPlaying
		   && updateCase == true)
		{
			UpdateExternalAudioAvailability();
		}
	}
	
	public virtual void UpdateExternalAudioAvailability()
	{
		int i = 0;

		bool externalAudioAvailable = AllExternalAudioAvailable();

		if(externalAudioAvailable != lastExternalAudioAvailable)
		{
			if(externalAudioAvailable)
			{
				for(i = 0; i < available.Length; i++)
				{
					available[i].StartEvent(null);
				}
			}
			else
			{
				for(i = 0; i < unavailable.Length; i++)
				{
					unavailable[i].StartEvent(null);
				}
			}

			lastExternalAudioAvailable = externalAudioAvailable;
		}
	}
	
	public virtual bool AllExternalAudioAvailable ()
	{
		int i = 0;
		// An empty externalAudio array counts as all available. The loop stops at the first
		// unusable item.
		bool allAvailable = true;
		
		for(i = 0; i < externalAudio.Length; i ++)
		{
			string url = externalAudio[i].GetURL();			

			if(!externalAudio[i].IsLoaded())
			{
				// A missing entry, a missing www request, or progress of zero or less marks the
				// item unavailable.
				if(!kExternal.files.ContainsKey(url) || kExternal.files[url].www == null || kExternal.files[url].www.progress <= 0)
				{
					allAvailable = false;
					break;
				}
			}
		}
		
		return allAvailable;
	}
		
	public override void StartEventSpecific (object[] _params)
	{				
		if(AllExternalAudioAvailable())
		{
			DoStartLinkedEvents(available);
		}
		else
		{
			DoStartLinkedEvents(unavailable);
		}
	}
}
