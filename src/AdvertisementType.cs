/// <summary>
/// Advertisement levels none, guest, user and premium, numbered 0 to 3.
/// </summary>
public enum AdvertisementType
{
    none = 0,
    guest = 1,
    user = 2,
    premium = 3,
}
