/// <summary>
/// Unknown aliases None (0); Evaluate is 1 and Quiz 2.
/// </summary>
public enum WindowQuizBaseEvaluationState
{
    None,
    Evaluate,
    Quiz,
    Unknown = None
}
