/*
 * Tracks one kAsset's initialization for a caller that polls Update. Update starts the asset only
 * once every asset in both queues reports initialized and the caller passes true, records the
 * start time, then rewrites name as a status label until the asset finishes.
 */
using UnityEngine;

[System.Serializable]
public class InitializationProcess
{
	public InitializationProcess(kAsset _target, kAsset[] _dependencyQueue, kAsset[] _waitQueue)
	{
		target = _target;
		name = target.GetClassName();
		dependencyQueue = _dependencyQueue;
		waitQueue = _waitQueue;
	}
	
	[HideInInspector]
	public string name;
	
	public kAsset target;
	public kAsset[] dependencyQueue = new kAsset[0];
	public kAsset[] waitQueue = new kAsset[0];
	public float startTime = 0;
	public float endTime = 0;
	public bool started = false;
	public bool done;
	public Vector2 guiPosition;

	public virtual void SetDependencyQueue(kAsset[] _dependencyQueue)
	{
		dependencyQueue = _dependencyQueue;
	}
	
	public virtual void SetWaitQueue(kAsset[] _waitQueue)
	{
		waitQueue = _waitQueue;
	}
	
	public virtual bool IsInitialized()
	{
		return target.IsInitialized();
	}
	
	/// <summary>
	/// Both queues are checked the same way; empty arrays count as fulfilled.
	/// </summary>
	public virtual bool DependenciesFulfilled()
	{
		foreach (kAsset asset in dependencyQueue)
		{
			if (!asset.IsInitialized())
				return false;
		}
		
		foreach (kAsset asset in waitQueue)
		{
			if (!asset.IsInitialized())
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns true only on the call that invoked Initialize.
	/// </summary>
	public virtual bool Update(bool startProcess)
	{
		bool justStartedInit = false;
		
		if (!done)
		{
			//should we start it ?
			if (target.initializationStarted == false)
				if (DependenciesFulfilled())
					if (startProcess)
					{
						started = true;
						target.Initialize();
						startTime = Time.time;
						justStartedInit = true;
						
						
					}
		
		
		
			//update state and timer
			if (target.InitializingInProgress())
			{
				name = target.GetClassName() + " - In Progress!";
			}
			else if (target.IsInitialized())
			{
				endTime = Time.time;
				// Times are rounded to two decimals, so 1.2345 seconds shows as 1.23.
				name = target.GetClassName() + " - Done! [" + Mathf.Round( (endTime-startTime)*100)/100f  + "] (" + Mathf.Round( (endTime)*100)/100f + ")";
				// After this, Update does nothing but return false.
				done = true;
			}
		}
		return justStartedInit;
	}
}
