/*
 * Holds an XML parent index, 0 unless set, together with an overrideProperty flag.
 */
using UnityEngine;

[System.Serializable]
public class Text3DXMLParentIndex
{
	public bool overrideProperty = false;
	public int xmlParentIndex;
}
