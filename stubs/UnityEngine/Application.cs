// Stand-in for UnityEngine's Application, Debug, Screen, Cursor, GUI and AndroidJavaObject: the host's side of the player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Spanish = 34 }

    public static class Application
    {
        static readonly Dictionary<string, SystemLanguage> s_languages = new Dictionary<string, SystemLanguage>
        {
            { "fr", SystemLanguage.French }, { "de", SystemLanguage.German }, { "it", SystemLanguage.Italian }, { "es", SystemLanguage.Spanish },
        };

        // A desktop player: the mouse stands for the finger and no device-only paths are taken.
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(p) ? Environment.CurrentDirectory : p;
            }
        }

        // From LANGUAGE (first entry) or LANG, e.g. "fr_FR.UTF-8"; English when unset or unknown.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("LANGUAGE");
                if (string.IsNullOrEmpty(v)) v = Environment.GetEnvironmentVariable("LANG");
                if (string.IsNullOrEmpty(v) || v.Length < 2) return SystemLanguage.English;
                return s_languages.TryGetValue(v.Substring(0, 2).ToLowerInvariant(), out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }

        public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void LoadLevel(string name) { Debug.Log("Application.LoadLevel: " + name); }
    }

    public static class Debug
    {
        static void Write(string prefix, object message) { Console.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; } = 1024;
        public static int height { get; } = 768;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool showCursor { get { return Cursor.visible; } set { Cursor.visible = value; } }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        // Nothing is drawn, so the cursor's image is not kept.
        public static void SetCursor(Texture2D tex, Vector2 hot, CursorMode mode) { }
    }

    public class GUIStyle
    {
        public static GUIStyle none { get; } = new GUIStyle();
    }

    public static class GUI
    {
        // True when the left button is released this frame inside the rectangle (GUI space: y from the top).
        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            Vector3 m = Input.mousePosition;
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }

    // A device bridge with no device behind it: calls are logged and answer the default (false).
    public class AndroidJavaObject
    {
        readonly string m_class;

        public AndroidJavaObject(string className, params object[] args) { m_class = className; Debug.Log("AndroidJavaObject " + className + "(" + string.Join(", ", args) + ")"); }

        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject " + m_class + "." + methodName + "(" + string.Join(", ", args) + ")"); }

        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
    }
}
