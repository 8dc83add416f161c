// Stand-in for Five.SecurePrefs: a typed key/value store kept in one file (secure_prefs.json) under the
// persistent data path, written through on every change. No encryption.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Five
{
    public static class SecurePrefs
    {
        private const string FileName = "secure_prefs.json";

        // Values are long, int, float, bool or string.
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string filePath;

        public static bool IsInitialized { get; private set; }

        /// <summary>Reads the store from the file in folder, when there is one, and writes changes there from now on.</summary>
        public static void Load(string folder)
        {
            filePath = Path.Combine(folder, FileName);
            values.Clear();
            if (File.Exists(filePath))
            {
                Fill(Parse(File.ReadAllBytes(filePath)));
            }

            IsInitialized = true;
        }

        public static void Save()
        {
            if (filePath == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            var temp = filePath + ".tmp";
            File.WriteAllBytes(temp, Serialize());
            File.Move(temp, filePath, true);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static long GetLong(string key) { return Get(key, 0L); }
        public static void SetLong(string key, long value) { Set(key, value); }
        public static long AddLong(string key, long amount) { var value = GetLong(key) + amount; Set(key, value); return value; }

        public static int GetInt(string key) { return Get(key, 0); }
        public static void SetInt(string key, int value) { Set(key, value); }

        public static float GetFloat(string key) { return Get(key, 0f); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static float AddFloat(string key, float amount) { var value = GetFloat(key) + amount; Set(key, value); return value; }

        public static bool GetBool(string key) { return Get(key, false); }
        public static void SetBool(string key, bool value) { Set(key, value); }

        public static string GetString(string key) { return Get(key, string.Empty); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        /// <summary>Every entry as UTF-8 JSON; each value keeps its type as a one-letter prefix (l, i, f, b, s).</summary>
        public static byte[] Serialize()
        {
            var entries = new Dictionary<string, string>();
            foreach (var pair in values)
            {
                entries[pair.Key] = Encode(pair.Value);
            }

            return JsonSerializer.SerializeToUtf8Bytes(entries);
        }

        /// <summary>Replaces every entry with those in data (as made by Serialize) and writes the file.</summary>
        public static void Deserialize(byte[] data)
        {
            var parsed = Parse(data);
            values.Clear();
            Fill(parsed);
            Save();
        }

        internal static void ResetState()
        {
            values.Clear();
            filePath = null;
            IsInitialized = false;
        }

        private static Dictionary<string, object> Parse(byte[] data)
        {
            var parsed = new Dictionary<string, object>();
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(data))
            {
                parsed[pair.Key] = Decode(pair.Value);
            }

            return parsed;
        }

        private static void Fill(Dictionary<string, object> parsed)
        {
            foreach (var pair in parsed)
            {
                values[pair.Key] = pair.Value;
            }
        }

        private static T Get<T>(string key, T fallback)
        {
            object value;
            if (!values.TryGetValue(key, out value)) return fallback;
            if (value is T typed) return typed;
            try
            {
                return (T) System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                return fallback;
            }
        }

        private static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        private static string Encode(object value)
        {
            switch (value)
            {
                case long l: return "l" + l.ToString(CultureInfo.InvariantCulture);
                case int i: return "i" + i.ToString(CultureInfo.InvariantCulture);
                case float f: return "f" + f.ToString("R", CultureInfo.InvariantCulture);
                case bool b: return b ? "b1" : "b0";
                default: return "s" + value;
            }
        }

        private static object Decode(string text)
        {
            var body = text.Substring(1);
            switch (text[0])
            {
                case 'l': return long.Parse(body, CultureInfo.InvariantCulture);
                case 'i': return int.Parse(body, CultureInfo.InvariantCulture);
                case 'f': return float.Parse(body, CultureInfo.InvariantCulture);
                case 'b': return body == "1";
                default: return body;
            }
        }
    }
}
