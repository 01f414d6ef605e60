/*
 * Sizes the GUITexture on its own GameObject to fit a normalized maximum box for the current
 * orientation, keeping the texture's aspect ratio. It then places the texture in pixelInset by a
 * pivot and a normalized screen position. Awake lays it out once, and Update repeats this only
 * when updateRealTime is set. Callers that change the public vectors must call UpdateGuiTexture
 * themselves.
 */
using UnityEngine;

[System.Serializable]
public class StartupHelpGuiTexturePositioner : MonoBehaviour {
  public static string version = "1.1.5";
  // Positions in the middle, to the texture's middle
  public Vector2 pivotN = new Vector2(0.5f, 0.5f); // Top left: (0,1), Center: (0.5,0.5)
  public Vector2 positionN = new Vector2(0.5f, 0.5f); // Normalized screen position
  // Makes the texture stretch to a maximum width and height in normalized coords
  public Vector2 maxLandscapeN = new Vector2(1.0f, 1.0f);
  public Vector2 maxPortainN = new Vector2(1.0f, 1.0f);
  // Temporary Rectangle
  Rect tempRect;
  // Test option
  public bool updateRealTime = false;
  public bool testBoxShow = false;

  public virtual void Awake() {
    UpdateGuiTexture();
  }

  public virtual void OnGUI() {
    if (testBoxShow) {
      Vector2 maxWidthHeight;
      if (Screen.width >= Screen.height) {
        maxWidthHeight = maxLandscapeN;
      } else {
        maxWidthHeight = maxPortainN;
      }
      maxWidthHeight.x = maxWidthHeight.x * Screen.width;
      maxWidthHeight.y = maxWidthHeight.y * Screen.height;
      // GUI coordinates start at the top, so the box's y is flipped from the bottom-based
      // position.
      GUI.Box(new Rect(Screen.width * positionN.x - pivotN.x * maxWidthHeight.x, Screen.height - maxWidthHeight.y - (Screen.height * positionN.y - pivotN.y * maxWidthHeight.y), maxWidthHeight.x, maxWidthHeight.y), "Test Rect: " + ((Screen.width >= Screen.height ) ? "Landscape" : "Portain"));
    }
  }

  public virtual void UpdateGuiTexture() {
    // Calculating for max width/height
    Vector2 maxWidthHeight;
    if (Screen.width >= Screen.height) {
      maxWidthHeight = maxLandscapeN;
    } else {
      maxWidthHeight = maxPortainN;
    }
    tempRect = GetComponent<GUITexture>().pixelInset;
    // Wide or square textures fit the width first, then shrink to the height if they are too tall.
    // Example: on a 1920x1080 screen with max (0.5, 0.5), an 800x800 texture gets width 960 and
    // height 960. That is over 540, so it becomes 540x540.
    if (GetComponent<GUITexture>().texture.width >= GetComponent<GUITexture>().texture.height) {
      // Landscape cases
      float difference;
      // First Case: Landscape

      // Test Width
      difference = Screen.width * maxWidthHeight.x;
      float modifier = difference / GetComponent<GUITexture>().texture.width;
      tempRect.width = difference;
      tempRect.height = GetComponent<GUITexture>().texture.height * modifier;
      GetComponent<GUITexture>().pixelInset = tempRect;

      // Test Height if needed
      if (GetComponent<GUITexture>().pixelInset.height > maxWidthHeight.y * Screen.height) {
        difference = Screen.height * maxWidthHeight.y;
        modifier = difference / GetComponent<GUITexture>().texture.height;
        tempRect.height = difference;
        tempRect.width = GetComponent<GUITexture>().texture.width * modifier;
        GetComponent<GUITexture>().pixelInset = tempRect;
      }
    } else {
      // Portrait Cases
      float difference;

      // Test Height
      difference = Screen.height * maxWidthHeight.y;
      float modifier = difference / GetComponent<GUITexture>().texture.height;
      tempRect.height = difference;
      tempRect.width = GetComponent<GUITexture>().texture.width * modifier;
      GetComponent<GUITexture>().pixelInset = tempRect;

      // Test Width if needed
      if (GetComponent<GUITexture>().pixelInset.width > maxWidthHeight.x * Screen.width) {
        difference = Screen.width * maxWidthHeight.x;
        modifier = difference / GetComponent<GUITexture>().texture.width;
        tempRect.width = difference;
        tempRect.height = GetComponent<GUITexture>().texture.height * modifier;
        GetComponent<GUITexture>().pixelInset = tempRect;
      }
    }
    // Positioning
    tempRect.x = Screen.width * positionN.x - pivotN.x * GetComponent<GUITexture>().pixelInset.width;
    tempRect.y = Screen.height * positionN.y - pivotN.y * GetComponent<GUITexture>().pixelInset.height;
    GetComponent<GUITexture>().pixelInset = tempRect;
  }

  public virtual void Update() {
    if (updateRealTime) {
      UpdateGuiTexture();
    }
  }
}
