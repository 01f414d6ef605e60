using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// One clickable object of LogicQuizClickImageGyerekszoba: the fields of LogicQuizClickObjectData
/// with the Gyerekszoba colour and queue types, and the image shown when it is the answer.
/// </summary>
[System.Serializable]
public class LogicQuizClickObjectDataGyerekszoba
{
    [HideInInspector]
    public string name;

    [FormerlySerializedAs("object")]
    public GameObject gameObject;

    public Collider click;
    public kCameraControl camera;
    public Texture2D image;

    [HideInInspector]
    public int index;

    [HideInInspector]
    public Color flashObjectColor;

    [HideInInspector]
    public bool queue;

    [HideInInspector]
    public GameObject[] objects = new GameObject[0];

    [HideInInspector]
    public LogicQuizClickObjectColorDataGyerekszoba[] originalObjectColors = new LogicQuizClickObjectColorDataGyerekszoba[0];

    [HideInInspector]
    public LogicQuizClickObjectQueueIndexDataGyerekszoba[] queueIndexes = new LogicQuizClickObjectQueueIndexDataGyerekszoba[0];
}
