using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// An event that a ProgressEvent starts part way through: once the progress reaches progress
/// (0 to 1, e.g. 0.5 halfway through an animation). startedAlready keeps it from starting twice in
/// one run.
/// </summary>
[System.Serializable]
public class ProgressEventLinkedEventTiming
{
	[FormerlySerializedAs("event")]
	public TemplateEvent templateEvent;

	[Range(0f, 1f)]
	public float progress;

	[HideInInspector]
	public bool startedAlready;
}
