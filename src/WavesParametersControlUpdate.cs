/*
 * Forwards each Update to the assigned WindowWavesParameters control, and does nothing while none
 * is assigned.
 */
using UnityEngine;
using System;

[Serializable]
public class WavesParametersControlUpdate : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public WindowWavesParameters WindowWavesParameters;
    public virtual void Update()
    {
        if (WindowWavesParameters != null)
        {
            WindowWavesParameters.control.Update();
        }
    }
}
