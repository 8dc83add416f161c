// Stand-in for the Unity engine (UnityEngine): time, input set by the host, screen, logging, application,
// JSON of public fields, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>The pointer and keys, as the host sets them for the next frame.</summary>
    public static class Input
    {
        private static bool down, held, up;
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>Host: the pointer goes down at a screen position (pixels) this frame.</summary>
        public static void Press(Vector2 screen) { mousePosition = screen; down = held = true; }

        /// <summary>Host: the held pointer moves to a screen position.</summary>
        public static void Drag(Vector2 screen) { mousePosition = screen; held = true; }

        /// <summary>Host: the pointer is released this frame.</summary>
        public static void Release() { held = false; up = true; }

        /// <summary>Host: a key is released this frame.</summary>
        public static void KeyUp(KeyCode key) { keysUp.Add(key); }

        internal static void EndFrame()
        {
            down = up = false;
            keysUp.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogError(object message)
        {
            Host.Errors.Add(message + string.Empty);
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        public static string identifier = "com.example.water";

        /// <summary>Set by the host: the folder that holds the saved data.</summary>
        public static string persistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "data");

        public static void Quit() { Host.QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
    }

    /// <summary>JSON of public and [SerializeField] fields, enums as numbers, handed to System.Text.Json.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (var i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i);
            }
        }

        public static T FromJson<T>(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default(T) : JsonSerializer.Deserialize<T>(json, options);
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
