/*
 * Base component for assets that initialize over time. Initialize only marks the start,
 * EndInitialization marks the end, and InitializingInProgress is true only between the two.
 * GetInitializationProgress returns initializationProgress as stored, and GetClassName reports the
 * runtime type, so a subclass reports its own name.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Base Classes/Asset")]
public class kAsset : MonoBehaviour 
{
	/// <exclude />
	[HideInInspector]
	public string	additionalProperties;

	[HideInInspector]
	public bool		initialized = false;

	[HideInInspector]
	public bool		initializationStarted = false;

	[HideInInspector]
	public float 	initializationProgress = 0.0f;

	/// <exclude />
	public virtual string GetClassName()
	{
		return GetType().ToString();
	}

	/// <exclude />
	public virtual string GetGameObjectName()
	{
		return gameObject.name;
	}

	/// <exclude />
	public virtual void SetEnabled(bool _enabled)
	{
		enabled = _enabled;
	}

	#region Initialization

	/// <exclude />
	public virtual void Initialize()
	{
		initializationStarted = true;
	}

	/// <exclude />
	public virtual bool IsInitialized()
	{
		return initialized;
	}

	/// <exclude />
	public virtual float GetInitializationProgress()
	{
		return initializationProgress;
	}

	/// <exclude />
	public virtual bool InitializingInProgress()
	{
		return initializationStarted && !initialized;
	}

	/// <exclude />
	protected virtual void EndInitialization()
	{
		initialized = true;
	}

	#endregion	
}
