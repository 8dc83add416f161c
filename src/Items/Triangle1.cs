/*
 * Item carrying one custom string, serialized as JSON and exposed through ICustomData.
 */
using System;
using UnityEngine;

namespace Water.Items {
    public class Triangle1 : Item, ICustomData {
        [Serializable]
        public struct Data {
            public string customData;
        }

        public Data data;

        #region Serialization
        public override void Deserialize(string data) {
            // Null or empty input leaves the existing data untouched instead of being parsed.
            if (!String.IsNullOrEmpty(data)) {
                this.data = JsonUtility.FromJson<Data>(data);
            }
        }

        public override string Serialize() {
            return JsonUtility.ToJson(data);
        }

        public string GetCustomData() {
            return data.customData;
        }
        #endregion
    }
}
