/// <summary>
/// Recon photos action: None (0), Enable (1) or Disable (2).
/// </summary>
public enum TemplateEventReconPhotosActionType
{
    None, 
    Enable,
    Disable
}
