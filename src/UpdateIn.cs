/// <summary>
/// The Unity loop callback to update in; Update is 0 and the default.
/// </summary>
public enum UpdateIn
{
    Update,
    LateUpdate,
    FixedUpdate
}
