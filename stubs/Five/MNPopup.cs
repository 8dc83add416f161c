// Stand-in for Five.MNPopup (a native dialog): printed when shown; the host answers it by an action label (Pick).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Five
{
    public class MNPopup
    {
        private static readonly List<MNPopup> open = new List<MNPopup>();

        private readonly string title;
        private readonly string message;
        private readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();

        public MNPopup(string title, string message)
        {
            this.title = title;
            this.message = message;
        }

        public void AddAction(string label, Action action)
        {
            actions.Add(new KeyValuePair<string, Action>(label, action));
        }

        public void Show()
        {
            var line = "Popup: " + title + ": " + message;
            foreach (var action in actions)
            {
                line += " [" + action.Key + "]";
            }

            Debug.Log(line);
            open.Add(this);
        }

        /// <summary>
        /// Closes the most recent open popup that has an action with this label and runs that action; false when none has it.
        /// </summary>
        public static bool Pick(string label)
        {
            for (var i = open.Count - 1; i >= 0; i--)
            {
                var popup = open[i];
                var index = popup.actions.FindIndex(a => a.Key == label);
                if (index < 0) continue;
                open.RemoveAt(i);
                var action = popup.actions[index].Value;
                if (action != null) action();
                return true;
            }

            return false;
        }

        internal static void ResetState()
        {
            open.Clear();
        }
    }
}
