/*
 * Keeps the body kinematic from Start until Simulate makes it dynamic, so the object holds still
 * until the level starts simulating.
 */
using UnityEngine;

namespace Water.Items
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class SleepStart : MonoBehaviour
    {
        private Rigidbody2D rb;

        /// <summary>
        /// The null check means a Simulate call made before Start wins, and Start then leaves the
        /// body dynamic.
        /// </summary>
        private void Start() {
            if (rb == null) {
                rb = GetComponent<Rigidbody2D>();
                rb.isKinematic = true;
            }
        }

        public void Simulate() {
            if (rb == null) {
                rb = GetComponent<Rigidbody2D>();
            }
            rb.isKinematic = false;
        }
    }
}
