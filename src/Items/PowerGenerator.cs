/*
 * Holds a configured maximum power, serialized as JSON, and a running power total that callers
 * raise with AddPower and clear with ResetPower.
 */
using System;
using UnityEngine;

namespace Water.Items
{
    public class PowerGenerator : Item
    {
        [Serializable]
        public struct Data
        {
            public float maxPower;
        }

        public Data data;

        private float power;

        public float Power
        {
            get { return power; }
        }

        public void ResetPower()
        {
            power = 0;
        }

        /// <summary>
        /// Adds without clamping to maxPower and returns the new total.
        /// </summary>
        public float AddPower(float amount)
        {
            power += amount;
            return power;
        }

        #region Serialization
        public override void Deserialize(string data)
        {
            this.data = JsonUtility.FromJson<Data>(data);
        }

        public override string Serialize()
        {
            return JsonUtility.ToJson(data);
        }
        #endregion
    }
}
