/*
 * Stops a 2D body once it falls below y = -9 by turning off its simulation and firing onDisabled.
 * The object is then destroyed, passed to the spawner, or only left disabled, depending on the
 * flags, and destroyOnDisabled takes precedence.
 */
namespace Water
{
    using UnityEngine;
    using UnityEngine.Events;

    using Five;

    [RequireComponent(typeof(Rigidbody2D))]
    public class Rigidbody2DStopper : MonoBehaviour
    {
        private Rigidbody2D rb;

        public bool destroyOnDisabled;
        public bool unSpawnOnDisabled;
        public UnityEvent onDisabled = new UnityEvent();

        private void OnEnable()
        {
            // The body is fetched again and its simulation turned back on at every enable, so a
            // reused object falls again.
            rb = GetComponent<Rigidbody2D>();
            rb.simulated = true;
        }

        private void OnDestroy()
        {
            onDisabled.RemoveAllListeners();
        }

        private void Update()
        {
            if (rb == null)
            {
                return;
            }

            if (!enabled)
            {
                return;
            }

            if(rb.position.y < -9)
            {
                rb.simulated = false;

                if (destroyOnDisabled)
                {
                    // Disabling comes before the event, so Update stops checking, and the
                    // listeners run before the object is destroyed.
                    enabled = false;
                    onDisabled.Invoke();
                    Destroy(gameObject);
                }
                else
                {
                    enabled = false;
                    onDisabled.Invoke();

                    if (unSpawnOnDisabled)
                    {
                        Spawner.Instance.UnSpawn(gameObject);
                        // Enabled again while inactive, so OnEnable runs when the pool hands the
                        // body out again.
                        enabled = true;
                    }
                }
            }
        }
    }
}
