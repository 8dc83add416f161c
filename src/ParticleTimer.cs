/*
 * Passes its object to Spawner.UnSpawn once duration seconds have passed since the last enable, so
 * each time the object is enabled again the countdown restarts.
 */
namespace Water
{
    using UnityEngine;

    using Five;

    public class ParticleTimer : MonoBehaviour
    {
        private float currentDuration;

        public float duration;

        private void OnEnable()
        {
            currentDuration = duration;
        }

        private void Update()
        {
            currentDuration -= Time.deltaTime;

            if (currentDuration <= 0)
            {
                Spawner.Instance.UnSpawn(gameObject);
            }
        }
    }
}
