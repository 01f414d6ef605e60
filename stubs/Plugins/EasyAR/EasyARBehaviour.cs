// Stand-in for the AR SDK EasyAR's engine behaviour: it holds the licence key that the scene sets and
// starts the AR engine. There is no AR engine here to verify a key, so Initialize refuses every key,
// as the SDK does with a key it cannot verify: the AR camera never starts and no target is tracked.
using UnityEngine;

namespace EasyAR
{
    public class EasyARBehaviour : MonoBehaviour
    {
        // A string field that the scene did not set reads as empty in the engine.
        public string Key = "";

        public void Initialize()
        {
            Debug.LogError("EasyAR: the key could not be verified; the AR engine is not started.");
        }
    }
}
