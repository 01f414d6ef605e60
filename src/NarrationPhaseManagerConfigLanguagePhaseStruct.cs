/*
 * Reads one narration phase from an XML node's from, skip and type attributes, keeping the default
 * for any attribute that is missing, and builds a display name from them. The language struct also
 * uses the string helpers here to parse its length.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

[Serializable]
public class NarrationPhaseManagerConfigLanguagePhaseStruct
{
	[HideInInspector]
	public string name = null;
	public float from = 0;
	public bool skip = false;
	public NarrationPhaseManagerPhaseType type;

    public NarrationPhaseManagerConfigLanguagePhaseStruct(XMLNode xmlData)
    {
        // With a null node every field keeps its default, including a null name and the enum's
        // default type.
        if (xmlData != null)
        {
            if (xmlData.HasAttribute("from"))
            {
                from = StringToFloat(xmlData.attributes["from"]);
            }
            
            if (xmlData.HasAttribute("skip"))
            {
                skip = StringToBoolean(xmlData.attributes["skip"]);
            }
            
            if (xmlData.HasAttribute("type"))
            {
                type = StringToNarrationPhaseManagerPhaseType(xmlData.attributes["type"]);
            }
            
            // With from 2.5, skip "1" and type "begin", this gives "2.5 SKIP Begin" under a
            // culture that uses a dot as the decimal mark, because the float is formatted with the
            // current culture.
            name = from + (skip ? " SKIP" : "") + " " + type;
        }
    }
    
    public virtual float StringToFloat(string s)
    {
        float f = 0;

        if (!String.IsNullOrEmpty(s))
        {
            // Uses the invariant culture's number format. A null, empty or unparsable string yields
            // 0.
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                return f;
            }
        }

        return 0;
    }
    
    public virtual bool StringToBoolean(string s)
    {
        // Only the exact string "1" is true, so "true" or "yes" give false.
        return s == "1";
    }
    
    public virtual NarrationPhaseManagerPhaseType StringToNarrationPhaseManagerPhaseType(string s)
    {
        // Matching is case sensitive and unknown strings keep Stretch, so "Begin" yields Stretch.
        NarrationPhaseManagerPhaseType t = NarrationPhaseManagerPhaseType.Stretch;

        if (s == "stretch")
        {
            t = NarrationPhaseManagerPhaseType.Stretch;
        }
        if (s == "begin")
        {
            t = NarrationPhaseManagerPhaseType.Begin;
        }
        if (s == "end")
        {
            t = NarrationPhaseManagerPhaseType.End;
        }

        return t;
    }
}
