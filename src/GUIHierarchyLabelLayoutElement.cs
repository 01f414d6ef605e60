/*
 * Serializable holder of label size limits, preferred and flexible sizes, a calculateSize flag and
 * a TextGenerator, with no behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable()]
public class GUIHierarchyLabelLayoutElement {
	public float maxWidth;
	public float minWidth;
	public float minHeight;
	public float preferredWidth;
	public float preferredHeight;
	public float flexibleWidth;
	public float flexibleHeight;
	public bool calculateSize;
	public TextGenerator textGenerator;
}
