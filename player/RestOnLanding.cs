// Stand-in for the engine's collision response on the glass and the falling pieces (the plain physics stand-in has none).
using UnityEngine;

namespace Water.Player
{
    /// <summary>
    /// A body set free comes to rest on the first solid piece it lands on (a drawn line, a board), as the engine's
    /// physics would hold it there; drops pass through it, as water does everywhere in the plain physics.
    /// </summary>
    public class RestOnLanding : MonoBehaviour
    {
        private void OnCollisionEnter2D(Collision2D collision)
        {
            var body = GetComponent<Rigidbody2D>();
            if (collision.gameObject.CompareTag("Drop") || body.isKinematic) return;
            body.velocity = Vector2.zero;
            body.isKinematic = true;
        }
    }
}
