/*
 * Serializable pairing of a language id with its related items, empty by default.
 */
using UnityEngine;

[System.Serializable]
public class LanguageRelatedStruct
{
    public string langId = "";
    public RelatedStruct[] related = new RelatedStruct[0];
}
