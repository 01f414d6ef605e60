/*
 * Serializable settings holding attribute names, their delimiters and a reference index.
 */
using UnityEngine;

[System.Serializable]
public class References {

	public string missingAttributeName;
	public string missingAttributeNameDelimiter;
	public int referenceIndex;
	public string referenceAttributeName;
	public string referenceAttributeNameDelimiter;
}
