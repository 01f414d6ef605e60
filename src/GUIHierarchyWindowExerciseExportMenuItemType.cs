/// <summary>
/// Ten export menu item kinds numbered 0 to 9; an unset field reads as None.
/// </summary>
public enum GUIHierarchyWindowExerciseExportMenuItemType
{
    None = 0,
    Choice = 1,
    Place = 2,
    YesNo = 3,
    Complete = 4,
    Pair = 5,
    Related = 6,
    Quiz = 7,
    Generate = 8,
    ControlButton = 9,
}
