using UnityEngine;

/// <summary>
/// Serializable lets Unity save both public fields and show them in the Inspector.
/// </summary>
[System.Serializable]
public class AminoMenuItem
{
    public Texture2D texture;
    
    public TemplateEvent callTemplate;

    /// <summary>
    /// Stores both arguments as given, without null checks.
    /// </summary>
    public AminoMenuItem(Texture2D texture, TemplateEvent callTemplate)
    {
        this.texture = texture;
        this.callTemplate = callTemplate;
    }
}
