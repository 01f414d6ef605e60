/// <summary>
/// Serializable set of loading flags, where IsDone sets isDone to true and logs when euTested and
/// coreDataTested are both set.
/// </summary>
[System.Serializable]
public class CoreLoadingProccess
{
    public bool isDone;
    public bool euTested;
    public bool coreDataRecived;
    public bool coreDataTested;
    public bool configDataRecived;

    public CoreLoadingProccess()
    {
        isDone = false;
        euTested = false;
        coreDataRecived = false;
        coreDataTested = false;
        configDataRecived = false;
    }

    /// <summary>
    /// The received flags play no part here, and once isDone is true it stays true.
    /// </summary>
    public virtual bool IsDone()
    {
        if (euTested && coreDataTested)
        {
            RenderSharp.Debug.Log("Core loading is done");
            isDone = true;
        }
        return isDone;
    }
}
