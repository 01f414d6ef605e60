using UnityEngine;

/// <summary>
/// The material colours of one renderer, saved by LogicQuizClickImageGyerekszoba before flashing so
/// they can be restored; read as LogicQuizClickObjectColorData does.
/// </summary>
[System.Serializable]
public class LogicQuizClickObjectColorDataGyerekszoba : LogicQuizClickObjectColorData
{
    public LogicQuizClickObjectColorDataGyerekszoba(Renderer renderer) : base(renderer)
    {
    }
}
