/// <summary>
/// Three values: None, GameObjectActive and GameObjectInactive. A zero-initialized field reads as
/// None.
/// </summary>
public enum GUIHierarchyElementAnimationAction
{
    None = 0,
    GameObjectActive = 1,
    GameObjectInactive = 2,
}
