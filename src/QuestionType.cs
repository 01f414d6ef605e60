/// <summary>
/// Map is 0, the value of an unset field; ThreeDimensional is 1.
/// </summary>
public enum QuestionType
{
    Map = 0,
    ThreeDimensional = 1,
}
