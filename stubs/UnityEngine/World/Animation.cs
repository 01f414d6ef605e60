// Stand-in for the game engine's legacy animation (Animation, AnimationState, AnimationClip, AnimationEvent) and
// Animator: clips keep their curves, an Animation has a state for each of its clips (its default clip, the clips
// its scene gives it and those added), states keep a play time that advances with Time while enabled and stop at the
// end by their wrap mode, the Animator keeps its parameters, layer weights and IK goals. Once a frame, after Update, the
// enabled states of the active Animation components write their curves (float fields or properties of a component, or
// one axis of a vector one: "animatedPivot.x", or by an engine component's serialized name "m_Pivot.y").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public sealed class AnimationEvent { }

    public sealed class AnimationClip : Object
    {
        readonly Dictionary<(string, Type, string), AnimationCurve> m_Curves = new Dictionary<(string, Type, string), AnimationCurve>();
        float? m_Length;

        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public bool legacy { get; set; }
        // a clip lasts to the last key of its curves
        public float length
        {
            get => m_Length ?? (m_Curves.Count == 0 ? 0f : m_Curves.Values.Max(c => c.length > 0 ? c[c.length - 1].time : 0f));
            internal set => m_Length = value;
        }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve == null) m_Curves.Remove((relativePath, type, propertyName)); else m_Curves[(relativePath, type, propertyName)] = curve;
        }
        public void ClearCurves() { m_Curves.Clear(); }
        internal IEnumerable<KeyValuePair<(string path, Type type, string property), AnimationCurve>> Curves => m_Curves;
    }

    public sealed class AnimationState
    {
        readonly Animation m_Owner;
        float m_BaseTime, m_BaseClock, m_Speed = 1f;
        bool m_Enabled;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Owner = owner; this.clip = clip; this.name = name; wrapMode = clip.wrapMode;
        }

        public static implicit operator bool(AnimationState s) => s != null;
        public AnimationClip clip { get; }
        public string name { get; set; }
        public int layer { get; set; }
        public float weight { get; set; } = 1f;
        public float length => clip.length;
        public WrapMode wrapMode { get; set; }
        WrapMode EffectiveWrap => wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode != WrapMode.Default ? m_Owner.wrapMode : WrapMode.Once;

        public float speed { get => m_Speed; set { float t = time; m_Speed = value; Rebase(t); } }
        // where time was last set, plus the time played since; a state that plays once stops (and rewinds) at its end
        public float time
        {
            get
            {
                if (!m_Enabled) return m_BaseTime;
                float t = m_BaseTime + (Time.time - m_BaseClock) * m_Speed, len = length;
                WrapMode w = EffectiveWrap;
                if (w == WrapMode.Once && (m_Speed >= 0f ? t >= len : t <= 0f)) { m_Enabled = false; m_BaseTime = 0f; return 0f; }
                if (w == WrapMode.ClampForever) return Mathf.Clamp(t, 0f, len);
                return t;
            }
            set => Rebase(value);
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        public bool enabled
        {
            get { float _ = time; return m_Enabled; }
            set { if (value == m_Enabled) return; float t = time; m_Enabled = value; Rebase(t); }
        }
        void Rebase(float t) { m_BaseTime = t; m_BaseClock = Time.time; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly Queue<string> m_Queue = new Queue<string>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public AnimationCullingType cullingType { get; set; }

        // the component's clips as its scene holds them (a bundle's "clips" field; "clip" is its default clip)
        AnimationClip[] clips = new AnimationClip[0];

        public AnimationState this[string name] => StateOf(name);
        public IEnumerator GetEnumerator() { foreach (var c in clips.Append(clip)) if (c != null) StateOf(c.name); return m_States.ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(this, clip, newName));
        }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
        {
            var part = new AnimationClip { name = newName, frameRate = clip.frameRate, wrapMode = clip.wrapMode, legacy = clip.legacy };
            part.length = Math.Max(0, lastFrame - firstFrame + (addLoopFrame ? 1 : 0)) / clip.frameRate;
            AddClip(part, newName);
        }

        // each of the component's clips has its state from the start (made here when first asked for)
        AnimationState StateOf(string name)
        {
            var s = m_States.FirstOrDefault(x => x.name == name);
            var c = s == null ? clips.Append(clip).FirstOrDefault(x => x != null && x.name == name) : null;
            if (c != null) { AddClip(c, name); s = m_States[m_States.Count - 1]; }
            return s;
        }

        public bool isPlaying { get { Pump(); return m_States.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { Pump(); var s = this[name]; return s != null && s.enabled; }

        public bool Play() => clip != null && Play(clip.name);
        // plays the state and stops the others of its layer
        public bool Play(string animation)
        {
            var s = StateOf(animation);
            if (s == null) return false;
            foreach (var o in m_States) if (o != s && o.layer == s.layer) { o.enabled = false; o.time = 0f; }
            s.weight = 1f;
            s.enabled = true;
            return true;
        }
        // fades are not blended over time: the target plays at once
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        // the queued state plays once the others are done; with nothing playing that is now
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            var s = StateOf(animation);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow) { m_Queue.Clear(); Play(animation); }
            else { m_Queue.Enqueue(animation); Pump(); }
            return s;
        }
        // queued states start, in turn, once nothing plays (seen when the animation is next asked)
        void Pump() { while (m_Queue.Count > 0 && !m_States.Any(s => s.enabled)) Play(m_Queue.Dequeue()); }

        public void Stop() { m_Queue.Clear(); foreach (var s in m_States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0f; }
        // writes each enabled state's curves at its time: the named float field or property (or vector axis) of the
        // component of the curve's type on the object at its path
        public void Sample()
        {
            foreach (var s in m_States.ToList())
            {
                if (!s.enabled || s.weight <= 0f) continue;
                float t = s.time;
                foreach (var c in s.clip.Curves)
                {
                    Transform target = c.Key.path == "" ? transform : transform.Find(c.Key.path);
                    Component component = target != null ? target.GetComponent(c.Key.type) : null;
                    if (component == null) continue;
                    var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
                    var field = component.GetType().GetField(c.Key.property, flags);
                    int dot = c.Key.property.IndexOf('.');
                    if (field != null && field.FieldType == typeof(float)) field.SetValue(component, c.Value.Evaluate(t));
                    else if (dot > 0)
                    {
                        // one axis of a vector field or property; an engine component's by its serialized name ("m_Pivot" is pivot)
                        string vector = c.Key.property.Substring(0, dot);
                        if (vector.StartsWith("m_")) vector = char.ToLowerInvariant(vector[2]) + vector.Substring(3);
                        var vectorField = component.GetType().GetField(vector, flags);
                        var vectorProperty = vectorField == null ? component.GetType().GetProperty(vector, flags) : null;
                        object v = vectorField != null ? vectorField.GetValue(component) : vectorProperty?.GetValue(component);
                        if (v == null) continue;
                        v.GetType().GetField(c.Key.property.Substring(dot + 1))?.SetValue(v, c.Value.Evaluate(t));
                        if (vectorField != null) vectorField.SetValue(component, v); else vectorProperty.SetValue(component, v);
                    }
                    else component.GetType().GetProperty(c.Key.property, flags)?.SetValue(component, c.Value.Evaluate(t));
                }
            }
        }
        internal static void SampleAll()
        {
            foreach (var go in EngineLoop.GameObjects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var a in go.GetComponents<Animation>())
                        if (a.enabled) a.Sample();
        }
    }

    public struct AnimatorStateInfo
    {
        public bool IsName(string name) => false;
        public float normalizedTime => 0f;
        public float length => 0f;
    }

    public struct AnimatorTransitionInfo
    {
        public bool IsName(string name) => false;
        public float normalizedTime => 0f;
    }

    // No controller is loaded, so the Animator has one empty base layer, no states and no transitions;
    // it keeps the parameters, layer weights and IK goals set on it.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        readonly Dictionary<AvatarIKGoal, (Vector3 pos, float posWeight, Quaternion rot, float rotWeight)> m_IK = new Dictionary<AvatarIKGoal, (Vector3, float, Quaternion, float)>();
        Vector3 m_LookAtPosition;
        float m_LookAtWeight;

        public float speed { get; set; } = 1f;
        public bool logWarnings { get; set; } = true;
        public int layerCount => 1;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public void SetTrigger(string name) { m_Bools[name] = true; }
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { var v = IK(goal); v.pos = goalPosition; m_IK[goal] = v; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { var v = IK(goal); v.posWeight = value; m_IK[goal] = v; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { var v = IK(goal); v.rot = goalRotation; m_IK[goal] = v; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { var v = IK(goal); v.rotWeight = value; m_IK[goal] = v; }
        (Vector3 pos, float posWeight, Quaternion rot, float rotWeight) IK(AvatarIKGoal g) => m_IK.TryGetValue(g, out var v) ? v : (Vector3.zero, 0f, Quaternion.identity, 0f);
        public void SetLookAtPosition(Vector3 lookAtPosition) { m_LookAtPosition = lookAtPosition; }
        public void SetLookAtWeight(float weight) { m_LookAtWeight = weight; }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { m_LookAtWeight = weight; }
    }
}
