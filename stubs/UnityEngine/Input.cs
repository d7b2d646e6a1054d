// Stand-in for UnityEngine.Input: a headless device, with no touches and no key held; the mouse's
// first button is pressed, moved and let go only by the host's drag (EngineLoop.Drag).
using System;

namespace UnityEngine
{
    public static class Input
    {
        static bool s_down, s_held, s_up;
        static Vector3 s_mousePosition;

        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static bool touchPressureSupported { get { return false; } }
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds: there are no touches.");
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_up;
        }

        /// <summary>
        /// The mouse for the next frame: pressed this frame, held, let go this frame, and where it is.
        /// </summary>
        internal static void SetMouse(bool down, bool held, bool up, Vector3 position)
        {
            s_down = down;
            s_held = held;
            s_up = up;
            s_mousePosition = position;
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public float pressure { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum KeyCode
    {
        None = 0
    }
}
