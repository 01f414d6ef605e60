/*
 * States of the scene demo manager: None (0), then Wait, then Demo.
 */
using UnityEngine;

public enum SceneDemoManagerState
{
    None,
    Wait,
    Demo
}
