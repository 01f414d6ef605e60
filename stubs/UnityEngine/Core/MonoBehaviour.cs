// Stand-in for the game engine's MonoBehaviour: the base of the project's scripts. Its lifecycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy) is sent by name through EngineLoop, which also runs
// its coroutines and its Invoke timers.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public static void print(object message) => Debug.Log(message);

        internal override void Refresh()
        {
            if (destroyed || go == null) return;
            bool active = go.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                EngineLoop.SendMessageTo(this, "Awake", null);
                if (destroyed || !go.activeInHierarchy) return;
            }
            if (active && enabledValue && !enabledState)
            {
                enabledState = true;
                EngineLoop.SendMessageTo(this, "OnEnable", null);
            }
            else if (!(active && enabledValue) && enabledState)
            {
                enabledState = false;
                EngineLoop.SendMessageTo(this, "OnDisable", null);
            }
            if (!active) StopAllCoroutines();
        }

        internal void Shutdown()
        {
            if (enabledState) { enabledState = false; EngineLoop.SendMessageTo(this, "OnDisable", null); }
            if (awoken) EngineLoop.SendMessageTo(this, "OnDestroy", null);
            StopAllCoroutines();
            CancelInvoke();
            EngineLoop.Behaviours.Remove(this);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value) =>
            EngineLoop.InvokeMethod(this, methodName, value, out var result) && result is IEnumerator e ? EngineLoop.StartCoroutine(this, e, methodName) : null;
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, c => true);

        // ---- Invoke timers (scaled time) ----
        public void Invoke(string methodName, float time) => EngineLoop.Invokes.Add(new EngineLoop.InvokeEntry(this, methodName, Time.time + time, -1f));
        /// <summary>
        /// Any repeat rate, zero or negative too, is accepted here, unlike the engine, which
        /// rejects a rate that is not above zero.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.Invokes.Add(new EngineLoop.InvokeEntry(this, methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => EngineLoop.Invokes.RemoveAll(i => ReferenceEquals(i.target, this));
        public bool IsInvoking(string methodName) => EngineLoop.Invokes.Any(i => ReferenceEquals(i.target, this) && i.method == methodName);
    }
}
