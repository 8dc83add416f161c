/*
 * Hot surface: every collision fires onContact with the other object, and an object tagged Drop is
 * despawned and replaced by steam at the first contact point. The hiss plays at most once per 0.5
 * seconds, with random volume and pitch, unless sound effects are muted.
 */
using UnityEngine;
using Five;
using Albeza;

namespace Water.Items
{
	public class HotItem : Item
	{
		public class OnContactEvent : UnityEngine.Events.UnityEvent<GameObject> { }

		public AudioSource audioSource;
		public OnContactEvent onContact = new OnContactEvent();

		private float lastAudioPlayTime;

		protected virtual void OnCollisionEnter2D(Collision2D coll)
		{
			this.onContact.Invoke(coll.gameObject);

			if (coll.gameObject.CompareTag("Drop"))
			{
				var steam = Spawner.Instance.Spawn("steam");
				steam.transform.position = coll.contacts[0].point;
				Spawner.Instance.UnSpawn(coll.gameObject);

				if (Time.time - this.lastAudioPlayTime >= 0.5f)
				{
					if (!AlbezaController.Instance.IsSFXMuted)
					{
						this.audioSource.volume = Random.Range(0.6f, 1f);
						this.audioSource.pitch = Random.Range(0.8f, 1.2f);
						this.audioSource.PlayOneShot(this.audioSource.clip);
					}

					// The timestamp advances even when muted, so the 0.5-second spacing holds
					// either way.
					this.lastAudioPlayTime = Time.time;
				}
			}
		}
	}
}
