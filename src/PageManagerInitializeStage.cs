/// <summary>
/// Stages are numbered in order: five pages, then WaitForOnGUI, then End.
/// </summary>
public enum PageManagerInitializeStage
{
    HelpPage = 0,
    InfoPage = 1,
    RelatedPage = 2,
    SettingsPage = 3,
    ExportPage = 4,
    WaitForOnGUI = 5,
    End = 6,
}
