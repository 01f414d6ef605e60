// Stand-in for the touch library Lean Touch: a LeanTouch component in the scene reads the engine's
// touches each frame (the mouse's left button counts as one finger while there are no touches), keeps
// the list of fingers on the screen and raises the finger events: down, drag (the finger moved this
// frame), held (every frame once a finger has been down for HeldThreshold seconds), up, and tap (a
// finger lifted within TapThreshold seconds that moved less than TapMovement pixels).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        internal int Id;
        internal float Age;

        public Vector2 StartScreenPosition { get; internal set; }
        public Vector2 ScreenPosition { get; internal set; }
    }

    public class LeanTouch : MonoBehaviour
    {
        const float TapThreshold = 0.2f;
        const float TapMovement = 25f;
        const float HeldThreshold = 1f;
        const int MouseFingerId = -1;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerDrag;
        public static event Action<LeanFinger> OnFingerHeldSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerTap;

        void Update()
        {
            var current = new List<(int id, Vector2 position, bool lifted)>();
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    current.Add((touch.fingerId, touch.position, touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled));
                }
            }
            else if (Input.GetMouseButton(0))
            {
                current.Add((MouseFingerId, (Vector2)Input.mousePosition, false));
            }

            foreach (var finger in Fingers.ToArray())
            {
                int at = current.FindIndex(c => c.id == finger.Id);
                if (at < 0) Release(finger);
            }

            foreach (var (id, position, lifted) in current)
            {
                LeanFinger finger = Fingers.Find(f => f.Id == id);
                if (finger == null)
                {
                    finger = new LeanFinger { Id = id, StartScreenPosition = position, ScreenPosition = position };
                    Fingers.Add(finger);
                    OnFingerDown?.Invoke(finger);
                }
                else
                {
                    finger.Age += Time.unscaledDeltaTime;
                    Vector2 last = finger.ScreenPosition;
                    finger.ScreenPosition = position;
                    if (position != last) OnFingerDrag?.Invoke(finger);
                    if (finger.Age >= HeldThreshold) OnFingerHeldSet?.Invoke(finger);
                }
                if (lifted) Release(finger);
            }
        }

        static void Release(LeanFinger finger)
        {
            Fingers.Remove(finger);
            OnFingerUp?.Invoke(finger);
            if (finger.Age <= TapThreshold && (finger.ScreenPosition - finger.StartScreenPosition).magnitude < TapMovement)
                OnFingerTap?.Invoke(finger);
        }
    }
}
