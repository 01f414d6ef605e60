/*
 * Holds a table's array of element drafts as serialized data. Its Awake, Start and Update hooks
 * run in edit mode but do nothing in either mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[Serializable]
public class GUIHierarchyTableManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public GUIHierarchyTableElementDraft[] drafts = new GUIHierarchyTableElementDraft[0];

	public virtual void Awake ()
	{
		if (Application.isPlaying) {
		} else {

		}
	}
	
	// Use this for initialization
	public virtual void Start ()
	{
		if (Application.isPlaying) {
		
		} else {

		}
		
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		if (Application.isPlaying) {

		} else {


		}
	}
}
