/*
 * Holds only a hidden additionalProperties string and has no behaviour.
 */
using UnityEngine;
[System.Serializable]
[ExecuteInEditMode]
public class FootstepSoundMaker : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    
}
