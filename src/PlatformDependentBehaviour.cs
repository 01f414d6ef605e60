/*
 * Enables, disables or destroys listed Behaviours and GameObjects when the app runs on one of the
 * chosen platforms, optionally gated by the current quality level. The rules are applied in Awake
 * and again every frame in Update through DoBehaving. For each matching platform entry, DoBehaving
 * applies the effect to the behaviours first and then to the GameObjects. IsQualityMatch turns
 * that entry's quality filter into a yes or no answer.
 */
using System.Linq;
using UnityEngine;

public enum PlatformDependentBehaviourQuality { any, high, medium, low, mediumAndHigh, mediumAndLow}
public enum PlatformDependentBehaviourEffect { enable, disable, destroy };

[System.Serializable]
public class PlatformDependentBehaviour : MonoBehaviour {
    /// <summary>
    /// Parallel to qualityFilter: when platforms[i] is the running platform, qualityFilter[i]
    /// decides, so qualityFilter needs at least as many entries as platforms.
    /// </summary>
    public RuntimePlatform[] platforms = new RuntimePlatform[0];
    public PlatformDependentBehaviourQuality[] qualityFilter;
    public GameObject[] affectedGameObjects = new GameObject[1];
    public Behaviour[] affectedBehaviours = new Behaviour[1];
    public PlatformDependentBehaviourEffect effect = PlatformDependentBehaviourEffect.disable;
    public bool isThisGameObjectAffected = true;

    public virtual void Awake() {
        DoBehaving();
    }

    public virtual void Update() {
        DoBehaving();
    }

    public virtual void DoBehaving() {
        for (int i = 0; i < platforms.Length; i++) {
            // If the running platform appears more than once, every matching entry is applied in
            // order, so the last one decides the enabled and active states.
            if (Application.platform == platforms[i]) {
                foreach (Behaviour b in affectedBehaviours) {
                    if (b) {
                        switch (effect) {
                        case PlatformDependentBehaviourEffect.enable:
                            b.enabled = IsQualityMatch(qualityFilter[i]);
                            break;
                        case PlatformDependentBehaviourEffect.disable:
                            b.enabled = !IsQualityMatch(qualityFilter[i]);
                            break;
                        case PlatformDependentBehaviourEffect.destroy:
                            // Destroy ignores the quality filter.
                            DestroyImmediate(b);
                            break;
                        }
                    }
                }
                GameObject[] _gObjs = affectedGameObjects;
                if (isThisGameObjectAffected) {
                    // Appended to a local copy, so the field itself does not grow from frame to
                    // frame.
                    _gObjs = _gObjs.Concat(new GameObject[] { gameObject }).ToArray();
                }
                foreach (GameObject g in _gObjs) {
                    if (g) {
                        switch (effect) {
                        case PlatformDependentBehaviourEffect.enable:
                            g.SetActive(IsQualityMatch(qualityFilter[i]));
                            break;
                        case PlatformDependentBehaviourEffect.disable:
                            // Once this component's own GameObject is deactivated, its Update no
                            // longer runs, so the rules are not reapplied until something
                            // reactivates it.
                            g.SetActive(!IsQualityMatch(qualityFilter[i]));
                            break;
                        case PlatformDependentBehaviourEffect.destroy:
                            DestroyImmediate(g);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only quality levels 1, 3 and 5 count as low, medium and high, and any returns true at every
    /// level. Example: level 3 with mediumAndLow is true, while level 2 matches nothing but any.
    /// </summary>
    public virtual bool IsQualityMatch(PlatformDependentBehaviourQuality q) {
        bool res = true;
        switch (q) {
        case PlatformDependentBehaviourQuality.mediumAndHigh:
            res = QualitySettings.GetQualityLevel() == 5 || QualitySettings.GetQualityLevel() == 3;
            break;
        case PlatformDependentBehaviourQuality.mediumAndLow:
            res = QualitySettings.GetQualityLevel() == 1 || QualitySettings.GetQualityLevel() == 3;
            break;
        case PlatformDependentBehaviourQuality.medium:
            res = QualitySettings.GetQualityLevel() == 3;
            break;
        case PlatformDependentBehaviourQuality.high:
            res = QualitySettings.GetQualityLevel() == 5;
            break;
        case PlatformDependentBehaviourQuality.low:
            res = QualitySettings.GetQualityLevel() == 1;
            break;
        default:
            break;
        }
        return res;
    }
}
