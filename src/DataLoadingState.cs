/// <summary>
/// None is 0: kDataSource.loadingState is never initialized and is tested against None.
/// </summary>
public enum DataLoadingState
{
    None = 0,
    Service = 1,
    DataXML = 2,
    Dbinit = 3,
    DbinitLang = 4,
    Testing = 5,
    Done = 6,
    Error = 7,
    Timeout = 8,
}
