/// <summary>
/// None is 0, so an ExternalFileStruct reads None until a SetContent overload sets its type.
/// </summary>
public enum FileType
{
    None = 0,
    Raw = 1,
    Text = 2,
    Texture = 3,
    Audio = 4,
}
