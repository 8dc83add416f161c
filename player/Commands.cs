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
using UnityEngine.Events;
using UnityEngine.UI;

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

        /// <summary>Runs one command line and returns what the screen shows after it, or why it did nothing.</summary>
        public static string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var result = string.Empty;
            switch (words.FirstOrDefault())
            {
                case "tap":
                    if (words.Length < 2 || words[1].IndexOf('.') <= 0) return "usage: tap Type.Method [arg]";
                    result = InputEnabled() ? Tap(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null) : "input is disabled";
                    break;
                case "touch":
                case "drag":
                    if (words.Length != 3 || !Number(words[1], out var x) || !Number(words[2], out var y)) return "usage: " + words[0] + " x y";
                    if (!InputEnabled()) return "input is disabled";
                    if (words[0] == "touch") UnityEngine.Input.Press(new Vector2(x, y));
                    else UnityEngine.Input.Drag(new Vector2(x, y));
                    Host.Step();
                    break;
                case "release":
                    UnityEngine.Input.Release();
                    Host.Step();
                    break;
                case "key":
                    if (words.Length != 2 || !Enum.TryParse<KeyCode>(words[1], out var key)) return "usage: key Escape";
                    UnityEngine.Input.KeyUp(key);
                    Host.Step();
                    break;
                case "popup":
                    result = MNPopup.Pick(string.Join(" ", words.Skip(1))) ? string.Empty : "no popup offers that";
                    break;
                case "wait":
                    if (words.Length != 2 || !Number(words[1], out var seconds)) return "usage: wait seconds";
                    Host.Run(seconds);
                    break;
                case "screen":
                    break;
                default:
                    return "unknown command: " + line.Trim();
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

        private static bool Number(string s, out float value) { return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value); }

        /// <summary>
        /// Presses a button whose onClick calls the handler on a component of that type. With several, arg picks one by
        /// the name of the handler's object or a public field of it that equals arg, else by its 1-based position among
        /// those that can be pressed; else the newest. A hidden button, or one under a scene loaded after it came up,
        /// is not pressed: the answer says why.
        /// </summary>
        private static string Tap(string target, string arg)
        {
            var dot = target.LastIndexOf('.');
            var typeName = target.Substring(0, dot);
            var methodName = target.Substring(dot + 1);
            var buttons = Host.LiveObjects.SelectMany(o => o.GetComponents<Button>())
                .Select(b => (button: b, handler: Handler(b.onClick, typeName, methodName))).Where(p => p.handler != null).ToList();
            if (buttons.Count == 0) return "no button calls " + target;
            if (arg != null)
            {
                var named = buttons.Where(p => p.handler.name == arg || Fields(p.handler).Contains(arg)).ToList();
                var open = buttons.Where(p => Blocked(p.button) == null).ToList();
                buttons = named.Count > 0 ? named : int.TryParse(arg, out var n) && n >= 1 && n <= open.Count ? open.GetRange(n - 1, 1) : null;
                if (buttons == null) return "no " + typeName + " matches " + arg;
            }

            var blocked = buttons.Select(p => Blocked(p.button)).ToList();
            var pressed = blocked.LastIndexOf(null);
            if (pressed < 0) return target + ": " + blocked.Last();
            try
            {
                buttons[pressed].button.onClick.Invoke();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.ToString());
            }

            return string.Empty;
        }

        /// <summary>The component whose method of that name a listener of the event calls.</summary>
        private static Component Handler(UnityEventBase onClick, string typeName, string methodName)
        {
            for (var i = 0; i < onClick.GetPersistentEventCount(); i++)
            {
                if (onClick.GetPersistentTarget(i) is Component c && c.GetType().Name == typeName && onClick.GetPersistentMethodName(i) == methodName) return c;
            }

            return null;
        }

        /// <summary>Why the button cannot be pressed, or null: hidden, or covered by a scene loaded after it came up (the hud draws over every scene).</summary>
        private static string Blocked(Button button)
        {
            if (!button.gameObject.activeInHierarchy) return "its button is hidden";
            var cover = button.transform.root.name == Scenes.Hud ? null : Host.ScenesLoadedAfter(button.gameObject).LastOrDefault();
            return cover == null ? null : "the " + cover + " scene covers its button";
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
