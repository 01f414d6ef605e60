/*
 * Holds one language's narration: its name, its audio clip and source, and a list of timed phases.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class NarrationLanguageData
{
    [HideInInspector()]
    public string name;

    [HideInInspector()]
    public AudioClip audioClip;
    public AudioSource audioSource;

    [HideInInspector()]
    public AnimationClip dummyAnimationClip;
    public NarrationPhaseData[] phaseData = new NarrationPhaseData[] { };

    public NarrationLanguageData(string _name, NarrationPhaseData[] _phaseData, AudioClip _audioClip)
    {
      name = _name;
      phaseData = _phaseData;
      audioClip = _audioClip;
    }

    /// <summary>
    /// Builds one phase for each start time, in the same order as the input. For example, {0, 2.5}
    /// gives two phases starting at 0 and 2.5. An empty array gives no phases.
    /// </summary>
    public NarrationLanguageData(string _name, float[] _phaseArray, AudioClip _audioClip)
    {
      name = _name;
      phaseData = new NarrationPhaseData[] { };
      for (int i = 0; i < _phaseArray.Length; i++)
      {
        // Each pass copies the whole array to append a single element.
        phaseData = phaseData.Concat(new NarrationPhaseData[]{ new NarrationPhaseData(_phaseArray[i]) }).ToArray();
      }
      audioClip = _audioClip;
    }
}
