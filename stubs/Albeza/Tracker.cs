// Stand-in for Albeza's analytics tracker: events are printed with their merged payload instead of being sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Five;
using UnityEngine;

namespace Albeza
{
    public class Tracker
    {
        private const string OrderPrefsPrefix = "tracker_order_";

        public static Tracker Instance { get; } = new Tracker();

        public static event Action<string, Dictionary<string, string>> onEventLogged;
        public static event Action<Dictionary<string, string>> onUserPropertiesUpdated;
        public static event Action<Dictionary<string, object>> onPayloadBasicCreated;
        public static event Action<Dictionary<string, object>> onPayloadIAPCreated;

        // The user properties as last sent; only the changed ones are printed.
        private static readonly Dictionary<string, string> userPropertiesSent = new Dictionary<string, string>();

        /// <summary>Logs event id with the payloads merged in order (a later key wins), then refreshes the user properties and prints those that changed.</summary>
        public void Log(string id, params Dictionary<string, object>[] payloads)
        {
            var merged = new Dictionary<string, string>();
            foreach (var payload in payloads ?? new Dictionary<string, object>[0])
            {
                if (payload == null) continue;
                foreach (var pair in payload)
                {
                    merged[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
            }

            Debug.Log("Tracker: " + id + " {" + string.Join(", ", merged.Select(p => p.Key + "=" + p.Value)) + "}");
            if (onEventLogged != null) onEventLogged(id, merged);
            var userProperties = new Dictionary<string, string>();
            if (onUserPropertiesUpdated != null) onUserPropertiesUpdated(userProperties);
            var changed = userProperties.Where(p => !userPropertiesSent.TryGetValue(p.Key, out var sent) || sent != p.Value).ToList();
            foreach (var pair in changed) userPropertiesSent[pair.Key] = pair.Value;
            if (changed.Count > 0) Debug.Log("Tracker: user properties {" + string.Join(", ", changed.Select(p => p.Key + "=" + p.Value)) + "}");
        }

        public static Dictionary<string, object> PayloadBasic()
        {
            var payload = new Dictionary<string, object>();
            if (onPayloadBasicCreated != null) onPayloadBasicCreated(payload);
            return payload;
        }

        public static Dictionary<string, object> PayloadIAP(string iapId)
        {
            var payload = new Dictionary<string, object> { { "iapID", iapId } };
            if (onPayloadIAPCreated != null) onPayloadIAPCreated(payload);
            return payload;
        }

        public static double Decimal(double x)
        {
            return Math.Round(x, 2);
        }

        /// <summary>Adds n to the stored counter key and returns the new count.</summary>
        public static long AddOrder(string key, long n)
        {
            return SecurePrefs.AddLong(OrderPrefsPrefix + key, n);
        }

        internal static void ResetState()
        {
            onEventLogged = null;
            onUserPropertiesUpdated = null;
            onPayloadBasicCreated = null;
            onPayloadIAPCreated = null;
            userPropertiesSent.Clear();
        }
    }
}
