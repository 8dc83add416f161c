/*
 * Spins the object about z at data.speed degrees per second, counterclockwise when the speed is
 * positive. A child arrow is kept upright and mirrored to show which way it turns.
 */
using System;
using UnityEngine;

namespace Water.Items
{
    public class Turbine1 : Item
    {
        [Serializable]
        public struct Data
        {
            public float speed;

            public Data(float speed)
            {
                this.speed = speed;
            }
        }

        public Transform arrow;

        [Header("Positive - Left, Negative - Right")]
        public Data data;

        private void Update()
        {
            transform.Rotate(0, 0, data.speed * Time.deltaTime);
            if (data.speed >= 0)
            {
                arrow.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                arrow.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Runs after the rotation in Update, so the arrow is reset to world-upright every frame
        /// despite its spinning parent.
        /// </summary>
        private void LateUpdate()
        {
            arrow.rotation = Quaternion.identity;
        }
    }
}
