/*
 * Chooses which linked events to start based on the state of Animation components. Each case tests
 * an Animation's current clip against a clip list (optionally negated) or its playing state. The
 * first valid case in array order wins and its linkedEvents start; defaultCase is used when none
 * match. StartEventSpecific evaluates once on launch. With updateCase set, Update re-evaluates
 * each play-mode frame but starts events only when the winning index changes. SetButtonsLabel lays
 * out one gizmo row per case plus a default row.
 */
using UnityEngine;

[System.Serializable]
public class TemplateEventCaseAnimationData
{
}

[System.Serializable]
public class TemplateEventCaseAnimationDataCondition
{
	public string name;
	public bool negateCondition;
	public Animation animation;
	
	public AnimationClip[] clips = new AnimationClip[0]{};
	
	public bool checkIsPlaying;
	public bool isPlaying;
	
	public TemplateEvent[] linkedEvents = new TemplateEvent[0] {};
	
	/// <summary>
	/// A non-empty name overrides the generated label. Otherwise, with negation, animation Door,
	/// clips Open and Close, and checkIsPlaying with isPlaying true, the label is "NOT Door [Open /
	/// Close] isPlaying == True". With no name and no animation, the label is empty.
	/// </summary>
	public virtual string GetLabel ()
	{
		int i = 0;
		string label = "";
		if(name != "")
		{
			label = name;
		}
		else if(animation)
		{
			if(negateCondition)
			{
				label = label + "NOT ";
			}
			label = label + animation.name;
			
			if(clips.Length > 0)
			{
				string clipLabel = "";
				for(i = 0; i < clips.Length; i++)
				{
					clipLabel = clipLabel + clips[i].name;
					if(i < clips.Length -1)
					{
						clipLabel = clipLabel + " / ";
					}
				}
				label = label + " [" + clipLabel + "]";
			}
			if(checkIsPlaying)
			{
				label = label + " isPlaying == " + isPlaying;
			}
		}
		
		return label;
	}
}

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventCaseAnimation : TemplateEvent
{
	public TemplateEventCaseAnimationDataCondition[] cases = new TemplateEventCaseAnimationDataCondition[0]; 
	
	public TemplateEvent[] defaultCase = new TemplateEvent[0] {};

	private int caseIndex = -1;
	
	public bool updateCase;
	
	public override void Awake ()
	{
		base.Awake();

		color = new Color(140f/255f, 245f/255f, 140f/255f, 0.5f);
	}
	
	public override void SetName()
	{	
		name = "[Case Animation] ";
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
		int i = 0;
		
		if(gizmoLabel)
		{
			float spaceMultiplicator;
			
			for(i = 0; i < cases.Length; i ++)
			{
				// Rows stack downward starting two lines below the origin, one per case. Spacing
				// is scaled by the gizmo's pixel size and character height and turned by the
				// object's rotation.
				spaceMultiplicator = (i + 2) * gizmoLabel.pixelSize * gizmoLabel.charY  * -1;
				gizmoLabel.SetLabel(gameObject, cases[i].GetLabel() + " :", color, transform.rotation * new Vector3(0, 0, spaceMultiplicator));
			}
			
			// After the loop i equals cases.Length, so the default row sits directly below the
			// last case. An empty label is written there when defaultCase is empty.
			spaceMultiplicator = (i + 2) * gizmoLabel.pixelSize * gizmoLabel.charY  * -1;
			if(defaultCase.Length > 0)
			{
				gizmoLabel.SetLabel(gameObject, "default :", color, transform.rotation * new Vector3(0, 0, spaceMultiplicator));
			}
			else
			{
				gizmoLabel.SetLabel(gameObject, "", color, transform.rotation * new Vector3(0, 0, spaceMultiplicator));
			}
		}
	}

	public virtual void UpdateAnimationCase()
	{
		int newCaseIndex = GetValidCaseIndex();
		// Events start only when the first valid case changes, so a case that stays valid is not
		// re-triggered every frame. Moving from a case to none starts defaultCase once.
		bool caseHasChange = (caseIndex != newCaseIndex);

		if(caseHasChange)
		{
			if(newCaseIndex > -1)
			{
				DoStartLinkedEvents(cases[newCaseIndex].linkedEvents);
			}
			else
			{
				DoStartLinkedEvents(defaultCase);
			}

			caseIndex = newCaseIndex;
		}
	}
	
	public virtual void CheckAnimationCase()
	{
		// Starts the matching events whatever the previous index was, and stores the new index so
		// a following UpdateAnimationCase does not fire the same case again.
		caseIndex = GetValidCaseIndex();
		if(caseIndex > -1)
		{
			DoStartLinkedEvents(cases[caseIndex].linkedEvents);
		}
		else
		{
			DoStartLinkedEvents(defaultCase);
		}
	}
	
	public virtual int GetValidCaseIndex()
	{
		int i = 0;
		int currentCaseIndex = -1;
		
		// Cases are tested in array order and the first valid one wins; -1 means none matched.
		for(i = 0; i < cases.Length; i ++)
		{
			if(GetCaseValidity(cases[i]))
			{
				currentCaseIndex = i;
				break;
			}
		}
		
		return currentCaseIndex;
	}
	
	public virtual bool GetCaseValidity (TemplateEventCaseAnimationDataCondition condintion)
	{
		bool isValid = false;
		
		if(condintion.animation)
		{
			// The current clip must be non-null for the clip test to pass, even when negated. With
			// no clip set, neither a normal nor a negated condition holds.
			if(condintion.clips != null
				&& condintion.animation.clip != null 
				&& ((condintion.negateCondition) ? !IsAnimationClipInArray(condintion.animation.clip, condintion.clips) : IsAnimationClipInArray(condintion.animation.clip, condintion.clips)))
			{
				isValid = true;
			}
			else
			{
				isValid = false;
			}
			
			// When checkIsPlaying is set, it replaces the clip test outright: valid only if the
			// animation's playing state equals isPlaying.
			if(condintion.checkIsPlaying)
			{
				if(condintion.animation.isPlaying == condintion.isPlaying)
				{
					isValid = true;
				}
				else
				{
					isValid = false;
				}
			}
		}
		
		return isValid;
	}	
	
	public virtual bool IsAnimationClipInArray (AnimationClip clip, AnimationClip[] array)
	{
		int i = 0;
		for(i = 0; i < array.Length; i += 1)
		{
			// Compares clip references, not names.
			if(array[i] == clip)
			{
				return true;
			}
		}
		return false;
	}
	
	public override void Update()
	{
		base.Update();

		// Polling runs only in play mode, although the component also executes in edit mode.
		if(Application.isPlaying
			&& updateCase == true)
		{
			UpdateAnimationCase();
		}
	}

	public override void StartEventSpecific (object[] _params)
	{
		CheckAnimationCase();
	}
}
