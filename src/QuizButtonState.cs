/// <summary>
/// None is 0, the value of an unset field; five button states follow.
/// </summary>
public enum QuizButtonState
{
    None = 0,
    Correct = 1,
    Next = 2,
    Evaluate = 3,
    Waiting = 4,
    Wrong = 5,
}
