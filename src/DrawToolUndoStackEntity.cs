/*
 * Serializable record pairing game objects with a drawing event type; the constructor stores the
 * given array reference, not a copy.
 */
using UnityEngine;

[System.Serializable]
public class DrawToolUndoStackEntity
{
	public GameObject[] registeredObjects;
	public DrawToolDrawingEventType registeredEvent;

	public DrawToolUndoStackEntity(GameObject[] _registeredObjects, DrawToolDrawingEventType _registeredEvent)
	{
		registeredObjects = _registeredObjects;
		registeredEvent = _registeredEvent;
	}
}
