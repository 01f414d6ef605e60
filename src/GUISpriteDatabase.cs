/*
 * Holds a list of sprite or texture records, each keyed by the asset's name and storing its pixel
 * size, along with skins, search paths and inspector trigger flags for a sprite database
 * component.
 */
using System;
using System.Collections;

using UnityEngine;


[Serializable]
public class GUISpriteDatabaseItem
{
    public string id;
    public Texture2D texture;
    public Sprite sprite;
    public int width;
    public int height;
    public RectOffset border;
    public RectOffset visualBorder;

    /// <summary>
    /// The id and size are read straight from the texture. Border fields are left unset here.
    /// </summary>
    public GUISpriteDatabaseItem(Texture2D _texture)
    {
        id = _texture.name;
        texture = _texture;

        width = texture.width;
        height = texture.height;
    }

    public GUISpriteDatabaseItem(Sprite _sprite)
    {
        id = _sprite.name;
        sprite = _sprite;

        // Unity's object-to-bool check also treats destroyed objects as absent. Without a sprite
        // or texture, width and height stay 0.
        if (sprite)
        {
            texture = sprite.texture;

            if (texture)
            {
                width = texture.width;
                height = texture.height;
            }
        }
    }
}

/// <summary>
/// Takes care of storing all important Sprites.
/// </summary>
[Serializable]
[ExecuteInEditMode]
public class GUISpriteDatabase : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public GUISpriteDatabaseItem[] items = new GUISpriteDatabaseItem[0];

    /// <summary>
    /// Private and not serialized, so it is not kept between sessions like the public fields are.
    /// </summary>
    private Hashtable idTable;

    public bool updateItemData;

    public bool loadAllSprites = false;

    public SpriteManager spriteManager = null;

    public UnityEngine.GUISkin skinLTR;
    public UnityEngine.GUISkin skinRTL;

    /// <summary>
    /// Private skin name, which starts as "Default".
    /// </summary>
    private string skinId = "Default";

    public string[]
        strippedIds = new string[0];

    private string[] keyWords = new string[]{
        "Disabled",
        "Enabled",
        "Active",
        "Normal",
        "LTR",
        "RTL",

        "Hover"
    };

    /// <summary>
    /// Image paths and additional data
    /// </summary>
    public string[] dirPaths;

    public bool updateSpriteBorders;

    public GUIHierarchyImageDataManager imageDataManager = null;
    public bool updateImageDataManager;
}
