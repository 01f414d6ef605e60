/*
 * A component that holds the animation clip set and a free-form string for a GUI hierarchy
 * manager, with empty overridable Unity callbacks and no behaviour of its own.
 */
using System;

using UnityEngine;


[Serializable]
public class GUIHierarchyManagerAssetDatabase : MonoBehaviour {

	#region Members

	#region Animation Clip Members
	
	public GUIHierarchyManagerAnimationClipDatabase animationClips = new GUIHierarchyManagerAnimationClipDatabase();
	
	#endregion
	
	/// <summary>
	/// The string is still serialized; it is only hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public string additionalProperties;
	
	#endregion

	#region Animation Clip Methods

	#endregion

	#region Methods
	
	#region Unity Methods
	
	public virtual void Awake() {}
	
	public virtual void Start() {}
	
	public virtual void Update() {}
	
	#endregion
	
	#region GUIHierarchy Methods
	
	#endregion
	
	#endregion
	
}
