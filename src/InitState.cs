/// <summary>
/// kService polls its initialization steps while (int)initState < (int)Done: Data and Texts come before
/// PostSetup, and Error is above Done so polling stops on an error.
/// </summary>
public enum InitState
{
    Start = 0,
    PreSetup = 1,
    Data = 2,
    Texts = 3,
    PostSetup = 4,
    Done = 5,
    Error = 6,
}
