/*
 * Shows startup help overlays built from GUITextures and removes them once the user reacts or time
 * runs out. Awake subscribes to broadcast messages and caches the positioner script of each of the
 * five overlay objects, and OnToolBarShow starts the countdown and the per-frame layout. Update
 * does nothing until the service reports it is initialized. It then hides texts and windows and
 * copies a layer from the original camera. On input or timeout it plays the fade animation. When
 * destroy or VR mode is set, it restores texts and windows and destroys this object.
 */
using UnityEngine;

[System.Serializable]
public class StartupHelp : MonoBehaviour {
  public static string version = "1.1.12";
  // Public
  public float maxTime = 2.5f;
  public GameObject centerHelp;
  public GameObject centerHelpVertical;
  public GameObject changeView;
  public GameObject quickMenu;
  public GameObject quit;
  public bool fadeOut = false;
  public bool destroy = false;
  /// <summary>
  /// Countdown in seconds. It only decreases while positive, and once it drops below zero Update
  /// sets fadeOut on the next frame. Example: 0.01 left and a 0.016 s frame gives -0.006.
  /// </summary>
  public float timeAtShow = 0;
  // Private
  StartupHelpGuiTexturePositioner centerHelpScript;
  StartupHelpGuiTexturePositioner centerHelpVerticalScript;
  StartupHelpGuiTexturePositioner changeViewScript;
  StartupHelpGuiTexturePositioner quickMenuScript;
  StartupHelpGuiTexturePositioner quitScript;
  // True if the toolbar is shown
  bool toolBarShown = false;
  // For Reference
  bool textsVisible = false;
  /// <summary>
  /// Only set when texts were visible. If they were off, the save block runs again every frame and
  /// nothing is restored later.
  /// </summary>
  bool textStateSaved = false;
  // Original Camera
  kCameraControl origCam;
  bool layerSet = false;

  public virtual void Awake() {
    if (Application.isPlaying && k.events) {
      k.events.AddToReceivers(gameObject, MessageSendingMethod.Broadcast, false);
    }
    // Each of the five overlay GameObjects must be assigned, or Awake fails at the first missing
    // one and leaves the later scripts uncached.
    centerHelpScript = centerHelp.GetComponent<StartupHelpGuiTexturePositioner>();
    centerHelpVerticalScript = centerHelpVertical.GetComponent<StartupHelpGuiTexturePositioner>();
    changeViewScript = changeView.GetComponent<StartupHelpGuiTexturePositioner>();
    quickMenuScript = quickMenu.GetComponent<StartupHelpGuiTexturePositioner>();
    quitScript = quit.GetComponent<StartupHelpGuiTexturePositioner>();
  }

  public virtual void Update() {
    if (k.service && k.service.IsInitialized()) {
      if (!textStateSaved) {
        textsVisible = kGlobals.texts;
        if (textsVisible) {
          k.control.SetTexts(false);
          textStateSaved = true;
        }
        kGlobals.windowsVisible = false;
      }
      // Setting the layer
      if (layerSet == false) {
        if (origCam != null) {
          int mask = origCam.GetComponent<Camera>().cullingMask;
          // Takes the lowest set bit of the culling mask, so this camera draws the overlay.
          // Example: mask 8 gives layer 3. A mask of 0 leaves the layer unchanged but still marks
          // it as set.
          for (int i = 0; i <= 31; i++) {
            if (((mask >> i) % 2) != 0) {
              gameObject.layer = i;
              break;
            }
          }
          foreach(Transform t in gameObject.GetComponentsInChildren<Transform>()) {
            t.gameObject.layer = gameObject.layer;
          }
          layerSet = true;
        } else {
          // Retried on later frames until a camera is returned.
          origCam = k.service.GetOriginalCamera();
        }
      }
      if (fadeOut) {
        fadeOut = false;
        if (GetComponent<Animation>()) {
          GetComponent<Animation>().Play();
        }
      }
      if (destroy || kGlobals.vr) {
        if (textStateSaved) {
          k.control.SetTexts(textsVisible);
        }
        kGlobals.windowsVisible = true;
        destroy = false;
        Destroy(gameObject);
      }
      if (Input.touchCount > 0 || Input.GetButton("Fire1") || Input.GetButton("Fire2") || Input.GetButton("Fire3") || timeAtShow < 0) {
        fadeOut = true;
      }
      if (toolBarShown) {
        if (timeAtShow > 0) {
          timeAtShow -= Time.deltaTime;
        }

        // Places changeView just under the bottom of the screen rect, flipped to a bottom-origin
        // fraction. Example: height 1000 and bottom 900 give (1000-900+5)/1000 = 0.105.
        float changeViewPositionN = (Screen.height-kScreen.rect.bottom+5)*1.0f/Screen.height;
        changeViewScript.positionN.y = changeViewPositionN;
        changeViewScript.UpdateGuiTexture();
        quickMenuScript.positionN.x = k.menuButtonBar.GetRightTextureRect().x * 1.0f / Screen.width;
        quickMenuScript.positionN.y = (Screen.height - k.menuButtonBar.GetRightTextureRect().y) * 1.0f / Screen.height;
        quickMenuScript.UpdateGuiTexture();
        changeView.GetComponent<GUITexture>().enabled = true;
        quickMenu.GetComponent<GUITexture>().enabled = true;

        quitScript.positionN.x = k.toolBar.GetRect().height * 1.0f / (Screen.width * 1.0f);
        quitScript.positionN.y = 1.0f - kScreen.rect.top * 1.0f / Screen.height;
        // Moves quit down by its own height. Example: height 1000, top 40 and inset 60 give 0.96 -
        // 0.06 = 0.90.
        quitScript.positionN.y = quitScript.positionN.y - quitScript.GetComponent<GUITexture>().pixelInset.height * 1.0f / Screen.height;
        quit.GetComponent<GUITexture>().enabled = true;

        if (Screen.width >= Screen.height) {
          centerHelpScript.GetComponent<GUITexture>().enabled = true;
          centerHelpVerticalScript.GetComponent<GUITexture>().enabled = false;
        } else {
          centerHelpScript.GetComponent<GUITexture>().enabled = false;
          centerHelpVerticalScript.GetComponent<GUITexture>().enabled = true;
        }
        float centerHelpDesiredPositionN = ((kScreen.rect.height - quitScript.GetComponent<GUITexture>().pixelInset.height - changeViewScript.GetComponent<GUITexture>().pixelInset.height)*1.0f / (Screen.height*1.0f)) - 0.05f;
        // Centres the help in the space left between quit and changeView. It reads the help's
        // current inset height, set by the previous UpdateGuiTexture, so the position settles one
        // frame after a size change.
        centerHelpScript.positionN.y = quitScript.positionN.y - ((kScreen.rect.height - quitScript.GetComponent<GUITexture>().pixelInset.height - changeViewScript.GetComponent<GUITexture>().pixelInset.height - centerHelpScript.GetComponent<GUITexture>().pixelInset.height)*1.0f / (Screen.height*2.0f));
        centerHelpVerticalScript.positionN.y = quitScript.positionN.y - ((kScreen.rect.height - quitScript.GetComponent<GUITexture>().pixelInset.height - changeViewScript.GetComponent<GUITexture>().pixelInset.height - centerHelpVerticalScript.GetComponent<GUITexture>().pixelInset.height)*1.0f / (Screen.height*2.0f));
        centerHelpScript.maxLandscapeN.y = centerHelpDesiredPositionN;
        centerHelpVerticalScript.maxPortainN.y = centerHelpDesiredPositionN;
        centerHelpScript.UpdateGuiTexture();
        centerHelpVerticalScript.UpdateGuiTexture();
      }
    }
  }

  public virtual void OnToolBarShow() {
    timeAtShow = maxTime;
    toolBarShown = true;
  }

  public virtual void OnReady() {}
}
