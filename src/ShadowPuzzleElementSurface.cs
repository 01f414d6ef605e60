/*
 * Plain surface data: upper and lower point lists, each with a parallel flag array, though nothing
 * here keeps their lengths equal.
 */
using UnityEngine;

[System.Serializable]
public class ShadowPuzzleElementSurface
{
	public Vector3[] upper = new Vector3[0];
	public bool[] upperIsUsed = new bool[0];
	public Vector3[] lower = new Vector3[0];
	public bool[] lowerIsConnected = new bool[0];
}
