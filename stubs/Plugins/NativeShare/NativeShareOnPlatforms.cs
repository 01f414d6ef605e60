// Stand-in for the native share plug-in: Share hands a text (here a link) and a title to the phone's
// own share sheet. There is no share sheet here, so the share is written to the log and nothing else
// happens; the callers expect nothing back.
using UnityEngine;

public static class NativeShareOnPlatforms
{
    public static void Share(string text, string title)
    {
        Debug.Log("Share (" + title + "): " + text);
    }
}
