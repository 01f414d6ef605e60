/*
 * Empty virtual click handlers for cubes, positions and the floor, which subclasses can override.
 */
using System;
using UnityEngine;

[Serializable]
public class LogicAlakzatokKirakasa : Logic
{
	public virtual void CubeClick(GameObject objectReference)
	{
	}

	public virtual void PositionClick(GameObject objectReference)
	{
	}

	public virtual void FloorClick(GameObject objectReference)
	{
	}
}
