/*
 * Serializable holder of four public boolean flags with no logic.
 */
using UnityEngine;

[System.Serializable]
public class CubeGameControl {

	public bool start;
	public bool reset;
	public bool prev;
	public bool next;
}
