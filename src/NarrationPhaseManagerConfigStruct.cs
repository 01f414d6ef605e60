/*
 * Keeps the raw config text, parses it with kXML.Parse and builds one narration per child of the
 * parsed root. Each narration in turn builds languages and then phases, giving a three-level tree.
 */
using System;
using System.Linq;

[Serializable]
public class NarrationPhaseManagerConfigStruct
{
	public string textData = null;
    public XMLNode xmlData = null;
    public NarrationPhaseManagerConfigNarrationStruct[] narrations = null;

    public NarrationPhaseManagerConfigStruct(string _textData)
    {
        textData = _textData;
        xmlData = kXML.Parse(textData);

        narrations = new NarrationPhaseManagerConfigNarrationStruct[0];

        foreach (XMLNode childXMLData in xmlData.children)
        {
	        var narrationPhaseManagerConfigNarrationStruct = new NarrationPhaseManagerConfigNarrationStruct(childXMLData);
	        
	        narrations = narrations.Concat(new NarrationPhaseManagerConfigNarrationStruct[] {narrationPhaseManagerConfigNarrationStruct}).ToArray();
        }
    }
}
