/*
 * Serializable settings and run flags for one GameTypeShape value: scene objects and cameras, an
 * item list, counts, name prefixes and postfixes, image offset and scales, textures, a menu
 * collider and text, an XML index, and start and initialized flags.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable] public class ShapeGameType {
	public GameTypeShape gameType;

    public GameObject objectsParent;
    public GameObject[] shapeObjects;

    /// <summary>
    /// Starts with one empty slot, so a single camera entry is ready to fill.
    /// </summary>
    public Camera[] gameCameras = new Camera[1];

    public bool createItems = false;

    /// <summary>
    /// An empty array rather than null, so it can be read before any items are added.
    /// </summary>
    public ShapeGameItem[] items = new ShapeGameItem[0];


    public int variantCount = 4;
    public int wrongCount = 4;
    public int maxQuestion = 5;
    public bool uniqueItems = true;
    public string objectNamePrefix;
    public string objectNamePostfix;
    public string imageNamePrefix;
    public string variantNamePrefix;

    public string rightPrefix;
    public string wrongPrefix;
    public string mustMatchPrefix;
    public string mustNotMatchPrefix;

    //images
    public Vector2 imageOffset = new Vector2(10, 10);
    public string imageDirectoryName;
    public float normalScale = 0.5f;
    public float hooverScale = 0.6f;

    public Texture2D[] textures;

    public Collider menuClickObject;
    public Text menuClickText;

    public int XMLIndex = 0;

    public bool start = false;
    public bool initialized = false;
}
