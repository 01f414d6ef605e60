/// <summary>
/// The stages run in this order; LanguageData loads a language while stage < Done, and Error is above
/// Done.
/// </summary>
public enum PendingLanguageDataLoadStage
{
    None = 0,
    DbinitLang = 1,
    XMLDataLang = 2,
    ServiceLang = 3,
    Flag = 4,
    Done = 5,
    Error = 6,
}
