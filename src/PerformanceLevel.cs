/// <summary>
/// High is 2: GUIHierarchyManager turns pixel-perfect canvases on for (int)level >= 2.
/// </summary>
public enum PerformanceLevel
{
    Low = 0,
    Medium = 1,
    High = 2,
    Auto = 3,
}
