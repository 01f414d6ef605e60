public enum WindowQuizBaseEvaluationState
{
    None,
    Evaluate,
    Quiz
}
