/*
 * Reads one language's narration timing from an XML node, building one phase per child node in
 * document order, plus an id and a length taken from attributes.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class NarrationPhaseManagerConfigLanguageStruct
{
	public string id = null;
	public float length = 0;
    public NarrationPhaseManagerConfigLanguagePhaseStruct[] phases = null;
    
    public NarrationPhaseManagerConfigLanguageStruct(XMLNode xmlData)
    {
        // A null node leaves phases null rather than empty.
        if (xmlData != null)
        {
            phases = new NarrationPhaseManagerConfigLanguagePhaseStruct[0];

            foreach (XMLNode childXMLData in xmlData.children)
            {
                var narrationPhaseManagerConfigLanguagePhaseStruct = new NarrationPhaseManagerConfigLanguagePhaseStruct(childXMLData);

                phases = phases.Concat(new NarrationPhaseManagerConfigLanguagePhaseStruct[] {narrationPhaseManagerConfigLanguagePhaseStruct}).ToArray();
            }
            
            // The id and length are read only when at least one phase exists, and the length is
            // parsed with phases[0]'s helper. A node without children keeps a null id and a length
            // of 0.
            if (phases.Length > 0)
            {
            	if (xmlData.HasAttribute("id"))
	            {
		            id = xmlData.attributes["id"];
		        }
		        
		        if (xmlData.HasAttribute("length"))
	            {
		            length = phases[0].StringToFloat(xmlData.attributes["length"]);
		        }
        	}
        }
    }
}
