using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Water.Player
{
    /// <summary>
    /// Starts the game: a clean engine with its random numbers seeded, the saved data folder, every builder registered,
    /// then the Main scene.
    /// </summary>
    public static class Game
    {
        public static void Start(string dataFolder, int seed = 1)
        {
            Host.Reset();
            Random.InitState(seed);
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = Path.GetFullPath(dataFolder);
            Scenes.Register();
            Prefabs.Register();
            SceneManager.LoadScene("Main");
            Commands.Settle();
        }
    }
}
