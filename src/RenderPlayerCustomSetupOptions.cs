using UnityEngine;

/// <summary>
/// Additional per-setup options of a RenderPlayerSetupStruct. Nothing in the player reads them
/// yet, so the class carries no fields.
/// </summary>
[System.Serializable]
public class RenderPlayerCustomSetupOptions {
}
