/*
 * Data-only component holding a button's PanelButtonConditions and a TriBool statusSetFromCode.
 */
using UnityEngine;

[System.Serializable]
public class GalvoDexAppSandwichMenuButton : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	public PanelButtonConditions buttonConditions = new PanelButtonConditions();
	public TriBool statusSetFromCode;
}
