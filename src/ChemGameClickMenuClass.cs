/*
 * Serializable settings for a click menu: pixel offsets and margins, icon spacing, size and
 * offset, label height, font size and color, and red and green defaults for wrong and right. Also
 * holds a fade speed and scale multiplier, the GUITexture pieces of the window, the icon entries,
 * a visible flag and the original header and footer heights.
 */
using System;
using UnityEngine;

[Serializable]
public class ChemGameClickMenuClass
{
    public int horizontalOffset = 10;

    public int verticalOffset = 10;

    public float iconSpace = 70f;

    public float iconSize = 70f;

    public float labelHeight = 20f;

    public int fontSize = 14;

    public Color wrongColor = new Color(1f, 0f, 0f, 1f);

    public Color rightColor = new Color(0f, 1f, 0f, 1f);

    public float fadeSpeed = 1f;

    public GUITexture window;

    public GUITexture icon;

    public GUITexture header;

    public GUITexture body;

    public GUITexture footer;

    public GUITexture evaluate;

    public IconHandler[] items;

    public bool verticalAlignToCenter;

    public Color fontColor;

    public bool visible;

    public float originalHeaderHeight;

    public float originalFooterHeight;

    public int verticalMargin = 20;

    public int horizontalMargin = 10;

    public float scaleMultiplier = 1.2f;

    public float iconOffset = 5f;
}
