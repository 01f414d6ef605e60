/// <summary>
/// Show aliases Visible (0); Hidden is 1, Set 2 and Reset 3.
/// </summary>
public enum TemplateEventSetVisibilityMode
{
    Visible,
    Hidden,
    Set,
    Reset,
    Show = Visible
}
