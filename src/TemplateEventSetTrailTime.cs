/*
 * An event that, when started, sets the TrailRenderer time of each GameObject in trails to one
 * value. In the editor it names itself with that value and lists the trail objects' names.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode()]
public class TemplateEventSetTrailTime : TemplateEvent
{
	public GameObject[] trails;
	public float time;
	
	public override void Awake()
	{
		base.Awake();
		
		this.color = Color.red;
	}

	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
	}

	public override void SetName()
	{
		this.name = "[SetTrailTime] " + this.time;
		this.details = "";

		foreach( GameObject go in this.trails )
		{
			this.details += "|" + go.name;
		}
	}

	public override void StartEvent( object[] _params )
	{
		base.StartEvent( _params );
	}
	
	public override void StartEventSpecific( object[] param )
	{
		base.StartEventSpecific( param );
		
		foreach( GameObject go in this.trails )
		{
			// Each listed object needs a TrailRenderer component.
			go.GetComponent<TrailRenderer>().time = this.time;
		}
	}
}
