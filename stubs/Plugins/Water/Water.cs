// Stand-in for the engine's standard-assets Water component: it keeps its water mode (how much of the
// reflection and refraction is drawn), which the quality settings lower and restore. Nothing is drawn.
using UnityEngine;

public class Water : MonoBehaviour
{
    public enum WaterMode { SimpleWater = 0, Reflective = 1, Refractive = 2 }

    public WaterMode m_WaterMode = WaterMode.Refractive;
}
