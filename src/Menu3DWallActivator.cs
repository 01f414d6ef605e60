/*
 * Component holding only a hidden string field, with no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class Menu3DWallActivator : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
}
