using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Water.Player
{
    /// <summary>Starts the game: a clean engine, the saved data folder, every builder registered, then the Main scene.</summary>
    public static class Game
    {
        public static void Start(string dataFolder)
        {
            Host.Reset();
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            Scenes.Register();
            Prefabs.Register();
            SceneManager.LoadScene("Main");
            Commands.Settle();
        }
    }
}
