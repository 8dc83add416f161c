// Stand-in for the Facebook SDK (Facebook.Unity): app events are printed instead of sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var value = valueToSum.HasValue ? " value=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            var pairs = parameters == null ? string.Empty
                : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
            Debug.Log("FB: " + logEvent + value + pairs);
        }
    }
}
