/*
 * Holds one cube's offset within its shape; SomaShapeData rotates it and draws it as a gizmo.
 */
using System;
using UnityEngine;
[Serializable]
public class SomaShapeCubeData
{
	public Vector3 relativePosition;

	public SomaShapeCubeData ()
	{
	}
}
