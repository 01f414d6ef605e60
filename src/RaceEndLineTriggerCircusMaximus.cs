/*
 * Forwards every trigger entry on this collider to the scene's RaceLogicCircusMaximus, which is
 * found once in Awake. If none is found, it only logs a message.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RaceEndLineTriggerCircusMaximus : MonoBehaviour {
	// Extra JSON properties
	[HideInInspector] public string additionalProperties;

	public RaceLogicCircusMaximus logic;


	public virtual void Awake () {
		logic = FindObjectOfType<RaceLogicCircusMaximus>();
	}

	public virtual void OnTriggerEnter (Collider other) {
		if (logic) {
			logic.EndLineEnter(other);
		} else {
			Debug.Log("no logic");
		}
	}
}
