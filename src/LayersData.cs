/*
 * In the editor, the first Awake records the names of layers 8 to 31 into layers and sets
 * initialized; in play mode an initialized component calls UseSettings, which does nothing.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class LayersData : MonoBehaviour {
    public virtual void Awake() {
        if (Application.isPlaying) {
            if (this.initialized) {
                this.UseSettings();
            }
        } else {
            if (!this.initialized) {
                this.StoreSettings();
            }
        }
    }
    public virtual void UseSettings() {
    }
    public virtual void StoreSettings() {
        int index = 0;
        string layerName = null;
        // Slot index - 8 maps layer 8 to slot 0 and layer 31 to slot 23; an unnamed layer stores
        // "".
        this.layers = new string [24];
        for (index = 8; index <= 31; index++) {
            layerName = LayerMask.LayerToName(index);
            if (layerName != null && layerName.Length > 0) {
                this.layers[index - 8] = layerName;
            } else {
                this.layers[index - 8] = "";
            }
        }
        this.initialized = true;
    }
    [HideInInspector]
    public string additionalProperties;
    public bool initialized;
    public string[] layers;
}
