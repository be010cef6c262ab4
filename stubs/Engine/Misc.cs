// Stand-in for the Unity engine's Time, Debug, Screen, Input, Gizmos, its enums and its script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        // Set by the frame loop.
        public static float deltaTime { get; set; }
        public static float time { get; set; }
    }

    public static class Debug
    {
        // Logged errors and exceptions, so a host or a test can assert none happened.
        public static int ErrorCount;
        public static string LastError;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            ErrorCount++;
            LastError = message == null ? "null" : message.ToString();
            Console.WriteLine("Error: " + LastError);
        }

        public static void LogException(Exception exception)
        {
            ErrorCount++;
            LastError = exception.ToString();
            Console.WriteLine("Exception: " + LastError);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, whose width and height are read-only and report the real screen, these are
        /// plain settable values starting at 1280 by 720.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    // Input the host sets for one frame; EndFrame (called by the loop after each frame) clears it.
    public static class Input
    {
        static readonly HashSet<int> s_MouseDown = new HashSet<int>();
        static readonly HashSet<KeyCode> s_KeyDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeyUp = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static bool GetMouseButtonDown(int button) { return s_MouseDown.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return s_KeyDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeyUp.Contains(key); }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis given no value this frame reads 0 here, while Unity throws for an axis name
            // its input settings do not define.
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static void SetMouseButtonDown(int button) { s_MouseDown.Add(button); }
        public static void SetKeyDown(KeyCode key) { s_KeyDown.Add(key); }
        public static void SetKeyUp(KeyCode key) { s_KeyUp.Add(key); }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        public static void EndFrame()
        {
            s_MouseDown.Clear();
            s_KeyDown.Clear();
            s_KeyUp.Clear();
            s_Axes.Clear();
        }
    }

    // Editor drawing: nothing to draw.
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum KeyCode
    {
        Escape = 27,
        E = 101,
        Q = 113
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer,
        IPhonePlayer,
        Android
    }

    public enum SystemLanguage
    {
        English,
        Japanese,
        Korean,
        Unknown
    }

    public enum TextAnchor
    {
        LowerRight
    }

    public enum TextureFormat
    {
        RGBA32
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class Header : Attribute
    {
        public string header;

        public Header(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        /// <summary>
        /// Only the one-type constructor exists here; Unity also has constructors taking two or
        /// three types, which fill m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public string componentMenu;

        public AddComponentMenu(string menuName)
        {
            componentMenu = menuName;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
