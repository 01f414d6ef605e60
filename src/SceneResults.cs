/*
 * Reports success and a scene count; the default is success with one scene.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneResults
{
	public bool success;
	public int sceneCount;

	public SceneResults()
	{
		success = true;
		sceneCount = 1;
	}

	public SceneResults(bool s, int sc)
	{
		success = s;
		sceneCount = sc;
	}
}
