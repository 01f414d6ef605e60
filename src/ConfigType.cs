/// <summary>
/// ConfigTypeNarrationPhaseManager is the same value as NarrationPhaseManager: ConfigData adds the
/// narration config under one name and ConfigStruct.AddConfig tests the other.
/// </summary>
public enum ConfigType
{
    NarrationPhaseManager = 0,
    ConfigTypeNarrationPhaseManager = NarrationPhaseManager,
}
