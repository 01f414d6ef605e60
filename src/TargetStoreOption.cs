/// <summary>
/// Target store; None is 0 and the default when unset.
/// </summary>
public enum TargetStoreOption
{
    None,
    PlayStore,
    HuaweiAppGallery,
    LeiaLoft,
    AppStore
}
