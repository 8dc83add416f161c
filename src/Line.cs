/*
 * Pooled drawn line with a physics body, a renderer, and box colliders taken from Spawner. Init
 * resets its pose and motion for reuse. ClearColliders returns the colliders to the pool and must
 * run before the line is disabled. Once the body falls below y = -20, the line clears its
 * colliders and returns itself to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Five;

namespace Water {
    public class Line : MonoBehaviour {
        public Rigidbody2D rb;
        public LineRenderer lineRenderer;
        public List<BoxCollider2D> colliders = new List<BoxCollider2D>(50);

        private void Start() {
            this.lineRenderer.sortingLayerName = "Line";
        }

        public void Init() {
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = 0;
        }

        public void ClearColliders() {
            // Without a Spawner nothing is returned, and the list is left intact.
            if (Spawner.Instance != null) {
                for (int i = 0; i < colliders.Count; i++) {
                    Spawner.Instance.UnSpawn(colliders[i].gameObject);
                }

                colliders.Clear();
            }
        }

        private void OnDisable() {
            // A leftover collider entry or child object means ClearColliders was not run first;
            // the error is only logged.
            if (colliders.Count > 0 
                || transform.childCount > 0) {
                Debug.LogError("ClearColliders must be called before destroying lines");
            }

            // Emptying the points means a reused line starts blank.
            lineRenderer.positionCount = 0;
        }

        private void Update() {
            if (rb.position.y < -20) {
                ClearColliders();
                Spawner.Instance.UnSpawn(gameObject);
            }
        }
    }
}
