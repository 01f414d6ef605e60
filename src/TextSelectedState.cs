/// <summary>
/// Selection states: None (0), Normal (1), Wrong (2).
/// </summary>
public enum TextSelectedState
{
    None, 
    Normal, 
    Wrong
}
