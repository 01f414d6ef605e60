/*
 * Reads one narration from an XML node, building one language entry per child node in document
 * order.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class NarrationPhaseManagerConfigNarrationStruct
{
    public NarrationPhaseManagerConfigLanguageStruct[] languages = null;

    public NarrationPhaseManagerConfigNarrationStruct(XMLNode xmlData)
    {
        if (xmlData != null)
        {
            // A null node leaves languages null. Otherwise the array starts empty and is replaced
            // by a longer copy for each child.
            languages = new NarrationPhaseManagerConfigLanguageStruct[0];

            foreach (XMLNode childXMLData in xmlData.children)
            {
                var narrationPhaseManagerConfigLanguageStruct = new NarrationPhaseManagerConfigLanguageStruct(childXMLData);

                languages = languages.Concat(new NarrationPhaseManagerConfigLanguageStruct[] {narrationPhaseManagerConfigLanguageStruct}).ToArray();
            }
        }
    }
}
