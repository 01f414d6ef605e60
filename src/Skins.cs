/*
 * Loads per-skin GUI assets from Resources on demand and keeps one InternalSkinStruct per skin id.
 * LoadSkin is a coroutine that registers the entry first. It then fills the entry's two GUISkins
 * and two fonts through asynchronous loads, one after another, and its settings TextAsset through
 * a synchronous load. GetSkin finds entries by exact id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Assets for one skin id; a field stays null when its resource is not found.
/// </summary>
[Serializable]
public class InternalSkinStruct
{
    public GUISkin skinLTR;
    public GUISkin skinRTL;
    public Font fontRegular;
    public Font fontBold;
    public TextAsset settingsDataString;
    
    public string skinId = "";
}

[Serializable]
public class InternalSkinManager : MonoBehaviour
{
    public InternalSkinStruct[] skins = new InternalSkinStruct[0];
    [Space(10)]
    public string fontRegularPathNameTemplate = "(skinId) Font Regular";
    public string fontBoldPathNameTemplate = "(skinId) Font Bold";
    public string skinLTRPathNameTemplate = "(skinId) Skin LTR";
    public string skinRTLPathNameTemplate = "(skinId) Skin RTL";
    public string settingsPathNameTemplate = "(skinId) Settings";
    [HideInInspector]
    public string additionalProperties;

    Dictionary<string, string> skinResourcePaths = new Dictionary<string, string>();

    /// <summary>
    /// An id already present returns at once, even while its assets are still loading, so the entry
    /// can be seen with null fields until the coroutine ends.
    /// </summary>
    public virtual IEnumerator LoadSkin (string skinId)
    {
        if (GetSkin( skinId ) == null)
        {
            var skin = new InternalSkinStruct();
            skin.skinId = skinId;
            
            // The entry is appended before the first yield, so a second LoadSkin for the same id
            // does not add a duplicate.
            skins = skins.Concat( new InternalSkinStruct[]{ skin } ).ToArray();
            
            var resource = Resources.LoadAsync( GetTemplateName( skinLTRPathNameTemplate, skinId ), typeof( GUISkin ) );
            yield return resource;
            if( resource.isDone && resource.asset )
                skin.skinLTR = resource.asset as GUISkin;

            resource = Resources.LoadAsync( GetTemplateName( skinRTLPathNameTemplate, skinId ), typeof( GUISkin ) );
            yield return resource;
            if( resource.isDone && resource.asset )
                skin.skinRTL = resource.asset as GUISkin;

            resource = Resources.LoadAsync( GetTemplateName( fontRegularPathNameTemplate, skinId ), typeof( Font ) );
            yield return resource;
            if( resource.isDone && resource.asset )
                skin.fontRegular = resource.asset as Font;

            resource = Resources.LoadAsync( GetTemplateName( fontBoldPathNameTemplate, skinId ), typeof( Font ) );
            yield return resource;
            if( resource.isDone && resource.asset )
                skin.fontBold = resource.asset as Font;
            
            skin.settingsDataString = (TextAsset)Resources.Load( GetTemplateName( settingsPathNameTemplate, skinId ), typeof( TextAsset ) );
        }
    }

    public virtual InternalSkinStruct GetSkin (string skinId)
    {
        for( int i = 0; i < skins.Length; i++ )
        {
            // Ids compare exactly with ==; the first match wins, and null means the skin was never
            // requested.
            if( skins[i].skinId == skinId )
                return skins[i];
        }
        return null;
    }
    
    /// <summary>
    /// Replaces every occurrence of "skinId" and keeps the parentheses: "(skinId) Font Regular"
    /// with the id "blue" gives "(blue) Font Regular".
    /// </summary>
    public virtual string GetTemplateName (string template, string skinId)
    {
        return template.Replace( "skinId", skinId );
    }
}
