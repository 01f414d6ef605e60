/*
 * Serializable set of mouse click settings and click state with no behaviour of its own; fields
 * marked HideInInspector stay out of the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class BlueprintGameClickHandlerClass
{
    public bool onMouseBlink = false;

    [HideInInspector]
    public float clickTime;

    public float delay;
    public float distance;

    public bool buttonDown;

    [HideInInspector]
    public bool lastButtonDown;

    [HideInInspector]
    public Vector2 lastMousePosition;

    public bool clicked;
    public bool clickEnd;


    public GameObject clickedObject;
}
