// Stand-in for the Five framework's singletons (Five.Singleton, Five.SceneSingleton).
using UnityEngine;

namespace Five
{
    /// <summary>
    /// One instance for the whole run: the first one keeps itself across scene loads, a later one destroys itself.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            if (Instance != null && !object.ReferenceEquals(Instance, this))
            {
                Destroy(gameObject);
                return;
            }

            Instance = (T) this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// The instance of the loaded scene: set while the object lives, null once it is destroyed.
    /// </summary>
    public class SceneSingleton<T> : MonoBehaviour where T : SceneSingleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = (T) this;
        }

        protected virtual void OnDestroy()
        {
            if (object.ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
        }
    }
}
