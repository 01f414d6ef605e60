/// <summary>
/// Two render alignments, Normal at 0 and Slanted at 1; Normal is the default.
/// </summary>
public enum LogicTangramRenderAlign
{
    Normal = 0,
    Slanted = 1,
}
