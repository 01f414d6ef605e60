using UnityEngine;

/// <summary>
/// One critter of LogicUrgevar: its animation, the colliders that catch a click on it and the
/// state of its current pop-up (up, idle, down), which the game updates every frame.
/// </summary>
[System.Serializable]
public class CritterDataClass
{
    public Animation animation;
    public Collider[] colliders = new Collider[0];

    [HideInInspector] public bool startAnim = false;
    [HideInInspector] public bool stopAnim = false;
    [HideInInspector] public bool animationUp = false;
    [HideInInspector] public bool animationIdle = false;
    [HideInInspector] public bool animationDown = false;
    [HideInInspector] public bool catched = false;

    [HideInInspector] public float moveSpeedUp = 1.0f;
    [HideInInspector] public float moveSpeedIdle = 1.0f;
    [HideInInspector] public float moveSpeedDown = 1.0f;
    [HideInInspector] public float stayTime = 0.0f;
    [HideInInspector] public float stayBeginTime = 0.0f;
    [HideInInspector] public int stayCycle = 0;
}
