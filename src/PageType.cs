/// <summary>
/// Unknown is 0, so the layout's never-set lastPageType reads as no page.
/// </summary>
public enum PageType
{
    Unknown = 0,
    Help = 1,
    Info = 2,
    Related = 3,
    Settings = 4,
    Export = 5,
    Menu3DSearch = 6,
}
