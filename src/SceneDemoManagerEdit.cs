using UnityEngine;

/// <summary>
/// Inspector toggles and data the demo manager works on in edit and play mode.
/// </summary>
[System.Serializable]
public class SceneDemoManagerEdit {
	public bool initialize;
	public bool addAnimationPlayerEvent;
	public bool getCameraData;
	public bool startDemo;
	
	public TemplateEvent[] demoEvents = new TemplateEvent[0];

	public TemplateEvent[] buttons = new TemplateEvent[0];

	public bool rotating;

	/// <summary>
	/// Factor applied to orbit rotation speeds during the demo; zero or below leaves speeds and
	/// rotation unchanged.
	/// </summary>
	public float rotationSpeed = -1.0f;

	public SceneDemoManagerCameraData[] cameraData = new SceneDemoManagerCameraData[0];
}
