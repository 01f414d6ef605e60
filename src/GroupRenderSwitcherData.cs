/*
 * Holds one labelled group of cameras, objects and texts, with a visibility flag and an index
 * list, as Inspector-editable data.
 */
using UnityEngine;

[System.Serializable]
public class GroupRenderSwitcherData : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public string label;
	public bool objectGroupVisible = false;
	public Camera[] cameras = new Camera[0];
	public GameObject[] objects = new GameObject[0];
	public GameObject[] texts = new GameObject[0];

	public int[] objectDataIndexes = new int[0];
}
