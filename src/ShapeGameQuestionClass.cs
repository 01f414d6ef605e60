/*
 * Serializable data for one entry: a scene object, one right image name, wrong image names and a
 * texture index.
 */
using UnityEngine;
using UnityEngine.Serialization;


[System.Serializable]
public class ShapeGameQuestionClass
{
    /// <summary>
    /// Keeps values saved under the old name "object".
    /// </summary>
    [FormerlySerializedAs("object")]
    public GameObject gameObject;
    public string rightImage;
    public string[] wrongImages;
    public int textureIndex;
}
