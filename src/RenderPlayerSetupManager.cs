/*
 * Holds inspector-set configuration: the active setup mode, references to the player and a
 * communication component, one settings record per setup, scene names, and script paths expected
 * to be present.
 */
using UnityEngine;


using System;


[System.Serializable]
public class RenderPlayerSetupManager : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    public RenderPlayerMode setupMode;
    public RenderPlayer player;
    public RenderPlayerExternalCommunication valdatroCommunication;

    public RenderPlayerSetupStruct[] setupModeSettings = new RenderPlayerSetupStruct[] { };

   
	public string[] scenesInBuild = new string[] {};
            
    [Tooltip("Fontos hogy External/Scripts ne legyen törölve release esetén!!")]
    public string[] validateExternalNotEmpty = new string[] { "Assets/External/Scripts/TemplateEventManager/TemplateEventManager.cs" };
}
