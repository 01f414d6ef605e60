/// <summary>
/// None is 0: GalvoDexAppCategory tests previousCategory against default(CatType) for "no category yet"
/// and resets it to None. Server category strings are parsed by name with Enum.Parse: a scene's category
/// path starts with one of the subject codes of kConstants.CATEGORIES.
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
    ANY = 7,
    BIO = 8,
    ENK = 9,
    FIZ = 10,
    FOL = 11,
    KEM = 12,
    MAT = 13,
    TCH = 14,
    TER = 15,
    TOR = 16,
    VIZ = 17,
}
