// Stand-in for the engine's hinge joint on the pinwheel prefab (the plain physics stand-in has no collision response).
using UnityEngine;

namespace Water.Player
{
    /// <summary>
    /// Stand-in for the engine's hinge joint on the pinwheel prefab: the wheel is held at its pin, and each drop that
    /// touches a blade turns it by the drop's speed (three degrees per unit of speed). The engine's physics would do
    /// this through collisions; the plain physics of the stand-in has no collision response.
    /// </summary>
    public class PinwheelHinge : MonoBehaviour
    {
        private void OnCollisionEnter2D(Collision2D collision)
        {
            var drop = collision.collider.attachedRigidbody;
            if (drop == null || !collision.gameObject.CompareTag("Drop")) return;
            var body = GetComponent<Rigidbody2D>();
            body.rotation += 3f * drop.velocity.magnitude * (drop.position.x < body.position.x ? -1f : 1f);
        }
    }
}
