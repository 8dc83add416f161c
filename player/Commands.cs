using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Albeza;
using Five;
using TMPro;
using UnityEngine;

namespace Water.Player
{
    /// <summary>
    /// The commands a user types, one a line: tap Type.Method [arg], touch x y, drag x y, release, key Escape,
    /// popup Label, wait seconds, screen. Each runs its frames, then the screen is printed.
    /// </summary>
    public static class Commands
    {
        /// <summary>Frames run after a command, until no fade, scene change or disabled input is pending.</summary>
        private const int MaxSettleFrames = 600;

        private static int settleStart;

        /// <summary>Runs one command line and returns what the screen shows after it.</summary>
        public static string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var result = string.Empty;
            switch (words[0])
            {
                case "tap":
                    result = InputEnabled() ? Tap(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null) : "input is disabled";
                    break;
                case "touch":
                case "drag":
                    if (!InputEnabled()) return "input is disabled";
                    var point = new Vector2(Number(words[1]), Number(words[2]));
                    if (words[0] == "touch") UnityEngine.Input.Press(point);
                    else UnityEngine.Input.Drag(point);
                    Host.Step();
                    break;
                case "release":
                    UnityEngine.Input.Release();
                    Host.Step();
                    break;
                case "key":
                    UnityEngine.Input.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    Host.Step();
                    break;
                case "popup":
                    result = MNPopup.Pick(string.Join(" ", words.Skip(1))) ? string.Empty : "no popup offers that";
                    break;
                case "wait":
                    Host.Run(Number(words[1]));
                    break;
                case "screen":
                    break;
                default:
                    return "unknown command: " + words[0];
            }

            settleStart = Time.frameCount;
            if (words[0] != "wait") Settle();
            return (result.Length > 0 ? result + "\n" : string.Empty) + Screen();
        }

        /// <summary>Runs frames until the game waits for the user: no fade, no pending scene change, input enabled.</summary>
        public static void Settle()
        {
            for (var quiet = 0; quiet < 3; quiet = Busy() ? 0 : quiet + 1)
            {
                Host.Step();
                if (Host.QuitRequested || Time.frameCount > settleStart + MaxSettleFrames) break;
            }
        }

        private static bool Busy()
        {
            return Host.HasPendingSceneOperations || !InputEnabled() || PanelFade.Instance != null && PanelFade.Instance.isFading;
        }

        private static bool InputEnabled() { return AlbezaController.Instance == null || AlbezaController.Instance.IsInputEnabled; }

        private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Calls the public handler on a live, active component of the type. With several, arg picks one by the
        /// name of its object, by a public field that equals it, or by its 1-based position; else the newest one.
        /// Otherwise arg is the handler's argument; for a component parameter, the name of the live object that has it.
        /// </summary>
        public static string Tap(string target, string arg)
        {
            var dot = target.LastIndexOf('.');
            var typeName = target.Substring(0, dot);
            var methodName = target.Substring(dot + 1);
            var live = Host.LiveObjects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<MonoBehaviour>())
                .Where(c => c.GetType().Name == typeName && c.enabled).ToList();
            if (live.Count == 0) return "no active " + typeName;
            var method = live[0].GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == methodName).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method == null) return typeName + " has no handler " + methodName;
            var target2 = live[live.Count - 1];
            object[] args = null;
            if (method.GetParameters().Length == 1)
            {
                var type = method.GetParameters()[0].ParameterType;
                args = new[] { typeof(Component).IsAssignableFrom(type)
                    ? Host.LiveObjects.Where(o => o.activeInHierarchy && o.name == arg).Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null)
                    : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture) };
                if (args[0] == null) return "no active object " + arg + " with a " + type.Name;
            }
            else if (arg != null)
            {
                target2 = live.FirstOrDefault(c => c.name == arg || Fields(c).Contains(arg))
                    ?? (int.TryParse(arg, out var n) && n >= 1 && n <= live.Count ? live[n - 1] : null);
                if (target2 == null) return "no " + typeName + " matches " + arg;
            }

            try
            {
                method.Invoke(target2, args);
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.LogError(e.InnerException.ToString());
            }

            return string.Empty;
        }

        private static string[] Fields(Component c)
        {
            return c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => f.GetValue(c)).Where(v => v is string || v is int || v is long)
                .Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>The loaded scenes and every visible text, in the order they were made.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.Append("[screen] scenes: ").Append(string.Join(", ", Host.LoadedScenes)).Append('\n');
            foreach (var text in Host.LiveObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<TMP_Text>()))
            {
                if (!string.IsNullOrEmpty(text.text)) sb.Append("  ").Append(text.name).Append(": ").Append(text.text).Append('\n');
            }

            return sb.ToString().TrimEnd('\n');
        }
    }
}
