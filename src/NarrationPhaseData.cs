/*
 * Holds one narration phase, set only by its start time `from`. The other fields keep their
 * defaults: not skipped, not played, Stretch, and zero length and speed.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class NarrationPhaseData
{
    [HideInInspector()]
    public string name;
    public bool skip = false;

    public float from = 0;

    public bool play = false;
    public NarrationPhaseSegmentType segmentType = NarrationPhaseSegmentType.Stretch;
    public float length = 0;

    public float speed = 0;

    [HideInInspector()]
    public bool lastPlay = false;

    public NarrationPhaseData(float _from)
    {
        from = _from;
    }
}
