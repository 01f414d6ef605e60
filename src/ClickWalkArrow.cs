using UnityEngine;

/// <summary>
/// Data-only settings for the arrow referenced by ClickSettingsClass.arrow.
/// </summary>
[AddComponentMenu("Accessories/Dummy/ClickWalkArrow")]
[System.Serializable]
public class ClickWalkArrow : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public float fadingSpeed = 1.0f;
	public bool isAnimating = true;
	public float rotationSpeed = 4.0f;
	public float verticalDistance = 1.0f;
	public float verticalSpeed = 5.0f;
}
