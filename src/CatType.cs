/// <summary>
/// None is 0: GalvoDexAppCategory tests previousCategory against default(CatType) for "no category yet"
/// and resets it to None. Server category strings are parsed by name with Enum.Parse.
/// </summary>
public enum CatType
{
    None = 0,
    ALL = 1,
    SUG = 2,
    FAV = 3,
    REC = 4,
    OFF = 5,
    MOZ = 6,
}
