using UnityEngine;

/// <summary>
/// Game settings of LogicUrgevar. The game reads and writes gameTime and currentDifficulty while
/// it runs; difficulty holds the three levels (easy, medium, hard) that it indexes.
/// </summary>
[System.Serializable]
public class CritterGameSettingsClass
{
    public float gameLength = 60.0f;
    [HideInInspector] public float gameTime = 0.0f;

    public float animationUpEndTime = 0.0f;
    public float animationIdleEndTime = 0.0f;
    public float animationDownEndTime = 0.0f;

    /// <summary>
    /// When ticked, the colliders of every critter are scaled to colliderSize each frame.
    /// </summary>
    public bool updateSettings = false;
    public float colliderSize = 1.0f;

    /// <summary>
    /// When ticked, the level follows the elapsed game time in thirds; otherwise it follows the
    /// ratio of caught and missed critters.
    /// </summary>
    public bool setDifficultyByTime = false;
    public int currentDifficulty = 0;
    public float difficultyChangeLerpSpeed = 1.0f;
    public float difficultySettingsLerpSpeed = 1.0f;
    public CritterDifficultyClass[] difficulty = new CritterDifficultyClass[] { new CritterDifficultyClass(), new CritterDifficultyClass(), new CritterDifficultyClass() };
}
