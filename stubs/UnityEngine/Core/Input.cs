// Stand-in for Unity's Input: mouse and touches, fed by the host or a test (SetMousePosition,
// PressMouseButton, ReleaseMouseButton, SetTouches) before a frame; one-frame states clear after it.
// No keyboard is fed, so no key is ever down.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Space = 32, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static partial class Input
    {
        private static readonly HashSet<int> buttonsHeld = new HashSet<int>();
        private static readonly HashSet<int> buttonsUp = new HashSet<int>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);

        public static bool GetKeyDown(KeyCode key) => false;

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static void PressMouseButton(int button)
        {
            buttonsHeld.Add(button);
        }

        // A button goes up only if it was held, as in Unity.
        public static void ReleaseMouseButton(int button)
        {
            if (buttonsHeld.Remove(button))
                buttonsUp.Add(button);
        }

        public static void SetTouches(params Touch[] current)
        {
            touches = current;
        }

        internal static void EndFrame()
        {
            buttonsUp.Clear();
            mouseScrollDelta = Vector2.zero;
            List<Touch> remaining = new List<Touch>();
            foreach (Touch t in touches)
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                {
                    Touch held = t;
                    held.phase = TouchPhase.Stationary;
                    held.deltaPosition = Vector2.zero;
                    remaining.Add(held);
                }
            touches = remaining.ToArray();
        }

        internal static void Reset()
        {
            buttonsHeld.Clear();
            buttonsUp.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }
    }
}
