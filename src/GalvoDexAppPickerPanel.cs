/*
 * Picker container. On enable it zeroes the vertical scroll velocity of its "Picker Scroll" child,
 * if that child exists. Dismissing either fades and destroys the picker through its matching
 * animation or deactivates this panel and sets its alpha to zero.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppPickerPanel : MonoBehaviour{

    [HideInInspector]
    public string additionalProperties;
    public float destroySpeed = 0.3f;
    public bool isDestroy = true;

	public virtual void OnEnable () {
		GameObject pickerScroll = m3DStatic.FindObject(gameObject,"Picker Scroll");
		if (pickerScroll){
			Vector2 tempVector2 = pickerScroll.GetComponent<ScrollRect>().velocity;
			tempVector2.y = 0f;
			pickerScroll.GetComponent<ScrollRect>().velocity = tempVector2;
		}		
	}

    public virtual void SetupTurnOffPanel(GameObject picker)
    {
        TurnOffPanel(picker);
    }

	public virtual void FaderTurnOff(){
		// Dismissal is reported to GalvoDexAppPicker as a pick with the value "Dismiss".
		GalvoDexAppPicker.HandlePick("Dismiss");	 
	}

    private void TurnOffPanel(GameObject picker)
    {
        GalvoDexAppAnimation fader = null;
        GalvoDexAppAnimation[] fades = FindObjectsOfType<GalvoDexAppAnimation>();

        foreach (var fade in fades) {
            // The animation is matched by object name against the picker's instance ID string, and
            // the last match wins. With isDestroy true, one such object must exist.
            if (fade.gameObject.name == picker.GetInstanceID().ToString()) {
                fader = fade;
            }
        }    
            
        if (isDestroy == true) {
            fader.FadeAndDestroy(picker, destroySpeed, 0.0f);
        } else {
            gameObject.SetActive(false);
            gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
        }
    }
	
}
