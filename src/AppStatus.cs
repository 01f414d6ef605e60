/*
 * Stores an activity with an extra string as a serializable pair and compares two pairs field by
 * field.
 */
using UnityEngine;

[System.Serializable]
public class AppStatus
{
    public MainActivity activity;
    public string extra;

    public AppStatus(MainActivity activity, string extra)
    {
        this.activity = activity;
        this.extra = extra;
    }

    /// <summary>
    /// Returns true only when both activity and extra match, with extra compared by string value; a
    /// must not be null.
    /// </summary>
    public virtual bool IsEqual(AppStatus a)
    {
        bool returnValue = true;
        if (this.activity != a.activity)
            returnValue = false;
        if (this.extra != a.extra)
            returnValue = false;

        return returnValue;
    }
}
