/*
 * Sets the scene's ambient light from the active camera's name, once on OnReady and again whenever
 * a camera fade-out reports a kCameraControl in its second parameter. Names outside the three
 * listed groups leave the ambient light as it was.
 */
using UnityEngine;

[System.Serializable]
public class AmbientLightSwitcherHoldraszallas : MonoBehaviour {
 [HideInInspector] public string additionalProperties;

 public Color colorTakeOff = new Color(0.61176471f, 0.64705882f, 0.67843137f, 1);
 public Color colorTLI = new Color(0.43137255f, 0.43137255f, 0.43137255f, 1);
 public Color colorMoon = new Color(0.19607843f, 0.19607843f, 0.19607843f, 1);

 public virtual void OnReady() {
   SetAmbientLight(k.cameraManager.GetCurrentCameraName());
 }

 public virtual void OnCameraFadedOut(object[] _params) {
   // Expects a kCameraControl in slot 1; only its name is used.
   kCameraControl cameraControl = _params[1] as kCameraControl;
   SetAmbientLight(cameraControl.name);
 }

 /// <summary>
 /// The three name groups map to colorTakeOff, colorTLI and colorMoon in that order.
 /// </summary>
 public virtual void SetAmbientLight(string cameraName) {
   if(cameraName == "camera_saturn" ||
      cameraName == "camera_kiloves" ||
      cameraName == "camera_saturn_metszet") {
     RenderSettings.ambientLight = colorTakeOff;
   }
   else if(cameraName == "camera_tli" ||
      cameraName == "camera_tli_anim" ||
      cameraName == "camera_orbit" ||
      cameraName == "camera_orbit_noanim") {
     RenderSettings.ambientLight = colorTLI;
   }
   else if(cameraName == "camera_leszallas" ||
      cameraName == "camera_leszallas_feladat" ||
      cameraName == "camera_leszallas_noanim") {
     RenderSettings.ambientLight = colorMoon;
   }
 }
}
