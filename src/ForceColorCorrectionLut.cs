/*
 * Every frame, it enables each listed ColorCorrectionLut and calls Convert with the texture and
 * path on any whose converted3DLut is still false.
 */
using UnityEngine;
[System.Serializable]
public class ForceColorCorrectionLut : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    
    public string path = "Assets/Import/Textures/color_lookup_final.png";
    public Texture2D texture;
    public ColorCorrectionLut[] effects = new ColorCorrectionLut[0];
    
    public virtual void  Update (){
        for (int i = 0; i < effects.Length; i++) {
            effects[i].enabled = true;
            if (!effects[i].converted3DLut) {
                effects[i].Convert(texture, path);
            }
        }
    }
}
