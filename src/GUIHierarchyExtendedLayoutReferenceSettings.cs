/// <summary>
/// The reference sizes a GUIHierarchyExtendedLayoutElement last worked with. The element only
/// declares its lastReferenceWidth and lastReferenceHeight of this type and reads nothing from
/// them, so it holds no values.
/// </summary>
[System.Serializable]
public class GUIHierarchyExtendedLayoutReferenceSettings
{
}
