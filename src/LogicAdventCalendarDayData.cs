/// <summary>
/// Serializable per-day record with no behaviour: a day number, the day's scene and text objects,
/// scene image and paths, a panel material, animations and clips, and active and visible flags.
/// </summary>
[System.Serializable]
public class LogicAdventCalendarDayData {
	public int dayNum;
	
	public UnityEngine.GameObject dayObject;
	public UnityEngine.GameObject dayTextObject;
	[UnityEngine.HideInInspector]
	public kText3D dayText;
	[UnityEngine.HideInInspector]
	public UnityEngine.Texture2D sceneImage;
	[UnityEngine.HideInInspector]
	public string sceneImagePath;
	[UnityEngine.HideInInspector]
	public string scenePath;
	public UnityEngine.Material scenePanelMaterial;
	public UnityEngine.Animation[] animations;
	public UnityEngine.AnimationClip[] animationClips;
	public bool active;
	public bool visible;
}
