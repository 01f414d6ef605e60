/*
 * Checks whether a running process was started by a parent with one fixed process name, using the
 * ParentProcess extension. Reading HasExited on a parent that cannot be opened throws
 * InvalidOperationException; the catch swallows it, so the method returns false.
 */
using UnityEngine;
using System.Diagnostics;
using ProcessExtensions;
using System.IO.Ports;
using System;

[System.Serializable]
public class RenderPlayerProcessManagement : MonoBehaviour { 
    
    [HideInInspector] public string additionalProperties;

    public virtual void Awake() {      
    }

    public virtual bool IsParentProcessTelrilia(Process p) {
        if (p != null && !p.HasExited) {
            Process parentProcess = p.ParentProcess();

            if (parentProcess != null) {
                try {
                    if (!parentProcess.HasExited && parentProcess.ProcessName == "telriLia")
                        return true;
                } catch (InvalidOperationException) { //execptional result of process.HasExited in case of parent can not be opened
                }
            }
        }
        return false;
    }
}
