/*
 * Serializable containers for a click quiz: colliders visible per camera, settings for building
 * click references, and per-object state, including the original material colors read from a
 * renderer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class LogicQuizClickCameraData
{
    [HideInInspector]
    public string name;

    public kCameraControl camera;
    public Collider[] visibleClicks = new Collider[0];
}

[System.Serializable]
public class LogicQuizClickEdit
{
    public GameObject meshParent;
    public GameObject clickParent;
    public string clickPrefix = "click_";
    public bool createReferences;
}

[System.Serializable]
public class LogicQuizClickObjectColorData
{
    /// <summary>
    /// Holds one color per material that has _Color, in material order.
    /// </summary>
    public Color[] materialColor = new Color[0];
    public LogicQuizClickObjectColorData(Renderer renderer)
    {
        int i = 0;

        materialColor = new Color[0];

        // Materials without _Color are skipped, so with 3 materials and the middle one lacking it,
        // 2 colors are kept and indexes stop matching material slots.
        for (i = 0; i < renderer.materials.Length; i++)
        {
            if (renderer.materials[i].HasProperty("_Color") == true)
            {
                materialColor = materialColor.Concat(new Color[] { renderer.materials[i].GetColor("_Color") }).ToArray();
            }
        }
    }
}

[System.Serializable]
public class LogicQuizClickObjectData
{
    [HideInInspector]
    public string name;

    /// <summary>
    /// Keeps values saved under the field name "object".
    /// </summary>
    [FormerlySerializedAs("object")]
    public GameObject gameObject;

    public Collider click;
    public kCameraControl camera;
    public bool hidden;

    [HideInInspector]
    public int index;

    [HideInInspector]
    public Color flashObjectColor;

    [HideInInspector]
    public bool queue;

    [HideInInspector]
    public GameObject[] objects = new GameObject[0];

    [HideInInspector]
    public LogicQuizClickObjectColorData[] originalObjectColors = new LogicQuizClickObjectColorData[0];

    [HideInInspector]
    public LogicQuizClickObjectQueueIndexData[] queueIndexes = new LogicQuizClickObjectQueueIndexData[0];
}

[System.Serializable]
public class LogicQuizClickObjectQueueIndexData
{
    public int[] list = new int[0];
}
