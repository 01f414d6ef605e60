using UnityEngine;

/// <summary>
/// Class <c>VirtualCameraMenuArrowLookAt</c> handles the lookat state of arrows that indicates the direction of objects outside the camera's view in VCMs.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class VirtualCameraMenuArrowLookAt : MonoBehaviour
{
  /// <summary>
  /// Property <c>additionalProperties</c> cotains junk data left by legacy code removal.
  /// </summary>
  [HideInInspector]
  public string additionalProperties;
  /// <summary>
  /// Property <c>arrowImage</c> is the arrow displayed in the UI.
  /// </summary>
  public UnityEngine.UI.Image arrowImage;
  /// <summary>
  /// Property <c>virtualCameraMenu</c> is the VCM that the current VirtualCameraMenuArrowLookAt belongs to.
  /// </summary>
  public VirtualCameraMenu virtualCameraMenu;
  /// <summary>
  /// Property <c>targetImage</c> is the position of the object being referenced.
  /// </summary>
  public UnityEngine.UI.Image targetImage;
  /// <summary>
  /// Property <c>arrowImageVisibility</c> describes the opacity of the arrows.
  /// </summary>
	public float arrowImageVisibility = 1f;
  /// <summary>
  /// Property <c>tempColor</c> stores a copy the arrow's color, before the copy's alpha values is altered, as color properties are read only.
  /// </summary>
  private Color tempColor;
  
  /// <summary>
  /// Method <c>Update</c> updates the arrow in the UI on every frame.
  /// </summary>
	public virtual void Update ()
	{
		// Without a menu the visibility keeps its last value, which is 1 from the field
		// initialiser unless changed in the inspector.
		if (virtualCameraMenu != null)
		{
      // Hides the arrows while the VCM follows the Y axis, shows them otherwise.
				arrowImageVisibility = virtualCameraMenu.followY ? 0 : 1;
		}
    // Checks if there's a target image, and points the arrow's local rotation to it.
		if (targetImage != null)
		{
      // Changes the arrow's rotation to look at the target image.
			transform.rotation = Quaternion.LookRotation(targetImage.transform.position - transform.position, transform.parent.forward);
      // This block runs only when a target exists, so the arrow keeps its previous alpha while no
      // target is set. Without a menu, the uiAlpha factor is taken as 1.
      if (arrowImage != null) {
        tempColor = arrowImage.color;
        // The arrow fades in as the target fades out. For example, target alpha 0.25, visibility 1
        // and uiAlpha 0.8 give (1 - 0.25) * 1 * 0.8 = 0.6. Clamping keeps a target alpha outside
        // 0..1 from making the factor negative or above 1.
        tempColor.a = (1 - Mathf.Clamp(targetImage.color.a, 0, 1)) * arrowImageVisibility * (virtualCameraMenu != null ? virtualCameraMenu.uiAlpha : 1f);
        arrowImage.color = tempColor;
      }
		}
	}

}
