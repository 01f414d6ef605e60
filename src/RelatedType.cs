/// <summary>
/// Scene is 0, the value of an unset field; RELATEDSTRUCT is 8.
/// </summary>
public enum RelatedType
{
    Scene = 0,
    Image = 1,
    Video = 2,
    Sound = 3,
    Tool = 4,
    Clip = 5,
    Microcurriculum = 6,
    InternalLink = 7,
    RELATEDSTRUCT = 8,
}
