/// <summary>
/// Three base object kinds, where Text is zero and the default.
/// </summary>
public enum BaseObjectType
{
    Text,
    Image,
    Object
}
