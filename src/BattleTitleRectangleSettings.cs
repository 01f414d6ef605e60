/*
 * Serializable per-label positions and label box sizes. BattleTitle's Awake copies them in place
 * of its built-in defaults when it finds this component on the same object.
 */
using System;

[System.Serializable]
public class BattleTitleRectangleSettingsTitleData
{
	public UnityEngine.Vector2 position;
}

[System.Serializable]
public class BattleTitleRectangleSettings : UnityEngine.MonoBehaviour
{
	[UnityEngine.HideInInspector]
	public string additionalProperties;
	public BattleTitleRectangleSettingsTitleData titleLeft;
	public BattleTitleRectangleSettingsTitleData titleCenter;
	public BattleTitleRectangleSettingsTitleData titleRight;
	public float sideLabelHeight = 30;
	public float sideLabelWidth = 160;
	public float centerLabelHeight = 34;
	public float centerLabelWidth = 410;
}
