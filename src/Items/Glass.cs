/*
 * Glass that checks each frame which of its trigger circles overlap colliders on the water layer.
 * Any overlap shows the excited face, and once every trigger is covered it smiles, which plays
 * particles, a sound and a haptic, and checking stops. The glass and face sprites come from the
 * current cosmetic glass. Setting data.manualSmile turns off the automatic check, so only an
 * explicit ForceSmile makes it smile.
 */
using System.Collections.Generic;
using UnityEngine;
using Five;
using Albeza;

namespace Water.Items
{
	public class Glass : Item
	{
		[System.Serializable]
		public struct Data
		{
			public bool manualSmile;
		}

		public Rigidbody2D rb;
		public CircleCollider2D[] triggers;
		public LayerMask waterLayerMask;
		public GameObject particle;
		public SpriteRenderer glass;
		[Header("Faces")]
		public SpriteRenderer face;
		public Sprite faceSad;
		public Sprite faceExcited;
		public Sprite faceHappy;
		[Header("Sounds")]
		public AudioClip soundSmile;

		private Dictionary<CircleCollider2D, bool> statusDict;
		private Collider2D[] colliders;
		private bool isSmiling;

		public Data data;

		public bool IsSmiling { get { return this.isSmiling; } }
		public bool IsExcited { get { return this.face.sprite == this.faceExcited; } }
		/// <summary>
		/// The fraction of triggers covered at the last check, capped at 1; for example, 3 covered
		/// out of 4 gives 0.75. Once smiling, it keeps its last value.
		/// </summary>
		public float Volume { get { return Mathf.Min(1f, (float)this.statusDict.Count / this.triggers.Length); } }

		private void Reset()
		{
			this.triggers = this.GetComponentsInChildren<CircleCollider2D>();
		}

		// Use this for initialization
		private void Start()
		{
			this.statusDict = new Dictionary<CircleCollider2D, bool>(this.triggers.Length);
			// A reused buffer for overlap queries. Only the returned count matters, so its 10
			// slots just bound how many hits are written.
			this.colliders = new Collider2D[10];

			this.UpdateTheme();
			this.ResetState();
		}

		// Update is called once per frame
		private void Update()
		{
			if (this.isSmiling)
			{
				return;
			}

			if (this.data.manualSmile)
			{
				return;
			}

			// The covered triggers are recounted from scratch each frame, so a trigger that drains
			// stops counting. The face is never set back to sad here.
			this.statusDict.Clear();

			for (var i = 0; i < this.triggers.Length; i++)
			{
				var count = this.triggers[i].OverlapCollider(new ContactFilter2D()
				{
					layerMask = this.waterLayerMask,
					useLayerMask = true
				}, this.colliders);

				if (count > 0)
				{
					this.statusDict[this.triggers[i]] = true;
					this.face.sprite = this.faceExcited;
				}
			}

			// With no triggers, a count of 0 meets a length of 0, so the glass smiles on its first
			// frame.
			if (this.statusDict.Count >= this.triggers.Length)
			{
				this.ForceSmile();
			}
		}

		public void ResetState()
		{
			this.face.sprite = this.faceSad;
			this.particle.SetActive(false);
			this.isSmiling = false;
		}

		public void ForceExcited()
		{
			this.face.sprite = this.faceExcited;
			this.particle.SetActive(false);
		}

		public void ForceSmile()
		{
			this.face.sprite = this.faceHappy;
			this.SpawnParticles();
			this.isSmiling = true;

			AudioManager.Instance.Play(this.soundSmile);
			AlbezaController.Instance.TriggerTaptic(2f);
		}

		public void FillWithWater()
		{
			for (var i = 0; i < this.triggers.Length; i++)
			{
				// One drop per trigger, placed at that trigger and parented under the shared water
				// container.
				var spawn = Spawner.Instance.Spawn("drop");
				spawn.transform.parent = Pipe.WaterContainer;
				spawn.transform.position = this.triggers[i].transform.position;
			}
		}

		public void SpawnParticles()
		{
			// Turning the object off first restarts the particles even when they are already
			// active.
			this.particle.SetActive(false);
			this.particle.SetActive(true);
		}

		public void UpdateTheme()
		{
			// Records the current mood (0 sad, 1 excited, 2 happy) so that loading the new
			// cosmetic sprites keeps the same face. Start calls this before ResetState sets the
			// face to sad.
			var faceStatus = 0;

			if (this.face.sprite == this.faceExcited) faceStatus = 1;
			if (this.face.sprite == this.faceHappy) faceStatus = 2;

			var glass = Cosmetics.GetUsedGlass();

			this.glass.sprite = glass.LoadGlassSprite();
			this.glass.color = glass.color;

			this.faceSad = glass.LoadFaceSadSprite();
			this.faceExcited = glass.LoadFaceExcitedSprite();
			this.faceHappy = glass.LoadFaceHappySprite();

			switch (faceStatus)
			{
				case 0:
				this.face.sprite = this.faceSad;
				break;

				case 1:
				this.face.sprite = this.faceExcited;
				break;

				case 2:
				this.face.sprite = this.faceHappy;
				break;
			}
		}

		public override void Deserialize(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				this.data = JsonUtility.FromJson<Data>(data);
			}
		}

		public override string Serialize()
		{
			return JsonUtility.ToJson(this.data);
		}
	}
}
