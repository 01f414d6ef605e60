/*
 * Serializable tree node for an HTML tag, with its name, value, parameters and child tags.
 */
using UnityEngine;
using System;

[Serializable]
public class HTMLTagStruct {

	/* serialized */
	public string name;
	public string value;

	public HTMLParameterStruct[] parameters = new HTMLParameterStruct[0];
	public HTMLTagStruct[] children = new HTMLTagStruct[0];
	
	/* class */

	public virtual string GetParameter (string parameterName)
	{
		// Returns the value of the first parameter with a matching name, or an empty string when
		// none matches.
		for (int i = 0; i < parameters.Length; i++) {
			if (parameters[i].name == parameterName) {
				return parameters[i].value;
			}
		}
		return "";
	} 
}
