/*
 * Describes a supported language with the basic fields of LanguageStruct, without flags,
 * visibility or attached data.
 */
using System;
using UnityEngine;

[Serializable]
public class SupportedLanguageStruct
{
    public string id = "";
    public string caption = "";
    public string captionHu = "";
    public bool isLatin = true;
    public bool arabNum = false;
    public int order = 0;
    public TextDirection textDirection;
}
