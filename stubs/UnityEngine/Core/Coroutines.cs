// Stand-in for the game engine's coroutine types: what a script's coroutine may yield (EngineLoop
// decides when it goes on) and the handle StartCoroutine returns.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // One running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the
    // top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName;
            stack.Push(routine);
        }
    }

    // Goes on once this much scaled time has passed (and at least one frame later).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Yielded, it runs as a nested enumerator: waits a frame at a time while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    // A piece of work done in the background; a coroutine that yields it goes on once isDone.
    public class AsyncOperation : YieldInstruction
    {
        volatile bool finished;
        public bool isDone => finished;
        public float progress => finished ? 1f : 0f;
        internal void Finish() => finished = true;
    }
}
