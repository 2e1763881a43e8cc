// Stand-in for the Unity engine: input (headless: mouse button 0 from the host's tap and pointer calls, pointer at zero, no touches).
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1 }

    public struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }

        // Frames in which button 0 goes down (EngineHost.Tap, PointerDown) and up (PointerUp), -1 none; whether it is held.
        internal static int s_DownFrame = -1, s_UpFrame = -1;
        internal static bool s_Held;

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_DownFrame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_UpFrame == Time.frameCount; }
        public static float GetAxis(string axisName) { return 0f; }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }
}
