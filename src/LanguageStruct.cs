/*
 * Describes a language: its captions, flag textures, visibility, sort order, text direction, and
 * attached JSON and XML data.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class FlagStruct
{
	public Texture2D large = null;
	public Texture2D small = null;
	public Texture2D icon = null;
}

[Serializable]
public class LanguageStruct
{
    public string id = "";
    public string caption = "";
    public string captionHu = "";
    public bool isLatin = true;
    public FlagStruct flags = new FlagStruct();
    public bool visible = true;
    /// <summary>
    /// These are LitJson JsonData values and stay null until assigned.
    /// </summary>
    public JsonData dbinit = null;
    public JsonData service = null;
    public XMLNode dataXML = null;
    public bool arabNum = false;
    public int order = 0;
    public TextDirection textDirection;
}
