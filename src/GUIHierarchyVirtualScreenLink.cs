/*
 * A MonoBehaviour that holds a link type and a hidden string of extra properties.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyVirtualScreenLink : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public GUIHierarchyVirtualScreenLinkType type;

	public virtual void Start ()
	{
	}

	public virtual void Update ()
	{
	}
}
