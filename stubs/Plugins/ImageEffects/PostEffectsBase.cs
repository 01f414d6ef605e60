// Stand-in for the engine's standard-assets image effects base, PostEffectsBase: an effect on a camera
// that remembers whether it was switched on when it woke, so that a quality switch can give it back
// that state. Nothing is drawn.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
    bool origEnabled = true;

    void Awake()
    {
        origEnabled = enabled;
    }

    public bool GetOrigEnabled() => origEnabled;
}
