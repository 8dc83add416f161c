// Stand-in for Five.CloudPrefs (a cloud key/value store): one file per key under <persistent data path>/cloud.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Five
{
    public static class CloudPrefs
    {
        private static readonly Dictionary<string, byte[]> pending = new Dictionary<string, byte[]>();

        private static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "cloud"); }
        }

        /// <summary>The value not yet synchronized, else the stored one; null when absent.</summary>
        public static byte[] GetBytes(string key)
        {
            byte[] value;
            if (pending.TryGetValue(key, out value)) return value;
            var path = Path.Combine(Folder, key);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static void SetBytes(string key, byte[] value)
        {
            pending[key] = value;
        }

        /// <summary>Writes the pending values; true once they are written.</summary>
        public static bool Synchronize()
        {
            try
            {
                Directory.CreateDirectory(Folder);
                foreach (var pair in pending)
                {
                    File.WriteAllBytes(Path.Combine(Folder, pair.Key), pair.Value ?? new byte[0]);
                }
            }
            catch (IOException)
            {
                return false;
            }

            pending.Clear();
            return true;
        }

        internal static void ResetState()
        {
            pending.Clear();
        }
    }
}
