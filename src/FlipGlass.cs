/*
 * Raises UnityEvents when this object's 2D collider touches an object carrying a HotItem
 * component: onCollided once per new contact, and onStick on every physics step that contact
 * lasts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Water
{
	public class FlipGlass : MonoBehaviour
	{
		public UnityEvent onCollided = new UnityEvent();
		public UnityEvent onStick = new UnityEvent();

		private void OnCollisionEnter2D(Collision2D collision)
		{
			if (collision.collider != null && collision.collider.GetComponent<Items.HotItem>() != null)
			{
				this.onCollided.Invoke();
			}
		}

		private void OnCollisionStay2D(Collision2D collision)
		{
			if (collision.collider != null && collision.collider.GetComponent<Items.HotItem>() != null)
			{
				this.onStick.Invoke();
			}
		}
	}
}
