/// <summary>
/// askToRate is 0 and is the rateStatus default that UserData starts with.
/// </summary>
public enum RateStatus
{
    askToRate = 0,
    neverAgain = 1,
}
