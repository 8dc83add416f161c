using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Water.Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Water.Tests
{
    /// <summary>A start of the game in its own data folder, driven by the player's commands, with what it prints.</summary>
    public sealed class Session : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();

        public readonly string Folder;

        public Session(string folder = null)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "water-" + Guid.NewGuid().ToString("N"));
            Console.SetOut(output);
            Game.Start(Folder);
        }

        /// <summary>Everything printed so far.</summary>
        public string Output { get { return output.ToString(); } }

        /// <summary>The components of that type on the active objects, in the order they were made.</summary>
        public static T[] Live<T>()
        {
            return Host.LiveObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();
        }

        /// <summary>Runs the commands and returns the last screen.</summary>
        public string Do(params string[] commands)
        {
            var screen = string.Empty;
            foreach (var c in commands) screen = Commands.Execute(c);
            return screen;
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Assert.Empty(Host.Errors);
        }
    }
}
