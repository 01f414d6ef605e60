/*
 * Serializable pair of a camera control and a text.
 */
using System;
using UnityEngine;

[Serializable]
public class LogicColorTestData
{
    public kCameraControl camera = null;

    public kText2D text = null;
}
