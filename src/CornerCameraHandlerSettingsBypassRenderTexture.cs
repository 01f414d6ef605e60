/*
 * If enabled at Awake, switches the CornerCameraHandler on the same GameObject to direct viewport
 * rendering; the handler applies the change on its next Update.
 */
using UnityEngine;

[System.Serializable]
public class CornerCameraHandlerSettingsBypassRenderTexture : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    public virtual void Awake() {
        if (enabled) {
            CornerCameraHandler c = gameObject.GetComponent<CornerCameraHandler>();

            if (c) {
                c.SetUseRenderTexture(false);
            }
        }
    }
}
