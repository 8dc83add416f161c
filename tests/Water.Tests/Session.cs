using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Water.Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Water.Tests
{
    /// <summary>A start of the game in a data folder of its own, driven by the player's commands, with what it prints.</summary>
    public sealed class Session : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "water-" + Guid.NewGuid().ToString("N"));

        public Session()
        {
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

        /// <summary>Ends the game and starts it again on the same data folder.</summary>
        public void Restart()
        {
            Assert.Empty(Host.Errors);
            Game.Start(Folder);
        }

        /// <summary>Takes the free prize that a win hands out: spins the wheel or opens a ball and skips it, or answers the popup.</summary>
        public void TakePrize()
        {
            if (Live<GachaController>().Any()) Do("tap GachaController.Spin", "wait 3", "tap GachaController.Skip");
            else if (Live<GachaBallController>().Any()) Do("tap GachaBallController.GetGacha", "wait 4", "tap GachaBallController.Skip");
            else Do("popup Ok");
        }

        /// <summary>Ends the game, so that nothing writes to the data folder any more, and deletes the folder.</summary>
        public void Dispose()
        {
            Console.SetOut(console);
            var errors = Host.Errors.ToList();
            Host.Reset();
            Directory.Delete(Folder, true);
            Assert.Empty(errors);
        }
    }
}
