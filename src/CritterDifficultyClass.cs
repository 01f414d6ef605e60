using UnityEngine;

/// <summary>
/// The limits of one difficulty level of LogicUrgevar: how long a critter stays up, how long the
/// game waits between two critters, how fast they move, the collider size and how many critters
/// may be up at once.
/// </summary>
[System.Serializable]
public class CritterDifficultyClass
{
    public float stayTimeMin = 0.0f;
    public float stayTimeMax = 0.0f;
    public float waitTimeMin = 1.0f;
    public float waitTimeMax = 5.0f;
    public int stayCycleMin = 5;
    public int stayCycleMax = 10;
    public float moveSpeedUpMin = 1.0f;
    public float moveSpeedUpMax = 1.0f;
    public float moveSpeedIdleMin = 1.0f;
    public float moveSpeedIdleMax = 1.0f;
    public float moveSpeedDownMin = 1.0f;
    public float moveSpeedDownMax = 2.0f;
    public float colliderSize = 1.0f;
    public int maximumCritterCount = 1;
}
