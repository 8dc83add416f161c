/*
 * Board hinged by a FixedJoint2D. Its data gives mass, size and pivot. Start applies the size to
 * the sprite and collider, the mass to the body and the pivot to the joint's connected anchor, and
 * moves the sprite to the negated pivot; for example, a pivot of (0.5, 0) puts the sprite at
 * (-0.5, 0).
 */
using UnityEngine;
using Five;

namespace Water.Items
{
	public class PinBoard1 : Item
	{
		[System.Serializable]
		public struct Data
		{
			public float mass;
			public Vector2 size;
			public Vector2 pivot;
		}

		public SpriteRenderer spriteRenderer;
		public FixedJoint2D fixedJoint;
		public Rigidbody2D rb;
		public BoxCollider2D boxCollider;

		public Data data;

		private void Reset()
		{
			this.spriteRenderer = this.GetComponent<SpriteRenderer>();
			this.fixedJoint = this.GetComponent<FixedJoint2D>();
			this.boxCollider = this.GetComponent<BoxCollider2D>();

			// New components start at mass 1 rather than the struct's default of zero. The
			// rigidbody reference is not looked up here.
			this.data = new Data()
			{
				mass = 1f
			};

			this.Start();
		}

		private void Start()
		{
			// All four references must be set, or nothing is applied.
			if (this.spriteRenderer == null)
			{
				return;
			}

			if (this.fixedJoint == null)
			{
				return;
			}

			if (this.rb == null)
			{
				return;
			}

			if (this.boxCollider == null)
			{
				return;
			}

			this.spriteRenderer.size = this.data.size;
			this.fixedJoint.connectedAnchor = this.data.pivot;
			this.rb.mass = this.data.mass;
			this.boxCollider.size = this.data.size;
			this.spriteRenderer.transform.localPosition = -this.data.pivot;
		}

		public override void OnDataUpdatedInEditor()
		{
			this.Start();
		}

		public override void Deserialize(string data)
		{
			this.data = JsonUtility.FromJson<Data>(data);
		}

		public override string Serialize()
		{
			return JsonUtility.ToJson(this.data);
		}
	}
}
