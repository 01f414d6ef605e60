/*
 * Holds an XML child index, 0 unless set, together with an overrideProperty flag.
 */
using UnityEngine;

[System.Serializable]
public class Text3DXMLChildIndex
{
	public bool overrideProperty = false;
	public int xmlChildIndex;
}
