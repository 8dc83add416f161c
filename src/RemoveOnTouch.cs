/*
 * When a primary click or touch lands on this object's 2D collider, it invokes onRemoved and then
 * destroys the object. Listeners are cleared on destroy.
 */
namespace Water
{
    using UnityEngine;
    using UnityEngine.Events;

    using Five;

    public class RemoveOnTouch : MonoBehaviour
    {
        public UnityEvent onRemoved = new UnityEvent();

        private void OnDestroy()
        {
            onRemoved.RemoveAllListeners();
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition).ToVector2();

                // A zero-direction raycast tests only the point itself. It returns a single hit,
                // so a different collider at that point can take the click.
                var hit = Physics2D.Raycast(pos, Vector2.zero);
                if (hit.collider != null && hit.collider.gameObject == gameObject)
                {
                    onRemoved.Invoke();
                    Destroy(gameObject);
                }
            }
        }
    }
}
