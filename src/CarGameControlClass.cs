/*
 * Serializable set of four flags: play, stop, reset and end.
 */
using UnityEngine;

[System.Serializable]
public class CarGameControlClass
{
	public bool play;
	public bool stop;
	public bool reset;
	public bool end;
}
