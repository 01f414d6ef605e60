/// <summary>
/// Lists the asset bundle kinds, with None as the default value.
/// </summary>
public enum AssetBundleType
{
    None, ProjectBundleMain, ProjectBundleText, ProjectBundleNarr, ProjectAsset,
    CustomSetup
}
