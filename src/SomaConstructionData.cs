/*
 * Holds a construction's 0 to 1 progress and its related objects. UpdateLastProgress stores the
 * current progress so GetLastProgress can report it later for comparison.
 */
using UnityEngine;

[System.Serializable]
public class SomaConstructionData {
	[Range(0, 1)]
	public float progress = 0;

	public GameObject testCubeClone = null;
	public MeshFilter testCubeCloneMeshFilter = null;
	public PathCurve pathCurve = null;

	private float lastProgress = 0;

	public virtual void UpdateLastProgress () {
		lastProgress = progress;
	}

	public virtual float GetLastProgress () {
		return lastProgress;
	}
}
