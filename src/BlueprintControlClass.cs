/*
 * Serializable play and stop flags stored as plain booleans.
 */
using UnityEngine;

[System.Serializable]
public class BlueprintControlClass
{
	
	public bool play;
	public bool stop;
	
}
