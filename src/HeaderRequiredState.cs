/// <summary>
/// Three states with None at 0, the value of an unset field.
/// </summary>
public enum HeaderRequiredState
{
    None = 0,
    Visible = 1,
    Hidden = 2,
}
