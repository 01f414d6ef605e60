/*
 * Switches every SunShafts in effects back on at each Update, so disabling one elsewhere does not
 * last.
 */
using UnityEngine;
[System.Serializable]
public class ForceSunShafts : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    
    public SunShafts[] effects = new SunShafts[0];
    
    public virtual void  Update (){
        for (int i = 0; i < effects.Length; i++) {
            effects[i].enabled = true;
        }
    }
}
