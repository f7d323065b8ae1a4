// Stand-in for Unity's Input, Touch, TouchPhase, KeyCode, Screen and Resolution: input that the host or a test sets
// (see Engine.SetAxis, SetTouches, SetJoystickNames) and a fixed 1280x720 screen.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Axes, touches and joystick names, as set by the host or a test.
    /// </summary>
    public static class Input
    {
        /// <summary>Axis values by name; an axis not set reads 0.</summary>
        internal static Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        /// <summary>The touches on the screen.</summary>
        internal static List<Touch> s_Touches = new List<Touch>();

        /// <summary>The names of the connected joysticks.</summary>
        internal static string[] s_JoystickNames = new string[0];

        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static string[] GetJoystickNames() { return s_JoystickNames; }
    }

    /// <summary>
    /// One finger on the screen.
    /// </summary>
    public struct Touch
    {
        /// <summary>Position in pixels from the bottom left.</summary>
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>
    /// Keys, with Unity's values.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>
    /// A screen size in pixels.
    /// </summary>
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    /// <summary>
    /// The screen: 1280x720 pixels.
    /// </summary>
    public static class Screen
    {
        internal static int s_Width = 1280;
        internal static int s_Height = 720;

        public static int width { get { return s_Width; } }

        public static int height { get { return s_Height; } }

        public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height }; } }
    }
}
