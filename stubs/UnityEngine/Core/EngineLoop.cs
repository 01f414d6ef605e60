// Stand-in for the game engine's player loop, driven by the host: each RunFrame advances Time, sends
// Start to scripts not yet started, then FixedUpdate (in steps of Time.fixedDeltaTime, each followed by the trigger
// messages, Physics.SendTriggerMessages), the mouse messages
// (OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton, from Input.mousePosition and the left button, to the GUI
// element and to the collider under the mouse, see SendMouseEvents), Update, then (as the engine's delayed calls
// after Update) Start to the scripts added during it and the Destroy calls made so far, Invoke timers,
// coroutines, the animations' curves, LateUpdate, OnGUI, end-of-frame coroutines, and finally the
// Destroy calls made since and a pending scene load. It also keeps the live objects and delivers the engine's
// messages by name through reflection (any visibility, up the class chain; a value goes to a one-parameter method when
// reflection's call takes it: of the parameter's type, or a number that widens to it, as an int to a float).
// OnGUI is called as the engine calls it, each time with GUI.changed false, the identity GUI matrix and no open group: once for each input
// event of the frame, made from Input (MouseDown/MouseDrag/MouseUp of each mouse button, KeyDown of each key pressed
// with its keyCode and the character it types; mousePosition the mouse in GUI coordinates, y from the top), then for the Repaint,
// each call preceded by a Layout event; an event that a script uses (type Used) goes to no script after it. The
// scripts take the events in the order they were created (the engine orders them by GUI.depth, front first).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static bool QuitRequested { get; private set; }

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> ScriptableObjects = new List<Object>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static float fixedClock;

        internal sealed class InvokeEntry
        {
            public readonly MonoBehaviour target; public readonly string method; public float due; public readonly float repeat;
            public InvokeEntry(MonoBehaviour target, string method, float due, float repeat) { this.target = target; this.method = method; this.due = due; this.repeat = repeat; }
        }

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            while (fixedClock + Time.fixedDeltaTime <= Time.time)
            {
                fixedClock += Time.fixedDeltaTime;
                ForEachRunning("FixedUpdate");
                Physics.SendTriggerMessages();
                StepCoroutines(c => c.wait is WaitForFixedUpdate);
            }
            SendMouseEvents();
            RunStarts();
            ForEachRunning("Update");
            RunStarts();
            DestroyDue();
            RunInvokes();
            StepCoroutines(c => !(c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate));
            Animation.SampleAll();
            ForEachRunning("LateUpdate");
            foreach (var e in GUIEvents())
                foreach (var mb in Behaviours.ToArray())
                    if (e.type != EventType.Used && mb.enabledState && !mb.destroyed && Find(mb.GetType(), "OnGUI").Length > 0)
                        foreach (var ev in new[] { GUIEvent(EventType.Layout), e })
                        {
                            Event.current = ev;
                            GUI.changed = false;
                            SendMessageTo(mb, "OnGUI", null);
                            // As in the engine, GUI.changed, the GUI matrix that a script sets, and a group that it leaves open, hold for its own OnGUI only.
                            GUI.matrix = Matrix4x4.identity;
                            GUI.ClearOrigins();
                        }
            StepCoroutines(c => c.wait is WaitForEndOfFrame);
            DestroyDue();
            SceneManagement.SceneManager.FinishLoad();
            Input.EndFrame();
        }

        // The IMGUI events of the frame, from the Input state: per mouse button a MouseDown, a MouseDrag (held, the mouse
        // moved) and a MouseUp, a KeyDown per key pressed (with the character it types, Input.Character), then the Repaint.
        static Event[] GUIEvents()
        {
            var events = new List<Event>();
            bool moved = Input.GetAxis("Mouse X") != 0f || Input.GetAxis("Mouse Y") != 0f;
            for (int b = 0; b < 3; b++)
            {
                if (Input.GetMouseButtonDown(b)) events.Add(GUIEvent(EventType.MouseDown, b));
                else if (Input.GetMouseButton(b) && moved) events.Add(GUIEvent(EventType.MouseDrag, b));
                if (Input.GetMouseButtonUp(b)) events.Add(GUIEvent(EventType.MouseUp, b));
            }
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                if (k != KeyCode.None && Input.GetKeyDown(k))
                    events.Add(GUIEvent(EventType.KeyDown, 0, k, Input.Character(k)));
            events.Add(GUIEvent(EventType.Repaint));
            return events.ToArray();
        }
        // An event at the mouse in GUI coordinates (y from the top), with the control key's state.
        static Event GUIEvent(EventType type, int button = 0, KeyCode key = KeyCode.None, char character = '\0') => new Event
        {
            type = type, button = button, keyCode = key, character = character, control = Input.GetKey(KeyCode.LeftControl),
            mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y),
        };

        static void DestroyDue()
        {
            foreach (var d in destroyQueue.ToArray())
                if (d.due <= Time.time) { destroyQueue.Remove(d); Object.DestroyImmediate(d.obj); }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var pending = Behaviours.Where(b => !b.started && b.enabledState && !b.destroyed).ToArray();
                if (pending.Length == 0) return;
                foreach (var mb in pending)
                    if (!mb.started && mb.enabledState && !mb.destroyed) { mb.started = true; SendMessageTo(mb, "Start", null); }
            }
        }

        static void ForEachRunning(string message)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.started && mb.enabledState && !mb.destroyed) SendMessageTo(mb, message, null);
        }

        static void RunInvokes()
        {
            foreach (var i in Invokes.ToArray())
            {
                if (!Invokes.Contains(i) || i.due > Time.time) continue;
                if (i.target.destroyed || i.repeat < 0f) Invokes.Remove(i); else i.due = Time.time + i.repeat;
                if (!i.target.destroyed) InvokeMethod(i.target, i.method, null, out _);
            }
        }

        // ---- mouse messages, as the engine's SendMouseEvents ----
        // The object under the mouse, one for GUI elements [0] and one for colliders [1]: through the enabled
        // cameras on screen, by depth, whose pixel rect holds the mouse: a camera's GUILayer element, and the nearest
        // collider on the camera's ray in its culling mask (not the Ignore Raycast layer), the object of its
        // rigidbody if it has one; a camera that clears the screen and hits nothing hides what one below it hit.
        static readonly GameObject[] lastHit = new GameObject[2], downHit = new GameObject[2];
        static void SendMouseEvents()
        {
            var hit = new GameObject[2];
            Vector3 mouse = Input.mousePosition;
            foreach (var cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled && c.targetTexture == null).OrderBy(c => c.depth))
            {
                if (!cam.pixelRect.Contains(mouse)) continue;
                var layer = cam.GetComponent<GUILayer>();
                if (layer != null && layer.enabled) hit[0] = layer.HitTest(mouse)?.gameObject;
                Ray ray = cam.ScreenPointToRay(mouse);
                float far = Mathf.Approximately(0f, ray.direction.z) ? Mathf.Infinity : Mathf.Abs((cam.farClipPlane - cam.nearClipPlane) / ray.direction.z);
                if (Physics.Raycast(ray, out RaycastHit h, far, cam.cullingMask & Physics.DefaultRaycastLayers))
                    hit[1] = h.rigidbody != null ? h.rigidbody.gameObject : h.collider.gameObject;
                else if (cam.clearFlags == CameraClearFlags.Skybox || cam.clearFlags == CameraClearFlags.SolidColor) hit[1] = null;
            }
            for (int i = 0; i < 2; i++)
            {
                GameObject now = hit[i];
                if (Input.GetMouseButtonDown(0)) { if (now) { downHit[i] = now; MouseMessage(now, "OnMouseDown"); } }
                else if (!Input.GetMouseButton(0))
                {
                    if (downHit[i]) { if (now == downHit[i]) MouseMessage(now, "OnMouseUpAsButton"); MouseMessage(downHit[i], "OnMouseUp"); }
                    downHit[i] = null;
                }
                else if (downHit[i]) MouseMessage(downHit[i], "OnMouseDrag");
                if (now == lastHit[i]) { if (now) MouseMessage(now, "OnMouseOver"); }
                else
                {
                    if (lastHit[i]) MouseMessage(lastHit[i], "OnMouseExit");
                    if (now) { MouseMessage(now, "OnMouseEnter"); MouseMessage(now, "OnMouseOver"); }
                }
                lastHit[i] = now;
            }
        }
        static void MouseMessage(GameObject go, string name) => go.SendMessage(name, null, SendMessageOptions.DontRequireReceiver);

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!destroyQueue.Any(d => ReferenceEquals(d.obj, obj))) destroyQueue.Add((obj, Time.time + t));
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var mb in Behaviours.ToArray()) if (!mb.destroyed) SendMessageTo(mb, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // ---- messages by name ----
        // The methods of that name with no parameter (param null) or one, most derived class first.
        static readonly Dictionary<(Type, string), (MethodInfo m, Type param)[]> methodCache = new Dictionary<(Type, string), (MethodInfo, Type)[]>();
        static (MethodInfo m, Type param)[] Find(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var found)) return found;
            var list = new List<(MethodInfo, Type)>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters() is var ps && ps.Length <= 1)
                        list.Add((m, ps.Length == 0 ? null : ps[0].ParameterType));
            return methodCache[(type, name)] = list.ToArray();
        }

        // The value fits the parameter as reflection's call takes it: of its type, or a number that widens to it (an int to a float).
        static bool Fits(MethodInfo m, object value) =>
            Type.DefaultBinder.SelectMethod(BindingFlags.Default, new MethodBase[] { m }, new[] { value.GetType() }, null) != null;

        // Calls the method (the one-argument form when a value is given and fits, else the
        // parameterless one); an IEnumerator it returns is started as a coroutine. Exceptions are
        // logged and the loop goes on, as the engine does.
        internal static bool SendMessageTo(MonoBehaviour mb, string name, object value)
        {
            if (!InvokeMethod(mb, name, value, out var result)) return false;
            if (result is IEnumerator e && mb.go != null && !mb.destroyed) StartCoroutine(mb, e, name);
            return true;
        }

        internal static bool InvokeMethod(MonoBehaviour mb, string name, object value, out object result)
        {
            result = null;
            MethodInfo pick = null;
            bool withArg = false;
            foreach (var (m, param) in Find(mb.GetType(), name))
            {
                if (param != null && value != null && Fits(m, value)) { pick = m; withArg = true; break; }
                if (param == null && (pick == null || withArg)) { pick = m; withArg = false; }
                else if (param != null && value == null && !param.IsValueType && pick == null) { pick = m; withArg = true; }
            }
            if (pick == null) return false;
            try { result = pick.Invoke(mb, withArg ? new[] { value } : null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on the inactive object " + owner.name + ": the coroutine does not run.");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, owner) && which(c)) Finish(c);
        }

        static void StepCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && phase(c) && Ready(c)) Advance(c);
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds => Time.frameCount > c.waitFrame && Time.time >= c.waitUntil,
            Coroutine other => other.done,
            AsyncOperation op => Time.frameCount > c.waitFrame && op.isDone,
            WaitForEndOfFrame or WaitForFixedUpdate => true,
            _ => Time.frameCount > c.waitFrame,
        };

        // Runs the coroutine to its next yield. A yielded IEnumerator (also CustomYieldInstruction
        // and WWW) runs nested at once, and its parent goes on when it ends.
        static void Advance(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                c.wait = y; c.waitFrame = Time.frameCount;
                switch (y)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case Coroutine other when other.done: continue;
                    case WaitForSeconds w: c.waitUntil = Time.time + w.seconds; break;
                }
                return;
            }
            Finish(c);
        }

        static void Finish(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.stack.Clear();
            coroutines.Remove(c);
            foreach (var waiting in coroutines.ToArray())
                if (!waiting.done && waiting.wait == c) Advance(waiting);
        }
    }
}
