/// <summary>
/// Setting control kinds: None (0), Toggle (1) or Slider (2).
/// </summary>
public enum SettingType
{
    None, 
    Toggle, 
    Slider
}
