/*
 * Serializable settings holder: active, zoom, rotate and sound flags plus an array of cameras.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;

using EasyAR;

[System.Serializable]
public class GUIHierarchySoldarelIconManagerCameraData
{
	public bool active;
	public bool zoom;
	public bool rotate;
	public bool sound;

	public kCameraControl[] cameras = new kCameraControl[0];
}
