// Stand-in for the Unity engine (not rebuilt): Input and KeyCode. Everything read here is set by the host:
//   Input.SetKey(KeyCode, bool)  held state; a change makes GetKeyDown/GetKeyUp true until the frame ends
//   Input.SetMouseButton(int, bool), Input.SetMousePosition(Vector3)
//   Input.SetAxis(name, value)   GetAxis/GetAxisRaw return it (0 for a name never set)
//   Input.SetButton(name, bool)  like SetKey, for GetButton/GetButtonDown/GetButtonUp
//   Input.SetTouches(Touch[]), Input.SetJoystickNames(string[]), Input.SetAcceleration(Vector3)
// The loop calls Input.EndFrame() after each frame to clear the Down/Up edges.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
        Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
        Joystick1Button18, Joystick1Button19
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<string> Held = new HashSet<string>(), Down = new HashSet<string>(), Up = new HashSet<string>();
        static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        static Touch[] Touches = new Touch[0];
        static string[] Joysticks = new string[0];

        public static Vector3 acceleration { get; private set; }
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])Touches.Clone(); } }

        // Keys and buttons share one set: keys as "#<code>", buttons by name.
        static void Set(string id, bool held)
        {
            if (held == Held.Contains(id)) return;
            if (held) { Held.Add(id); Down.Add(id); } else { Held.Remove(id); Up.Add(id); }
        }
        static string Id(KeyCode key) { return "#" + (int)key; }

        public static void SetKey(KeyCode key, bool held) { Set(Id(key), held); }
        public static void SetButton(string name, bool held) { Set(name, held); }
        public static void SetMouseButton(int button, bool held) { SetKey(KeyCode.Mouse0 + button, held); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetAxis(string name, float value) { Axes[name] = value; }
        public static void SetTouches(Touch[] touches) { Touches = touches; }
        public static void SetJoystickNames(string[] names) { Joysticks = names; }
        public static void SetAcceleration(Vector3 value) { acceleration = value; }
        public static void EndFrame() { Down.Clear(); Up.Clear(); }
        // A new scene load starts with nothing held.
        public static void Reset()
        {
            Held.Clear(); Down.Clear(); Up.Clear(); Axes.Clear();
            Touches = new Touch[0]; Joysticks = new string[0];
            acceleration = Vector3.zero; mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return Held.Contains(Id(key)); }
        public static bool GetKeyDown(KeyCode key) { return Down.Contains(Id(key)); }
        public static bool GetKeyUp(KeyCode key) { return Up.Contains(Id(key)); }
        /// <summary>
        /// A button name never passed to SetButton reads as not held in this stub, while Unity
        /// throws an ArgumentException for a button that is not set up.
        /// </summary>
        public static bool GetButton(string name) { return Held.Contains(name); }
        public static bool GetButtonDown(string name) { return Down.Contains(name); }
        public static bool GetButtonUp(string name) { return Up.Contains(name); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// A name never passed to SetAxis gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up in the project.
        /// </summary>
        public static float GetAxis(string name) { float v; return Axes.TryGetValue(name, out v) ? v : 0f; }
        /// <summary>
        /// This returns the same stored value as GetAxis, so neither call smooths here; in Unity,
        /// GetAxis applies smoothing for keyboard and joystick axes and only GetAxisRaw skips it.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static Touch GetTouch(int index) { return Touches[index]; }
        public static string[] GetJoystickNames() { return (string[])Joysticks.Clone(); }
    }
}
