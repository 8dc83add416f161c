using System;

namespace Water.Player
{
    /// <summary>
    /// Starts the game as the engine's player would: loads Main, then reads one command a line from standard input,
    /// running frames between them. The saved data folder is the first argument, else WATER_DATA, else ./data.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("WATER_DATA") ?? "data";
            Game.Start(folder, Environment.TickCount);
            Console.WriteLine(Commands.Screen());
            string line;
            while (!UnityEngine.Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(Commands.Execute(line));
            }

            return 0;
        }
    }
}
