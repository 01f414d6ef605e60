/// <summary>
/// Six alignments: three vertical ones at 0 to 2, three horizontal at 3 to 5.
/// </summary>
public enum GUIElementAlignment
{
    Upper = 0,
    Middle = 1,
    Lower = 2,
    Left = 3,
    Center = 4,
    Right = 5,
}
