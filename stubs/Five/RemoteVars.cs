// Stand-in for Five.RemoteVars (remote config): there is no server, so every variable keeps the default the code adds.
using System.Collections.Generic;
using System.Globalization;

namespace Five
{
    public static class RemoteVars
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void Add<T>(string group, string key, T value)
        {
            values[group + "/" + key] = value;
        }

        /// <summary>The value added under group and key, converted to T when it was added as another numeric type; default(T) when missing.</summary>
        public static T Get<T>(string group, string key)
        {
            object value;
            if (!values.TryGetValue(group + "/" + key, out value)) return default(T);
            if (value is T typed) return typed;
            return (T) System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        internal static void ResetState()
        {
            values.Clear();
        }
    }
}
